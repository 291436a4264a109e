using System.Collections.Generic;

using UnityEngine;

class NetWork_StageStar_Reward : NetWork_Base
{

    public NetWork_StageStar_Reward()
    {
        packet_code = PacketCode.COMM_PROTOCOL_STAGESTAR_REWARD;
    }

    /// <summary>
    /// Adds star_count to this request's packet and queues it for sending; the reply is handled in
    /// Recv.
    /// </summary>
    public void Send(int star_count)
    {
        packet.Add(packet_string.star_count, star_count);

        Singleton<NetWorkObject>.instance.Send(this);
    }



    public override void Recv(string Packet)
    {
        JSONObject JsonData = JSONObject.Create(Packet, -2, false, false);

        int iResult = 0;
        JsonData.GetField(ref iResult, packet_string.result);

        // Any nonzero result is an error: ErrorResult handles it and the method returns before any
        // account state, callback or ClearData is touched.
        if (iResult != 0)
        {
            ErrorResult((ErrorCode)iResult);
            return;
        }
        
        int star_count = 0;
        JsonData.GetField(ref star_count, packet_string.star_count);

        // The star count is applied before the reward item is read, so the resource manager has
        // the new count even if no item follows.
        Singleton<ResourceManager>.instance.RecvStageStarReward(star_count, true);
             
        int item_type = 0;
        JsonData.GetField(ref item_type, packet_string.recvitem_type);

        JSONObject recvitem_info = JsonData.GetField(packet_string.recvitem_info);

        // RecvItem builds the reward from the type code and the item object; the null check below
        // allows for a null result, in which case no get-item popup opens.
        ItemInfo itemInfo = RecvNetData.RecvItem((ResItem.eType)item_type, recvitem_info);

        // While the random-box popup is gambling, the item is handed to it as the spin target
        // instead of opening the normal popup; the two branches never both run, since the second
        // requires isGambling to be false.
        if(Popup_DestinyRandomBox.isGambling)
        {
            Popup_DestinyRandomBox.instance.SetTargetIndex(itemInfo, eGetItemLoc.CollectStars);
        }

        if(itemInfo != null && !Popup_DestinyRandomBox.isGambling)
        {
            AccountInfo.ShowPopup_GetItem(itemInfo, null, eGetItemLoc.CollectStars, true);
        }

        RecvNetData.ReadGameKeyInfo(JsonData);
        RecvNetData.ReadBattleStoneInfo(JsonData);

        // The callback receives the result code, which is always zero here because error replies
        // returned earlier.
        if (netCallback != null)
            netCallback((ErrorCode)iResult);

        ClearData();
    }
}

internal class NetWork_Statistics_Arane : NetWork_Base
{
    public NetWork_Statistics_Arane()
    {
        packet_code = PacketCode.COMM_PROTOCOL_LOAD_STATISTICS_ARENA;
    }

    /// <summary>
    /// 확률 가챠, 조각 교환, 업그레이드 통계 내역들: type
    /// </summary>
    public void Send(int type, int arena_grade, int page)
    {
        // All three values go into the packet as given; the page number is passed straight through
        // for the server to page the results.
        packet.Add(packet_string.type, type);
        packet.Add(packet_string.arena_grade, arena_grade);
        packet.Add(packet_string.page, page);

        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
    {
        JSONObject JsonData = JSONObject.Create(Packet, -2, false, false);

        int iResult = 0;
        JsonData.GetField(ref iResult, packet_string.result);

        
        // Unlike the other statistics requests, the list and total are reset before the result
        // check, so a failed request leaves them empty with a count of zero.
        AccountInfo.instance.StatisticsItems.Clear();
        AccountInfo.instance.iTotalStatisticsItemCount = 0;

        if (iResult != 0)
        {
            ErrorResult((ErrorCode)iResult);
            return;
        }

        string strDate = string.Empty;
        JsonData.GetField(ref strDate, packet_string.make_time);

        System.DateTime dt = System.DateTime.MinValue;
        // An unparsable make_time sets the refresh time to DateTime.MinValue, so callers can
        // detect a missing time by comparing with MinValue.
        if (System.DateTime.TryParse(strDate, out dt))
            AccountInfo.instance.DTStatisticsRefreshTime = dt;
        else
            AccountInfo.instance.DTStatisticsRefreshTime = System.DateTime.MinValue;

        JSONObject statistics = JsonData.GetField(packet_string.statistics);
        if (statistics != null)
        {
            // Pairs are appended in the order the server lists them; when the statistics array is
            // absent the list stays empty.
            for (int i = 0; i < statistics.Count; i++)
            {
                int hero_group_id = 0;
                statistics[i].GetField(ref hero_group_id, packet_string.hero_group_id);

                double per = 0;
                statistics[i].GetField(ref per, packet_string.per);

                AccountInfo.instance.StatisticsItems.Add(new KeyValuePair<int, double>(hero_group_id, per));
            }
        }

        // count is the server's total across all pages, not statistics.Count; for example a page
        // of 10 entries can arrive with a count of 57.
        int count = 0;
        JsonData.GetField(ref count, packet_string.count);
        AccountInfo.instance.iTotalStatisticsItemCount = count;

        if (netCallback != null)
            netCallback((ErrorCode)iResult);
        ClearData();
    }
}

internal class NetWork_Statistics_Constellation : NetWork_Base
{
    public NetWork_Statistics_Constellation()
    {
        packet_code = PacketCode.COMM_PROTOCOL_LOAD_STATISTICS_CONSTELLATION;
    }

