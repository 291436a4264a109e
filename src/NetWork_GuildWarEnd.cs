/*
 * Reports the end of a guild war battle with the star count earned and the party's hero seqs, then
 * records the guild war points and stars the server credits. Send zeroes three result fields,
 * builds the packet the same way as the battle start request, passes this request to the current
 * calculate game's NetEnd and only then sends it. Recv updates account.Raidpoint in place and
 * gives the returned star_count to either iGetStarCount or iSaveGuildPoint depending on the
 * account's guild war role.
 */
using UnityEngine;

class NetWork_GuildWarEnd : NetWork_Base
{
	public int iGetStarCount;

	public int iGetGuildPoint;

	public int iSaveGuildPoint;

	public int iRemainStarCount;

	public int iLoseStarByMeCount;

	public NetWork_GuildWarEnd()
	{
		this.packet_code = PacketCode.COMM_PROTOCOL_GUILDWAR_END;
	}

	public override NetWork_Base.eErrorAction HandlingError(ErrorCode _code, string Packet = null)
	{
		if (_code == ErrorCode.ERROR_GUILDWAR_NOT_ING || _code == ErrorCode.ERROR_GUILDWAR_BATTLETIME_OVER)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, new ResultDelegate(this.PopupResult_ReturnLobby), null, NetWork_Base.GetNetErrorMessage(_code), null, null, false);
			return NetWork_Base.eErrorAction.None;
		}
		return base.HandlingError(_code, Packet);
	}

	private void PopupResult_ReturnLobby(bool bResult)
	{
		GameController.gc.ReturnLobby();
	}

	public void Send(int map_index, long target_seq, int star_count)
	{
		this.iGetStarCount = (this.iGetGuildPoint = (this.iSaveGuildPoint = 0));
		base.packet.Add(packet_string.map_index, map_index);
		base.packet.Add(packet_string.target_seq, target_seq);
		base.packet.Add(packet_string.star_count, star_count);
		int slotCount = Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount();
		long[] heroSeqs = new long[slotCount];
		for (int i = 0; i < heroSeqs.Length; i++)
		{
			heroSeqs[i] = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, true);
		}
		Utility.Game.sharedSB.Length = 0;
		for (int j = 0; j < heroSeqs.Length; j++)
		{
			Utility.Game.sharedSB.AppendFormat(packet_string.array_hero_seq_, j + 1);
			base.packet.Add(Utility.Game.sharedSB.ToString(), heroSeqs[j]);
			Utility.Game.sharedSB.Length = 0;
		}

        // NetEnd runs after every field above is in the packet and before the send, so whatever it
        // does to this object happens before the request goes out.
        CalculateGameManager.instance.GetCalculateGame().NetEnd(this);

        Singleton<NetWorkObject>.instance.Send(this);
        
	}

	public override void Recv(string Packet)
	{
		JSONObject root = JSONObject.Create(Packet, -2, false, false);
		int result = 0;
		root.GetField(ref result, packet_string.result, null);
		if (result != 0)
		{
			this.ErrorResult((ErrorCode)result, Packet);
			return;
		}
		JSONObject field = root.GetField(packet_string.info);
		if (field != null)
		{
			// raidpoint first holds the points before the update, so the difference becomes
			// iGetGuildPoint, e.g. 1200 before and 1250 after gives 50; the variable is then
			// reused for star_count.
			int raidpoint = Singleton<AccountInfo>.instance.account.Raidpoint;
			field.GetField(ref Singleton<AccountInfo>.instance.account.Raidpoint, packet_string.guildwar_point, null);
			this.iGetGuildPoint = Singleton<AccountInfo>.instance.account.Raidpoint - raidpoint;
			int remainStarCount = 0;
			field.GetField(ref raidpoint, packet_string.star_count, null);
			field.GetField(ref remainStarCount, packet_string.star, null);
			this.iRemainStarCount = remainStarCount;
			// For a Collector the returned star_count is stored as iSaveGuildPoint and no stars
			// count as gained; any other role gets it as iGetStarCount.
			if (Singleton<AccountInfo>.instance.account.GuildWarRoll != eGuildWarRoll.Collector)
			{
				this.iGetStarCount = raidpoint;
				this.iSaveGuildPoint = 0;
			}
			else
			{
				this.iGetStarCount = 0;
				this.iSaveGuildPoint = raidpoint;
			}
		}
		if (this.netCallback != null)
		{
			this.netCallback((ErrorCode)result);
		}
		this.ClearData();
	}
}
