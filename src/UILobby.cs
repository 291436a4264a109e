/*
 * Drives the main lobby screen: it shows or hides the lobby buttons and keeps their countdowns,
 * red dots and badges current from account, guild and resource data held in singletons. OpenUI
 * activates the screen and then refreshes each section. Inactive-screen guards in the raid
 * updaters mean the object must be active before they run. OnEnable and OnDisable pair the
 * subscriptions to account notifications and shop-close callbacks. Per-second coroutines poll
 * server time for the guild raid, guild war, boss, gift box and connect package. Click handlers
 * either open menus through the lobby controller or send a packet whose ack callback continues the
 * flow.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UILobby : MonoBehaviour, IManagerUI
{
    /// <summary>
    /// Backing field for cachedGameObject; it stays null until the getter first runs.
    /// </summary>
    protected GameObject mGo;
	[HideInInspector]
	public GameObject cachedGameObject
	{
        // Lazily caches gameObject on first access, so later reads return the stored reference.
        get
        {
            if (mGo == null) mGo = gameObject;
            return mGo;
        }
	}

    #region UI Object
    /// <summary>
    /// The UI object references below are assigned in the Inspector; the methods here dereference
    /// most of them without null checks.
    /// </summary>
    public UIAccount uiAccount;

    // Bottom Right Button
    public UIGrid BottomRightGrid;
    public GameObject BtGuildRaid;
    public GameObject BtGuildWar;

    // Right Button
    public UIGrid RightGrid;
    public UIButtonColor BtColorGuildGiftBox;
    public UISprite SpGuildGiftBox;
	public UILabel LbGuildGiftBox;
    public UILobbyBtGlobalBuff GuildGlobalBuff;     // 길드 레이드 버프 UI
    public UIButton BtBigBoss;
    public UILabel LbBigBoss;
    public UIButton BtPersonalRaid;
    public UILabel LbPersonalRaid;

    public UIButton BtArenaCup;

    public UIButton BtDeathKnight;

    // Left Button
    public UISprite SpDesk;
    public UIGrid GridDeskBtns;
    public UISprite SpDeskArrow;
    public GameObject goKakaoFriends;
    public GameObject goFacebookHome;
    public GameObject MemorandumRedDot;
    public UISprite SpPictorialReddot;
    public UISprite SpDeskRedDot;
    public GameObject MarkQuest;

    // growth package
    public UIButton BtGrowthPackage;
    public UILabel LbGrowthPackage;

    // connect package
    public UIButtonColor BtConnectPackage;
    public UILabel LbConnectPackage;
    /// <summary>
    /// Minimum number of seconds between guild big boss status requests sent from OnClick_BigBoss.
    /// </summary>
    const float BigBossStatusCheckInterval = 30f;

	public GameObject MarkEvent;

    // 돌아온 서버용 성장 패키지
    public GameObject GrowthPackageRedDot;

    public GameObject goEventButton;

    public GameObject MarkDestinyKnightFirstClick;

    public GameObject UnlockDestinyKnight;
	public GameObject MarkMission;

    public GameObject touchProtector;

    #endregion UI Object
    #region // 버프 UI 리스트
    /// <summary>
    /// Pool of shop-type buff icons parented under RightGrid. UpdateRight grows it when more buffs
    /// exist than icons and hides the surplus, so it never shrinks.
    /// </summary>
    List<UILobbyBtGlobalBuff> ListShopTypeBuffUI = new List<UILobbyBtGlobalBuff>();
    #endregion
    #region // 길드버프 스프라이트 네임
    /// <summary>
    /// Sprite names swapped onto SpGuildGiftBox by UpdateRight depending on whether the gift box
    /// open time has passed.
    /// </summary>
    public static string GiftBoxSprName_Close = "ui_icon_gbox_01";
    public static string GiftBoxSprName_Open = "ui_icon_gbox_02";
    #endregion

    /// <summary>
    /// Wires the big boss long-press listener and pre-creates three buff icons. It also registers
    /// this lobby with the controller. BigBossStatusCheckTime starts at the current time, so the
    /// first status request from OnClick_BigBoss is only allowed 30 seconds after Awake.
    /// </summary>
    void Awake()
    {
        UIEventListener.Get(BtBigBoss.cachedGameObject).onPress = OnPress_BigBoss;

        // 버프 UI 아이콘 미리 선제 생성.
        PrecacheShopTypeBuff(3);

        MainLobbyController.mc.lobby = this;

        BigBossStatusCheckTime = RealTime.time;
    }

    /// <summary>
    /// Subscribes to account notifications; each subscription has a matching removal in OnDisable,
    /// so any handler added here must also be removed there. It clears and nulls the cached raid
    /// member and friend lists so other screens reload them, and starts the polling coroutines.
    /// </summary>
    void OnEnable()
    {
        AccountInfo.ChangeBigBossStatusNoti += UpdateBigBossStatus;
        AccountInfo.ChangePersonalRaidBossStatus += UpdatePersonalRaidStatus;
        AccountInfo.ChangeGlobalBuffNoti += UpdateRight;
        if ((NetDataManager.ListRaidMembers != null))
        {
            NetDataManager.ListRaidMembers.Clear();
            NetDataManager.ListRaidMembers = null;
        }
        if ((NetDataManager.FriendList != null))
        {
            NetDataManager.FriendList.Clear();
            NetDataManager.FriendList = null;
        }
        if ((NetDataManager.FriendStageList != null))
        {
            NetDataManager.FriendStageList.Clear();
            NetDataManager.FriendStageList = null;
        }
        Popup_Shop.callbackClosed += CheckBuyGrowthPackage;
        Popup_Shop.callbackClosed += CheckBuyConnectPackage;
        StartCoroutine(UpdateRemainRaid());
        // When guild war content is locked, the button is hidden and its ticker never starts;
        // otherwise TickGuildWarTime controls visibility.
        if(Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.GUILDWAR) == true)
        {
            BtGuildWar.SetActive(false);
        }
        else
        {
            StartCoroutine(TickGuildWarTime());
        }
        // The connect-package expiry watcher only runs when one day or less remains, as last
        // stored in remainDays.
        if(Singleton<AccountInfo>.instance.package.remainDays <= 1)
            StartCoroutine(UpdateConnectPackage());
    }

    void OnDisable()
    {
        AccountInfo.ChangeBigBossStatusNoti -= UpdateBigBossStatus;
        AccountInfo.ChangePersonalRaidBossStatus -= UpdatePersonalRaidStatus;
        AccountInfo.ChangeGlobalBuffNoti -= UpdateRight;
        Popup_Shop.callbackClosed -= CheckBuyGrowthPackage;
        Popup_Shop.callbackClosed -= CheckBuyConnectPackage;
    }
    
    /// <summary>
    /// Activates the lobby and refreshes every section. cachedGameObject is set active before
    /// UpdateBigBossStatus and UpdatePersonalRaidStatus because both return early while the object
    /// is inactive.
    /// </summary>
    public void OpenUI()
    {
        if (goFacebookHome != null)
        {
            goFacebookHome.SetActive(true);
        }

        if (goKakaoFriends != null)
        {
            goKakaoFriends.SetActive(false);
        }

        GridDeskBtns.repositionNow = true;
        if (goEventButton != null)
        {
            if (Singleton<VersionChecker>.instance.isDontShowEvent)
            {
                goEventButton.SetActive(false);
            }
        }

        cachedGameObject.SetActive(true);

        UpdateBigBossStatus();
        UpdatePersonalRaidStatus();
        UpdateRight();

        DayCheck();
        // UpdatePictorialRedDot runs before UpdateMemorandumStatus because the latter calls
        // UpdateDeskRedDot, which reads the pictorial dot's active state.
        UpdatePictorialRedDot();
        UpdateMemorandumStatus();

        CheckBuyGrowthPackage();
        CheckBuyConnectPackage();

        BtArenaCup.cachedGameObject.SetActive(Singleton<AccountInfo>.instance.IsShowArenaCup);

        BtDeathKnight.cachedGameObject.SetActive(!Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.DEATHKNIGHT));

        BottomRightGrid.repositionNow = true;

        MarkQuest.SetActive(Singleton<AccountInfo>.instance.Quest.HasCompleteQuest());

        GrowthPackageRedDot.SetActive(HasNewGrowthReward());
        // bUnlockDestinyKnight drives the first-click marker and is set only when the content is
        // unlocked but its tutorial is not cleared. bDefaultDestinyKnight drives the lock overlay
        // and is set only when the content is locked.
        bool bUnlockDestinyKnight = false;
        bool bDefaultDestinyKnight = false;
        if (Singleton<ResourceManager>.instance.CheckContentsUnlock(ResLockContents.eContents.UI_DEATH_KNIGHT))
        {
            if (!TutorialManager.CheckTutorialClear(TutorialManager.eTutorial.DeathKnight))
            {
                bUnlockDestinyKnight = true;
            }
            BtDeathKnight.defaultColor = Color.white;
        }
        else
        {
            // A locked button is tinted grey, and clearing tweenTarget stops the button from
            // applying its press colour tween.
            BtDeathKnight.defaultColor = new Color32(100, 100, 100, 255);
            BtDeathKnight.tweenTarget = null;
            bDefaultDestinyKnight = true;
        }

        // Each marker's active state is written only when it differs from the computed flag.
        if (MarkDestinyKnightFirstClick.activeSelf != bUnlockDestinyKnight)
            MarkDestinyKnightFirstClick.SetActive(bUnlockDestinyKnight);

        if (UnlockDestinyKnight.activeSelf != bDefaultDestinyKnight)
            UnlockDestinyKnight.SetActive(bDefaultDestinyKnight);
		
		UpdateMissionNotice();

        // Requests a guild big boss status refresh with no ack callback. It needs three things:
        // the controller's refresh is complete, the player is in a guild (uid above zero), and the
        // account's interval check allows it.
        if (MainLobbyController.mc.bCompleteRefresh && Singleton<AccountInfo>.instance.guild.uid > 0 && Singleton<AccountInfo>.instance.bCheckBigBossStatusInterval())
        {
            NetWork_LoadGuildBigBoss_Status packet = (NetWork_LoadGuildBigBoss_Status)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_GUILDBIGBOSS_STATUS, null, 0.0f);
            packet.Send();
        }
    }

    /// <summary>
    /// Because bNotice is true, the comparison reduces to the value HasNotice returns.
    /// </summary>
    public void UpdateMissionNotice()
    {
        bool bNotice = true;
        MarkMission.SetActive(bNotice == Singleton<AccountInfo>.instance.missionInfo.HasNotice());
    }

    /// <summary>
    /// Only deactivates the object; bDontDestroy is not used.
    /// </summary>
    public void CloseUI(bool bDontDestroy)
    {
        cachedGameObject.SetActive(false);
    }

    public void OnClickHeroMng()
    {
        UIHeroMngMain.IsVisit = false;
        MainLobbyController.mc.OpenMenu(eUI.UI_HERO);
    }

    /// <summary>
    /// When the content is unlocked it opens the menu. Otherwise it closes any open centre tooltip
    /// and explains the lock. If the lock is tied to a stage, the tooltip names that stage and its
    /// difficulty; with no stage it shows a generic lock message.
    /// </summary>
    public void OnClickDeathKnightMng()
    {
        if (Singleton<ResourceManager>.instance.CheckContentsUnlock(ResLockContents.eContents.UI_DEATH_KNIGHT))
        {
            MainLobbyController.mc.OpenMenu(eUI.UI_DEATH_KNIGHT);
        }
        else
        {
            if (Popup_TooltipCenter.bActiveTooltip == true)
                Singleton_AssetUI<Popup_TooltipCenter>.instance.Hide();

            ResLockContents lockContents = Singleton<ResourceManager>.instance.GetContentsLock(ResLockContents.eContents.UI_DEATH_KNIGHT);
            if (lockContents.stage_index > 0)
            {
                ResMap stage = Singleton<ResourceManager>.instance.GetResMap(lockContents.stage_index);
                if (stage != null)
                {
                    string diffTag;
                    // Difficulty 1 to 4 maps to Normal, Hard, VeryHard and Hell; any other value
                    // falls back to Normal.
                    switch (stage.Difficulty)
                    {
                        case 1:
                            diffTag = LocKeys.Difficulty_Normal;
                            break;
                        case 2:
                            diffTag = LocKeys.Difficulty_Hard;
                            break;
                        case 3:
                            diffTag = LocKeys.Difficulty_VeryHard;
                            break;
                        case 4:
                            diffTag = LocKeys.Difficulty_Hell;
                            break;
                        default:
                            diffTag = LocKeys.Difficulty_Normal;
                            break;
                    }

                    // The shared StringBuilder is emptied before formatting and again after use,
                    // so the next caller starts with an empty buffer.
                    Utility.Game.sharedSB.Length = 0;
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.ContentsLock), Localization.Get(diffTag), stage.Name);
                    Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Utility.Game.sharedSB.ToString(), 0, 1.3f);
                    Utility.Game.sharedSB.Length = 0;
                }
            }
            else
            {
                Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Localization.Get(LocKeys.ContentsForceLock), 0, 1.3f);
            }
        }
    }

    /// <summary>
    /// Opens the shop on its Key category and checks the shop trigger. An ad plays only when
    /// vungleShowType equals 5.
    /// </summary>
    public void OnClickShop()
    {
        Popup_Shop.instance.OpenUI(ResItem.eType.None, EShopMainCategory.Key, -1);
        Singleton<RedFrescaInfo>.instance.CheckRedFresca(ResRedFrescaCondition.eAction.Shop);

        if ((Singleton<VersionChecker>.instance.vungleShowType == 5))
            Vungle.playAd((Singleton<VersionChecker>.instance.isVungleShowOnce), false, string.Empty, 6);
    }

    public void OnClickFriendMng()
    {
        MoveToFriendMng();
    }

    public void MoveToFriendMng()
    {
        if (MainLobbyController.mc != null)
        {
            MainLobbyController.mc.OpenMenu(eUI.UI_FRIENDS);
        }
    }

    public void OnClickQuest()
    {
        Popup_Quest.instance.OpenPopup();
    }

    public void OnClickMission()
    {
        Popup_Mission.instance.OpenWindow();
    }

    public void OnClick_GuildRaid()
    {
        MainLobbyController.mc.OpenMenu(eUI.UI_GUILDRAID);
    }

    /// <summary>
    /// Polls once per second. Before the raid window starts the button is hidden; during the window
    /// it is shown. After the window ends the current state is left as it is. The grid repositions
    /// only when visibility actually changes.
    /// </summary>
    IEnumerator UpdateRemainRaid()
    {
        while (true)
        {
            DateTime StartTime, EndTime;
            Singleton<AccountInfo>.instance.guild.GetRaidTime(out StartTime, out EndTime);
            if (AccountInfo.ServerTime < StartTime)
            {
                if (BtGuildRaid.activeSelf)
                {
                    BtGuildRaid.SetActive(false);
                    BottomRightGrid.repositionNow = true;
                }
            }
            else if (AccountInfo.ServerTime < EndTime)
            {
                if (BtGuildRaid.activeSelf == false)
                {
                    BtGuildRaid.SetActive(true);
                    BottomRightGrid.repositionNow = true;
                }
            }
            yield return Utility.Game.WaitSeconds_1;
        }
    }

    /// <summary>
    /// Players whose guild.joinedPast flag is false get a confirm-only message box and the menu is
    /// not opened.
    /// </summary>
    public void OnClick_GuildWar()
    {
        if(Singleton<AccountInfo>.instance.guild.joinedPast == false)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.GuildWarCanNotEnter), null, null);
            return;
        }

        MainLobbyController.mc.OpenMenu(eUI.UI_GUILDWAR);
    }

    /// <summary>
    /// Once per second, flips the button whenever its active state disagrees with isGuildWarTime
    /// and repositions the grid only on such a change.
    /// </summary>
    IEnumerator TickGuildWarTime()
    {
        while (true)
        {
            bool ActiveButton = BtGuildWar.activeSelf;
            if(ActiveButton != Singleton<AccountInfo>.instance.isGuildWarTime())
            {
                BtGuildWar.SetActive(!ActiveButton);
                BottomRightGrid.repositionNow = true;
            }
            yield return Utility.Game.WaitSeconds_1;
        }
    }

    /// <summary>
    /// Converts the last visited continent into a world map ID by adding 100; for example,
    /// continent 3 gives 103. When the stored value is zero or below, 0 is passed.
    /// </summary>
    public void OnClickStart()
    {
        if (MainLobbyController.mc == null)
            return;

        int iBattleContinentID = 0;
        int iLastContinent = Singleton<AccountInfo>.instance.stage.LoadLastContinent();
        if (iLastContinent > 0)
        {
            iBattleContinentID = 100 + iLastContinent;
        }

        MainLobbyController.mc.MapController2D.OnClickWorldMapUI(iBattleContinentID);
    }

    void CompletedFadeOut()
    {
    }

    /// <summary>
    /// Handle to the running boss countdown, kept so UpdateBigBossStatus can stop it before
    /// starting a new one and only one countdown runs at a time.
    /// </summary>
    IEnumerator CorBigBossStatus;
    /// <summary>
    /// Does nothing while the lobby is inactive. A status of None or no remaining time hides the
    /// button and repositions the grid. Otherwise the button is shown, with a grid reposition only
    /// if it was hidden, and a fresh countdown starts.
    /// </summary>
    public void UpdateBigBossStatus()
    {
        if (cachedGameObject.activeSelf == false)
            return;

        if (CorBigBossStatus != null)
            StopCoroutine(CorBigBossStatus);
        CorBigBossStatus = null;

        if ((Singleton<AccountInfo>.instance.guild.BigBossInfo.Status == SBigBossInfo.eStatus.None) || (Singleton<AccountInfo>.instance.guild.BigBossInfo.tsRemainTime.TotalSeconds <= 0))
        {
            BtBigBoss.cachedGameObject.SetActive(false);
            UpdateRightGrid();
            return;
        }
        if (BtBigBoss.cachedGameObject.activeSelf == false)
        {
            BtBigBoss.cachedGameObject.SetActive(true);
            UpdateRightGrid();
        }

        StartCoroutine(CorBigBossStatus = CorBigBossStatusFunc());
    }

    /// <summary>
    /// Refreshes the label once per second. At one hour or more it shows whole hours, so 2h40m
    /// shows 2. Under an hour it shows minutes and seconds, so 0h12m05s shows 12:05. At zero or
    /// below it calls UpdateBigBossStatus, which hides the button, and ends the loop.
    /// </summary>
    IEnumerator CorBigBossStatusFunc()
    {
        while (true)
        {
            TimeSpan Remain = Singleton<AccountInfo>.instance.guild.BigBossInfo.tsRemainTime;
            if (Remain.TotalHours >= 1)
            {
                LbBigBoss.text = Utility.Game.AppendForamtString(Localization.Get(LocKeys.HourFormat), (int)Remain.TotalHours);
            }
            else
            if (Remain.TotalSeconds > 0)
            {
                LbBigBoss.text = Utility.Game.GetTimeFormat(Remain.Minutes, Remain.Seconds);
            }
            else
            {
                UpdateBigBossStatus();
                yield break;
            }
            yield return Utility.Game.WaitSeconds_1;
        }
    }

    /// <summary>
    /// Real time at which the big boss button went down; 0 means the button is not being held.
    /// </summary>
    float BigBossPressTime = 0;
    /// <summary>
    /// Records the press time on press and resets it to 0 on release; Update turns a long hold into
    /// a tooltip.
    /// </summary>
    void OnPress_BigBoss(GameObject go, bool state)
    {
        if (state)
            BigBossPressTime = RealTime.time;
        else
            BigBossPressTime = 0;
    }

    /// <summary>
    /// After the button has been held for more than 2 seconds, shows the boss tooltip once and
    /// resets the press time so it does not repeat during the same hold. The event marker is then
    /// synced every frame, but written only when its state differs from IsEventHighlight.
    /// </summary>
    void Update()
    {
        if (BigBossPressTime > 0)
        {
            if (RealTime.time - BigBossPressTime > 2)
            {
                BigBossToolTip();
                BigBossPressTime = 0;
            }
        }

		if (Singleton<AccountInfo>.instance.IsEventHighlight())
		{
			if(!MarkEvent.activeSelf)
				MarkEvent.SetActive(true);
		}
		else
		{
			if(MarkEvent.activeSelf)
				MarkEvent.SetActive(false);
		}

    }

    /// <summary>
    /// Ack for the status request sent from OnClick_BigBoss. On success, a Find status shows the
    /// tooltip and an Open status jumps to the boss continent (100 plus iContinent). None and
    /// failure codes do nothing.
    /// </summary>
    void AckBigBossStatus(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            switch (Singleton<AccountInfo>.instance.guild.BigBossInfo.Status)
            {
                case SBigBossInfo.eStatus.None:
                    break;
                case SBigBossInfo.eStatus.Find:
                    BigBossToolTip();
                    break;
                case SBigBossInfo.eStatus.Open:
                    MainLobbyController.mc.MapController2D.OnClickWorldMapUI(100 + Singleton<AccountInfo>.instance.guild.BigBossInfo.iContinent);
                    break;
            }
        }
    }

    /// <summary>
    /// Time of the last status request sent from OnClick_BigBoss; Awake seeds it.
    /// </summary>
    float BigBossStatusCheckTime;
    /// <summary>
    /// In Find status, a server request is sent only if 30 seconds have passed since the last one.
    /// For example, with the last request at t=100, a tap at t=120 shows the local tooltip and a
    /// tap at t=131 sends a new request. Any other status goes straight to the boss continent map.
    /// </summary>
    public void OnClick_BigBoss()
    {
        if (Singleton<AccountInfo>.instance.guild.BigBossInfo.Status == SBigBossInfo.eStatus.Find)
        {
            if (RealTime.time >= (BigBossStatusCheckTime + BigBossStatusCheckInterval))
            {
                BigBossStatusCheckTime = RealTime.time;
                NetWork_LoadGuildBigBoss_Status packet = (NetWork_LoadGuildBigBoss_Status)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_GUILDBIGBOSS_STATUS, AckBigBossStatus, 0.0f);
                packet.Send();
            }
            else
            {
                BigBossToolTip();
            }
        }
        else
        {
            MainLobbyController.mc.MapController2D.OnClickWorldMapUI(100 + Singleton<AccountInfo>.instance.guild.BigBossInfo.iContinent);
        }
    }

    /// <summary>
    /// Find status formats the finder's name, the remaining hours, minutes and seconds, and the
    /// guild table's find time into the tooltip. Any other status shows only minutes and seconds.
    /// </summary>
    void BigBossToolTip()
    {
        TimeSpan remain = Singleton<AccountInfo>.instance.guild.BigBossInfo.tsRemainTime;
        Utility.Game.sharedSB.Length = 0;
        if (Singleton<AccountInfo>.instance.guild.BigBossInfo.Status == SBigBossInfo.eStatus.Find)
        {
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_BigbossFindTooltip), new object[] { Singleton<AccountInfo>.instance.guild.BigBossInfo.FinderName, remain.Hours, remain.Minutes, remain.Seconds, Singleton<ResourceManager>.instance.GetResGuildInfo().iBigBossRemainTime_Find });
        }
        else
        {
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_BigbossOpenTooltip), remain.Minutes, remain.Seconds);
        }
        Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.LOC_Notice), Utility.Game.sharedSB.ToString(), 0, 4.0f);
        Utility.Game.sharedSB.Length = 0;
    }

    /// <summary>
    /// Handle to the running personal raid countdown; it is stopped and replaced on each
    /// UpdatePersonalRaidStatus call.
    /// </summary>
    IEnumerator CorPersonalRaidStatus;
    /// <summary>
    /// Works like UpdateBigBossStatus, using the personal raid status and remaining time: it
    /// returns early while inactive, hides the button on None or zero time, and otherwise shows it
    /// and restarts the countdown.
    /// </summary>
    public void UpdatePersonalRaidStatus()
    {
        if (cachedGameObject.activeSelf == false)
            return;

        if (CorPersonalRaidStatus != null)
            StopCoroutine(CorPersonalRaidStatus);
        CorPersonalRaidStatus = null;

        if ((Singleton<AccountInfo>.instance.PersonalRaid.Status == SPersonalRaid.eStatus.None) || (Singleton<AccountInfo>.instance.PersonalRaid.tsRemainTime.TotalSeconds <= 0))
        {
            BtPersonalRaid.cachedGameObject.SetActive(false);
            UpdateRightGrid();
            return;
        }
        if (BtPersonalRaid.cachedGameObject.activeSelf == false)
        {
            BtPersonalRaid.cachedGameObject.SetActive(true);
            UpdateRightGrid();
        }

        StartCoroutine(CorPersonalRaidStatus = CorPersonalRaidStatusFunc());
    }

    /// <summary>
    /// Counts down like CorBigBossStatusFunc: whole hours at one hour or more, minutes and seconds
    /// below that, and a final status refresh and exit at zero.
    /// </summary>
    IEnumerator CorPersonalRaidStatusFunc()
    {
        while (true)
        {
            TimeSpan Remain = Singleton<AccountInfo>.instance.PersonalRaid.tsRemainTime;
            if (Remain.TotalHours >= 1)
            {
                LbPersonalRaid.text = Utility.Game.AppendForamtString(Localization.Get(LocKeys.HourFormat), (int)Remain.TotalHours);
            }
            else
            if (Remain.TotalSeconds > 0)
            {
                LbPersonalRaid.text = Utility.Game.GetTimeFormat(Remain.Minutes, Remain.Seconds);
            }
            else
            {
                UpdatePersonalRaidStatus();
                yield break;
            }
            yield return Utility.Game.WaitSeconds_1;
        }
    }

    public void OnClick_PersonalRaid()
    {
        MainLobbyController.mc.OpenMenu(eUI.UI_PERSONALRAID);
    }

    /// <summary>
    /// Does nothing while the open time is still now or in the future. Otherwise it asks for
    /// confirmation with a message that includes last week's raid rank.
    /// </summary>
    public void OnClickGuildGiftBox()
    {
        if (Singleton<AccountInfo>.instance.guild.DtGiftBoxOpenTime >= AccountInfo.ServerTime)
            return;
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, PopupResult_OpenGuildGiftBox, string.Empty, Utility.Game.AppendForamtString(Localization.Get(LocKeys.Msg_ReqGuildBoxOpen), Singleton<AccountInfo>.instance.guild.lastWeekRaidRank));
    }

    /// <summary>
    /// A cancelled popup returns without sending; confirming sends the gift box request, whose ack
    /// refreshes the right column.
    /// </summary>
    void PopupResult_OpenGuildGiftBox(bool bResult)
    {
        if (bResult == false)
            return;

        NetWork_Guild_GiftBox packet = (NetWork_Guild_GiftBox)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_GIFTBOX, NetAck_OpenGuildGiftBox, 0.0f);
		packet.Send();
    }

    /// <summary>
    /// Failure codes leave the UI untouched; success rebuilds the right column through UpdateRight.
    /// </summary>
    void NetAck_OpenGuildGiftBox(ErrorCode Code)
    {
		if( Code != ErrorCode.SUCCESS )
		{
			return;
		}
        UpdateRight();
    }


    /// <summary>
    /// Instantiates iCount buff icons from the lobby bundle prefab under RightGrid. Each icon's
    /// local position, rotation and scale are reset so the grid controls its layout. The component
    /// is stored in the pool in creation order.
    /// </summary>
    void PrecacheShopTypeBuff(int iCount)
    {
        UnityEngine.Object EffPrefab = GetPrefab_GlobalBuffUI();
        Transform target = RightGrid.transform;
        for (int n = 0; n < iCount; n++)
        {
            GameObject goUI = GameObject.Instantiate(EffPrefab) as GameObject;
            Transform buffTr = goUI.transform;
            buffTr.parent = target;
            buffTr.localPosition = Vector3.zero;
            buffTr.localRotation = Quaternion.identity;
            buffTr.localScale = Vector3.one;
            ListShopTypeBuffUI.Add(goUI.GetComponent<UILobbyBtGlobalBuff>());
        }
    }

    /// <summary>
    /// The prefab is looked up by the type name of UILobbyBtGlobalBuff, so the asset must carry
    /// that name.
    /// </summary>
    UnityEngine.Object GetPrefab_GlobalBuffUI()
    {
        string PrefabName = typeof(UILobbyBtGlobalBuff).Name;
        return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UILobby, PrefabName, ResourceManager.StringKeys.ext);
    }
    /// <summary>
    /// Rebuilds the right column. Any gift box countdown is stopped first. A guild-type global buff
    /// replaces the gift box button; without one, the gift box shows and the guild buff icon hides.
    /// Then shop buffs are bound to pooled icons and the grid is repositioned.
    /// </summary>
    public void UpdateRight()
    {
        if (CorGuildGiftBoxTime != null)
            StopCoroutine(CorGuildGiftBoxTime);

        if (Singleton<AccountInfo>.instance.GlobalBuff.GuildType != null)
        {
            if(BtColorGuildGiftBox.cachedGameObject.activeSelf)
                BtColorGuildGiftBox.cachedGameObject.SetActive(false);

            GuildGlobalBuff.SetBuffData(Singleton<AccountInfo>.instance.GlobalBuff.GuildType);
            if (GuildGlobalBuff.cachedGameObject.activeSelf == false)
                GuildGlobalBuff.cachedGameObject.SetActive(true);
        }
        else
        {
            if(BtColorGuildGiftBox.cachedGameObject.activeSelf == false)
                BtColorGuildGiftBox.cachedGameObject.SetActive(true);

            if (GuildGlobalBuff.cachedGameObject.activeSelf)
                GuildGlobalBuff.cachedGameObject.SetActive(false);
        }

        // The gift box stays visible only for a guild member (uid above zero) with a positive
        // last-week raid rank. For example, uid 12 with rank 0 hides it.
        if (BtColorGuildGiftBox.cachedGameObject.activeSelf)
        {
            bool ShowGiftBox = (0 < Singleton<AccountInfo>.instance.guild.uid) && (0 < Singleton<AccountInfo>.instance.guild.lastWeekRaidRank);
            if (BtColorGuildGiftBox.cachedGameObject.activeSelf != ShowGiftBox)
                BtColorGuildGiftBox.cachedGameObject.SetActive(ShowGiftBox);
            if (ShowGiftBox)
            {
                // Once the open time has passed, the box shows its closed sprite and a zero timer.
                // Before that it shows the open sprite and a countdown.
                if (Singleton<AccountInfo>.instance.guild.DtGiftBoxOpenTime < AccountInfo.ServerTime)
                {
                    SpGuildGiftBox.spriteName = GiftBoxSprName_Close;
                    LbGuildGiftBox.text = Utility.Game.GetTimeFormat(0, 0);
                }
                else
                {
                    SpGuildGiftBox.spriteName = GiftBoxSprName_Open;

                    StartCoroutine(CorGuildGiftBoxTime = CorGuildGiftBoxTimeFunc());
                }
            }
        }

        List<BuffInfo> shopTypeBuffInfo = new List<BuffInfo>();
        Singleton<AccountInfo>.instance.GlobalBuff.GetBuffListOfType(ResGlobalBuff.eType.shop, ref shopTypeBuffInfo);
        // Grows the pool when there are more buffs than icons; for example, 5 shop buffs with 3
        // icons creates 2 more.
        int extraShopTypeCount = shopTypeBuffInfo.Count - ListShopTypeBuffUI.Count;
        if (extraShopTypeCount > 0)
        {
            PrecacheShopTypeBuff(extraShopTypeCount);
        }
        // Icon n shows buff n while n is within the buff count; the rest are hidden. With 2 buffs
        // and 5 icons, icons 2 to 4 are hidden.
        for (int n = 0; n < ListShopTypeBuffUI.Count; n++)
        {
            UILobbyBtGlobalBuff buff = ListShopTypeBuffUI[n];
            if (n < shopTypeBuffInfo.Count)
            {
                buff.SetBuffData(shopTypeBuffInfo[n]);
                if(buff.cachedGameObject.activeSelf == false)
                    buff.cachedGameObject.SetActive(true);
            }
            else
            {
                if(buff.cachedGameObject.activeSelf)
                    buff.cachedGameObject.SetActive(false);
            }
        }
        UpdateRightGrid();
    }

    /// <summary>
    /// Handle to the gift box countdown; UpdateRight stops it before possibly starting a new one.
    /// </summary>
    IEnumerator CorGuildGiftBoxTime;
    /// <summary>
    /// Shows the time left until the gift box open time. It refreshes every 60 seconds while an
    /// hour or more remains and every second below that. Once the time passes it calls UpdateRight
    /// and exits.
    /// </summary>
    IEnumerator CorGuildGiftBoxTimeFunc()
    {
        while (true)
        {
            if (Singleton<AccountInfo>.instance.guild.DtGiftBoxOpenTime < AccountInfo.ServerTime)
            {
                UpdateRight();
                yield break;
            }

            TimeSpan Remain = Singleton<AccountInfo>.instance.guild.DtGiftBoxOpenTime.Subtract(AccountInfo.ServerTime);
            LbGuildGiftBox.text = UILobbyBtGlobalBuff.GetTimeFormat(Remain);

            float fNextTime = 60;
            if (Remain.TotalHours < 1)
                fNextTime = 1;

            yield return new WaitForSeconds(fNextTime);
        }
    }

    /// <summary>
    /// Called after any right-column button changes visibility; it lays out the grid and resizes
    /// the widget collider to the new content.
    /// </summary>
    void UpdateRightGrid()
    {
        RightGrid.Reposition();
        NGUITools.UpdateWidgetCollider(RightGrid.gameObject);
    }
    
    /// <summary>
    /// Skips the server request when the last check date is set (not MaxValue) and its day-of-month
    /// matches the server's. Only the Day field is compared, not month or year. Otherwise it sends
    /// a day check, and its ack continues with DoNotice.
    /// </summary>
    public void DayCheck()
    {
        if ((Singleton<AccountInfo>.instance.account.lastDayCheckDate != DateTime.MaxValue) &&
            (Singleton<AccountInfo>.instance.account.lastDayCheckDate.Day == AccountInfo.ServerTime.Day))
        {
            DoNotice();
        }
        else
        {
            NetWork_DayCheck packet = (NetWork_DayCheck)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_DAY_CHECK, NetCheckAttendance, 0.0f);
            packet.Send();
        }
    }

    /// <summary>
    /// A failed day check ends the chain, so no notice, attendance or connect-package popup
    /// appears.
    /// </summary>
    void NetCheckAttendance(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
            return;
        DoNotice();
    }

    /// <summary>
    /// Start of the login popup chain: notice, then attendance, then connect package. The chain is
    /// skipped entirely during a tutorial or scenario. With a notice pending, the stored
    /// notice-entry key is deleted and the notice window calls DoAttendance when closed.
    /// </summary>
    public void DoNotice()
    {
        if ((TutorialManager.isTutorial == true) || (TutorialManager.isScenario == true))
            return;

        if (Singleton<AccountInfo>.instance.isNotice() == true)
        {
            EncryptedPlayerPrefs.DeleteKey(Utility.PrefKeys.NoticeEnter);
            Singleton_AssetUI<Popup_Notice>.instance.OpenWindow(DoAttendance);
        }
        else
        {
            DoAttendance(true);
        }
    }

    /// <summary>
    /// isNext true continues the login chain: an attended account sees the attendance window, which
    /// then calls DoConnectPackage; otherwise DoConnectPackage runs immediately. isNext false, used
    /// by the attendance button, only opens the window with no follow-up.
    /// </summary>
    public void DoAttendance( bool isNext )
    {
        if (isNext == true)
        {
            if (Singleton<AccountInfo>.instance.attendance.isAttended == true)
                SwitchAttendance(DoConnectPackage);
            else
                DoConnectPackage(true);
        }
        else
        {
            SwitchAttendance();
        }
    }

    /// <summary>
    /// Basic attendance uses the regular window; any other type uses the special one. The optional
    /// delegate is handed to the window.
    /// </summary>
    void SwitchAttendance(ResultDelegate dele = null)
    {
        bool Result = (Singleton<AccountInfo>.instance.attendance.attendanceType == ResAttendanceData.eAttendanceType.Basic);
        if (Result == true)
            Popup_Attendance.instance.OpenWindow(dele);
        else
            Popup_SpecialAttendance.instance.OpenWindow(dele);
    }

    /// <summary>
    /// Shows the connect package image popup at most once per set flag, because the flag is cleared
    /// after showing. It is skipped on a false isNext or when guest login is allowed.
    /// </summary>
    public void DoConnectPackage(bool isNext)
    {
        if (isNext && Singleton<AccountInfo>.instance.package.isConnectPackageShowPopup && !Singleton<VersionChecker>.instance.IsAllowGuestLogin)
        {
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.ConnectPackageDesc), Singleton<AccountInfo>.instance.package.rewardItemCount, Singleton<AccountInfo>.instance.package.remainDays);
            Singleton_AssetUI<Popup_MessageImage>.instance.OpenPopup_CustomImage(Localization.Get(LocKeys.ConnectPackage), Utility.Game.sharedSB.ToString(), Singleton<AccountInfo>.instance.package.connectPackageImgPath);
            Utility.Game.sharedSB.Length = 0;
            Singleton<AccountInfo>.instance.package.isConnectPackageShowPopup = false;
        }
    }

    /// <summary>
    /// Easing used by the desk slide tween.
    /// </summary>
    UITweener.Method Method = UITweener.Method.EaseOut;
    /// <summary>
    /// Toggles the desk panel between local x of 0 and the sprite width with a 0.75 second tween.
    /// The arrow is unflipped at 0 and flipped horizontally at the width. The target depends on the
    /// current position, so tapping again mid-tween picks it from wherever the panel is.
    /// </summary>
    public void OnClick_Desk()
    {
        Vector3 V = SpDesk.cachedTransform.localPosition;

        if (V.x == 0)
            V.x = SpDesk.width;
        else
            V.x = 0;

        TweenPosition tweener = TweenPosition.Begin(SpDesk.cachedGameObject, 0.75f, V);
        tweener.method = Method;

        SpDeskArrow.flip = (V.x == 0 ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally);
    }

    public void OnClickPictorialBook()
    {
        MainLobbyController.mc.OpenMenu(eUI.UI_PICTORIAL_BOOK);
    }

    public void OnClick_Help()
    {
		Singleton_AssetUI<Popup_Help>.instance.OpenHelp(10000, true);
	}

    /// <summary>
    /// Routes to the same flow as the Kakao friend button.
    /// </summary>
    public void OnClickDestinyTemple()
    {
        OnClickKakaoFriend();
    }

    public void OnClick_Attendance()
    {
        DoAttendance(false);
    }

    /// <summary>
    /// Returns when no auth link is present; otherwise it refreshes and opens the Kakao friend
    /// page.
    /// </summary>
    public void OnClickKakaoFriend()
    {
        if (AuthLinkInfo.GetLinkType() == AuthLinkInfo.EType.NONE)
            return;

        RefreshKakaoInfo(true);
    }

    /// <summary>
    /// Remembers which page RefreshKakaoInfo was asked for, because the async callbacks that finish
    /// the flow read it later.
    /// </summary>
    bool isKakaoUI;

    /// <summary>
    /// When linked to Kakao and a refresh is needed, it blocks input and starts a chain: user info,
    /// then friends and chats, then friend load, then invite load, then navigation. Otherwise it
    /// navigates at once.
    /// </summary>
    void RefreshKakaoInfo(bool isKakaoPage)
    {
        isKakaoUI = isKakaoPage;

        if ((AuthLinkInfo.GetLinkType() == AuthLinkInfo.EType.KAKAO) &&
            (Singleton<KakaoHandler>.instance.isNeedRefresh == true))
        {
            Singleton_AssetUI<WaitingIndicator>.instance.ForceBlock();
            Singleton<KakaoHandler>.instance.RefreshUserInfo(callback_RefreshUserInfo);
        }
        else
        {
            if (isKakaoPage == true)
                MoveToKakaoPage();
            else
                MoveToFriendMng();
        }
    }

    /// <summary>
    /// The input block is released before branching, so both success and failure unblock the
    /// screen. Success continues to the friends and chats refresh; failure shows the error text.
    /// </summary>
    void callback_RefreshUserInfo(bool bResult, string str)
    {
        Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();
        if (bResult == true)
        {
            Singleton<KakaoHandler>.instance.RefreshFriendsAndChats(callback_RefreshFriendsAndChats);
        }
        else
        {
            KakaoHandler.ShowErrorMessage(str, null);
        }
    }

    /// <summary>
    /// With game friends already counted, the server load is skipped. Otherwise it asks for a
    /// friend ID list with argument 20 and sends those IDs to the server. A null list skips the
    /// request and continues as success.
    /// </summary>
    void callback_RefreshFriendsAndChats(bool bResult, string str)
    {
        if (bResult == true)
        {
            if (Singleton<KakaoHandler>.instance.kakaoGameFriendCount > 0)
            {
                NetCallback_LoadKakaoFriends(ErrorCode.SUCCESS);
            }
            else
            {
                long[] kakaoGameFriendList = Singleton<KakaoHandler>.instance.GetKakaoGameFriendList_NoInfo(20);
                if(kakaoGameFriendList == null)
                {
                    NetCallback_LoadKakaoFriends(ErrorCode.SUCCESS);
                }
                else
                {
                    NetWork_Kakao_Friend_Load packet = (NetWork_Kakao_Friend_Load)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_KAKAO_FRIEND_LOAD, NetCallback_LoadKakaoFriends, 0.0f);
                    packet.Send(kakaoGameFriendList);
                }
            }
        }
        else
        {
            KakaoHandler.ShowErrorMessage(str, null);
        }
    }

    /// <summary>
    /// Skips the invite cooldown request when an invite list already exists; otherwise it loads it
    /// from the server. A failure code ends the flow silently.
    /// </summary>
    void NetCallback_LoadKakaoFriends(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            if (Singleton<KakaoHandler>.instance.isExistInviteList == true)
            {
                NetCallback_LoadInvites(ErrorCode.SUCCESS);
            }
            else
            {
                NetWork_Kakao_Invite_Cool_Load packet = (NetWork_Kakao_Invite_Cool_Load)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_KAKAO_INVITE_COOL_LOAD, NetCallback_LoadInvites, 0.0f);
                packet.Send();
            }
        }
    }

    /// <summary>
    /// The last step of the Kakao chain navigates to the page chosen in isKakaoUI, and only on
    /// success.
    /// </summary>
    void NetCallback_LoadInvites(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            if (isKakaoUI == true)
                MoveToKakaoPage();
            else
                MoveToFriendMng();
        }
    }

    /// <summary>
    /// Sorts the Kakao handler's data before the menu opens; the menu opens only when the
    /// controller exists.
    /// </summary>
    void MoveToKakaoPage()
    {
        Singleton<KakaoHandler>.instance.Sort();
        if (MainLobbyController.mc != null)
        {
            MainLobbyController.mc.OpenMenu(eUI.UI_KAKAOFRIEND);
        }
    }

    /// <summary>
    /// The event page opens only after the event token request succeeds; a null packet means
    /// nothing is sent.
    /// </summary>
    public void OnClick_Event()
    {
        NetWork_EventToken packet = (NetWork_EventToken)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_EVENT_TOKEN, NetEventToken, 0.0f);
        if (packet != null)
        {
            packet.Send();
        }
    }

    void NetEventToken(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
            return;

        Singleton<WebViewHandler>.instance.LoadFromURL(WebViewHandler.eWebType.Normal);
    }

    /// <summary>
    /// Syncs the account nickname as the game user ID before opening the home screen.
    /// </summary>
    public void OnClick_OfficialCafe()
    {
        GLink.sharedInstance().syncGameUserId(Singleton<AccountInfo>.instance.account.Nickname);
        GLink.sharedInstance().executeHome();
    }

    public void OnClick_FacebookHome()
    {
        Application.OpenURL(Localization.Get(LocKeys.Config_FacebookURL));
    }

    /// <summary>
    /// Updates the memorandum dot and then the combined desk dot that depends on it.
    /// </summary>
    public void UpdateMemorandumStatus()
    {
        MemorandumRedDot.SetActive(UIMemorandum.HasNewMemorandum());
        UpdateDeskRedDot();
    }

    //--------------------------------------------------
    // UI String Event
    //--------------------------------------------------
    #region UI String Event
    public void OnClick_Memorandum()
    {
        Popup_Memorendum.instance.OpenPopup();
    }

    /// <summary>
    /// The desk dot is on when either the memorandum dot or the pictorial dot is active, so both
    /// must be updated before this runs.
    /// </summary>
    public void UpdateDeskRedDot()
    {
        SpDeskRedDot.cachedGameObject.SetActive(MemorandumRedDot.activeSelf || SpPictorialReddot.cachedGameObject.activeSelf);
    }

    /// <summary>
    /// Sets the dot when any book group can have all its rewards taken; the loop stops at the first
    /// such group.
    /// </summary>
    private void UpdatePictorialRedDot()
    {
        bool hasNew = false;
        foreach(var iter in Singleton<AccountInfo>.instance.Pictorial.DicBookData)
        {
            //  waiting, ready state check
            if (Singleton<AccountInfo>.instance.Pictorial.CanAllTakeReward_Group(iter.Key) == false)
                continue;

            hasNew = true;
            break;
        }

        SpPictorialReddot.cachedGameObject.SetActive(hasNew);
    }

    /// <summary>
    /// Walks the growth table in its stored order and stops at the first tier the account has not
    /// claimed. If the account level reaches that tier, the label shows "take reward" and the
    /// method returns true. Otherwise the label shows the tier's level and it returns false. For
    /// example, with tiers 10, 20 and 30, tier 10 claimed and level 15, the label names 20. With
    /// every tier claimed it returns false and leaves the label unchanged.
    /// </summary>
    public bool HasNewGrowthReward()
    {
        List<ResGrowthPackage> resGrowth = Singleton<ResourceManager>.instance.GetResGrowthPackage();
        int nextLevel = 0;
        for (int i = 0; i < resGrowth.Count; ++i)
        {
            if (Singleton<AccountInfo>.instance.package.DicGrowthAlreadyGet.ContainsKey(resGrowth[i].accountLevel) == false)
            {
                if (Singleton<AccountInfo>.instance.account.Level >= resGrowth[i].accountLevel)
                {
                    LbGrowthPackage.text = Localization.Get(LocKeys.TakeReward);
                    return true;
                }
                else
                {
                    nextLevel = resGrowth[i].accountLevel;
                    Utility.Game.sharedSB.Length = 0;
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.NextGrowthPackageGet), nextLevel);
                    LbGrowthPackage.text = Utility.Game.sharedSB.ToString();
                    Utility.Game.sharedSB.Length = 0;
                    return false;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The button is hidden when the package is not bought. It is also hidden when there is no exp
    /// row for the next level and the claimed count equals the table size; for example, 5 claims
    /// against 5 tiers at the top level. Otherwise it is shown and its red dot recomputed. Both
    /// paths reposition the grid.
    /// </summary>
    public void CheckBuyGrowthPackage()
    {
        ResAccountExp resExp = Singleton<ResourceManager>.instance.GetResAccountExp(Singleton<AccountInfo>.instance.account.Level + 1);
        List<ResGrowthPackage> resGrowth = Singleton<ResourceManager>.instance.GetResGrowthPackage();
        int growthGetCount = Singleton<AccountInfo>.instance.package.DicGrowthAlreadyGet.Count;
        int resCount = resGrowth.Count;
        if (Singleton<AccountInfo>.instance.package.isGrowthPackageBuy == false ||   // not buy
            (resExp == null && growthGetCount == resCount) ) // max level and all reward get (UI hide)
        {
            BtGrowthPackage.cachedGameObject.SetActive(false);
            UpdateRightGrid();
            return;
        }

        BtGrowthPackage.cachedGameObject.SetActive(true);

        GrowthPackageRedDot.SetActive(HasNewGrowthReward());
        UpdateRightGrid();
    }

    public void OnClick_GrowthPackage()
    {
        Popup_GrowthPackage.instance.OpenWindow();
    }

    /// <summary>
    /// Stores the whole days left, but only when at least one remains. For example, 2 days 5 hours
    /// stores 2, while 10 hours left keeps the previous remainDays. The button hides once server
    /// time is past the limit or the version checker disables it; otherwise the label shows
    /// remainDays.
    /// </summary>
    public void CheckBuyConnectPackage()
    {
        TimeSpan ts = Singleton<AccountInfo>.instance.package.validLimit.Subtract(AccountInfo.ServerTime);
        if (ts.Days > 0)
            Singleton<AccountInfo>.instance.package.remainDays = ts.Days;

        if (DateTime.Compare(AccountInfo.ServerTime, Singleton<AccountInfo>.instance.package.validLimit) > 0 ||
            Singleton<VersionChecker>.instance.isDontShowConnectPackage)
        {
            BtConnectPackage.cachedGameObject.SetActive(false);
            UpdateRightGrid();
            return;
        }

        BtConnectPackage.cachedGameObject.SetActive(true);

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.DayRemain), Singleton<AccountInfo>.instance.package.remainDays);
        LbConnectPackage.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
        UpdateRightGrid();
    }

    public void OnClick_ConnectPackage()
    {
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.ConnectPackageReward), Singleton<AccountInfo>.instance.package.rewardItemCount);
        Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.ConnectPackage), Utility.Game.sharedSB.ToString(), 0, 4.0f);
        Utility.Game.sharedSB.Length = 0;
    }

    /// <summary>
    /// Wakes every 60 seconds while more than 60 minutes remain, and every second after that. Once
    /// the limit is reached it rechecks the button, which hides it, and stops.
    /// </summary>
    IEnumerator UpdateConnectPackage()
    {
        while (true)
        {
            TimeSpan ts = Singleton<AccountInfo>.instance.package.validLimit.Subtract(AccountInfo.ServerTime);
            float nextTime = 60f;

            if (ts.TotalMinutes > nextTime)
                yield return new WaitForSeconds(nextTime);
            else if (ts.TotalSeconds > 0)
                yield return Utility.Game.WaitSeconds_1;
            else if(ts <= TimeSpan.Zero)
            {
                CheckBuyConnectPackage();
                yield break;
            }
        }
    }
    #endregion

    public void OnClick_ArenaCup()
    {
        MainLobbyController.mc.OpenMenu(eUI.UI_ARENA_CUP);
    }
}