    public void Send(int[] hero_group_index)
    {
        // Each group index goes under a key formatted from array_constellation_ with its 1-based
        // position, so three groups give keys numbered 1, 2 and 3; an empty array sends no group
        // keys.
        for (int i = 0; i < hero_group_index.Length; i++)
        {
            // The shared NetWork_Base.sb is reset before each format; without it each key would
            // carry the text of the previous ones.
            NetWork_Base.sb.Length = 0;
            NetWork_Base.sb.AppendFormat(packet_string.array_constellation_, (i + 1));
            packet.Add(NetWork_Base.sb.ToString(), hero_group_index[i]);
        }

        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
    {
        JSONObject JsonData = JSONObject.Create(Packet, -2, false, false);

        int iResult = 0;
        JsonData.GetField(ref iResult, packet_string.result);

        if (iResult != 0)
        {
            ErrorResult((ErrorCode)iResult);
            return;
        }

        string strDate = string.Empty;
        JsonData.GetField(ref strDate, packet_string.make_time);

        System.DateTime dt = System.DateTime.MinValue;
        if (System.DateTime.TryParse(strDate, out dt))
            AccountInfo.instance.DTStatisticsRefreshTime = dt;
        else
            AccountInfo.instance.DTStatisticsRefreshTime = System.DateTime.MinValue;

        // Cleared only after a successful result, so on error the earlier list remains;
        // iTotalStatisticsItemCount is not touched by this request.
        AccountInfo.instance.StatisticsItems.Clear();

        JSONObject statistics = JsonData.GetField(packet_string.statistics);
        if (statistics != null)
        {
            for (int i = 0; i < statistics.Count; i++)
            {
                int hero_group_id = 0;
                statistics[i].GetField(ref hero_group_id, packet_string.hero_group_id);

                double per = 0;
                statistics[i].GetField(ref per, packet_string.per);

                AccountInfo.instance.StatisticsItems.Add(new KeyValuePair<int, double>(hero_group_id, per));
            }
        }

        if (netCallback != null)
            netCallback((ErrorCode)iResult);
        ClearData();
    }
}

internal class NetWork_Statistics_Wiki : NetWork_Base
{
	public NetWork_Statistics_Wiki()
    {
        packet_code = PacketCode.COMM_PROTOCOL_LOAD_STATISTICS_WIKI;
	}

    /// <summary>
    /// 확률 가챠, 조각 교환, 업그레이드 통계 내역들: type
    /// </summary>
	public void Send(int type, int hero_group_id, int equip_slot = 0)
    {
        // equip_slot defaults to 0 when the caller omits it and is sent in every case.
        packet.Add(packet_string.type, type);
        packet.Add(packet_string.hero_group_id, hero_group_id);
        packet.Add(packet_string.equip_slot, equip_slot);

        Singleton<NetWorkObject>.instance.Send(this);
	}

    public override void Recv(string Packet)
    {
        JSONObject JsonData = JSONObject.Create(Packet, -2, false, false);
        
        int iResult = 0;
        JsonData.GetField(ref iResult, packet_string.result);

        if (iResult != 0)
        {
            ErrorResult((ErrorCode)iResult);
            return;
        }

        string strDate = string.Empty;
        JsonData.GetField(ref strDate, packet_string.make_time);

        System.DateTime dt = System.DateTime.MinValue;
        if (System.DateTime.TryParse(strDate, out dt))
            AccountInfo.instance.DTStatisticsRefreshTime = dt;
        else
            AccountInfo.instance.DTStatisticsRefreshTime = System.DateTime.MinValue;

        // Only the equipment list is reset; StatisticsItems filled by the arena and constellation
        // requests is left as it was.
        AccountInfo.instance.StatisticsEquipItems.Clear();
        JSONObject statistics = JsonData.GetField(packet_string.statistics);
        if (statistics != null)
        {
            for (int i = 0; i < statistics.Count; i++)
            {
                // Entries here are keyed by their index field rather than by a hero group id.
                int index = 0;
                statistics[i].GetField(ref index, packet_string.index);

                double per = 0;
                statistics[i].GetField(ref per, packet_string.per);

                AccountInfo.instance.StatisticsEquipItems.Add(new KeyValuePair<int, double>(index, per));
            }
        }

        if (netCallback != null)
            netCallback((ErrorCode)iResult);
        ClearData();
    }
}

internal class NetWork_StoryModeEnd : NetWork_Base
{
    /// <summary>
    /// Filled by Recv for the callback to read once the reply has been applied.
    /// </summary>
    public bool IsLucky;
    public bool bBigBoss;
    public bool bPersonalRaid;
    public int IncGold;
    public int IncKey;
    public int IncCrystal;


