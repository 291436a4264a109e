/*
 * Reports the end of a hero-dungeon run and applies its rewards. Send resets the item and mail
 * results and adds the map, clear_arena and numbered hero seqs. It then hands the packet to the
 * current calculate game's NetEnd and sends it. On success, Recv clears BattleGain and reads
 * everything from the heromode object: level-up rewards, two reward items, hero exp and levels,
 * gold, crystals, keys, the lucky flag and mail indices. The results are left in public fields for
 * the callback. If the dungeon is closed, HandlingError opens a popup that returns to the lobby.
 */
using UnityEngine;
using System.Collections.Generic;

using StringPacketList	= System.Collections.Generic.Dictionary<int, string>;
using StringPacketArray = System.Collections.Generic.List< System.Collections.Generic.Dictionary<int, string> >;

using ItemPocket		= System.Collections.Generic.Dictionary<long, EquipmentInfo>;	// Equipment.uid가 Key 값
using SetRewards		= System.Collections.Generic.Dictionary<ETypeRewards, System.Collections.Generic.List<ItemInfo>>;
using HeroPocket		= System.Collections.Generic.Dictionary<long, HeroInfo>;	// HeroInfo.uid 가 Key 값


internal class NetWork_HeroDGEnd : NetWork_Base
{
	// 영웅던전
    public bool IsLucky = false;
    /// <summary>
    /// IncGold, IncKey and IncCrystal are overwritten from heromode's add fields on each success.
    /// Send does not reset them.
    /// </summary>
    public int IncGold = 0;
    public int IncKey = 0;
	public int IncCrystal = 0;
    public ItemInfo GetItem;
	/// <summary>
	/// This stays 0 unless heromode's bmsg equals 1, in which case it holds msg_idx. iFirstItemMail
	/// follows bfmsg and fmsg_idx the same way.
	/// </summary>
	public int iGetItemMail = 0;
	public ItemInfo FirstClearItem;
	public int iFirstItemMail = 0;

	
	// =========================================================================
	// Init/Close
	// =========================================================================
	public NetWork_HeroDGEnd() { packet_code = PacketCode.COMM_PROTOCOL_HERODUNGEON_END; }



	// =========================================================================
	// Error Function
	// =========================================================================
	
	// 에러가 나면 Action을 중단.
	// 실행하는 쪽에서 판단에 따라 None으로 할지를 결정.
	public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
	{
		// Returning None skips base handling entirely. The popup's confirm callback then sends the
		// player back to the lobby.
		if (_code == ErrorCode.ERROR_Not_HeroDG_Open)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
				MessageBoxType.MBT_Confirm,
				PopupResult_ReturnLobby,
				null,
				GetNetErrorMessage(_code),
				null, null, false);

