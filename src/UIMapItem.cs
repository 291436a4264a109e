/*
 * Builds and drives one collapsible row in the world-map stage list. The static factories
 * instantiate the row prefab, Awake binds the unit icons and the reward panel from child objects,
 * and Start finds the owning UITable and its parent UIScrollView. SetMapInfo sets up the row in
 * one of three ways: big-boss maps, event maps, or any other mode. It stores the map and gap so
 * that RefreshInfo can run it again. OnClick expands or collapses the row, resizes the background,
 * scrolls the view and asks the table to lay itself out again. SetMapInfo must run before OnClick
 * or OnStart, because both read resMap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIMapItem : MonoBehaviour
{
    //------------------------------------------------------------------
    public GameObject BtStart;
    public GameObject Go_Lock;
    public UIButton BtDefault;
    public GameObject goExpand;
    public GameObject goBody;

    public UILabel MapName;
    public UILabel StoryText;
    public UISprite SpBackGround;
    public GameObject BtInstantComplete;
    public GlobalBuffMark Buff_StoryKey;

    private SimpleUnitIcon[] Icons = new SimpleUnitIcon[3];
    public UISprite SpBigBoss;
    public UISprite SpBoss;

    public UISprite[] SpStarCount;
    public UISprite SpGoldExp;
    public UILabel LbEventTimer;
    public UISprite SpTextBG;

    private static readonly string StarFullImage = "starsystem_05";
    private static readonly string StarEmptyImage = "starsystem_04";
    private static readonly string GoldImage = "starsystem_12";
    private static readonly string ExpImage = "starsystem_13";

    private static readonly string BigBossImage = "BigBoss_{0}";
    private static readonly string BigBossBG = "wmap_23";
    private static readonly string NormalBG = "he_48";
    private static readonly string UIEventMapItem = "UIEventMapItem";

    private static readonly string strkey_Unit = "Unit";
    private static readonly string strkey_RewardMainItem = "Reward/MainItem";

    [HideInInspector]
    public ResMap resMap;

    private UITable grid;
    private UIScrollView scrollView;

    // 추가 업데이트 사항 - 스토리 서브 텍스트 초기값 변경
    private static Vector3 vStoryTextPos = new Vector3(0f, 1.8f, 0f);
    private static Vector3 vNotStoryTextPos = new Vector3(0f, 101f, 0f);
    private static readonly int DefaultSize = 120;
    private static readonly int NotStorySize = 270;
    private static readonly int StorySize = 320;


    //------------------------------------------------------------------
    public static GameObject CreateGameObject(Transform parent = null)
    {
        // Loads the prefab named after this class and instantiates it. The scale is saved first
        // because assigning transform.parent keeps the world transform and so changes localScale,
        // and restoring it keeps the prefab's own scale under the new parent.
        GameObject go = GameObject.Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIWorldMap, typeof(UIMapItem).Name));
        Vector3 localScale = go.transform.localScale;

        if (parent != null)
        {
            go.transform.parent = parent;
            go.transform.localScale = localScale;
        }

        return go;
    }

    /// <summary>
    /// Same steps as CreateGameObject, but with the event-map row prefab.
    /// </summary>
    public static GameObject CreateEventMapGameObject(Transform parent = null)
    {
        GameObject go = GameObject.Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIWorldMap, UIEventMapItem));
        Vector3 localScale = go.transform.localScale;

        if (parent != null)
        {
            go.transform.parent = parent;
            go.transform.localScale = localScale;
        }

        return go;
    }

    void Awake()
    {
        // 유닛 리스트
        for (int i = 0; i < Icons.Length; i++)
        {
            // Looks up the children "Unit1", "Unit2" and "Unit3" under BtDefault, one for each of
            // the three fixed icon slots.
            Icons[i] = new SimpleUnitIcon(BtDefault.transform.FindChild(string.Concat(strkey_Unit, (i + 1).ToString())));
        }

        // Binds the reward panel found at "Reward/MainItem" under goBody.
        mainItem = new MainItem(goBody.transform.FindChild(strkey_RewardMainItem));
    }

    void Start()
    {
        // 테이블 (스토리, 자원 던전)
        grid = transform.parent.GetComponent<UITable>();
        scrollView = grid.transform.parent.GetComponent<UIScrollView>();
    }

    public void OnStart()
    {
        // When no event is running, the confirm button calls RefreshInfo, and the event branch of
        // SetMapInfo then hides this row.
        if (resMap.Mode == eBattleMode.EVENTMAP && Singleton<AccountInfo>.instance.stage.currentEventMap == null)
        {
            // 이벤트 던전 입장 못하는 상황
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, RefreshInfo, null, Localization.Get(LocKeys.NotEnterEventMapDesc));
            return;
        }

        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_start, eSoundType.SoundsUI);

        Popup_StorySelectMap.instance.CloseWindow();
        MainLobbyController.mc.OpenBattlePartyMng(resMap, resMap.Mode, eUI.UI_PARTY);
    }

    public void OnClick_InstantComplete()
    {
        // The mode is fixed to story because SetInstantButton only shows this button for
        // story-mode maps.
        Popup_InstantComplete.instance.OpenPopup(eBattleMode_Server.MODE_STORY, resMap.Index);
    }

    /// <summary>
    /// Lazily measured widget bounds of BtDefault relative to itself. The cache stays valid until
    /// OnClick or SetMapInfo clears mCalculatedBounds, and the next read then measures the current
    /// layout again.
    /// </summary>
    public Bounds bounds
    {
        get
        {
            if (!mCalculatedBounds)
            {
                mCalculatedBounds = true;
                Transform trans = BtDefault.transform;
                mBounds = NGUIMath.CalculateRelativeWidgetBounds(trans, trans);
            }
            return mBounds;
        }
    }
    protected bool mCalculatedBounds = false;
    protected Bounds mBounds;

    /// <summary>
    /// Lazily measured bounds of the expandable area. Only OnClick clears this cache.
    /// </summary>
    public Bounds expandBounds
    {
        get
        {
            if (!mCalculatedExpandBounds)
            {
                mCalculatedExpandBounds = true;
                Transform trans = goExpand.transform;

                mExpandBounds = NGUIMath.CalculateRelativeWidgetBounds(trans, trans);
            }
            return mExpandBounds;
        }
    }

    protected bool mCalculatedExpandBounds = false;
    protected Bounds mExpandBounds;

    /// <summary>
    /// Vertical gap given to SetMapInfo. OnClick adds it when placing the row in scroll-view space.
    /// </summary>
    float fGap;
    public void OnClick()
    {
        goExpand.SetActive(!goExpand.activeSelf);
        // Runs after the toggle because it reads goExpand.activeSelf.
        SetInstantButton();

        if (goExpand.activeSelf)
        {
            // Clears both caches so the bounds read below are measured with the expanded area
            // active.
            mCalculatedBounds = false;
            mCalculatedExpandBounds = false;

            // 펼친 영역이 스크롤 화면 밖으로 벗어나면 스크롤 위치 보정
            if (scrollView != null)
            {
                // Row position in scroll content space: its own y, plus the gap, plus the table's
                // offset. The top margin is 20% of the collapsed height, and the bottom extent
                // adds the expanded height and 10 more units.
                float itemY = transform.localPosition.y + (fGap + grid.transform.localPosition.y);
                float topMargin = bounds.size.y * 0.2f;
                float bottomExtent = topMargin + expandBounds.size.y + 10f;

                if (resMap.Mode == eBattleMode.EVENTMAP && SpTextBG != null)
                {
                    // Fits the event text background to the label height plus 15. The event-map
                    // background height set further down reads this value.
                    SpTextBG.height = StoryText.height + 15;
                }

                float clipTop = scrollView.panel.clipOffset.y;
                // Treats the clip offset y as the top edge of the visible region and subtracts the
                // full clip height to get the bottom edge.
                float clipBottom = clipTop - scrollView.panel.finalClipRegion.w;
                float offset = 0f;

                if (itemY + topMargin > clipTop)
                {
                    // Example: clipTop 0 and clip height 600 give clipBottom -600. With itemY
                    // -550, topMargin 24 and an expanded height of 200, bottomExtent is 234. The
                    // top test fails, -784 is below -600, and offset is -550 + 600 - 234 = -184.
                    offset = itemY - clipTop + topMargin;
                }
                else if (itemY - bottomExtent < clipBottom)
                {
                    offset = itemY - clipBottom - bottomExtent;
                }

                // Acts only when the offset is non-zero. Subtracting the offset raises the panel
                // by 184 units in the example above, so the expanded bottom lands on the clip
                // bottom.
                if (offset > 0f || offset < 0f)
                {
                    Vector3 v = scrollView.transform.localPosition;
                    v.y -= offset;

                    // Starts a spring animation toward the corrected position, then overwrites the
                    // returned spring's strength with 8.
                    SpringPanel.Begin(scrollView.gameObject, v, 13f).strength = 8;
                }
            }

            if (resMap.isStoryText == true)
            {
                // Expanded heights are 320 with story text, 270 plus the text background for event
                // maps, and 270 for the rest. A collapsed row uses 120.
                SpBackGround.height = StorySize;
            }
            else if (resMap.Mode == eBattleMode.EVENTMAP)
            {
                SpBackGround.height = NotStorySize + SpTextBG.height;
            }
            else
            {
                SpBackGround.height = NotStorySize;
            }
        }
        else
        {
            SpBackGround.height = DefaultSize;

            mCalculatedBounds = false;
            mCalculatedExpandBounds = false;
        }

        // Makes the table lay out its children again, so the rows below move to fit the new
        // height.
        grid.repositionNow = true;
    }

    void SetInstantButton()
    {
        // Shown only when the map has at least three stars, is in story mode, allows clear tickets
        // and the row is expanded.
        var b = Singleton<AccountInfo>.instance.stage.GetStageStarCount(resMap) >= 3 && resMap.Mode == eBattleMode.STORY && resMap.isCanUseClearTicket && goExpand.activeSelf == true;

        BtInstantComplete.SetActive(b);
    }

    /// <summary>
    /// The bool parameter is ignored. It exists so this method can be passed as the popup callback.
    /// </summary>
    public void RefreshInfo(bool b = true)
    {
        SetMapInfo(resMap, fGap);
    }

    public void SetMapInfo(ResMap rm, float gap)
    {
        // Stored so RefreshInfo and OnClick can use them later.
        resMap = rm;
        fGap = gap;

        bool bEnabled = true;
        string storyText = string.Empty;

        // Big-boss maps appear only for the guild's current continent. Entry depends on
        // IsCanEnter, story text appears only while the boss status is Find, and unit icons are
        // hidden.
        if (resMap.Mode == eBattleMode.BIGBOSS)
        {
            // 자신의 대륙이 아닌 경우
            if (resMap.Continent != Singleton<AccountInfo>.instance.guild.BigBossInfo.iContinent)
            {
                if (gameObject.activeSelf == true) gameObject.SetActive(false);
                return;
            }
            else
            {
                if (gameObject.activeSelf == false) gameObject.SetActive(true);
            }

            bEnabled = Singleton<AccountInfo>.instance.guild.BigBossInfo.IsCanEnter;

            if (Singleton<AccountInfo>.instance.guild.BigBossInfo.Status == SBigBossInfo.eStatus.Find)
            {
                storyText = Utility.Game.AppendForamtString(Localization.Get(LocKeys.Bigboss_StoryText), Singleton<ResourceManager>.instance.GetResGuildInfo().iBigBossRemainTime_Find);
            }

            Buff_StoryKey.SetOriginalValue(ResGlobalBuff.eClass.Gigantickey_Dec, resMap.AdmissionKey);

            for (int i = 0; i < Icons.Length; i++)
            {
                Icons[i].SetActive(false);
            }

            SpBackGround.spriteName = BigBossBG;
            BtDefault.normalSprite = BigBossBG;

            // sharedSB is a shared builder, so it is cleared before use. It formats the continent
            // number into the sprite name.
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat(BigBossImage, resMap.Continent);

            SpBigBoss.spriteName = Utility.Game.sharedSB.ToString();
            SpBigBoss.AdjustBaseSize();

            if (SpBigBoss.cachedGameObject.activeSelf == false) SpBigBoss.cachedGameObject.SetActive(true);

            SpBoss.cachedGameObject.SetActive(false);
        }
        else if (resMap.Mode == eBattleMode.EVENTMAP)
        {
            // 활성화된 이벤트맵이 아니면
            if (!Singleton<AccountInfo>.instance.stage.IsEventMapTime(Singleton<AccountInfo>.instance.stage.currentEventMap))
            {
                if (gameObject.activeSelf == true) gameObject.SetActive(false);
                return;
            }

            // Hides the row when the current event does not list this map's index.
            if (!Singleton<ResourceManager>.instance.IsContainEventMap(Singleton<AccountInfo>.instance.stage.currentEventMap.eventID,resMap.Index))
            {
                if (gameObject.activeSelf == true) gameObject.SetActive(false);
                return;
            }

            if (gameObject.activeSelf == false) gameObject.SetActive(true);
            if (LbEventTimer.cachedGameObject.activeSelf == false) LbEventTimer.cachedGameObject.SetActive(true);

            storyText = Localization.Get(LocKeys.EventMapStory);

            // 스테이지는 진행됨 + 아직 활성화 된 스테이지
            bEnabled = Singleton<AccountInfo>.instance.stage.IsEventMapTime(Singleton<AccountInfo>.instance.stage.currentEventMap) && Singleton<AccountInfo>.instance.stage.GetStory_SubStage(resMap.Continent, resMap.Difficulty) > 0;
            Buff_StoryKey.SetOriginalValue(ResGlobalBuff.eClass.Storykey_Dec, resMap.AdmissionKey);

            // Only stored here. LateUpdate starts it on a later frame, after the row has been
            // activated above.
            coroutine = CorEventMap();

            // 2015-08-26 : 별은 보이지 않게 한다.
            if (SpStarCount[0].cachedGameObject.activeSelf) SpStarCount[0].cachedGameObject.SetActive(false);

            for (int i = 0; i < Icons.Length; i++)
            {
                Icons[i].SetActive(false);
            }

            // This branch never sets the background sprite, so the button takes whatever sprite
            // the background already has.
            BtDefault.normalSprite = SpBackGround.spriteName;

            SpBigBoss.spriteName = Singleton<ResourceManager>.instance.GetEventMapBossImage(Singleton<AccountInfo>.instance.stage.currentEventMap.eventID, resMap.Index);
            SpBigBoss.AdjustBaseSize();
            if (SpBigBoss.cachedGameObject.activeSelf == false) SpBigBoss.cachedGameObject.SetActive(true);

            SpBoss.cachedGameObject.SetActive(false);
        }
        else
        {
            int iStory = Singleton<AccountInfo>.instance.stage.GetStory_SubStage(resMap.Continent, resMap.Difficulty);
            // Example: progress 5 unlocks stages 1 to 5 and locks stage 6.
            bEnabled = iStory >= resMap.Stage;

            if (resMap.isStoryText == true)
            {
                storyText = Localization.Get(resMap.StoryTextKey);
            }

            Buff_StoryKey.SetOriginalValue(ResGlobalBuff.eClass.Storykey_Dec, resMap.AdmissionKey);

            for (int i = 0; i < Icons.Length; i++)
            {
                // A monster index of zero or less leaves that icon slot hidden.
                int iIndex = resMap.GetMonsterIndex(i);

                if (iIndex > 0)
                {
                    Icons[i].SetUnitInfo(iIndex);
                }
                else
                {
                    Icons[i].SetActive(false);
                }
            }

           // 2014.11.18 : 보스 표시
            SpBoss.cachedGameObject.SetActive(resMap.bIncludedBoss);

            SpBackGround.spriteName = NormalBG;
            BtDefault.normalSprite = NormalBG;

            if (SpBigBoss.cachedGameObject.activeSelf == true) SpBigBoss.cachedGameObject.SetActive(false);
        }

        // 2014.11.18 : 배경 크기 : 펼치자 마자 정리
        SpBackGround.height = DefaultSize;

        mCalculatedBounds = false;
        goExpand.SetActive(false);
        // The lock cover appears whenever the branch above decided the map cannot be entered.
        Go_Lock.SetActive(!bEnabled);

        MapName.text = resMap.Name;

        if (resMap.Mode != eBattleMode.EVENTMAP)
        {
            int iStar = Singleton<AccountInfo>.instance.stage.GetStageStarCount(rm);


            for (int i = 0; i < SpStarCount.Length; i++)
            {
                // The first iStar sprites are full. For example, two stars over three sprites
                // gives full, full, empty.
                SpStarCount[i].spriteName = i < iStar ? StarFullImage : StarEmptyImage;
            }

            // Shows the first star object again, which the event-map branch hides.
            if ( SpStarCount[0].cachedGameObject.activeSelf == false) SpStarCount[0].cachedGameObject.SetActive(true);
            if (LbEventTimer.cachedGameObject.activeSelf == true) LbEventTimer.cachedGameObject.SetActive(false);

            mainItem.SetItemInfo(resMap.RewardItem);
        }
        else
        {
            mainItem.SetEventItemInfo(resMap.RewardItem);
        }

        if (rm.Stage == Singleton<ResourceManager>.instance.iGoldStage || rm.Stage == Singleton<ResourceManager>.instance.iExpStage)
        {
            if (SpGoldExp.cachedGameObject.activeSelf == false) SpGoldExp.cachedGameObject.SetActive(true);

            // If the stage matches the gold stage it gets the gold marker; otherwise it matched
            // the exp stage.
            SpGoldExp.spriteName = rm.Stage == Singleton<ResourceManager>.instance.iGoldStage ? GoldImage : ExpImage;
        }
        else
        {
            if (SpGoldExp.cachedGameObject.activeSelf == true) SpGoldExp.cachedGameObject.SetActive(false);
        }

        if (string.IsNullOrEmpty(storyText) == false)
        {
            // With story text the body sits near the top (y 1.8). Without it, the body moves down
            // to y 101 and the label is hidden.
            goBody.transform.localPosition = vStoryTextPos;

            StoryText.text = storyText;
            StoryText.gameObject.SetActive(true);
        }
        else
        {
            goBody.transform.localPosition = vNotStoryTextPos;

            StoryText.gameObject.SetActive(false);
        }

        // goExpand was just deactivated, so on this path the instant-complete button is always
        // hidden.
        SetInstantButton();		// 버튼 버튼 표시 검사

    }

    void LateUpdate()
    {
        // 이벤트 시간 값 타겟만 변경 해줌

        if (coroutine != null)
        {
            // Starts a pending coroutine once and clears the field so later frames do not start it
            // again.
            StartCoroutine(coroutine);
            coroutine = null;
        }
    }

    IEnumerator coroutine;
    /// <summary>
    /// Waits one frame, then refreshes the remaining-time label on each pass. It hides the row and
    /// asks the table to lay out again when the event disappears or its time runs out.
    /// </summary>
    IEnumerator CorEventMap()
    {
        yield return null;
        while (true)
        {
            if (Singleton<AccountInfo>.instance.stage.currentEventMap == null)
            {
                gameObject.SetActive(false);
                grid.repositionNow = true;
                break;
            }

            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(Localization.Get(LocKeys.EventMapRemain));

            // Read again on each pass, so the label follows the account's event state.
            TimeSpan Remain = Singleton<AccountInfo>.instance.stage.currentEventMap.tsRemainTime;
            
            if (Remain.TotalDays >= 1)
            {
                // Example: 1 day, 3 h, 4 m, 5 s shows the day part with 1, then hours 3, minutes
                // 4, seconds 5. Remain.Hours excludes whole days, so days are not counted twice.
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.DayFormat), (int)Remain.TotalDays);
                Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
            }

            if (Remain.TotalHours >= 1)
            {
                Utility.Game.sharedSB.AppendFormat(Utility.Game.GetTimeFormat(Remain.Hours, Remain.Minutes, Remain.Seconds));
            }
            else if (Remain.TotalSeconds > 0)
            {
                // Under one hour only minutes and seconds are shown, and any positive remainder
                // still counts as running.
                Utility.Game.sharedSB.AppendFormat(Utility.Game.GetTimeFormat(Remain.Minutes, Remain.Seconds));
            }
            else
            {
                // When no time is left, the builder is cleared, the row is hidden and the
                // coroutine ends.
                Utility.Game.sharedSB.Length = 0;
                gameObject.SetActive(false);

                var tbl = GetComponentInParent<UITable>();
                if (tbl != null) tbl.repositionNow = true;
                yield break;
            }

            LbEventTimer.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;

            // Waits on the shared wait object before the next refresh.
            yield return Utility.Game.WaitSeconds_1;
        }
    }

    #region Item Class

    /// <summary>
    /// Wraps one unit slot and its "Icon" and "BossMark" children. SetActive only changes the slot
    /// when its state differs.
    /// </summary>
    public class SimpleUnitIcon
    {
        static readonly string str_Icon = "Icon";
        static readonly string str_BossMark = "BossMark";


        UISprite SP_BossMark;
        UISprite SP_Icon;
        GameObject Parent = null;
        public SimpleUnitIcon(Transform P)
        {
            Parent = P.gameObject;

            Transform t = Parent.transform;
            SP_Icon = t.FindChild(str_Icon).GetComponent<UISprite>();
            SP_BossMark = t.FindChild(str_BossMark).GetComponent<UISprite>();
        }

        public void SetActive(bool b)
        {
            if (Parent.activeSelf != b)
            {
                Parent.SetActive(b);
            }
        }
        //------------------------------------------------------------------
        /// <summary>
        /// 유닛 정보 표시
        /// </summary>
        /// <param name="iResIndex"></param>
        public void SetUnitInfo(int iResIndex)
        {
            // A missing creature record hides the slot. The boss mark shows only for creatures of
            // the Boss type.
            ResCreature resData = Singleton<ResourceManager>.instance.GetResCreature(iResIndex);

            if (resData == null)
            {
                SetActive(false);
                return;
            }

            SP_BossMark.gameObject.SetActive(resData.Type == ResCreature.eType.Boss);
            SP_Icon.spriteName = resData.IconName;

            SetActive(true);
        }
    }

    MainItem mainItem;
    /// <summary>
    /// Wraps the reward panel, binding its Icon, Name and Desc children.
    /// </summary>
    public class MainItem
    {
        static public readonly string str_Icon = "Icon";
        static public readonly string str_Name = "Name";
        static public readonly string str_Background = "Background";
        static public readonly string str_Grade = "Grade";
        static public readonly string str_Desc = "Desc";


        GameObject Parent;
        UISprite Icon;
        UILabel Name;
        UILabel Desc;
        public MainItem(Transform tr)
        {
            Parent = tr.gameObject;
            Icon = Parent.transform.FindChild(str_Icon).GetComponent<UISprite>();
            Name = Parent.transform.FindChild(str_Name).GetComponent<UILabel>();
            Desc = Parent.transform.FindChild(str_Desc).GetComponent<UILabel>();
        }
        public void SetActive(bool b)
        {
            if (Parent.activeSelf != b)
            {
                Parent.SetActive(b);
            }
        }

        /// <summary>
        /// Hides the panel when either the item or its item-set option cannot be found. Otherwise
        /// the description shows the set's full option text.
        /// </summary>
        public void SetItemInfo(int iIndex)
        {
            ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(iIndex);

            if (resItem == null)
            {
                SetActive(false);
                return;
            }

            var set_item_number = EquipmentInfo.GetItemSetNumber(iIndex);
            ResSetOption resSetOption = Singleton<ResourceManager>.instance.GetItemSet(set_item_number);

            if (resSetOption == null)
            {
                SetActive(false);
                return;
            }

            Name.text = resItem.Name;
            Icon.spriteName = resItem.IconName;
            if (Desc.cachedGameObject.activeSelf == false)
                Desc.cachedGameObject.SetActive(true);
            Desc.text = resSetOption.GetFullOptionDesc();
            SetActive(true);
        }

        /// <summary>
        /// Skips the item-set lookup and hides the description, showing only the name and icon.
        /// </summary>
        public void SetEventItemInfo(int index)
        {
            var resItem = Singleton<ResourceManager>.instance.GetResItem(index);

            if (resItem == null)
            {
                SetActive(false);
                return;
            }

            Name.text = resItem.Name;
            Icon.spriteName = resItem.IconName;
            if (Desc.cachedGameObject.activeSelf == true)
                Desc.cachedGameObject.SetActive(false);
            SetActive(true);
        }
    }

    #endregion
}