	/// <summary>
	/// GetItem/iGetItemMail and FirstClearItem/iFirstItemMail pair each reward with its mail index;
	/// Send resets all four so a mail index stays 0 when the reply does not flag mail delivery.
	/// </summary>
	public ItemInfo GetItem;
	public int iGetItemMail;

	public ItemInfo FirstClearItem;
	public int iFirstItemMail;

	/// <summary>
	/// Computed in Send and read in Recv, so Recv's clear handling depends on Send having run on
	/// the same instance.
	/// </summary>
	bool IsCleared;

    public NetWork_StoryModeEnd()
    {
        packet_code = PacketCode.COMM_PROTOCOL_STORYMODE_END;
	}

    public void Send(int map_index, int clear_arena, int max_area, int star_count, long[] heroSeqs)
    {
		GetItem = null;
		iGetItemMail = 0;
		FirstClearItem = null;
		iFirstItemMail = 0;

		// A clear means reaching the last area: clear_arena 3 with max_area 3 counts as cleared, 2
		// of 3 does not. max_area itself is never sent.
		IsCleared = (clear_arena >= max_area);

        packet.Add(packet_string.map_index, map_index);
        packet.Add(packet_string.clear_arena, clear_arena);
        packet.Add(packet_string.star_count, star_count);

        // The shared builder is emptied before and after each key so it is left empty for its
        // other users.
        Utility.Game.sharedSB.Length = 0;
        for (int i = 0; i < heroSeqs.Length; i++)
        {
            Utility.Game.sharedSB.AppendFormat(packet_string.array_hero_seq_, (i + 1));
            packet.Add(Utility.Game.sharedSB.ToString(), heroSeqs[i]);
            Utility.Game.sharedSB.Length = 0;
        }

        // The calculate-game object is given this request before it is sent, while its packet can
        // still be added to.
        CalculateGameManager.instance.GetCalculateGame().NetEnd(this);

        Singleton<NetWorkObject>.instance.Send(this);
	}   

