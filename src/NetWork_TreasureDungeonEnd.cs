/// <summary>
/// Finishes a treasure-dungeon run. Send resets the previous result and advances the world map's
/// selected map index when the cleared area count reaches the maximum. It then posts the map, clear
/// count, battle time and party hero sequence numbers. Recv applies the reply to the shared account
/// state: rewards, level-up, hero exp, currency, mail indices and per-dungeon progress. It leaves
/// the reward fields on this object for the caller's callback to read, and HandlingError adds one
/// extra report before the base handling.
/// </summary>
internal class NetWork_TreasureDungeonEnd : NetWork_Base
{
	/// <summary>
	/// Set to false at the start of the dungeon scan in Recv, and to true once any scanned entry
	/// reports a clear.
	/// </summary>
	public bool IsClearData;
	public bool IsLucky;
	public int IncGold;
	public int IncKey;
	public int IncCrystal;
	public ItemInfo GetItem;
	/// <summary>
	/// Mail index for GetItem; stays 0 unless the reply flags that the item went to mail.
	/// </summary>
	public int iGetItemMail;
	public ItemInfo FirstClearItem;
	public int iFirstItemMail;
	/// <summary>
	/// True when the last Send had a cleared area count at or above the maximum.
	/// </summary>
	private bool IsCleared;
	public int iPlaytime;
	public bool isNewRecord;

	public NetWork_TreasureDungeonEnd()
	{
		packet_code = PacketCode.COMM_PROTOCOL_TREASUREDUNGEON_END;
	}

