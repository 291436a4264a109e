/*
 * Logs a chosen character into a world and loads the whole account state from the server's reply.
 * Send empties the shared AccountInfo singleton, records the chosen user sequence and DB index on
 * NetWorkObject, fills the packet with world, device, platform and market fields, and hands itself
 * to NetWorkObject. Recv receives the reply text. On a nonzero result it stops at ErrorResult.
 * Otherwise it copies account, inventory, guild, shop, Kabbalah, stage, banner, raid, guild war
 * and cup data into singletons and static fields, marks the account valid, invokes netCallback and
 * ends with ClearData.
 */
using UnityEngine;
using System;

/// <summary>
/// 캐릭터 선택 및 접속
/// </summary>
class NetWork_SelectWorld : NetWork_Base
{
	/// <summary>
	/// Tags this request with the world-select protocol code kept in the base class's packet_code.
	/// </summary>
	public NetWork_SelectWorld()
	{
		packet_code = PacketCode.COMM_PROTOCOL_SELECT_WORLD;
	}

	/// <summary>
	/// Only the duplicate-nickname error is intercepted, returning eErrorAction.None; every other
	/// code goes to NetWork_Base's handling.
	/// </summary>
	public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
	{
		if(_code == ErrorCode.ERROR_Already_exists_Nickname)
		{
			return eErrorAction.None;
		}

		return base.HandlingError(_code, Packet);
	}

	public void Send(NetWork_AuthCheck.SServer server, string nickname, long auth_seq)
	{
        // Account data from any earlier session is dropped before the request goes out; Recv
        // refills the singleton from the reply.
        Singleton<AccountInfo>.instance.Clear();

        this.packet.Add(packet_string.world_num, server.WorldIndex);
        this.packet.Add(packet_string.nickname, nickname);
        this.packet.Add(packet_string.auth_seq, auth_seq);
        this.packet.Add(packet_string.select_user_seq, server.UserSeq);
        // The user sequence and DB index are recorded on NetWorkObject as soon as the request is
        // built; Recv later overwrites both with the values the server returns.
        Singleton<NetWorkObject>.instance.m_UserSeq = server.UserSeq;
		this.packet.Add(packet_string.select_db_index, server.DBIndex);
		NetWorkObject.instance.m_db_index = server.DBIndex;
        this.packet.Add(packet_string.lang_type, (int)Utility.Game.LanguageConfig);
        this.packet.Add(packet_string.os_type, DeviceInfo.osType);
        // The push token is sent only when it is non-empty, so devices without one omit the field.
        if (!string.IsNullOrEmpty(DeviceInfo.PushToken))
        {
            this.packet.Add(packet_string.push_token, DeviceInfo.PushToken);
        }
        // The platform user id is added only for KAKAO-linked accounts, read from the KakaoHandler
        // singleton's user info.
        if (AuthLinkInfo.GetLinkType() == AuthLinkInfo.EType.KAKAO)
        {
            packet.Add(packet_string.platform_seq, Singleton<KakaoHandler>.instance.userInfo.serviceUserId);
        }

        this.packet.Add(packet_string.ad_id, DeviceInfo.advertisingID);
        this.packet.Add(packet_string.device_id, DeviceInfo.DeviceName);
        this.packet.Add(packet_string.device_unique_id, DeviceInfo.DeviceID);

        // The current billing market is sent as its enum's integer value.
        this.packet.Add(packet_string.market_type, (int)NetWork_BillingStart.current_market);
		NetWorkObject.instance.Send(this);
	}