    public override void Recv(string Packet)
    {
        JSONObject JsonData = JSONObject.Create(Packet, -2, false, false);

        int iResult = 0;
        JsonData.GetField(ref iResult, packet_string.result);

        if (iResult != 0)
        {
            ErrorResult((ErrorCode)iResult);
            return;
        }

        // The reply must contain storymode, since it is dereferenced without a null check.
        JSONObject storymode = JsonData.GetField(packet_string.storymode);
        storymode.GetField(ref IncGold, packet_string.addgold);
        storymode.GetField(ref IncCrystal, packet_string.addcrystal);
        storymode.GetField(ref IncKey, packet_string.addkey);

        JSONObject levelup = storymode.GetField(packet_string.levelup);
        if(levelup != null)
        {
            // The old level is captured before level is overwritten so a level change can be
            // detected below.
            int iOldAccountLevel = AccountInfo.instance.account.Level;

            levelup.GetField(ref AccountInfo.instance.account.Exp, packet_string.exp);
            levelup.GetField(ref AccountInfo.instance.account.Level, packet_string.level);

            //학관 레벨 보상 아이템 수령 팝업
            int addGold = 0;
            int addCrystal = 0;
            int addKey = 0;
            levelup.GetField(ref addGold, packet_string.addgold);
            levelup.GetField(ref addKey, packet_string.addkey);
            levelup.GetField(ref addCrystal, packet_string.addcrystal);

            int addASPoint = 0;
            levelup.GetField(ref addASPoint, packet_string.add_as_point);

            // The account-score update and reward popup happen only when the level changed; old 10
            // and new 11 shows the popup with the level-up gold, key, crystal and score rewards,
            // while new exp at the same level does not.
            if (iOldAccountLevel != AccountInfo.instance.account.Level)
            {
                levelup.GetField(ref AccountInfo.instance.account.AccountScorePoint, packet_string.as_point);
                AccountInfo.instance.account.UpdateMaxValue();

                Popup_AccountLevelUp.instance.SetData(AccountInfo.instance.account.Level, addKey, addGold, addCrystal, addASPoint);
            }
        }

        //맵 및 구간 클리어에 따른 스타 지급 정보
        JSONObject stage_star = storymode.GetField(packet_string.stage_star);
        // When stage_star is absent, the map's star count and the total keep their previous
        // values.
        if (stage_star != null)
        {
            int star_count = 0;
            stage_star.GetField(ref star_count, packet_string.star_count);
            AccountInfo.instance.stage.SetStageStarCount(SceneController.MapInfo, star_count);

            int total_count = 0;
            stage_star.GetField(ref total_count, packet_string.total_count);
            AccountInfo.instance.stage.SetAllStarCount(total_count);
        }

        int iItemType = 0;
        int iFirstItemType = 0;

        storymode.GetField(ref iItemType, packet_string.item_type);
        JSONObject item_info = storymode.GetField(packet_string.item_info);

        storymode.GetField(ref iFirstItemType, packet_string.first_item_type);
        JSONObject first_item_info = storymode.GetField(packet_string.first_item_info);

        // Both rewards are built the same way, each from its own type code and info object.
        GetItem = RecvNetData.RecvItem((ResItem.eType)iItemType, item_info);
        FirstClearItem = RecvNetData.RecvItem((ResItem.eType)iFirstItemType, first_item_info);

        JSONObject hero_list = storymode.GetField(packet_string.hero_info);
        // The reply must contain hero_info, since Count is read without a null check. Entries with
        // a seq of 0 or less, or for heroes not in AccountInfo.Heroes, are skipped; known heroes
        // get exp and level overwritten, not added to.
        for (int i = 0; i < hero_list.Count; i++)
        {
            long heroseq = 0;
            hero_list[i].GetField(ref heroseq, packet_string.hero_seq);

            if (heroseq <= 0)
                continue;

            if (AccountInfo.instance.Heroes.ContainsKey(heroseq))
            {
                int exp = 0;
                int level = 0;

                hero_list[i].GetField(ref exp, packet_string.hero_now_exp);
                hero_list[i].GetField(ref level, packet_string.hero_now_level);

                HeroInfo hero = AccountInfo.instance.Heroes[heroseq];

                hero.exp = exp;
                hero.level = level;
            }
        }

        // 갱신 골드
        storymode.GetField(ref AccountInfo.instance.account.Gold, packet_string.now_gold);

        RecvNetData.ReadCrystalInfo(storymode);
        RecvNetData.ReadGameKeyInfo(storymode);

        // When the big boss appears, the chat notice, alarm and guild big-boss record all use the
        // continent of the current map.
        storymode.GetField(ref bBigBoss, packet_string.bigboss_appear);
        if (bBigBoss)
        {
            ChatManager.instance.SendSystem_BigBossFind(SceneController.MapInfo.Continent);
            AlarmManager.instance.RegisterBigBossAlarm();
            AccountInfo.instance.guild.BigBossInfo.Found(SceneController.MapInfo.Continent);
        }

        int iLucky = 0;
        storymode.GetField(ref iLucky, packet_string.Lucky);
        // Any positive Lucky value counts as lucky; zero does not.
        IsLucky = (iLucky > 0);

		int bSendItemMail = 0;
		int bSendFirstItemMail = 0;

		storymode.GetField(ref bSendItemMail, packet_string.bmsg);
		// The mail index is read only when the flag is exactly 1; otherwise it keeps the 0 set in
		// Send.
		if (bSendItemMail == 1)
			storymode.GetField(ref iGetItemMail, packet_string.msg_idx);

		storymode.GetField(ref bSendFirstItemMail, packet_string.bfmsg);
		if (bSendFirstItemMail == 1)
			storymode.GetField(ref iFirstItemMail, packet_string.fmsg_idx);
		

		// Unlock messages and tutorial checks run only for a full clear as decided in Send.
		if (IsCleared)
        {
            // CompeleteStoryStage marks the map complete and reports what it opened; each eNewOpen
            // case below queues its own message popup.
            StageInfo.eNewOpen eState = AccountInfo.instance.stage.CompeleteStoryStage(SceneController.MapInfo);
            if (eState == StageInfo.eNewOpen.Continent)
            {
                // NewOpenContinent is the continent just opened; the hard-difficulty message and
                // memorandum below use NewOpenContinent - 1, the continent before it.
                int NewOpenContinent = AccountInfo.instance.stage.GetStory_EasyContinent();
                int iTopContinentNum = 0;
                // With the map-open lock active, the limit is the lock's sub value plus one: sub
                // value 4 gives 5, so opening continent 5 shows no new-continent popup while 4
                // would. Without the lock the stage's ContinentNum is the limit.
                if (ResourceManager.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.STORYMODE_MAP_OPEN))
                    iTopContinentNum = ResourceManager.instance.GetLockSubValue(GlobalLockInfo.CONTENTS_NAME.STORYMODE_MAP_OPEN) + 1;
                else
                    iTopContinentNum = AccountInfo.instance.stage.ContinentNum;

                if (NewOpenContinent < iTopContinentNum)
                {
                    Utility.Game.sharedSB.Length = 0;
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_NewOpenContinent), NewOpenContinent, Utility.Game.GetContinentName(NewOpenContinent));
                    Singleton_AssetUI<Popup_ShowMessage>.instance.PushMessage(Localization.Get(LocKeys.OpenContinent), Utility.Game.sharedSB.ToString());
                    Utility.Game.sharedSB.Length = 0;
                }