	/// <summary>
	/// fBattleTime defaults to -1, which makes the posted time the fallback value.
	/// </summary>
	public void Send(int map_index, int clear_arena, int max_area, long[] heroSeqs, float fBattleTime = -1f)
	{
		// Clears results from an earlier run, so a reply without items or mail leaves them null
		// and 0.
		GetItem = (FirstClearItem = null);
		iGetItemMail = (iFirstItemMail = 0);
		// A clear_arena equal to or above max_area counts as a full clear, for example 3 of 3.
		IsCleared = clear_arena >= max_area;
		if (IsCleared)
		{
			UITreasure_WorldMap.SelectedMapDataIndex++;
		}
		packet.Add(packet_string.map_index, map_index);
		packet.Add(packet_string.clear_arena, clear_arena);
		// The time is scaled by 1000, so 12.5 becomes 12500. Any result of zero or less, including
		// -1000 from the default -1, is replaced by 10000000000, the same value
		// NetWork_TreasureDungeonRank uses as NoData.
		long add_value = (long)(fBattleTime * 1000f);
		if (add_value <= 0)
		{
			add_value = 10000000000L;
		}
		packet.Add(packet_string.time, add_value);
		// The shared builder is emptied before and after each key, so each hero key is formatted
		// alone. Keys use a 1-based index: the hero at position 0 goes under index 1.
		Utility.Game.sharedSB.Length = 0;
		for (int i = 0; i < heroSeqs.Length; i++)
		{
			Utility.Game.sharedSB.AppendFormat(packet_string.array_hero_seq_, i + 1);
			packet.Add(Utility.Game.sharedSB.ToString(), heroSeqs[i]);
			Utility.Game.sharedSB.Length = 0;
		}
		// Called with this packet after all fields are added and before it is posted.
		CalculateGameManager.instance.GetCalculateGame().NetEnd(this);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet);
		int _result = 0;
		json.GetField(ref _result, packet_string.result);
		// A nonzero result goes to ErrorResult, and Recv returns without calling netCallback or
		// ClearData itself.
		if (_result != 0)
		{
			ErrorResult((ErrorCode)_result);
			return;
		}
		JSONObject clear = json.GetField(packet_string.treasuredungeon);
		clear.GetField(ref IncGold, packet_string.addgold);
		clear.GetField(ref IncCrystal, packet_string.addcrystal);
		clear.GetField(ref IncKey, packet_string.addkey);
		clear.GetField(ref iPlaytime, packet_string.time);
		JSONObject levelup = clear.GetField(packet_string.levelup);
		if (levelup != null)
		{
			// Level before the update, compared below to detect a real level change.
			int level = Singleton<AccountInfo>.instance.account.Level;
			levelup.GetField(ref Singleton<AccountInfo>.instance.account.Exp, packet_string.exp);
			levelup.GetField(ref Singleton<AccountInfo>.instance.account.Level, packet_string.level);
			int _gold = 0;
			int _crystal = 0;
			int _item_key = 0;
			levelup.GetField(ref _gold, packet_string.addgold);
			levelup.GetField(ref _item_key, packet_string.addkey);
			levelup.GetField(ref _crystal, packet_string.addcrystal);
			int _value = 0;
			levelup.GetField(ref _value, packet_string.add_as_point);
			// Score points, max values and the level-up popup are handled only when the level
			// actually changed; the popup gets the rewards read from levelup.
			if (level != Singleton<AccountInfo>.instance.account.Level)
			{
				levelup.GetField(ref Singleton<AccountInfo>.instance.account.AccountScorePoint, packet_string.as_point);
				Singleton<AccountInfo>.instance.account.UpdateMaxValue();
				Popup_AccountLevelUp.instance.SetData(Singleton<AccountInfo>.instance.account.Level, _item_key, _gold, _crystal, _value);
			}
		}
		int _item = 0;
		int _first_item = 0;
		clear.GetField(ref _item, packet_string.item_type);
		JSONObject itemInfo = clear.GetField(packet_string.item_info);
		clear.GetField(ref _first_item, packet_string.first_item_type);
		JSONObject firstItemInfo = clear.GetField(packet_string.first_item_info);
		GetItem = RecvNetData.RecvItem((ResItem.eType)_item, itemInfo);
		FirstClearItem = RecvNetData.RecvItem((ResItem.eType)_first_item, firstItemInfo);
		JSONObject heroes = clear.GetField(packet_string.hero_info);
		// Hero exp and level are overwritten with the server's current values. Entries with a
		// sequence of 0 or less, and heroes the account does not hold, are skipped.
		for (int i = 0; i < heroes.Count; i++)
		{
			long _hero_uid = 0L;
			heroes[i].GetField(ref _hero_uid, packet_string.hero_seq);
			if (_hero_uid <= 0)
			{
				continue;
			}
			if (Singleton<AccountInfo>.instance.Heroes.ContainsKey(_hero_uid))
			{
				int _set_exp = 0;
				int _level = 0;
				heroes[i].GetField(ref _set_exp, packet_string.hero_now_exp);
				heroes[i].GetField(ref _level, packet_string.hero_now_level);
				HeroInfo heroInfo = Singleton<AccountInfo>.instance.Heroes[_hero_uid];
				heroInfo.exp = _set_exp;
				heroInfo.level = _level;
			}
		}
		clear.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.now_gold);
		RecvNetData.ReadCrystalInfo(clear);
		RecvNetData.ReadGameKeyInfo(clear);
		int _val = 0;
		clear.GetField(ref _val, packet_string.Lucky);
		IsLucky = _val > 0;
		int is_get_item_mail = 0;
		int is_fitem_mail = 0;
		clear.GetField(ref is_get_item_mail, packet_string.bmsg);
		// Mail indices are read only when the flag is exactly 1; otherwise they keep the 0 set in
		// Send.
		if (is_get_item_mail == 1)
		{
			clear.GetField(ref iGetItemMail, packet_string.msg_idx);
		}
		clear.GetField(ref is_fitem_mail, packet_string.bfmsg);
		if (is_fitem_mail == 1)
		{
			clear.GetField(ref iFirstItemMail, packet_string.fmsg_idx);
		}
		JSONObject myDungeons = json.GetField(packet_string.my_tdg_info);
		int val = 0;
		json.GetField(ref val, packet_string.is_newrecord);
		isNewRecord = val > 0;
		int is_clear = 0;
		IsClearData = false;
		// Scans every entry except the last, storing each dungeon's current and highest level at
		// the same index. For example, entry 0 fills index 0 using keys formatted with 1.
		for (int j = 0; j < myDungeons.Count - 1; j++)
		{
			myDungeons[j].GetField(ref is_clear, packet_string.is_dg_clear);
			if (is_clear > 0)
			{
				IsClearData = is_clear > 0;
			}
			sb.Length = 0;
			sb.AppendFormat(packet_string.array_dg_type_level_, j + 1);
			myDungeons[j].GetField(ref Singleton<AccountInfo>.instance.stage.treasureStage[j], sb.ToString());
			sb.Length = 0;
			sb.AppendFormat(packet_string.array_dg_type_max_level_, j + 1);
			myDungeons[j].GetField(ref Singleton<AccountInfo>.instance.stage.treasureClearedStage[j], sb.ToString());
		}
		sb.Length = 0;
		sb.Length = 0;
		// The final slot of treasureStage is read from entry 3 under the level key formatted with
		// 10, not with its position.
		sb.AppendFormat(packet_string.array_dg_type_level_, 10);
		myDungeons[3].GetField(ref Singleton<AccountInfo>.instance.stage.treasureStage[Singleton<AccountInfo>.instance.stage.treasureStage.Length - 1], sb.ToString());
		Singleton<AccountInfo>.instance.AddRewardables(json);
		// The callback runs before ClearData, so it can still read the result fields set above.
		if (netCallback != null)
		{
			netCallback((ErrorCode)_result);
		}
		ClearData();
	}

	public override NetWork_Base.eErrorAction HandlingError(ErrorCode _code, string Packet = null)
	{
		// This one error code triggers SendAsmInfos before the base class decides the error
		// action.
		if (_code == ErrorCode.ERROR_SHUTDOWN_Dll_Code)
		{
			Utility.Game.SendAsmInfos();
		}
		return base.HandlingError(_code, Packet);
	}
}