	public override void Recv(string Packet)
    {
        JSONObject jsonRecv = JSONObject.Create(Packet);

		int result = 0;
		jsonRecv.GetField(ref result, packet_string.result);
		// A nonzero result goes to ErrorResult and returns before any account state is touched, so
		// the callback and ClearData at the end are not reached on this path.
		if(result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		int db_index = 0;
		// The reply's DB index replaces the one stored by Send.
		jsonRecv.GetField(ref db_index, packet_string.db_index);
		NetWorkObject.instance.m_db_index = db_index;

        // UserData holds the nested account sections read below (AccountInfo, AccountInvenInfo,
        // guild, awaken stones, buffs and more), while several later sections come from the
        // top-level reply instead. UserData and its AccountInfo are dereferenced without a null
        // check, so the reply must contain both.
        JSONObject jUserData = jsonRecv.GetField(packet_string.UserData);

        JSONObject jInfo = jUserData.GetField(packet_string.AccountInfo);
        jInfo.GetField(ref Singleton<AccountInfo>.instance.WorldIndex, packet_string.world_index);
        jInfo.GetField(ref Singleton<AccountInfo>.instance.LoginToken, packet_string.login_token);

		long user_seq = 0;
		jInfo.GetField(ref user_seq, packet_string.user_seq);
		NetWorkObject.instance.m_UserSeq = user_seq;

		string nickname = string.Empty;
		jInfo.GetField(ref nickname, packet_string.nickname);
        Singleton<AccountInfo>.instance.account.Nickname = nickname;
		jInfo.GetField(ref Singleton<AccountInfo>.instance.account.Level, packet_string.level);
		jInfo.GetField(ref Singleton<AccountInfo>.instance.account.Exp, packet_string.exp);
		jInfo.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.gold);
		jInfo.GetField(ref Singleton<AccountInfo>.instance.account.ExpPotion, packet_string.exp_potion);
        // Crystal fields are read by a shared helper from the same AccountInfo object.
        RecvNetData.ReadCrystalInfo(jInfo);

		jInfo.GetField(ref Singleton<AccountInfo>.instance.account.Heart, packet_string.heart);
		jInfo.GetField(ref Singleton<AccountInfo>.instance.account.Arenapoint, packet_string.arena_point);
		jInfo.GetField(ref Singleton<AccountInfo>.instance.account.Raidpoint, packet_string.raid_point);
		jInfo.GetField(ref Singleton<AccountInfo>.instance.account.Checkpoint, packet_string.check_point);
		jInfo.GetField(ref Singleton<AccountInfo>.instance.account.Clearticket, packet_string.clear_ticket);
        jInfo.GetField(ref Singleton<AccountInfo>.instance.account.HeroDungeonTicket, packet_string.hero_dg_enter);

        int unsealItemCount = 0;
        jInfo.GetField(ref unsealItemCount, packet_string.unseal_item);
        Singleton<AccountInfo>.instance.account.EquipmentUnsealCount = unsealItemCount;

        jInfo.GetField(ref Singleton<AccountInfo>.instance.account.ArcanumCount, packet_string.arcanum);
        jInfo.GetField(ref Singleton<AccountInfo>.instance.account.LowEssenceCount, packet_string.low_essence);
        jInfo.GetField(ref Singleton<AccountInfo>.instance.account.MiddleEssenceCount, packet_string.middle_essence);
        jInfo.GetField(ref Singleton<AccountInfo>.instance.account.HighEssenceCount, packet_string.high_essence);
        // Essence conversion: how many of a grade make one of the next, and the gold each conversion costs.
        jsonRecv.GetField(ref NetDataManager.iL2MEssenceCount, packet_string.l2m_essence_count);
        jsonRecv.GetField(ref NetDataManager.iL2MEssenceCost, packet_string.l2m_essence_cost);
        jsonRecv.GetField(ref NetDataManager.iM2HEssenceCount, packet_string.m2h_essence_count);
        jsonRecv.GetField(ref NetDataManager.iM2HEssenceCost, packet_string.m2h_essence_cost);

        RecvNetData.ReadBattleStoneInfo(jInfo);

        //DestinyPoint
        JSONObject jDestinyPoint = jInfo.GetField(packet_string.destiny);
        // The destiny block and its dice block are also used without null checks. Each dice kind's
        // count goes to the DiceCount slot given by the eDice value cast to int.
        JSONObject jDice = jDestinyPoint.GetField(packet_string.dice_info);
        jDice.GetField(ref Singleton<AccountInfo>.instance.account.DiceCount[(int)AccountInfo.eDice.Colorless], packet_string.normal_dice);
        jDice.GetField(ref Singleton<AccountInfo>.instance.account.DiceCount[(int)AccountInfo.eDice.Odd], packet_string.odd_dice);
        jDice.GetField(ref Singleton<AccountInfo>.instance.account.DiceCount[(int)AccountInfo.eDice.Even], packet_string.even_dice);
        string strDiceRefreshTime = string.Empty;
        jDice.GetField(ref strDiceRefreshTime, packet_string.refresh_time);
        // An empty or unparsable refresh time becomes DateTime.MaxValue rather than a default
        // date.
        if (DateTime.TryParse(strDiceRefreshTime, out Singleton<AccountInfo>.instance.account.DiceRefreshTime) == false) Singleton<AccountInfo>.instance.account.DiceRefreshTime = DateTime.MaxValue;

        //Daily Heart
        JSONObject jHeart = jInfo.GetField(packet_string.daily_heart);
        // The daily heart block supplies the daily heart count in its count field.
        jHeart.GetField(ref Singleton<AccountInfo>.instance.account.HeartDay, packet_string.count);
        string heartTime = string.Empty;
        jHeart.GetField(ref heartTime, packet_string.init_time);

        jInfo.GetField(ref Singleton<AccountInfo>.instance.account.SharedHeroUID, packet_string.leader_hero_seq);

        //진행중인 퀘스트
        Singleton<AccountInfo>.instance.Quest.ReadQuestResetTime(jInfo);

        //AccountInvenInfo
        JSONObject jAccountInvenInfo = jUserData.GetField(packet_string.AccountInvenInfo);
        jAccountInvenInfo.GetField(ref Singleton<AccountInfo>.instance.account.HeroExpandCount, packet_string.hero_expand_count);
        jAccountInvenInfo.GetField(ref Singleton<AccountInfo>.instance.account.ItemExpandCount, packet_string.item_add_inven);
        jAccountInvenInfo.GetField(ref Singleton<AccountInfo>.instance.account.SkillResetTicket, packet_string.hero_skill_init_count);

        //Packages
        jAccountInvenInfo.GetField(ref Singleton<AccountInfo>.instance.package.isGrowthPackageBuy, packet_string.growth_package);
        string packageValidTime = string.Empty;
        jAccountInvenInfo.GetField(ref packageValidTime, packet_string.valid_time);
        // On a good parse, remainDays is the whole days left until validLimit from the server
        // time, truncated: 2 days 20 hours left gives 2. On a failed parse, validLimit becomes
        // DateTime.MaxValue and remainDays keeps its old value.
        if (DateTime.TryParse(packageValidTime, out Singleton<AccountInfo>.instance.package.validLimit) == false)
            Singleton<AccountInfo>.instance.package.validLimit = DateTime.MaxValue;
        else
            Singleton<AccountInfo>.instance.package.remainDays = Singleton<AccountInfo>.instance.package.validLimit.Subtract(AccountInfo.ServerTime).Days;

        string packageBuyTime = string.Empty;
        jAccountInvenInfo.GetField(ref packageBuyTime, packet_string.recv_time);
        // The last reward receipt time falls back to DateTime.MaxValue when it cannot be parsed.
        if (DateTime.TryParse(packageBuyTime, out Singleton<AccountInfo>.instance.package.recentRewardTime) == false)
            Singleton<AccountInfo>.instance.package.recentRewardTime = DateTime.MaxValue;

        //AccountInvenInfo.fields
        jAccountInvenInfo.GetField(ref Singleton<AccountInfo>.instance.account.SummonPoint, packet_string.summon_point);

        //GuildInfo
        long guildSeq = 0;
        jUserData.GetField(ref guildSeq, packet_string.guild_seq);
        Singleton<AccountInfo>.instance.guild.uid = guildSeq;

        jUserData.GetField(ref Singleton<AccountInfo>.instance.guild.name, packet_string.guild_name);
        int isJoinedPast = 0;
        jUserData.GetField(ref isJoinedPast, packet_string.guild_join_record);
        // Any positive join-record value counts as having joined a guild before, e.g. 3 gives true
        // and 0 gives false.
        Singleton<AccountInfo>.instance.guild.joinedPast = isJoinedPast > 0 ? true : false;

        string treasureLastRefreshTime = string.Empty;
        // This init_time is read from the top-level reply, not from the daily heart block, and
        // seeds the treasure shop refresh time.
        jsonRecv.GetField(ref treasureLastRefreshTime, packet_string.init_time);
        if (DateTime.TryParse(treasureLastRefreshTime, out Singleton<AccountInfo>.instance.TreasureShop.DtNextRefreshTime) == false)
            Singleton<AccountInfo>.instance.TreasureShop.DtNextRefreshTime = DateTime.MaxValue;
        // The next refresh is the last refresh plus the shop's interval, e.g. 10:00 plus 180
        // minutes gives 13:00. When parsing failed, the time stays at DateTime.MaxValue.
        if (Singleton<AccountInfo>.instance.TreasureShop.DtNextRefreshTime != DateTime.MaxValue)
            Singleton<AccountInfo>.instance.TreasureShop.DtNextRefreshTime = Singleton<AccountInfo>.instance.TreasureShop.DtNextRefreshTime.AddMinutes(Singleton<ResourceManager>.instance.GetResTreasureShop().iRefreshMinute);

        // awaken stone
        JSONObject currList = jUserData.GetField(packet_string.AwakenStoneInfo);
        // Each awaken stone entry names a constellation and three counts, stored as grades 1, 2
        // and 3 for low, middle and high. The list is used without a null check.
        for (int i = 0; i < currList.Count; i++)
        {
            int iConstellation = 0;
            currList[i].GetField(ref iConstellation, packet_string.awaken_stone_constellation);

            int iLow = 0;
            int iMiddle = 0;
            int iHigh = 0;
            currList[i].GetField(ref iLow, packet_string.awaken_stone_low);
            currList[i].GetField(ref iMiddle, packet_string.awaken_stone_Middle);
            currList[i].GetField(ref iHigh, packet_string.awaken_stone_High);

            Singleton<AccountInfo>.instance.SetAwakenStone((ResCreature.eConstellation)iConstellation, 1, iLow);
            Singleton<AccountInfo>.instance.SetAwakenStone((ResCreature.eConstellation)iConstellation, 2, iMiddle);
            Singleton<AccountInfo>.instance.SetAwakenStone((ResCreature.eConstellation)iConstellation, 3, iHigh);
        }

        // Buff
        JSONObject jBuffInfo = jUserData.GetField(packet_string.BuffInfo);
        // Each buff entry is parsed by a shared reader and added to the account-wide buff set.
        for (int i = 0; i < jBuffInfo.Count; ++i)
        {
            BuffInfo buffInfo = RecvNetData.ReadBuffData(jBuffInfo[i]);
            Singleton<AccountInfo>.instance.GlobalBuff.AddBuff(buffInfo);
        }
		
		//Kavala
		JSONObject jKavala = jUserData.GetField(packet_string.Kavala);
		
		// The Kavala block is optional; when it is absent, no slot, skill or defense-slot data is
		// loaded.
		if( jKavala != null )
		{
			jKavala.GetField(ref Singleton<AccountInfo>.instance.Kabbalah.maxSlotCount, packet_string.kavala_slot);
			jKavala.GetField(ref NetDataManager.kabbalahEnableSlotMax, packet_string.kavala_enable_slot);
			jKavala.GetField(ref ResKabbalah.ResetCrystal, packet_string.kavala_reset_crystal);
			// The skill table and UsedArenaPoint are sized to maxSlotCount before the loop,
			// because the loop indexes both by slot.
			Singleton<AccountInfo>.instance.Kabbalah.InitDicSkillInfo(Singleton<AccountInfo>.instance.Kabbalah.maxSlotCount);
			Singleton<AccountInfo>.instance.account.UsedArenaPoint = new int[Singleton<AccountInfo>.instance.Kabbalah.maxSlotCount];
			
			JSONObject jKabbalah = jKavala.GetField(packet_string.kavala_data);
			
			for(int i = 0; i < jKabbalah.Count; ++i)
			{
				int nIndex = 0;
				string strName = string.Empty;
				int nPoint = 0;
				
				jKabbalah[i].GetField(ref strName, packet_string.slot_name);
				jKabbalah[i].GetField(ref nIndex, packet_string.index);
				jKabbalah[i].GetField(ref nPoint, packet_string.point);
				
				// Server slot indexes start at 1 and are turned into array positions from 0: index
				// 1 becomes slot 0. An index outside 1 to maxSlotCount would fall outside
				// UsedArenaPoint.
				nIndex -= 1;
				
				Singleton<AccountInfo>.instance.Kabbalah.SetKabbalahName(nIndex, strName);
				Singleton<AccountInfo>.instance.account.UsedArenaPoint[nIndex] = nPoint;
				
				JSONObject jSkillInfo = jKabbalah[i].GetField(packet_string.data);
				
				// A slot may carry no skill list; each skill entry yields a skill index and rate,
				// added to that slot.
				if( jSkillInfo != null )
				{
					for(int j = 0; j < jSkillInfo.Count; ++j)
					{
						int nSkillIndex = 0;
						int nRate = 0;
						RecvNetData.ReadKavalaData(jSkillInfo[j], out nSkillIndex, out nRate);
						Singleton<AccountInfo>.instance.Kabbalah.AddSkill(nSkillIndex, nRate, nIndex);
					}
				}
			}
			
			int ARENA_IDX = 0;
			int WINNERSCUP_IDX = 0;
			int GUILDWAR_IDX = 0;
			jKavala.GetField(ref ARENA_IDX, packet_string.arena_slot);
			jKavala.GetField(ref WINNERSCUP_IDX, packet_string.winnerscup_slot);
			jKavala.GetField(ref GUILDWAR_IDX, packet_string.guildwar_slot);
			// Defense slot numbers are also 1-based, so each is reduced by one before it is saved
			// for its mode; a value of 0 becomes -1.
			Singleton<AccountInfo>.instance.Kabbalah.SaveKabbalahIndexOnMode(ARENA_IDX - 1, eBattleMode.ARENA_DEFENSEPARTY);	// 아레나
			Singleton<AccountInfo>.instance.Kabbalah.SaveKabbalahIndexOnMode(WINNERSCUP_IDX - 1, eBattleMode.ARENACUP_DEFENSEPARTY);	// 위너즈컵
			Singleton<AccountInfo>.instance.Kabbalah.SaveKabbalahIndexOnMode(GUILDWAR_IDX - 1, eBattleMode.GUILDWAR_DEFENSEPARTY);	// 길드전
		}

        // Growth Package Reward Already Get
        JSONObject jGrowthPackage = jUserData.GetField(packet_string.growth_package);
        // Each growth package entry's level is recorded as a reward already claimed.
        if (jGrowthPackage != null)
        {
            for (int int_GrowthPackage = 0; int_GrowthPackage < jGrowthPackage.Count; int_GrowthPackage++)
            {
                int int_GrowthPackage_Level = 0;
                jGrowthPackage[int_GrowthPackage].GetField(ref int_GrowthPackage_Level, packet_string.level);
                Singleton<AccountInfo>.instance.package.DicGrowthAlreadyGet.Add(int_GrowthPackage_Level, true);
            }
        }

        // Stage Star Status
        JSONObject jStageStarStatus = jUserData.GetField(packet_string.stage_star_status);
        if (jStageStarStatus != null)
        {
            int int_CntAll = 0;
            // The total star count is stored before the per-difficulty strings are read.
            jStageStarStatus.GetField(ref int_CntAll, packet_string.total_count);
            Singleton<AccountInfo>.instance.stage.SetAllStarCount(int_CntAll);

            for (int int_Status = 0; int_Status < jStageStarStatus.Count; int_Status++)
            {
                // Difficulty 0:Norlmal, 1:Hard, 2:Hell 
                int int_Difficulty = 0;
                // Each entry's difficulty selects which star table its status string fills.
                jStageStarStatus[int_Status].GetField(ref int_Difficulty, packet_string.difficulty);

                // string Status 
                string str_Status = string.Empty;
                jStageStarStatus[int_Status].GetField(ref str_Status, packet_string.status);
                // Entries with an empty status are skipped; otherwise the status string's
                // characters are passed one per element.
                if (string.IsNullOrEmpty(str_Status))
                    continue;
                Singleton<AccountInfo>.instance.stage.SetAllStarInfo(int_Difficulty, str_Status.ToCharArray());
            }
        }

        // Stage Star Reward Status
        JSONObject jStageStarReward = jUserData.GetField(packet_string.stage_star_reward);
        if (jStageStarReward != null)
        {
            for (int int_Reward = 0; int_Reward < jStageStarReward.Count; int_Reward++)
            {
                int int_Reward_Count = 0;
                jStageStarReward[int_Reward].GetField(ref int_Reward_Count, packet_string.count);
                // The second argument is true only for the last entry: with 3 entries, only index
                // 2 passes true.
                Singleton<ResourceManager>.instance.RecvStageStarReward(int_Reward_Count, int_Reward == (jStageStarReward.Count - 1));
            }
        }
        //아레나등급
        int arenaGrade = 0;
        jsonRecv.GetField(ref arenaGrade, packet_string.arena_grade);
        // The arena grade integer is cast straight to the league enum.
        Singleton<AccountInfo>.instance.account.ArenaRank = (ResArenaLeague.eLeague)arenaGrade;
        //레이드 등급
        long raidGrade = 0;
        jsonRecv.GetField(ref raidGrade, packet_string.guild_rank);
        Singleton<AccountInfo>.instance.account.RaidScore_Stacked = raidGrade;

        int tutorial = 0;
        jsonRecv.GetField(ref tutorial, packet_string.tutorial);
        // The tutorial progress integer from the reply becomes the global tutorial flag.
        TutorialManager.TutorialFlag = (TutorialManager.eTutorial)tutorial;

        // When no tutorial is running, the forced tutorial check runs against the flag just set.
        if (TutorialManager.isTutorial == false)            TutorialManager.CheckTutorialContents(TutorialManager.eTutorial.ForceTutorial);

        int bigboss_push = 0;
        int guild_board_push = 0;
        //설정 푸쉬&길드 설정
        JSONObject options = jsonRecv.GetField(packet_string.options);
        // Push options are optional and stored as strings through ToString, so 1 is saved as "1".
        if (options != null)
        {
            options.GetField(ref bigboss_push, packet_string.bigboss_push);
            options.GetField(ref guild_board_push, packet_string.guild_message_push);
            ConfigManager.instance.SetValue(ConfigType.CT_Push_Boss, bigboss_push.ToString());
            ConfigManager.instance.SetValue(ConfigType.CT_GuildBoardNoti, guild_board_push.ToString());
        }

        //홍당무 배너 정보
        JSONObject jRedFrescaInfo = jsonRecv.GetField(packet_string.redfresca_info);
        if (jRedFrescaInfo != null)
        {
            jRedFrescaInfo.GetField(ref Singleton<AccountInfo>.instance.account.iMileage, packet_string.mileage);

            JSONObject jBannerList = jRedFrescaInfo.GetField(packet_string.banner_list);
            // The loop condition also guards against a missing banner list, giving zero iterations
            // instead of an error.
            for (int i = 0; jBannerList != null && i < jBannerList.Count; i++)
            {
                ResRedFrescaBanner resBanner = new ResRedFrescaBanner();

                jBannerList[i].GetField(ref resBanner.iIndex, packet_string.index);
                jBannerList[i].GetField(ref resBanner.iUseToolBar, packet_string.has_toolbar);
                jBannerList[i].GetField(ref resBanner.OpenUrl, packet_string.url);
                jBannerList[i].GetField(ref resBanner.iVer, packet_string.version);

                // Each banner is registered before its conditions, and each condition carries the
                // banner's index to link back to it.
                Singleton<RedFrescaInfo>.instance.AddBanner(resBanner);

                JSONObject jConditionsList = jBannerList[i].GetField(packet_string.conditions);
                for (int j = 0; jConditionsList != null && j < jConditionsList.Count; j++)
                {
                    ResRedFrescaCondition resCondition = new ResRedFrescaCondition();
                    resCondition.iBannerIndex = resBanner.iIndex;

                    jConditionsList[j].GetField(ref resCondition.lIndex, packet_string.index);

                    string conditionTime = string.Empty;
                    jConditionsList[j].GetField(ref conditionTime, packet_string.start_time);
                    // Unparsable start or end times become DateTime.MaxValue; the same local
                    // string is reused for both fields.
                    if (DateTime.TryParse(conditionTime, out resCondition.DtStartTime) == false) resCondition.DtStartTime = DateTime.MaxValue;

                    jConditionsList[j].GetField(ref conditionTime, packet_string.end_time);
                    if (DateTime.TryParse(conditionTime, out resCondition.DtEndTime) == false) resCondition.DtEndTime = DateTime.MaxValue;

                    int iActionCode = 0;
                    jConditionsList[j].GetField(ref iActionCode, packet_string.action);
                    resCondition.Action = (ResRedFrescaCondition.eAction)iActionCode;

                    jConditionsList[j].GetField(ref resCondition.iCycleHour, packet_string.cycle_time);

                    jConditionsList[j].GetField(ref resCondition.iNotToday, packet_string.not_today);

                    JSONObject jTargetsList = jConditionsList[j].GetField(packet_string.target_list);
                    for (int k = 0; jTargetsList != null && k < jTargetsList.Count; k++)
                    {
                        // The target list is created only when at least one target exists, so a
                        // condition without targets keeps ListTargets as constructed.
                        if (resCondition.ListTargets == null) resCondition.ListTargets = new System.Collections.Generic.List<ResRedFrescaTarget>();
                        ResRedFrescaTarget resTarget = new ResRedFrescaTarget();

                        int iTypeCode = 0;
                        jTargetsList[k].GetField(ref iTypeCode, packet_string.type);
                        resTarget.Target = (ResRedFrescaTarget.eTarget)iTypeCode;

                        jTargetsList[k].GetField(ref resTarget.iValue1, packet_string.value1);
                        jTargetsList[k].GetField(ref resTarget.iValue2, packet_string.value2);

                        resCondition.ListTargets.Add(resTarget);
                    }

                    Singleton<RedFrescaInfo>.instance.AddCondition(resCondition);
                }
            }
        }

        // Personal Raid Status Information
        JSONObject jPersonalRaidInfo = jsonRecv.GetField(packet_string.personalraid);
        // Personal raid play data is read only when the state reader returns a nonzero value.
        if (jPersonalRaidInfo != null)
        {
            // StateInfo
            if (RecvNetData.ReadPersonalRaid_StateInfo(jPersonalRaidInfo) != 0)
            {
                // PlayingInfo
                RecvNetData.ReadPersonalRaid_PlayInfo(jPersonalRaidInfo);
            }
        }

        JSONObject jGuildWarTime = jsonRecv.GetField(packet_string.guildwar_start_time);
        if (jGuildWarTime != null)
        {
            string strGWApplyStartTime = string.Empty;
            string strGWApplyEndTime = string.Empty;
            string strGWEndTime = string.Empty;

            jGuildWarTime.GetField(ref strGWApplyStartTime, packet_string.apply_start_time);
            jGuildWarTime.GetField(ref strGWApplyEndTime, packet_string.apply_end_time);
            jGuildWarTime.GetField(ref strGWEndTime, packet_string.guildwar_end_time);
            // Guild war times fall back to DateTime.MinValue on a failed parse, unlike the
            // MaxValue fallback used in earlier sections.
            if (DateTime.TryParse(strGWApplyStartTime, out Singleton<AccountInfo>.instance.GW_ApplyStartTime) == false)
                Singleton<AccountInfo>.instance.GW_ApplyStartTime = DateTime.MinValue;
            if (DateTime.TryParse(strGWApplyEndTime, out Singleton<AccountInfo>.instance.GW_ApplyEndTime) == false)
                Singleton<AccountInfo>.instance.GW_ApplyEndTime = DateTime.MinValue;
            if (DateTime.TryParse(strGWEndTime, out Singleton<AccountInfo>.instance.GW_EndTime) == false)
                Singleton<AccountInfo>.instance.GW_EndTime = DateTime.MinValue;
        }

        // Arena cup time list
        JSONObject jArenaCupTimeList = jsonRecv.GetField(packet_string.winnerscup_time);
        if (jArenaCupTimeList != null)
        {
            // The cup's round times come while the cup is on: the lobby shows its button.
            Singleton<AccountInfo>.instance.isShowArenaCup = jArenaCupTimeList.Count > 0;
            // Each entry's round number is cast to the cup period enum, and its start and end
            // times are stored with a MinValue fallback.
            for (int i = 0; i < jArenaCupTimeList.Count; ++i)
            {
                int round = 0;
                DateTime startTime = DateTime.MinValue;
                DateTime endTime = DateTime.MinValue;

                string str = string.Empty;

                jArenaCupTimeList[i].GetField(ref round, packet_string.round);
                jArenaCupTimeList[i].GetField(ref str, packet_string.start_time);
                // The same string local is reused for start and end times.
                if (DateTime.TryParse(str, out startTime) == false) startTime = DateTime.MinValue;
                jArenaCupTimeList[i].GetField(ref str, packet_string.end_time);
                if (DateTime.TryParse(str, out endTime) == false) endTime = DateTime.MinValue;

                Singleton<AccountInfo>.instance.ArenaCup.AddRoundPeriod((ArenaCupInfo.EPeriod)round, startTime, endTime);
            }
        }
        
        // AS_Point
        jInfo.GetField(ref Singleton<AccountInfo>.instance.account.AccountScorePoint, packet_string.as_point); 

        // Enchant
        JSONObject jEnchant = jUserData.GetField(packet_string.reinforce);
        if (jEnchant != null)
        {
            // Each enchant entry pairs an enchant id with its level and is added to the account
            // enchant data.
            for (int j_Enchant = 0; j_Enchant < jEnchant.Count; j_Enchant++)
            {
                int int_EnchantID = 0;
                int int_Enchant_Level = 0;
                jEnchant[j_Enchant].GetField(ref int_EnchantID, packet_string.reinforce_index);
                jEnchant[j_Enchant].GetField(ref int_Enchant_Level, packet_string.reinforce_level);

                Singleton<AccountInfo>.instance.AccountEnchant.AddSkill(int_EnchantID, int_Enchant_Level);
            }
        }

        // Maximum values are recomputed only after all account counts above have been loaded.
        Singleton<AccountInfo>.instance.account.UpdateMaxValue();

        RecvNetData.ReadGameKeyInfo(jInfo);

        // Both flags are set only on the success path, after every section has been read.
        AccountInfo.IsValidate = true;
        AccountDataController.isNeedRefresh = true;

		// On success the callback always receives ErrorCode cast from 0.
		if(netCallback != null)
			netCallback((ErrorCode)result);

		// Request data is cleared last, after the callback has run.
		ClearData();
    }
}
