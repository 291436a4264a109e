/*
 * Drives the party-setup screen for most battle modes, branching everywhere on
 * SceneController.Mode. Reset sets the start button, admission-key cost and arena widgets.
 * Pressing start runs cost and per-mode entry checks, optionally asks about the leader skill, then
 * sends the mode's start packet. A success reply fades the screen out and loads the loading scene;
 * selected error replies reopen the party screen or re-request the arena lobby. In arena modes it
 * also manages the ban-hero button and the win/loss trophy preview. In defense-party mode it saves
 * the defense party, then a kabbalah defense slot, with bPrevValidBanHero tracking whether the
 * last saved party allowed a ban.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using ePartyClass = Party.eFriendType;
using eHeroRole = HeroInfo.eRoleType;
using System;

class UIPartyMng_Normal : UIPartyMng_Base
{
    [SerializeField]
    protected UIButton BtStart;
    [SerializeField]
    protected GlobalBuffMark Buff_NeedKey;
    [SerializeField]
    protected UILabel LbKeyCount;
    [SerializeField]
    protected UISprite SpKeyImage;
    [SerializeField]
    private UIEnemySlots_Normal EnemySlots;
    [SerializeField]
    private UIButton BtAddDefParty;
    [SerializeField]
    private UIButton BtBanHero;
    [SerializeField]
    private UIParty_SelectBanHero BanHeroWindow;
    [SerializeField]
    private UILabel LbArenaSimul;

    /// <summary>
    /// Local y positions for the ban button. ResetArenaState picks one per arena mode and keeps the
    /// x and z the button already had.
    /// </summary>
    private const float fBtBanPos_Defense = 174.3f;
    private const float fBtBanPos_Arena = 252.7f;
    /// <summary>
    /// Sprite name shown on the ban button when the ban hero index is 0, meaning no ban hero is
    /// set.
    /// </summary>
    static readonly string strNoneHero = "zelos";
    /// <summary>
    /// Slider whose selected index, plus one, is sent as the kabbalah defense slot value after a
    /// defense party is saved.
    /// </summary>
    public KabbalahSelectSlider slider;
    /// <summary>
    /// Whether the party last checked in defense-party mode met the ban conditions. It is set on
    /// reset in that mode and after each successful save, and OnClick_AddDefense compares it with
    /// the current party to ask for confirmation.
    /// </summary>
    bool bPrevValidBanHero;



    protected override void Awake()
    {
        // The normal ally slots are assigned before base.Awake runs, so the base setup starts with
        // this subclass's slot component already in place.
        AllySlots = UIAllySlots_Normal.CreateComponent(AnchorMySlot);
        
        base.Awake();
    }

    public override void OpenUI()
    {
        base.OpenUI();

        EnemySlots.SetData();
    }

    protected override void ResetPartyState()
    {
        base.ResetPartyState();

        // Both resets read SceneController.Mode, so they follow the base reset and reflect
        // whichever mode the screen was opened for.
        ResetStartButtonState();
        ResetArenaState();
    }

    public override void CloseUI(bool bDontDestroy)
    {
        base.CloseUI(bDontDestroy);

        // Only in defense-party mode does closing call the arena sync with that mode, after the
        // base close has run.
        if (SceneController.Mode == eBattleMode.ARENA_DEFENSEPARTY)
        {
            Singleton<AccountInfo>.instance.Arena.SyncMyDefPartyServerToClient(eBattleMode.ARENA_DEFENSEPARTY);
        }
    }

    void ResetStartButtonState()
    {
        // Defense-party mode only saves a party and never starts a battle, so its start button is
        // hidden.
        BtStart.cachedGameObject.SetActive(SceneController.Mode != eBattleMode.ARENA_DEFENSEPARTY);
        // The key counter is hidden in both guild raid modes and both arena modes; every other
        // mode shows it.
        LbKeyCount.cachedGameObject.SetActive(
            SceneController.Mode != eBattleMode.GUILDRAID_PRACTICE && SceneController.Mode != eBattleMode.GUILDRAID
            && SceneController.Mode != eBattleMode.ARENA && SceneController.Mode != eBattleMode.ARENA_DEFENSEPARTY);

        // Maps the battle mode to the global buff class that lowers its key cost. Modes not
        // listed, such as the arena or guild raid modes, keep None.
        var eConsumeType = ResGlobalBuff.eClass.None;
        switch (SceneController.Mode)
        {
            case eBattleMode.STORY:
            case eBattleMode.EVENTMAP:
                eConsumeType = ResGlobalBuff.eClass.Storykey_Dec;
                break;
            case eBattleMode.BIGBOSS:
                eConsumeType = ResGlobalBuff.eClass.Gigantickey_Dec;
                break;
            case eBattleMode.STAR_AWAKEN_DUNGEON:
                eConsumeType = ResGlobalBuff.eClass.Signkey_Dec;
                break;
            case eBattleMode.STAR_HERO_DUNGEON:
                eConsumeType = ResGlobalBuff.eClass.Heroticket_Dec;
                break;

            case eBattleMode.TREASURE:
                eConsumeType = ResGlobalBuff.eClass.Treasurekey_Dec;
                break;
            case eBattleMode.PERSONALRAID:
                eConsumeType = ResGlobalBuff.eClass.Secretkey_Dec;
                break;
        }

        if (LbKeyCount.cachedGameObject.activeSelf)
        {
            // With a buff class, the buff mark is given the map's admission key as the base cost;
            // its AppliedValue is what OnClick_BattleStart later charges.
            if(eConsumeType != ResGlobalBuff.eClass.None)
                Buff_NeedKey.SetOriginalValue(eConsumeType, SceneController.MapInfo.AdmissionKey);
            else
            {
                // With no buff class the mark gets a base of 0, and the label is written directly
                // from the map's admission key through the multiply-format helper.
                Buff_NeedKey.SetOriginalValue(eConsumeType, 0);
                LbKeyCount.text = Utility.Game.GetMultiPlyValueFormat(SceneController.MapInfo.AdmissionKey);
            }

            // The key icon is chosen from the battle mode, independent of which buff branch ran.
            SpKeyImage.spriteName = Utility.Game.GetConsumeTypeSpriteOfBattleMode(SceneController.Mode);
        }
    }

    protected override void ChangedHeroSlot()
    {
        base.ChangedHeroSlot();

        CheckEnableBanHero();
    }

    /// <summary>
    /// Clicking a friend hero toggles it. The remove is tried first; a non-negative result means it
    /// was in the party and was removed, so only the check mark is cleared.
    /// </summary>
    protected override void OnSelectedFriendHero(long OwnerUID, int HeroIndex, int HeroGrade, int HeroLevel, int HeroDeathKnightLevel)
    {
        int result = AllySlots.RemoveFriendMember(null, OwnerUID, HeroIndex, HeroGrade, HeroLevel, HeroDeathKnightLevel);
        if (0 <= result)
        {
            UIHeroInfo_Helper.current.ClearCheckMark();
        }
        else
        {
            // The friend-slot tooltip appears for three seconds on every add attempt, whether or
            // not the add then succeeds.
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.FriendSlot), Localization.Get(LocKeys.FriendSlotDesc), 0, 3f);
            // The friend's type follows the hero list's current tab: the friend-heroes tab gives a
            // game friend, any other tab a guild member. The start packets later use this type to
            // pick the lookup table.
            FriendHeroInfo.EType eType = HeroListBottom.GetPartyTabState() == UIHeroListMng_Friend.eHeroListSetting.FriendHeros ? FriendHeroInfo.EType.GAME_FREIND : FriendHeroInfo.EType.GUILD;
            result = AllySlots.AddFriendMember(eType, OwnerUID, HeroIndex, HeroGrade, HeroLevel, HeroDeathKnightLevel);

            if (0 <= result)
            {
                HeroListBottom.UpdateFriendDisabled();
            }
        }
    }

    /// <summary>
    /// Only the disabled state of friend entries in the bottom list is refreshed when a friend slot
    /// is removed.
    /// </summary>
    public override void RemovedFriendSlot()
    {
        HeroListBottom.UpdateFriendDisabled();
    }

    public void OnClick_BattleStart()
    {
        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_start, eSoundType.SoundsUI);

        // Every mode pays in keys except the star hero dungeon, which pays in hero dungeon
        // tickets.
        eConsumeType consumeType = eConsumeType.Key;

        if (SceneController.Mode == eBattleMode.STAR_HERO_DUNGEON)
        {
            consumeType = eConsumeType.HeroDungeonTicket;
        }

        // The cost checked is the buff-adjusted AppliedValue rather than the map's raw admission
        // key. A false result stops the start here.
        if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(consumeType, Buff_NeedKey.AppliedValue))
            return;

        // The per-mode entry rules run only after the price check has passed. Each failing rule
        // shows its own popup and returns false.
        if (!CheckStartMode())
            return;


        // The party check is given Callback_BattleStart. A false result ends this click without
        // sending anything.
        if (!Singleton<AccountInfo>.instance.PartyManager.CheckPartyForBattle(Callback_BattleStart))
            return;

        // A leader-skill warning only blocks the start while its daily popup is still allowed.
        // Otherwise the start goes ahead with no prompt.
        if (Singleton<AccountInfo>.instance.PartyManager.CheckLeaderSkillWarning())
        {
            // The popup's answer is routed to Callback_BattleStart, so "yes" starts the battle and
            // "no" arrives there as false.
            if (PopupMessagebox_Daily.CanOpenDailyPopup(Utility.PrefKeys.LeaderSkillCheck))
            {
                Singleton_AssetUI<PopupMessagebox_Daily>.instance.OpenPopup(
                    Utility.PrefKeys.LeaderSkillCheck,
                    MessageBoxType.MBT_Both,
                    Callback_BattleStart,
                    string.Empty,
                    Localization.Get(LocKeys.Msg_LeaderWarning),
                    Localization.Get(LocKeys.Msg_ForceBattle));
                // This return keeps the battle from starting twice: here, and again from the
                // popup's answer.
                return;
            }
        }

        // All checks passed without a prompt, so the callback is invoked as if confirmed.
        Callback_BattleStart(true);
    }

    /// <summary>
    /// Returns false and shows a message when the current mode's entry rule fails. Modes with no
    /// branch here, such as story or treasure, always pass.
    /// </summary>
    bool CheckStartMode()
    {
        if (SceneController.Mode == eBattleMode.BIGBOSS)
        {
            if (Singleton<AccountInfo>.instance.guild.BigBossInfo.IsCanEnter == false)
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.Msg_CantEnterCloseBigboss));
                return false;
            }

            // 빙의 캐릭터 소모 포인트 검사
            if (Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Count > 0)
            {
                // If the first friend's owner isn't found among guild members, the rental cost
                // stays 0, and a gold check of 0 is still made.
                int possessPoint = 0;
                // Only the first friend entry is used; its owner UID is the key into the guild
                // member list.
                SGuildMember guildMemberInfo = Singleton<AccountInfo>.instance.guild.GetGuildMemberInfo(Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[0].ownerUID);

                if (guildMemberInfo != null)
                    possessPoint = guildMemberInfo.heroRentalCost;

                if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.Gold, possessPoint))
                    return false;
            }
        }
        else if (SceneController.Mode == eBattleMode.STAR_AWAKEN_DUNGEON)
        {
            // The enter-count cap is applied only while the constellation dungeon lock reports
            // true. Its sub value is the maximum. Example: a sub value of 3 with 3 entries already
            // made blocks entry.
            if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.CONSTELLATION_DUNGEON))
            {
                int maxEnterCount = Singleton<ResourceManager>.instance.GetLockSubValue(GlobalLockInfo.CONTENTS_NAME.CONSTELLATION_DUNGEON);

                // The comparison is >=, so reaching the cap exactly already blocks another entry.
                if (Singleton<AccountInfo>.instance.account.constellationEnterCount >= maxEnterCount)
                {
                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.NotEnoughConstellEnter));
                    return false;
                }
            }
        }
        else if (SceneController.Mode == eBattleMode.ARENA)
        {
            // In the arena, starting is refused while the bottom list reports a hero banned by the
            // enemy, before the battle stone cost is checked.
            if (HeroListBottom.CheckHasBanHero_Enemy())
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_Areanbanpick_to_modestart));
                return false;
            }

            // One battle stone is checked here. The check only confirms the amount; no stone is
            // taken in this method.
            if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.BattleStone, 1))
            {
                return false;
            }
        }
        else if (SceneController.Mode == eBattleMode.PERSONALRAID)
        {
            // Personal raid needs three things, each checked in turn: an open entry window, a map
            // matching the raid's boss, and clear count left. The first failure shows its server
            // error text.
            if (!Singleton<AccountInfo>.instance.PersonalRaid.IsCanEnter)
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_PersonalRaid_CanNotTime_enter));
                return false;
            }

            if (!Singleton<AccountInfo>.instance.PersonalRaid.IsExistMap(SceneController.MapInfo.Index))
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_PersonalRaid_not_same_boss));
                return false;
            }

            if (!Singleton<AccountInfo>.instance.PersonalRaid.HasRemainClearCount())
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_PersonalRaid_shortage));
                return false;
            }
        }
        else if (SceneController.Mode == eBattleMode.GUILDRAID)
        {
            // A raid count of 0 or less blocks entry. The practice mode below uses its own
            // separate count with the same rule.
            if (Singleton<AccountInfo>.instance.guild.GetMyRaidCount() <= 0)
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.NoEnoughPlayCount));
                return false;
            }
        }
        else if (SceneController.Mode == eBattleMode.GUILDRAID_PRACTICE)
        {
            if (Singleton<AccountInfo>.instance.guild.GetMyPracticeRaidCount() <= 0)
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.NoEnoughPlayCount));
                return false;
            }
        }
        else if(SceneController.Mode == eBattleMode.EVENTMAP)
        {
            if (!Singleton<AccountInfo>.instance.stage.IsEventMapTime(Singleton<AccountInfo>.instance.stage.currentEventMap))
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.NotEnterEventMapDesc));
                return false;
            }
        }

        // Reached when the mode's branch found no failure, or when the mode has no branch.
        return true;
    }

    /// <summary>
    /// Sends the start packet for the current mode. Each packet is bound to the reply handler that
    /// suits that mode, and a mode matching no branch sends nothing.
    /// </summary>
    void Callback_BattleStart(bool bResult)
    {
        // NO 누름
        if (bResult == false)
            return;

        // Story and event map share one packet; with a friend in the party, the friend's data is
        // attached from the table its type points to.
        if (SceneController.Mode == eBattleMode.STORY || SceneController.Mode == eBattleMode.EVENTMAP)
        {
            NetWork_StoryModeStart packet = (NetWork_StoryModeStart)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_STORYMODE_START, NetBattleStart_WithOther);   // 스테이지 시작패킷
            if (Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Count > 0)
            {
                // Only the first party friend is sent. A friend of any type other than game friend
                // or guild sends no packet at all.
                FriendHeroInfo friend = Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[0];
                if (friend.type == FriendHeroInfo.EType.GAME_FREIND)
                    packet.Send(SceneController.MapInfo.Index, Singleton<AccountInfo>.instance.DicFriends[friend.ownerUID]);
                else if (friend.type == FriendHeroInfo.EType.GUILD)
                    packet.Send(SceneController.MapInfo.Index, Singleton<AccountInfo>.instance.guild.members[friend.ownerUID]);
            }
            else
            {
                packet.Send(SceneController.MapInfo.Index);
            }
        }
        else if (SceneController.Mode == eBattleMode.STAR_AWAKEN_DUNGEON)
        {
            NetWork_AwakenDGStart packet = (NetWork_AwakenDGStart)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_AWAKENDUNGEON_START, NetBattleStart);   // 스테이지 시작패킷
            packet.Send(SceneController.MapInfo.Index);
        }
        else if (SceneController.Mode == eBattleMode.STAR_HERO_DUNGEON)
        {
            NetWork_HeroDGStart packet = (NetWork_HeroDGStart)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERODUNGEON_START, NetBattleStart);   // 스테이지 시작패킷
            packet.Send(SceneController.MapInfo.Index);
        }
        else if (SceneController.Mode == eBattleMode.BIGBOSS) // 빙의 포함
        {
            // Stays null when no friend is in the party, so the big boss start goes out without a
            // possessed hero.
            SGuildMember userInfo = null;               // 빙의캐릭의 길드 정보.

            if (Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Count > 0)
                userInfo = Singleton<AccountInfo>.instance.guild.GetGuildMemberInfo(Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[0].ownerUID);

            NetWork_GuildBigBoss_Start packet = (NetWork_GuildBigBoss_Start)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDBIGBOSS_START, NetBattleStart_WithOther);   // 대보스 시작패킷
            packet.Send(SceneController.MapInfo.Index, userInfo);
        }
        else if (SceneController.Mode == eBattleMode.GUILDRAID_PRACTICE)   // 길드 레이드 연습 모드 출정
        {
            NetWork_GuildRaidExerciseStart packet = (NetWork_GuildRaidExerciseStart)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDRAID_EXERCISE_START, NetBattleStart_WithOther);
            packet.Send(SceneController.MapInfo.Index);
        }
        else if (SceneController.Mode == eBattleMode.GUILDRAID)        // 길드 레이드 출정
        {
            NetWork_GuildRaidStart packet = (NetWork_GuildRaidStart)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDRAID_START, NetBattleStart_WithOther);
            packet.Send(SceneController.MapInfo.Index);
        }
        else if (SceneController.Mode == eBattleMode.ARENA)
        {
            // The arena packet depends on the enemy party kind: hostile and friendly starts take
            // no arguments, and the instructor start sends the instructor's level. All three share
            // NetAck_ArenaStart as the reply handler.
            if (Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.Hostile)
            {
                NetWork_ArenaStart packet = (NetWork_ArenaStart)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_ARENA_START, NetAck_ArenaStart);   // 아레나 시작패킷
                packet.Send();
            }
            else if (Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaInstructor)
            {
                NetWork_InstructorStart packet = (NetWork_InstructorStart)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_INSTRUCTOR_START, NetAck_ArenaStart);
                packet.Send(Singleton<AccountInfo>.instance.EnemyParty.iLevel);
            }
            else if (Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaFriendly)
            {
                NetWork_FriendsWarStart packet = (NetWork_FriendsWarStart)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_FRIENDSWAR_START, NetAck_ArenaStart);
                packet.Send();
            }
        }
        else if (SceneController.Mode == eBattleMode.TREASURE)  // 보물굴
        {
            // Treasure uses its own reply handler because one specific level error needs its own
            // handling.
            NetWork_TreasureDungeonStart packet = (NetWork_TreasureDungeonStart)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_TREASUREDUNGEON_START, NetTreasureStart);
            packet.Send(SceneController.MapInfo.Index);
        }
        else if (SceneController.Mode == eBattleMode.PERSONALRAID)
        {
            NetWork_PersonalRaidStart packet = (NetWork_PersonalRaidStart)Singleton<NetWorkObject>.instance.GetPacket(
                PacketCode.COMM_PROTOCOL_PERSONALRAID_START, NetBattleStart);
            packet.Send(SceneController.MapInfo.Index, Singleton<AccountInfo>.instance.PersonalRaid.iBossIndex);
        }
    }

    /// <summary>
    /// Reply handler for the awaken dungeon, hero dungeon and personal raid starts. Errors are
    /// ignored here, so the screen simply stays open.
    /// </summary>
    void NetBattleStart(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            // Before leaving for a personal raid, the current party number is reset to 0 when more
            // than one party exists.
            if (SceneController.Mode == eBattleMode.PERSONALRAID)
            {
                // 멀티파티 사용시 그냥 0번째 파티를 쓰는것으로.(7.25 회의 결과)
                if (Singleton<AccountInfo>.instance.PartyManager.GetMaxPartyCount() > 1)
                    Singleton<AccountInfo>.instance.PartyManager.SetCurPartyNumber(0);
            }

            Singleton<MusicManager>.instance.StopAllMusic(1f);
            // Music fades over one second while the screen fades over 0.3 seconds. Scene loading
            // waits for CompletedFadeOut.
            ScreenChanger.GetScreenChanger().FadeOut(0.3f, CompletedFadeOut);
        }
    }

    /// <summary>
    /// On success this behaves like NetBattleStart. Other error codes do nothing.
    /// </summary>
    void NetTreasureStart(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            Singleton<MusicManager>.instance.StopAllMusic(1f);
            ScreenChanger.GetScreenChanger().FadeOut(0.3f, CompletedFadeOut);
        }
        else if (Code == ErrorCode.ERROR_Treasure_Dungeon_Not_Enough_Level)
        {
            // Not enough level for the treasure dungeon: the world map's auto-open is reset to 0
            // and the lobby's UI stack is popped, closing this screen.
            UIWorldMap.iAutoOpen = 0;
            MainLobbyController.mc.PopUIStack();
        }

    }

    /// <summary>
    /// Reply handler for starts that may include another player's hero: story, event map, big boss
    /// and both guild raid modes.
    /// </summary>
    void NetBattleStart_WithOther(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
        {
            // These three errors mean the rental price, the leader hero or the guild membership
            // changed. The party screen is reopened for the same map and mode, and then the top of
            // the stack is popped.
            if (Code == ErrorCode.ERROR_Not_Same_Rental_Price
                || Code == ErrorCode.ERROR_Not_Same_Leader_hero
                || Code == ErrorCode.ERROR_User_Is_Not_Same_Guild)
            {
                MainLobbyController.mc.OpenBattlePartyMng(SceneController.MapInfo, SceneController.Mode, eUI.UI_PARTY);
                MainLobbyController.StackOpenUI.Pop();
            }

            // Any other failure leaves the screen as it is.
            return;
        }

        Singleton<MusicManager>.instance.StopAllMusic(1f);
        ScreenChanger.GetScreenChanger().FadeOut(0.3f, CompletedFadeOut);
    }

    /// <summary>
    /// Shared reply handler for the hostile, instructor and friendly arena starts.
    /// </summary>
    void NetAck_ArenaStart(ErrorCode Code)
    {
        // If the enemy's party expired or its owner changed their defense party, the lobby is
        // requested again for the same enemy. Its reply, NetAck_ArenaLobby, reopens this screen
        // with fresh data.
        if (Code == ErrorCode.ERROR_TimeOver_Arena_PartyRefresh
            || Code == ErrorCode.ERROR_Arena_TargetUserDefPartyChange)
        {
            NetWork_ArenaLobby packet = (NetWork_ArenaLobby)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_ARENA_LOBBY,
                NetAck_ArenaLobby);

            // The third argument is true only when the enemy party is a friendly match.
            packet.Send(Singleton<AccountInfo>.instance.EnemyParty.UserSeq,
                Singleton<AccountInfo>.instance.EnemyParty.UserDbIndex,
                            Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaFriendly);

            return;
        }

        // After the two handled codes above, any other error leaves the screen unchanged. On
        // success, the top UI stack entry is popped before the fade.
        if (Code != ErrorCode.SUCCESS)
            return;

        //==========================================================
        MainLobbyController.StackOpenUI.Pop();
        Singleton<MusicManager>.instance.StopAllMusic(1f);


        ScreenChanger.GetScreenChanger().FadeOut(0.3f, CompletedFadeOut);
    }

    /// <summary>
    /// Runs after a re-requested arena lobby. On success the party screen is reopened for the same
    /// map and mode, and the top of the stack is popped. On failure nothing changes.
    /// </summary>
    void NetAck_ArenaLobby(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
            return;

        //==========================================================
        MainLobbyController.mc.OpenBattlePartyMng(SceneController.MapInfo, SceneController.Mode, eUI.UI_PARTY);
        MainLobbyController.StackOpenUI.Pop();
    }

    /// <summary>
    /// Called by the screen changer once the fade-out ends; this is the only place in the class
    /// that loads a scene.
    /// </summary>
    private void CompletedFadeOut()
    {
        // The battle pool is cleaned before the map is stored for the loading controller and the
        // loading scene is loaded.
        Utility.Game.CleanBattlePool();

        LoadingController.SetLoadSceneInfo(SceneController.MapInfo);
        SceneManager.LoadScene(LoadingController.LoadingScene);
    }

    /// <summary>
    /// Sets the arena widgets for the current mode. Both arena modes show the ban button, at
    /// different heights; every other mode hides the ban button, the add-defense button and the
    /// simulation label.
    /// </summary>
    void ResetArenaState()
    {
        switch (SceneController.Mode)
        {
            case eBattleMode.ARENA:
                BtAddDefParty.cachedGameObject.SetActive(false);
                BtBanHero.cachedGameObject.SetActive(true);
                LbArenaSimul.cachedGameObject.SetActive(true);

                // Vector3 is a struct, so the position is copied, changed and written back; only
                // its y is replaced.
                Vector3 v3ArenaPos = BtBanHero.transform.localPosition;
                v3ArenaPos.y = fBtBanPos_Arena;
                BtBanHero.transform.localPosition = v3ArenaPos;
                break;
            case eBattleMode.ARENA_DEFENSEPARTY:
                BtAddDefParty.cachedGameObject.SetActive(true);
                BtBanHero.cachedGameObject.SetActive(true);
                LbArenaSimul.cachedGameObject.SetActive(false);

                Vector3 v3DefPos = BtBanHero.transform.localPosition;
                v3DefPos.y = fBtBanPos_Defense;
                BtBanHero.transform.localPosition = v3DefPos;

                // Records whether the party as opened already meets the ban rules, as the baseline
                // OnClick_AddDefense compares against.
                bPrevValidBanHero = CanSetBanHero();
                break;
            default:
                BtAddDefParty.cachedGameObject.SetActive(false);
                BtBanHero.cachedGameObject.SetActive(false);
                LbArenaSimul.cachedGameObject.SetActive(false);
                break;
        }

        // The ban window is closed on every reset, whatever the mode.
        BanHeroWindow.CloseUI();

        // Icon, enable state and simulation are refreshed only when their widgets are active,
        // which covers just the two arena modes.
        if (BtBanHero.cachedGameObject.activeSelf)
        {
            UpdateBanHeroIcon();
            CheckEnableBanHero();
        }

        if (LbArenaSimul.cachedGameObject.activeSelf)
        {
            UpdateArenaSimul();
        }
    }

    /// <summary>
    /// In the arena the icon shows the enemy's ban hero. In other modes it shows the hero currently
    /// picked in the selection window. An index of 0 falls back to the placeholder sprite.
    /// </summary>
    void UpdateBanHeroIcon()
    {
        int curBanHeroIndex = UIParty_SelectBanHero.iSelectedBanHeroIndex;
        if (SceneController.Mode == eBattleMode.ARENA)
        {
            curBanHeroIndex = Singleton<AccountInfo>.instance.EnemyParty.iBanHeroIndex;
        }

        if (curBanHeroIndex != 0)
        {
            ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(curBanHeroIndex);

            BtBanHero.normalSprite = resCreature.IconName;
        }
        else
        {
            BtBanHero.normalSprite = strNoneHero;
        }
    }

    /// <summary>
    /// True only when every party slot is filled and each slotted hero's grade is at least the
    /// arena's ban hero grade. Example: with a required grade of 5, a single grade-4 hero makes it
    /// false.
    /// </summary>
    bool CanSetBanHero()
    {
        bool bRet = false;
        bRet = Singleton<AccountInfo>.instance.PartyManager.party.IsFullPartySlot();

        if (bRet)
        {
            // Slot UIDs are read with the second argument true, the same form used when saving the
            // defense party.
            for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); i++)
            {
                long heroSeq = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, true);
                HeroInfo p = Singleton<AccountInfo>.instance.Heroes[heroSeq];

                // The loop stops at the first hero below the grade, since one such hero is enough
                // to make the result false.
                if (p.grade < Singleton<AccountInfo>.instance.Arena.iBanHeroGrade)
                {
                    bRet = false;
                    break;
                }
            }
        }

        return bRet;
    }

    /// <summary>
    /// Only the two arena modes are handled here; any other mode returns at once.
    /// </summary>
    private void CheckEnableBanHero()
    {
        if (SceneController.Mode != eBattleMode.ARENA && SceneController.Mode != eBattleMode.ARENA_DEFENSEPARTY)
            return;

        bool bRet = false;
        if (SceneController.Mode == eBattleMode.ARENA_DEFENSEPARTY)
        {
            // In defense-party mode the button follows the party's own ban eligibility. In the
            // arena it follows whether the enemy party allows a ban.
            bRet = CanSetBanHero();

            if (bRet == true)
            {
                // The ban tutorial starts only when the party qualifies, no tutorial is running
                // and the ban tutorial content check passes. Every tutorial object under this
                // screen is then pushed.
                if(TutorialManager.isTutorial == false 
                    && TutorialManager.CheckTutorialContents(TutorialManager.eTutorial.ArenaBan))
                {
                    Singleton<TutorialManager>.instance.StartTutorial();

                    var tutObjs = cachedGameObject.GetComponentsInChildren<TutorialObject>();
                    for (int i = 0; i < tutObjs.Length; ++i)
                        tutObjs[i].PushObject();
                }
            }
        }
        else // eBattleMode.ARENA
        {
            bRet = Singleton<AccountInfo>.instance.EnemyParty.IsEnableBanHero();
        }

        BtBanHero.isEnabled = bRet;
        // The first UILabel under the ban button acts as a notice. It is shown while the button is
        // disabled and hidden while it is enabled.
        UILabel NewsLabel = Utility.Game.SearchForComponent<UILabel>(BtBanHero.cachedGameObject);

        // SetActive is called only when the label's state doesn't already match. For example, with
        // bRet true and the label active, it is hidden.
        if (null != NewsLabel && NewsLabel.cachedGameObject.activeSelf == bRet)
            NewsLabel.cachedGameObject.SetActive(!bRet);

        // 밴 설정이 불가능하면 창 끄기
        if(!bRet)
            BanHeroWindow.CloseUI();
    }

    /// <summary>
    /// Confirms the ban choice; index 0 means nothing is selected, so a prompt appears and the
    /// window stays open.
    /// </summary>
    public void OnClick_BanSettingComplete()
    {
        if (UIParty_SelectBanHero.iSelectedBanHeroIndex == 0)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.SelectBanHeroPlease));
            return;
        }

        BanHeroWindow.CloseUI();
        UpdateBanHeroIcon();
    }

    /// <summary>
    /// Saving a defense party needs a full party and no hero that the bottom list reports as banned
    /// for defense.
    /// </summary>
    public void OnClick_AddDefense()
    {
        if (!Singleton<AccountInfo>.instance.PartyManager.party.IsFullPartySlot())
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.Msg_AddArenaDefPartyNotFull));
            return;
        }

        // Both checks above return after their popup, so the save request is never sent after a
        // failure.
        if (HeroListBottom.CheckHasBanHero_Defence())
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_Arenabanpick_to_defparty_));
            return;
        }

        // If the party met the ban rules before but no longer does, the save needs a yes/no
        // confirmation. Its answer goes to Callback_MessageBoxAddDefense.
        if (bPrevValidBanHero)
        {
            if (!CanSetBanHero())
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, Callback_MessageBoxAddDefense, null, Localization.Get("WantNotValidBanSetting"));
                return;
            }
        }


        Callback_MessageBoxAddDefense(true);
    }

    /// <summary>
    /// A false answer sends nothing. A true one sends the ban hero choice, formation, slot UIDs and
    /// leader UID.
    /// </summary>
    void Callback_MessageBoxAddDefense(bool b)
    {
        if (b == true)
        {
            // The array always has five entries. With fewer party slots, the entries past the slot
            // count stay 0.
            long[] heroseq = new long[5];
            for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); i++)
            {
                heroseq[i] = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, true);
            }

            NetWork_DefenceParty_Save packet = (NetWork_DefenceParty_Save)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_DEFENCE_PARTY_SAVE, NetAck_SaveDefParty);
            packet.Send(
                UIParty_SelectBanHero.iSelectedBanHeroIndex,
                (int)Singleton<AccountInfo>.instance.PartyManager.party.GetFormation(),
                heroseq,
                Singleton<AccountInfo>.instance.PartyManager.party.GetLeaderHeroUID());
        }
    }

    /// <summary>
    /// Runs after the server accepts the defense party. It copies the saved party into the local
    /// arena data, then saves the kabbalah slot or reports success.
    /// </summary>
    void NetAck_SaveDefParty(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
        {
            return;
        }

        // 이전에 방어상태가 아니었다면 아레나 영웅패널로!
        bool bPassiveToDefense = !Singleton<AccountInfo>.instance.Arena.bSetDefParty;

        // 여기부터 패시브로 전환가능 - 변수복사
        Singleton<AccountInfo>.instance.Arena.bSetDefParty = true;
        // Formation, ban hero and leader are copied from the same sources the save packet used, so
        // local arena data matches what was sent.
        Singleton<AccountInfo>.instance.Arena.eFormation = Singleton<AccountInfo>.instance.PartyManager.party.GetFormation();
        Singleton<AccountInfo>.instance.Arena.iBanHeroIndex = UIParty_SelectBanHero.iSelectedBanHeroIndex;
        Singleton<AccountInfo>.instance.Arena.lLeaderHeroSeq =
            Singleton<AccountInfo>.instance.PartyManager.party.GetLeaderHeroUID();

        for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); i++)
        {
            long heroSeq = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, true);
            Singleton<AccountInfo>.instance.Arena.HeroSeq[i] = heroSeq;

            // Each saved hero is flagged as held.
            Singleton<AccountInfo>.instance.Heroes[heroSeq].IsHoldHero = true;
        }

        // The baseline is refreshed from the party just saved, so a later save compares against
        // it.
        bPrevValidBanHero = CanSetBanHero();
        // The sync to arena and the change to defense-party type happen only when no defense party
        // was set before this save.
        if (bPassiveToDefense == true)
        {
            Singleton<AccountInfo>.instance.Arena.SyncMyDefPartyServerToClient(eBattleMode.ARENA);
            Singleton<AccountInfo>.instance.PartyManager.ChangePartyType(eBattleMode.ARENA_DEFENSEPARTY);
        }

        // 부스터 셋팅
        if (false == Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.KABBALAH_EXPAND) &&
            Singleton<ResourceManager>.instance.CheckContentsUnlock(ResLockContents.eContents.UI_ACCOUNT_SKILL))
        {
            // The kabbalah slot is saved only when the expansion lock check is false and the
            // account skill content is unlocked. On the other path the success message is shown
            // here instead.
            NetWork_Set_Kavala_Defence_Slot packet = (NetWork_Set_Kavala_Defence_Slot)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_SET_KAVALA_DEFENCE_SLOT, NetCallback_SaveKabbalah);
            // The second value is the slider's selected index plus one. The success popup then
            // waits for this packet's reply.
            packet.Send(5, slider.selectedIndex + 1);
        }
        else
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.Msg_DefensePartySaveSuccess));
        }
    }

    /// <summary>
    /// Shows the same success message as the path without kabbalah, but only when the slot save
    /// succeeded; a failure shows nothing.
    /// </summary>
    void NetCallback_SaveKabbalah(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
        {
            return;
        }

        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.Msg_DefensePartySaveSuccess));
    }

    /// <summary>
    /// Only defense-party mode can open the ban window from this button; each click toggles it by
    /// its current active state.
    /// </summary>
    public void OnClick_BanHero()
    {
        if (SceneController.Mode != eBattleMode.ARENA_DEFENSEPARTY)
            return;

        if (BanHeroWindow.cachedGameObject.activeSelf)
        {
            BanHeroWindow.CloseUI();
        }
        else
        {
            BanHeroWindow.OpenUI();
        }
    }

    /// <summary>
    /// Shows the trophies from the enemy's win and loss values next to 60 percent of each, rounded
    /// half away from zero.
    /// </summary>
    void UpdateArenaSimul()
    {
        int result = Singleton<AccountInfo>.instance.EnemyParty.iWinTrophy;
        // Example: a win value of 25 gives 25 × 0.6 = 15, so the label gets 15 and 25.
        int winHalfResult = (int)Math.Round(result * 0.6f, MidpointRounding.AwayFromZero);

        // The loss value is taken as an absolute value first. Example: -12 becomes 12, and 12 ×
        // 0.6 = 7.2 rounds to 7.
        int lose = Mathf.Abs(Singleton<AccountInfo>.instance.EnemyParty.iLoseTrophy);
        int loseHalfResult = (int)Math.Round(lose * 0.6f, MidpointRounding.AwayFromZero);

        // The shared builder is emptied before formatting, and emptied again after copying to the
        // label, so other users find it empty.
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.ArenaResultSimul), winHalfResult, result, loseHalfResult, lose);
        LbArenaSimul.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
    }
}
