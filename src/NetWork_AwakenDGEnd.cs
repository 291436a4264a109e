/*
 * Reports the end of an awaken dungeon run and applies the reward reply to account state. Send
 * resets the reward fields, adds the map, clear flag and hero sequences, and passes the request to
 * the current calculate game's NetEnd before sending it. On success, Recv clears BattleGain and
 * fills the public fields for the callback: currency gains, reward items, mail indexes and the
 * lucky flag. It also updates account level, hero exp and level, gold, crystal and key totals,
 * clear counts and rewardables. HandlingError shows a return-to-lobby popup for the weekly sync
 * error instead of the default handling.
 */
using UnityEngine;
using System;

internal class NetWork_AwakenDGEnd : NetWork_Base
{
	/// <summary>
	/// Outputs of Recv for the callback to read. The item and mail fields are reset at each Send.
	/// </summary>
	public bool IsLucky = false;
	public int IncGold = 0;
	public int IncKey = 0;
	public int IncCrystal = 0;
	public ItemInfo GetItem = null;
	public int iGetItemMail = 0;
	public ItemInfo FirstClearItem = null;
	public int iFirstItemMail = 0;

	public NetWork_AwakenDGEnd() : base() 
	{
		packet_code = PacketCode.COMM_PROTOCOL_AWAKENDUNGEON_END;
	}

	public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
	{
		//각성던전 주간동기화 오류
		if (_code == ErrorCode.ERROR_Not_AwakenDungeon_Week)
		{
			// Whatever the confirm result, the popup returns to the lobby.
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, PopupResult_ReturnLobby, null, GetNetErrorMessage(_code));
			// Returning None here skips base handling for this code.
			return eErrorAction.None;
		}

	    if (_code == ErrorCode.ERROR_SHUTDOWN_Dll_Code)
	    {
	        // Assembly info is sent first, and then base handling runs as usual.
	        Utility.Game.SendAsmInfos();
	    }