			return eErrorAction.None;
		}

		// The shutdown code also sends assembly info first, then continues to base handling.
		if (_code == ErrorCode.ERROR_SHUTDOWN_Dll_Code)
		{
			Utility.Game.SendAsmInfos();
		}

		return base.HandlingError(_code, Packet);
	}

	private void PopupResult_ReturnLobby(bool bResult)
	{
		GameController.gc.ReturnLobby();
	}



	// =========================================================================
	// Packet/Response
	// =========================================================================
    
    public void Send(int map_index,int clear_arena, long[] heroSeqs)
    {
        // These results are cleared before sending, so a failed or partial reply cannot leave a
        // previous run's item or mail index behind.
        GetItem = null;
        iGetItemMail = 0;
        FirstClearItem = null;
        iFirstItemMail = 0;
	
        packet.Add(packet_string.map_index, map_index);
        packet.Add(packet_string.clear_arena, clear_arena);

        Utility.Game.sharedSB.Length = 0;
        for (int j = 0; j < heroSeqs.Length; j++)
        {
            Utility.Game.sharedSB.AppendFormat(packet_string.array_hero_seq_, j + 1);
            packet.Add(Utility.Game.sharedSB.ToString(), heroSeqs[j]);
            Utility.Game.sharedSB.Length = 0;
        }

        // NetEnd receives this packet object after the hero seqs are added and before it is sent.
        CalculateGameManager.instance.GetCalculateGame().NetEnd(this);

        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
	{
		JSONObject recv_json = JSONObject.Create(Packet);

		int result = 0;
		recv_json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			if (result == 48) //검증 실패시 롤백 처리.
			{
				Singleton<AccountInfo>.instance.BattleGain.RollbackHeroInfo();
			}

			ErrorResult((ErrorCode)result);
			return;
		}
        
        // BattleGain is cleared only on success. The code-48 failure path calls RollbackHeroInfo
        // instead.
        Singleton<AccountInfo>.instance.BattleGain.ClearAll();

        JSONObject jsonHeroMode = recv_json.GetField(packet_string.heromode);
        
        jsonHeroMode.GetField(ref IncGold, packet_string.addgold);
        jsonHeroMode.GetField(ref IncCrystal, packet_string.addcrystal);
        jsonHeroMode.GetField(ref IncKey, packet_string.addkey);

		// 레벨업이 됐으면 그만큼 보상을 받는다. 
		JSONObject joLevelUp = jsonHeroMode.GetField(packet_string.levelup);
		if (joLevelUp != null)
		{
			// The old level is captured so the level-up popup appears only when the level actually
			// changed. Exp is updated either way.
			int nOldLv = Singleton<AccountInfo>.instance.account.Level;

			joLevelUp.GetField(ref Singleton<AccountInfo>.instance.account.Exp, packet_string.exp);
			joLevelUp.GetField(ref Singleton<AccountInfo>.instance.account.Level, packet_string.level);

			int reward_gold = 0;
			int reward_key = 0;
			int reward_crystal = 0;
			joLevelUp.GetField(ref reward_gold, packet_string.addgold);
			joLevelUp.GetField(ref reward_key, packet_string.addkey);
			joLevelUp.GetField(ref reward_crystal, packet_string.addcrystal);
			
			// # CCF - PointOfAccountLv
			int nPoint = 0;
			joLevelUp.GetField(ref nPoint, packet_string.add_as_point);

			if (nOldLv != Singleton<AccountInfo>.instance.account.Level)
			{
				joLevelUp.GetField(ref Singleton<AccountInfo>.instance.account.AccountScorePoint, packet_string.as_point); // 총 포인트
				Singleton<AccountInfo>.instance.account.UpdateMaxValue();	// CCF 「UpdateMaxValue」 동기화 체크
				Popup_AccountLevelUp.instance.SetData(Singleton<AccountInfo>.instance.account.Level, reward_key, reward_gold, reward_crystal, nPoint);
			}
		}

		int item_type = 0;
		int item_type2 = 0;
		jsonHeroMode.GetField(ref item_type, packet_string.item_type);
		JSONObject jsonItemInfo = jsonHeroMode.GetField(packet_string.item_info);

		jsonHeroMode.GetField(ref item_type2, packet_string.first_item_type);
		JSONObject jsonItemInfo2 = jsonHeroMode.GetField(packet_string.first_item_info);

		// Each item is decoded from its own type and info pair: item_type with item_info for
		// GetItem, and first_item_type with first_item_info for FirstClearItem.
		GetItem = RecvNetData.RecvItem((ResItem.eType)item_type, jsonItemInfo);
		FirstClearItem = RecvNetData.RecvItem((ResItem.eType)item_type2, jsonItemInfo2);

		JSONObject jsonHeroInfo = jsonHeroMode.GetField(packet_string.hero_info);
		for (int i = 0; i < jsonHeroInfo.Count; i++)
		{
			long seq = 0;
			jsonHeroInfo[i].GetField(ref seq, packet_string.hero_seq);
			// Entries with seq 0 or below, and heroes not in Heroes, are skipped. Exp and level
			// are absolute values, not gains.
			if (seq <= 0) continue;

			if (Singleton<AccountInfo>.instance.Heroes.ContainsKey(seq))
			{
                int set_exp = 0;
                int set_level = 0;
				jsonHeroInfo[i].GetField(ref set_exp, packet_string.hero_now_exp);
				jsonHeroInfo[i].GetField(ref set_level, packet_string.hero_now_level);

                HeroInfo heroInfo = Singleton<AccountInfo>.instance.Heroes[seq];
				heroInfo.exp = set_exp;
				heroInfo.level = set_level;
				
			}
		}



		// now_gold replaces the gold total, while IncGold above holds only the increase.
		jsonHeroMode.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.now_gold);
		RecvNetData.ReadCrystalInfo(jsonHeroMode);
		RecvNetData.ReadGameKeyInfo(jsonHeroMode); 


		bool bBigAppear = false;
		jsonHeroMode.GetField(ref bBigAppear, packet_string.bigboss_appear);

		int Lucky = 0;
		jsonHeroMode.GetField(ref Lucky, packet_string.Lucky);
		// Any positive Lucky value counts as lucky. For example, 2 gives true and 0 gives false.
		IsLucky = (Lucky > 0);
		
		int bmsg = 0;
		int bfmsg = 0;

		jsonHeroMode.GetField(ref bmsg, packet_string.bmsg);
		if (bmsg == 1)
			jsonHeroMode.GetField(ref iGetItemMail, packet_string.msg_idx);

		jsonHeroMode.GetField(ref bfmsg, packet_string.bfmsg);
		if (bfmsg == 1)
			jsonHeroMode.GetField(ref iFirstItemMail, packet_string.fmsg_idx);

		Singleton<AccountInfo>.instance.AddRewardables(recv_json);




        if (netCallback != null)
            netCallback((ErrorCode)result);
        
		ClearData();
    }

}