                Utility.Game.sharedSB.Length = 0;
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_NewOpenDifficulty),
                Utility.Game.GetContinentName(NewOpenContinent - 1), Localization.Get(LocKeys.Difficulty_Hard));
                Singleton_AssetUI<Popup_ShowMessage>.instance.PushMessage(Localization.Get(LocKeys.OpenDifficulty), Utility.Game.sharedSB.ToString());
                Utility.Game.sharedSB.Length = 0;
                // 이 대륙 어려움 메모랜덤 등록 시킴
                UIMemorandum.RegisterMemorandum(NewOpenContinent - 1);
            }
            else if (eState == StageInfo.eNewOpen.Hard)
            {
                int iContinentNum = SceneController.MapInfo.Continent;

                Utility.Game.sharedSB.Length = 0;
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_NewOpenDifficulty),
                    Utility.Game.GetContinentName(iContinentNum), Localization.Get(LocKeys.Difficulty_VeryHard));
                Singleton_AssetUI<Popup_ShowMessage>.instance.PushMessage(Localization.Get(LocKeys.OpenDifficulty), Utility.Game.sharedSB.ToString());
                Utility.Game.sharedSB.Length = 0;
            }
            else if (eState == StageInfo.eNewOpen.Hell)
            {
                // The hell-difficulty message is suppressed while STORYMODE_HELL content is
                // locked.
                if( ResourceManager.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.STORYMODE_HELL) == false )
                {
                    int iContinentNum = SceneController.MapInfo.Continent;

                    Utility.Game.sharedSB.Length = 0;
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_NewOpenDifficulty),
                        Utility.Game.GetContinentName(iContinentNum), Localization.Get(LocKeys.Difficulty_Hell));
                    Singleton_AssetUI<Popup_ShowMessage>.instance.PushMessage(Localization.Get(LocKeys.OpenDifficulty), Utility.Game.sharedSB.ToString());
                    Utility.Game.sharedSB.Length = 0;
                }
            }

            // Content unlocks and end-map scenarios are checked only when a new stage or continent
            // opened, but the end-map tutorial notify below runs for every clear.
            if(eState == StageInfo.eNewOpen.NewStage || eState == StageInfo.eNewOpen.Continent)
            {
                // 컨텐츠 오픈 체크
                ResLockContents unlock_contents = ResourceManager.instance.CheckUnlockContents(SceneController.MapInfo.Index);
                if(unlock_contents.content != ResLockContents.eContents.None)
                {
                    Singleton_AssetUI<Popup_ShowMessage>.instance.PushMessage(Localization.Get(LocKeys.OpenContents), unlock_contents.GetContentsName());
                    Utility.Game.sharedSB.Length = 0;
                }

                // 튜토리얼 체크
                TutorialManager.ClearScenarioPref();
                TutorialManager.CheckScenario(ScenarioData.eEventType.EndMap, SceneController.MapInfo.Index);
            }

            // 튜토리얼용 클리어 처리
            TutorialManager.CheckTutorialNotify(ResTutorialStage.eCondition.EndMap, SceneController.MapInfo.Index);
        }

        // 개인레이드
        bPersonalRaid = false;
        // Personal raid state is reset on each reply; it becomes true only when the personalraid
        // block reports a nonzero state, and then its play info is read too.
        JSONObject personalraid = JsonData.GetField(packet_string.personalraid);
        if (personalraid != null)
        {
            int personalraid_state = RecvNetData.ReadPersonalRaid_StateInfo(personalraid);
            if (personalraid_state != 0)
            {
                RecvNetData.ReadPersonalRaid_PlayInfo(personalraid);
                bPersonalRaid = true;
            }
        }

        // Generic rewardables in the reply are applied after all storymode handling and before the
        // callback.
        AccountInfo.instance.AddRewardables(JsonData);

        if (netCallback != null)
            netCallback((ErrorCode)iResult);
        ClearData();
    }

	/// <summary>
	/// For the shutdown DLL code, assembly information is sent first; every code, including that
	/// one, then gets the base handling.
	/// </summary>
	public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
	{
		if(_code == ErrorCode.ERROR_SHUTDOWN_Dll_Code)
		{
			Utility.Game.SendAsmInfos();
		}

		return base.HandlingError(_code, Packet);
	}
	
}