		return base.HandlingError(_code, Packet);
	}

	private void PopupResult_ReturnLobby(bool bResult)
	{
		GameController.gc.ReturnLobby();
	}

	public void Send(int map_index, int clear_arena, long[] heroSeqs)
	{
		// Without this reset, a run with no item or mail in its reply would still show the values
		// from the previous run.
		GetItem = FirstClearItem = null;	// 준비
		iGetItemMail = iFirstItemMail = 0;	// 준비

		packet.Add(NetWork_Base.packet_string.map_index, map_index);
		packet.Add(NetWork_Base.packet_string.clear_arena, clear_arena);

		Utility.Game.sharedSB.Length = 0;
		for (int i = 0; i < heroSeqs.Length; i++)
		{
			Utility.Game.sharedSB.AppendFormat(NetWork_Base.packet_string.array_hero_seq_, (i + 1));
			packet.Add(Utility.Game.sharedSB.ToString(), heroSeqs[i]);
			Utility.Game.sharedSB.Length = 0;
		}

		// Runs after the fields above and before Send, so any change NetEnd makes to this request
		// goes out in the same packet.
		CalculateGameManager.instance.GetCalculateGame().NetEnd(this);

		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{		
		JSONObject jso = JSONObject.Create(Packet, -2, false, false);
		int iResult = 0;
		jso.GetField(ref iResult, NetWork_Base.packet_string.result);

		if (iResult != 0)
		{
			if (iResult == (int)ErrorCode.ERROR_Raid_Check_Time)
			{
                // Only this error rolls back hero info, before the generic error handling runs.
                Singleton<AccountInfo>.instance.BattleGain.RollbackHeroInfo();
			}
			ErrorResult((ErrorCode)iResult);
			return;
		}

		// Battle gains are cleared only on success, before the reply's rewards are applied.
		Singleton<AccountInfo>.instance.BattleGain.ClearAll();

		JSONObject clear = jso.GetField(packet_string.awakenmode);
		clear.GetField(ref IncGold, packet_string.addgold);
		clear.GetField(ref IncCrystal, packet_string.addcrystal);
		clear.GetField(ref IncKey, packet_string.addkey);

		JSONObject accountAdd = clear.GetField(packet_string.levelup);
		if (accountAdd != null)
		{
			// The old level decides whether a level-up happened. Going from 10 to 11 reads
			// as_point and opens the level-up popup; an unchanged level updates only exp and
			// level.
			int tmp_level = Singleton<AccountInfo>.instance.account.Level;
			accountAdd.GetField(ref Singleton<AccountInfo>.instance.account.Exp, packet_string.exp);
			accountAdd.GetField(ref Singleton<AccountInfo>.instance.account.Level, packet_string.level);
			int gold = 0;
			int crystal = 0;
			int key = 0;
			accountAdd.GetField(ref gold, packet_string.addgold);
			accountAdd.GetField(ref key, packet_string.addkey);
			accountAdd.GetField(ref crystal, packet_string.addcrystal);
			
			int iAddASPoint = 0;
			accountAdd.GetField(ref iAddASPoint , packet_string.add_as_point);

			if (tmp_level != Singleton<AccountInfo>.instance.account.Level)
			{
				accountAdd.GetField(ref Singleton<AccountInfo>.instance.account.AccountScorePoint, packet_string.as_point);
				Singleton<AccountInfo>.instance.account.UpdateMaxValue();
				Popup_AccountLevelUp.instance.SetData(Singleton<AccountInfo>.instance.account.Level, key, gold, crystal, iAddASPoint);
			}
		}
		
		int iItemType = 0;
		int iFirstItemType = 0;
		clear.GetField(ref iItemType, packet_string.item_type);
		JSONObject itemInfo = clear.GetField(packet_string.item_info);
		clear.GetField(ref iFirstItemType, packet_string.first_item_type);
		JSONObject firstItemInfo = clear.GetField(packet_string.first_item_info);
		
		// Item type and info are read separately and combined by RecvItem, once for the normal
		// drop and once for the first-clear reward.
		GetItem = RecvNetData.RecvItem((ResItem.eType)iItemType, itemInfo);
		FirstClearItem = RecvNetData.RecvItem((ResItem.eType)iFirstItemType, firstItemInfo);

		JSONObject heroInfo = clear.GetField(packet_string.hero_info);
		for (int i = 0; i < heroInfo.Count; i++)
		{
			long hero_seq = 0;

			heroInfo[i].GetField(ref hero_seq, packet_string.hero_seq);

			// Entries with a non-positive sequence are skipped, as are heroes the account does not
			// hold.
			if (hero_seq <= 0)
			{
				continue;
			}

			if (Singleton<AccountInfo>.instance.Heroes.ContainsKey(hero_seq))
			{
				int exp = 0;
				int level = 0;
				heroInfo[i].GetField(ref exp, packet_string.hero_now_exp);
				heroInfo[i].GetField(ref level, packet_string.hero_now_level);

				HeroInfo info = Singleton<AccountInfo>.instance.Heroes[hero_seq];

				info.exp = exp;
				info.level = level;
			}
		}

		// now_gold is the new total and overwrites account gold; IncGold only holds the gain.
		clear.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.now_gold);

		RecvNetData.ReadCrystalInfo(clear);
		RecvNetData.ReadGameKeyInfo(clear);

		JSONObject rspClearInfo = jso.GetField(packet_string.clear_info);
		if (rspClearInfo != null)
		{
			DateTime dt = DateTime.MinValue;

			// 결과 정보
			rspClearInfo.GetField(ref Singleton<AccountInfo>.instance.account.constellationEnterCount, packet_string.clear_count);
			rspClearInfo.GetField(ref Singleton<AccountInfo>.instance.account.constellationResetCount, packet_string.reset_count);

			string buffer = string.Empty;
			rspClearInfo.GetField(ref buffer, packet_string.start_time);
			// A start_time that cannot be parsed becomes DateTime.MinValue, which makes the day
			// difference below large and resets the counts.
			if (!DateTime.TryParse(buffer, out dt))
			{
				dt = DateTime.MinValue;
			}

			// 진행 시간이 달라졌다면 초기화.
			TimeSpan ts = AccountInfo.ServerTime.Subtract(dt);
			// TimeSpan.Days counts whole days toward zero: a 23-hour gap keeps the counts, a
			// 30-hour gap gives 1 and resets them, and a start more than a day in the future gives
			// a negative value that also resets them.
			if ((ts.Days) != 0)
			{
				Singleton<AccountInfo>.instance.account.constellationEnterCount = Singleton<AccountInfo>.instance.account.constellationResetCount = 0;
			}
		}
		
		bool boss_appear = false;
		clear.GetField(ref boss_appear, packet_string.bigboss_appear);
		
		int iLucky = 0;
		clear.GetField(ref iLucky, packet_string.Lucky);
		// Any positive Lucky value counts as lucky.
		IsLucky = (iLucky > 0);
		
		int bmsg = 0;
		int bfmsg = 0;
		clear.GetField(ref bmsg, packet_string.bmsg);

		// Mail indexes are read only when their flag is exactly 1; otherwise they stay at the 0
		// set by Send.
		if (bmsg == 1)
		{
			clear.GetField(ref iGetItemMail, packet_string.msg_idx);
		}

		clear.GetField(ref bfmsg, packet_string.bfmsg);
		if (bfmsg == 1)
		{
			clear.GetField(ref iFirstItemMail, packet_string.fmsg_idx);
		}

		// Further rewardables are read from the whole reply, not only from the awakenmode block.
		Singleton<AccountInfo>.instance.AddRewardables(jso);

		if (netCallback != null)
			netCallback((ErrorCode)iResult);

		// ClearData runs after the callback, so the callback still sees this request's state.
		ClearData();		
	}
}
