/// <summary>
/// Reports a personal raid: whether it was won and how fast. The reply is read as the big boss end
/// is, and says whether the clear is a new record, which moves the player's record for the boss.
/// </summary>
internal class NetWork_PersonalRaidEnd : NetWork_Base
{
	/// <summary>
	/// These result fields are read by the caller after the callback. Send resets the item, mail
	/// and record fields, while IsLucky and the Inc amounts are only overwritten in Recv.
	/// </summary>
	public bool IsLucky = false;
	public int IncGold = 0;
	public int IncKey = 0;
	public int IncCrystal = 0;
	public ItemInfo GetItem = null;
	public int iGetItemMail = 0;
	public ItemInfo FirstClearItem = null;
	public int iFirstItemMail = 0;
	public bool bNewRecord = false;

	public NetWork_PersonalRaidEnd() { packet_code = PacketCode.COMM_PROTOCOL_PERSONALRAID_END; }

	public void Send(int map_index, bool bVictory, float fClearTime)
	{
		GetItem = FirstClearItem = null;
		iGetItemMail = iFirstItemMail = 0;
		bNewRecord = false;
		packet.Add(packet_string.map_index, map_index);
		packet.Add(packet_string.boss_index, AccountInfo.instance.PersonalRaid.iBossIndex);
		packet.Add(packet_string.iswin, bVictory ? 1 : 0);
		// The clear time goes in milliseconds.
		packet.Add(packet_string.time, (long)(fClearTime * 1000f));
		PartyInfo party = AccountInfo.instance.PartyManager.party;
		for (int i = 0; i < party.GetSlotCount(); ++i)
			packet.Add(Utility.Game.AppendForamtString(packet_string.array_hero_seq_, i + 1), party.GetPartySlotUID(i, true));

		// NetEnd is called after the packet fields are added and before the request is sent.
		CalculateGameManager.instance.GetCalculateGame().NetEnd(this);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet, -2, false, false);
		int result = 0;
		json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		// Battle gains are cleared before the clear object's amounts are read.
		AccountInfo.instance.BattleGain.ClearAll();
		JSONObject clear = json.GetField(packet_string.personalraid);
		clear.GetField(ref IncGold, packet_string.addgold);
		clear.GetField(ref IncCrystal, packet_string.addcrystal);
		clear.GetField(ref IncKey, packet_string.addkey);
		// Item and mail reads reuse the guild big boss end's helpers, so this reply's clear object
		// shares that layout.
		NetWork_GuildBigBoss_End.ReadClear(clear, out GetItem, out FirstClearItem);
		int iLucky = 0;
		clear.GetField(ref iLucky, packet_string.Lucky);
		// Any positive Lucky value counts as lucky, and 0 counts as not lucky.
		IsLucky = iLucky > 0;
		NetWork_GuildBigBoss_End.ReadMails(clear, ref iGetItemMail, ref iFirstItemMail);

		PersonalRaidInfo raid = AccountInfo.instance.PersonalRaid;
		clear.GetField(ref raid.clearCount, packet_string.clear_count);
		clear.GetField(ref raid.iLastFloor, packet_string.floor);
		clear.GetField(ref raid.lLastTime, packet_string.time);
		clear.GetField(ref bNewRecord, packet_string.is_newrecord);
		// On a new record, the rank floor and rank time copy this run's floor and time. The boss's
		// stored server record is updated as well when GetServerRecord finds one.
		if (bNewRecord)
		{
			raid.iRankFloor = raid.iLastFloor;
			raid.lRankTime = raid.lLastTime;
			PersonalRaidInfo.ServerRecord record = raid.GetServerRecord(raid.iBossIndex);
			if (record != null)
				record.Set(raid.iLastFloor, raid.iLastFloor, raid.lLastTime);
		}
		// The raid's state moves only when the reply reports it.
		if (clear.HasField(packet_string.boss_status) && RecvNetData.ReadPersonalRaid_StateInfo(clear) != 0)
			RecvNetData.ReadPersonalRaid_PlayInfo(clear);

		AccountInfo.instance.AddRewardables(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}

	/// <summary>
	/// Only the shutdown error code adds work here (SendAsmInfos); the base handler then decides
	/// the action for every code.
	/// </summary>
	public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
	{
		if (_code == ErrorCode.ERROR_SHUTDOWN_Dll_Code)
			Utility.Game.SendAsmInfos();
		return base.HandlingError(_code, Packet);
	}
}