internal class NetWork_StoryModeStart : NetWork_Base
{
    public NetWork_StoryModeStart()
    {
        packet_code = PacketCode.COMM_PROTOCOL_STORYMODE_START;
	}

    // 아군만 참전
    public void Send(int map_index)
    {
        // Each of the three overloads sends os type, table version and map index first.
        packet.Add(packet_string.os_type, DeviceInfo.osType);
        packet.Add(packet_string.table_version, AssetBundlePatcher.tableMD5);
        packet.Add(packet_string.map_index, map_index);

        // One hero seq per party slot, keyed 1-based in slot order; GetPartySlotUID gets true as
        // its second argument for every slot.
        int iPartySlot = AccountInfo.instance.PartyManager.party.GetSlotCount();
        long[] HeroSeqs = new long[iPartySlot];

        for (int i = 0; i < HeroSeqs.Length; i++)
            HeroSeqs[i] = AccountInfo.instance.PartyManager.party.GetPartySlotUID(i, true);

        Utility.Game.sharedSB.Length = 0;
        for (int i = 0; i < HeroSeqs.Length; i++)
        {
            Utility.Game.sharedSB.AppendFormat(packet_string.array_hero_seq_, (i + 1));
            packet.Add(Utility.Game.sharedSB.ToString(), HeroSeqs[i]);
            Utility.Game.sharedSB.Length = 0;
        }

        Singleton<NetWorkObject>.instance.Send(this);
	}

    // 친구 도우미와 함께 참전
    public void Send(int map_index, FriendInfo fInfo)
    {
        packet.Add(packet_string.os_type, DeviceInfo.osType);
        packet.Add(packet_string.table_version, AssetBundlePatcher.tableMD5);
        packet.Add(packet_string.map_index, map_index);

        // helper_type 1 marks a friend helper; the guild-member overload sends 2. The friend's
        // deck point goes into helper_check_point.
        packet.Add(packet_string.helper_type, 1);

        packet.Add(packet_string.helper_seq, fInfo.uid);
        packet.Add(packet_string.helper_db_index, fInfo.db_index);
        packet.Add(packet_string.helper_hero_seq, fInfo.heroSeq);
        packet.Add(packet_string.helper_check_point, fInfo.heroDeckPoint);

        Singleton<NetWorkObject>.instance.Send(this);
    }

