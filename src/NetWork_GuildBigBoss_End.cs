/// <summary>
/// Reports a guild big boss fight and applies the reply as NetWork_AwakenDGEnd does: the gains and
/// items for the result window, the account level-up, hero exp and the new goods.
/// </summary>
internal class NetWork_GuildBigBoss_End : NetWork_Base
{
	public bool IsLucky = false;
	public int IncGold = 0;
	public int IncKey = 0;
	public int IncCrystal = 0;
	public ItemInfo GetItem = null;
	public int iGetItemMail = 0;
	public ItemInfo FirstClearItem = null;
	public int iFirstItemMail = 0;

	public NetWork_GuildBigBoss_End() { packet_code = PacketCode.COMM_PROTOCOL_GUILDBIGBOSS_END; }

	public void Send(int map_index, int clear_area, int star_count, long[] heroSeqs)
	{
		GetItem = FirstClearItem = null;
		iGetItemMail = iFirstItemMail = 0;
		packet.Add(packet_string.map_index, map_index);
		packet.Add(packet_string.clear_arena, clear_area);
		packet.Add(packet_string.star_count, star_count);
		packet.Add(packet_string.boss_index, AccountInfo.instance.guild.BigBossInfo.iBossIndex);
		for (int i = 0; i < heroSeqs.Length; ++i)
			packet.Add(Utility.Game.AppendForamtString(packet_string.array_hero_seq_, i + 1), heroSeqs[i]);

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

		AccountInfo.instance.BattleGain.ClearAll();
		JSONObject clear = json.GetField(packet_string.bigboss);
		clear.GetField(ref IncGold, packet_string.addgold);
		clear.GetField(ref IncCrystal, packet_string.addcrystal);
		clear.GetField(ref IncKey, packet_string.addkey);
		ReadClear(clear, out GetItem, out FirstClearItem);
		int iLucky = 0;
		clear.GetField(ref iLucky, packet_string.Lucky);
		IsLucky = iLucky > 0;
		ReadMails(clear, ref iGetItemMail, ref iFirstItemMail);

		// The boss is beaten or gone once the server says so; the status load refreshes the rest.
		int status = (int)AccountInfo.instance.guild.BigBossInfo.Status;
		if (clear.GetField(ref status, packet_string.boss_status))
			AccountInfo.instance.guild.BigBossInfo.Status = (SBigBossInfo.eStatus)status;

		AccountInfo.instance.AddRewardables(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}

	/// <summary>
	/// Reads a battle's clear block as the dungeon ends do: account level-up (with its popup),
	/// the won and first-clear items, party hero exp and levels, gold, crystals and keys.
	/// </summary>
	public static void ReadClear(JSONObject clear, out ItemInfo getItem, out ItemInfo firstClearItem)
	{
		Account account = AccountInfo.instance.account;
		JSONObject levelup = clear.GetField(packet_string.levelup);
		if (levelup != null)
		{
			int oldLevel = account.Level;
			levelup.GetField(ref account.Exp, packet_string.exp);
			levelup.GetField(ref account.Level, packet_string.level);
			int gold = 0, crystal = 0, key = 0, asPoint = 0;
			levelup.GetField(ref gold, packet_string.addgold);
			levelup.GetField(ref key, packet_string.addkey);
			levelup.GetField(ref crystal, packet_string.addcrystal);
			levelup.GetField(ref asPoint, packet_string.add_as_point);
			if (oldLevel != account.Level)
			{
				levelup.GetField(ref account.AccountScorePoint, packet_string.as_point);
				account.UpdateMaxValue();
				Popup_AccountLevelUp.instance.SetData(account.Level, key, gold, crystal, asPoint);
			}
		}

		int itemType = 0, firstItemType = 0;
		clear.GetField(ref itemType, packet_string.item_type);
		clear.GetField(ref firstItemType, packet_string.first_item_type);
		getItem = RecvNetData.RecvItem((ResItem.eType)itemType, clear.GetField(packet_string.item_info));
		firstClearItem = RecvNetData.RecvItem((ResItem.eType)firstItemType, clear.GetField(packet_string.first_item_info));

		JSONObject heroes = clear.GetField(packet_string.hero_info);
		for (int i = 0; heroes != null && i < heroes.Count; ++i)
		{
			long seq = 0;
			heroes[i].GetField(ref seq, packet_string.hero_seq);
			HeroInfo hero;
			if (seq <= 0 || !AccountInfo.instance.Heroes.TryGetValue(seq, out hero))
				continue;
			int exp = hero.exp, level = hero.level;
			heroes[i].GetField(ref exp, packet_string.hero_now_exp);
			heroes[i].GetField(ref level, packet_string.hero_now_level);
			hero.exp = exp;
			hero.level = level;
		}

		clear.GetField(ref account.Gold, packet_string.now_gold);
		RecvNetData.ReadCrystalInfo(clear);
		RecvNetData.ReadGameKeyInfo(clear);
	}

	/// <summary>Mail indices are read only when their flag is exactly 1 (the item went to the mailbox).</summary>
	public static void ReadMails(JSONObject clear, ref int getItemMail, ref int firstItemMail)
	{
		int bmsg = 0, bfmsg = 0;
		clear.GetField(ref bmsg, packet_string.bmsg);
		if (bmsg == 1)
			clear.GetField(ref getItemMail, packet_string.msg_idx);
		clear.GetField(ref bfmsg, packet_string.bfmsg);
		if (bfmsg == 1)
			clear.GetField(ref firstItemMail, packet_string.fmsg_idx);
	}

	public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
	{
		if (_code == ErrorCode.ERROR_SHUTDOWN_Dll_Code)
			Utility.Game.SendAsmInfos();
		return base.HandlingError(_code, Packet);
	}
}