    // 온라인 길드원 도우미와 함께 참전
    public void Send(int map_index, SGuildMember guildMember)
    {
        packet.Add(packet_string.os_type, DeviceInfo.osType);
        packet.Add(packet_string.table_version, AssetBundlePatcher.tableMD5);
        packet.Add(packet_string.map_index, map_index);

        packet.Add(packet_string.helper_type, 2);

        packet.Add(packet_string.helper_seq, guildMember.uid);
        packet.Add(packet_string.helper_db_index, guildMember.DbIndex);
        packet.Add(packet_string.helper_hero_seq, guildMember.heroSeq);
        // For guild members the rental cost fills the check_point slot that friends fill with
        // their deck point; HandlingError writes the server's check_point back into these same
        // fields.
        packet.Add(packet_string.helper_check_point, guildMember.heroRentalCost);

        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
    {
        JSONObject JsonData = JSONObject.Create(Packet, -2, false, false);

        int iResult = 0;
        JsonData.GetField(ref iResult, packet_string.result);

        if (iResult != 0)
        {
            // Unlike most requests here, the raw packet is passed to ErrorResult so HandlingError
            // can read helper_info from it.
            ErrorResult((ErrorCode)iResult,Packet);
            return;
        }

        RecvNetData.ReadBigBossBattleNoti(JsonData);

        // 갱신 젬
        RecvNetData.ReadGameKeyInfo(JsonData);

        JSONObject storymode = JsonData.GetField(packet_string.storymode);

        // Exactly three areas are read; area i uses the key numbered i + 1, and each area object
        // must exist since it is dereferenced directly.
        AccountInfo.instance.BattleGain.SetMaxArea(3);
        for (int i = 0; i < 3; ++i)
        {
            JSONObject area = storymode.GetField(Utility.Game.AppendForamtString(packet_string.array_area_, (i + 1).ToString()));
            BattleGainInfo.AreaInfo gain = AccountInfo.instance.BattleGain.GetAreaInfo(i);

            area.GetField(ref gain.iExp, packet_string.exp);
            area.GetField(ref gain.iGold, packet_string.gold);
            area.GetField(ref gain.iLuckyGold, packet_string.lucky_gold);
            area.GetField(ref gain.iCrystal, packet_string.crystal);
            area.GetField(ref gain.iKey, packet_string.key);
        }

        // Helper data is read only when the party has friend heroes.
        if (AccountInfo.instance.PartyManager.party.PartyFriend.Count > 0)
        {
            JSONObject helper = storymode.GetField(packet_string.helper);
            if (helper != null)
            {
                // One dictionary is shared by every helper hero, so each helper's DicItems holds
                // all helpers' items; item uids must be unique across helpers because
                // Dictionary.Add throws on a duplicate key.
                System.Collections.Generic.Dictionary<long, EquipmentInfo> DicItems = new System.Collections.Generic.Dictionary<long, EquipmentInfo>();

                for (int i = 0; i < helper.Count; i++)
                {
                    // Helper entries are matched to PartyFriend by position, so the reply's helper
                    // list must follow the party's friend order and be no longer than it.
                    FriendHeroInfo fInfo = AccountInfo.instance.PartyManager.party.PartyFriend[i];
                    if (AccountInfo.instance.DicFriends.ContainsKey(fInfo.ownerUID))
                    {
                        // The story call time is stamped on both the friend record and the
                        // guild-member record when the owner is both.
                        AccountInfo.instance.DicFriends[fInfo.ownerUID].CallTime_Story = AccountInfo.ServerTime;
                    }

                    if (AccountInfo.instance.guild.uid > 0 && AccountInfo.instance.guild.members.ContainsKey(fInfo.ownerUID))
                    {
                        AccountInfo.instance.guild.members[fInfo.ownerUID].CallTime_Story = AccountInfo.ServerTime;
                    }

                    var heroInfo = RecvNetData.ReadHeroData(helper[i].GetField(packet_string.HeroInfo));
                    fInfo.hInfo = heroInfo;
                    heroInfo.DicItems = DicItems;

                    JSONObject helperItem = helper[i].GetField(packet_string.ItemInfo);
                    // When ItemInfo is a JSON null, no items are added for that helper, though its
                    // hero still points at the shared dictionary.
                    if (!helperItem.IsNull)
                    {
                        for (int j = 0; j < helperItem.Count; j++)
                        {
                            var itemInfo = RecvNetData.ReadItemData(helperItem[j]);
                            DicItems.Add(itemInfo.uid, itemInfo);
                        }
                    }
                }
            }
        }

        // Saved only after a successful start, so a failed start leaves the last continent and
        // difficulty unchanged.
        AccountInfo.instance.stage.SaveLastDifficultyOfStoryContinent();
        AccountInfo.instance.stage.SaveLastContinent();

        // 튜토리얼용 클리어 처리
        TutorialManager.CheckTutorialNotify(ResTutorialStage.eCondition.StartMap, SceneController.MapInfo.Index);
        TutorialManager.CheckScenario(ScenarioData.eEventType.StartMap, SceneController.MapInfo.Index);

        if (netCallback != null)
            netCallback((ErrorCode)iResult);
        ClearData();
    }

    public override NetWork_Base.eErrorAction HandlingError(ErrorCode _code, string Packet = null)
    {
        // For the rental-price and leader-hero mismatch codes, the cached helper hero, grade,
        // level, cost, index and deathknight floor are overwritten with the server's current
        // values before base handling, so the next attempt sends matching data.
        if (_code == ErrorCode.ERROR_Not_Same_Rental_Price ||
            _code == ErrorCode.ERROR_Not_Same_Leader_hero)
        {
            JSONObject JsonData = JSONObject.Create(Packet, -2, false, false);

            JSONObject helper = JsonData.GetField(packet_string.helper_info);
            if (helper != null)
            {
                for (int i = 0; i < helper.Count; i++)
                {
                    long uid = 0;
                    helper[i].GetField(ref uid, packet_string.user_seq);

                    FriendInfo fInfo = null;
                    SGuildMember gInfo = null;

                    // A uid can match both a friend and a guild member; each matching record is
                    // updated on its own.
                    if (AccountInfo.instance.DicFriends.ContainsKey(uid))
                    {
                        fInfo = AccountInfo.instance.DicFriends[uid];
                    }

                    if (AccountInfo.instance.guild.uid > 0 && AccountInfo.instance.guild.members.ContainsKey(uid))
                    {
                        gInfo = AccountInfo.instance.guild.members[uid];
                    }

                    if (fInfo != null)
                    {
                        helper[i].GetField(ref fInfo.heroSeq, packet_string.hero_seq);
                        helper[i].GetField(ref fInfo.heroGrade, packet_string.grade);
                        helper[i].GetField(ref fInfo.heroLevel, packet_string.level);
                        helper[i].GetField(ref fInfo.heroDeckPoint, packet_string.check_point);

                        helper[i].GetField(ref fInfo.heroIndex, packet_string.hero_index);
                        helper[i].GetField(ref fInfo.heroDeathKnightLevel, packet_string.deathknight_floor);
                    }

                    if(gInfo != null)
                    {
                        helper[i].GetField(ref gInfo.heroSeq, packet_string.hero_seq);
                        helper[i].GetField(ref gInfo.heroGrade, packet_string.grade);
                        helper[i].GetField(ref gInfo.heroLevel, packet_string.level);
                        helper[i].GetField(ref gInfo.heroRentalCost, packet_string.check_point);

                        helper[i].GetField(ref gInfo.heroIndex, packet_string.hero_index);
                        helper[i].GetField(ref gInfo.heroDeathKnightLevel, packet_string.deathknight_floor);
                    }
                }
            }
        }
        return base.HandlingError(_code, Packet);
    }
}

class NetWork_SummonPoint : NetWork_Base
{
    public NetWork_SummonPoint()
    {
        packet_code = PacketCode.COMM_PROTOCOL_SUMMON_POINT;
	}

    public void Send(int grage)
    {
        packet.Add(packet_string.grade, grage);
        
        Singleton<NetWorkObject>.instance.Send(this);
	}
    
    public override void Recv(string Packet)
    {
        JSONObject JsonData = JSONObject.Create(Packet, -2, false, false);

        int iResult = 0;
        JsonData.GetField(ref iResult, packet_string.result);

        if (iResult != 0)
        {
            ErrorResult((ErrorCode)iResult);
            return;
        }

        // SummonHeros is created on first use and cleared on later successes, so it holds only the
        // latest summon; on error it keeps the previous results.
        if (NetDataManager.SummonHeros == null)
            NetDataManager.SummonHeros = new List<HeroInfo>();
        else
            NetDataManager.SummonHeros.Clear();

        // The reply's summon_point is the new balance and overwrites the account value rather than
        // being subtracted.
        JsonData.GetField(ref AccountInfo.instance.account.SummonPoint, packet_string.summon_point);

        JSONObject recvitem = JsonData.GetField(packet_string.recvitem);
        for (int i = 0; i < recvitem.Count; i++)
        {
            // Each hero is read, its pictorial awakening updated, then added to Heroes by uid; Add
            // throws if the uid already exists, so each summoned hero needs a new uid.
            HeroInfo hero = RecvNetData.ReadHeroData(recvitem[i]);

            // 소환한 영웅 도감 각성 갱신
            AccountInfo.instance.Pictorial.SetAwaken(hero);

            // 특성 검색 데이터 갱신
            AccountInfo.instance.Heroes.Add(hero.uid, hero);
            
            NetDataManager.SummonHeros.Add(hero);
        }

        AccountInfo.instance.AddRewardables(JsonData);

        if (netCallback != null)
            netCallback((ErrorCode)iResult);

        ClearData();
    }
}

class NetWork_SummonSoulStone : NetWork_Base
{
    public HeroInfo SummonHero;

    public NetWork_SummonSoulStone()
    {
        packet_code = PacketCode.COMM_PROTOCOL_SUMMON_SOULSTONE;
    }

    public void Send(int hero_group_id)
    {
        packet.Add(packet_string.hero_group_id, hero_group_id);

        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
    {
        JSONObject JsonData = JSONObject.Create(Packet, -2, false, false);

        int iResult = 0;
        JsonData.GetField(ref iResult, packet_string.result);

        if (iResult != 0)
        {
            ErrorResult((ErrorCode)iResult);
            return;
        }

        int iHeroGroup = 0;
        JsonData.GetField(ref iHeroGroup, packet_string.hero_group_id);

        // after_soul_stone is the remaining count, set through ChangeSoulStoneCount rather than
        // subtracted locally; 120 stones before and a reply of 20 leaves 20.
        int after_soul_stone = 0;
        JsonData.GetField(ref after_soul_stone, packet_string.after_soul_stone);

        AccountInfo.instance.ChangeSoulStoneCount(iHeroGroup, after_soul_stone);

        // 갱신되는 골드 정보
        JsonData.GetField(ref AccountInfo.instance.account.Gold, packet_string.after_gold);

        // 소환된 영웅 정보
        JSONObject recvitem = JsonData.GetField(packet_string.new_hero);
        HeroInfo NewHero = RecvNetData.ReadHeroData(recvitem);

        // SummonHero is overwritten on each successful reply and keeps the previous hero when a
        // request fails.
        SummonHero = NewHero;

        // 소환한 영웅 도감 각성 갱신
        AccountInfo.instance.Pictorial.SetAwaken(NewHero);

        // 특성 검색 데이터 갱신
        AccountInfo.instance.Heroes.Add(NewHero.uid, NewHero);
        
        AccountInfo.instance.AddRewardables(JsonData);

        if (netCallback != null)
            netCallback((ErrorCode)iResult);

        ClearData();
    }
}
