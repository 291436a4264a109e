/*
 * Runs the hero management screen. The bottom hero list reports a selection through OnSelectHero,
 * which stores SelectedHeroInfo, syncs the static equipment slot number, attaches the 3D model and
 * opens the state window. The state window's current tab (Model, Consume or Equipments) then
 * decides which panels and button groups CallbackUpdateStateTab and UpdateHeroSubMenuUI show. The
 * lock, share, seal, slot expand and slot change actions share one pattern: check the selected
 * hero, confirm through a popup whose text is built in the shared string builder, send a packet,
 * and refresh the UI only on COMMON_SUCCESS. Static getters load the screen's sub-prefabs by the
 * keys in StringKeys.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIHeroMngMain : MonoBehaviour, IManagerUI {
    /// <summary>
    /// Asset names used by the GetPrefab_ methods at the end of the class. Each is loaded from the
    /// UIHeroMng bundle, except UIEquipments_Spell, which comes from the UISpell bundle.
    /// </summary>
    public static class StringKeys
    {
        public static readonly string UIHeroCheckBG = "UIHeroCheckBG";

        public static readonly string UIHeroStatMasteryItem = "UIHeroStatMasteryItem";
        public static readonly string UIHeroAwakeItem = "UIHeroAwakeItem";
        public static readonly string UIHeroInfo_Big = "UIHeroInfo_Big";
        public static readonly string UIHeroInfoStatLabel = "UIHeroInfoStatLabel";
        public static readonly string UIHeroSkillUpItem = "UIHeroSkillUpItem";
        public static readonly string UIEquipSet = "UIEquipSet";
        public static readonly string UIEquipments_Grid = "UIEquipments_Grid";
        public static readonly string UIEquipments_Spell = "UIEquipments_Spell";

        public static readonly string SelectedLine = "EquipSelectedLine";
        public static readonly string UIStatisticsGraphItem_ItemSet = "UIStatisticsGraphItem_ItemSet";

    }
    /// <summary>
    /// When set, Awake starts no tutorials, OpenUI hides RightButtons, and OpenUI skips activating
    /// the analysis popup. It is static, so it must be set before the screen opens and stays set
    /// until something resets it.
    /// </summary>
    public static bool IsVisit = false;

    /// <summary>
    /// Value returned by HeroStateWindow.GetSlotType. Model and Equipments both show the model info
    /// panel, while Consume shows the growth slots instead.
    /// </summary>
    public enum ESlotType
    {
        Model,
        Consume,
        Equipments
    }
    public static readonly string HeroMngBundlePath = "BundleData/UIHeroMng/";

    /// <summary>
    /// Equipment loadout picked with the slot 1 and slot 2 buttons, and the value
    /// OnClickEquipSlotApply sends to the server. It starts at -1, is overwritten with the hero's
    /// SlotNum on every selection, and is static, so it outlives this component.
    /// </summary>
    static public int iSelectedEquipSlotNum = -1;

    public static readonly string ItemHoldOn = "ui_btn_itemlock_01";
    public static readonly string ItemHoldOff = "ui_btn_itemlock_02";
    public static readonly string ItemSellOn = "ui_btn_itemsell_01";
    public static readonly string ItemSellOff = "ui_btn_itemsell_02";
    /// <summary>
    /// Sprites that mark which of the two slot buttons matches the hero's current SlotNum in
    /// RefreshEquipSlotState.
    /// </summary>
    public static readonly string ItemSlotSelected = "boxx_01";
    public static readonly string ItemSlotUnSelected = "boxx_02";

    /// <summary>
    /// The lock button shows HeroHoldOn when the selected hero's IsHoldHero is true and HeroHoldOff
    /// otherwise.
    /// </summary>
    public static readonly string HeroHoldOn = "lock_on";
    public static readonly string HeroHoldOff = "lock_off";
    static readonly string HeroDefParty = "arena_31";
    /// <summary>
    /// The share button shows HeroShared only when the account's SharedHeroUID equals the selected
    /// hero's uid.
    /// </summary>
    static readonly string HeroShared = "shared_on";
    static readonly string HeroSharedOff = "shared_off";

    /// <summary>
    /// Assigned in Awake. OpenUI and CloseUI toggle this object, so they depend on Awake having run
    /// first.
    /// </summary>
    GameObject cachedGameObject = null;
    [HideInInspector]
    public HeroInfo SelectedHeroInfo;
    [HideInInspector]
    public UIHeroListMng_Base HeroListBottom;

    public GameObject HeroManage;
    public UIHeroGrowupProduction HeroGrowupProd;
    public UIHeroMngState HeroStateWindow;

    public GameObject HeroModelInfo;
    public GameObject RightButtons;

    public UILabel LbHeroName;
    public UISprite SpHeroGrade;
    public ButtonRace RaceInfo;
    public ButtonConstellation ConstellationInfo;
    public ButtonHeroClass ClassInfo;
    public HeroBirthGradeMark HeroBirthGradeInfo;
    public ButtonCombineInfo CombineInfo;
    public ButtonDeathKnight DeathKnightInfo;
 
    public ButtonShowHelp btHelp;
    public UIHeroGrowupSlots HeroGrowupSlots;

    public Transform AnchorBottom;

    public UIButton BtLockIcon;
    public UIButton BtSharedHero;
    public UIButton BtSealedHero;

    public UIButton BtEquipSlotNum1;
    public UIButton BtEquipSlotNum2;
    public UIButton BtEquipSlotNumActive;
    public UISprite SpEquipSlotNum1SelectLine;
    public UISprite SpEquipSlotNum2SelectLine;
    public UILabel LbEquipSlotNumActive;
    public UIButton BtEquipSlotPlus;
    public UIButton BtEquipSlotApply;

    public GameObject CommunityGroup;
    public GameObject EquipSlotNumGroup;
    public GameObject EquipControlGroup;

    /// <summary>
    /// Number shown on the single active slot button, kept apart from iSelectedEquipSlotNum.
    /// Outside the Equipments tab it is reset to the hero's SlotNum, and OnClickEquipSlotSwitch
    /// flips it between 1 and 2 to preview a loadout.
    /// </summary>
    int showEquipSlotNum;

    #region System_Functions
    /// <summary>
    /// Tutorials are checked only when no tutorial is running and the screen is not in visit mode.
    /// The ItemSeal tutorial and the HeroStatMastery tutorial are each checked, and the second
    /// passes _HasStatUpgradableHero as an extra condition. The bottom hero list is built last,
    /// with OnSelectHero as its selection callback.
    /// </summary>
    void Awake()
    {
        cachedGameObject = gameObject;

        if (!TutorialManager.isTutorial && !IsVisit)
        {
            if (TutorialManager.CheckTutorialContents(TutorialManager.eTutorial.ItemSeal))
            {
                // Passing true includes inactive children, so tutorial targets on tabs that are
                // currently hidden are still pushed before the tutorial starts.
                TutorialObject[] objs = HeroStateWindow.Tabs.gameObject.GetComponentsInChildren<TutorialObject>(true);
                for (int i = 0; i < objs.Length; ++i)
                    objs[i].PushObject();

                Singleton<TutorialManager>.instance.StartTutorial();
            }

            if (TutorialManager.CheckTutorialContents(TutorialManager.eTutorial.HeroStatMastery, _HasStatUpgradableHero))
            {
                TutorialObject[] objs = HeroStateWindow.GrowupInfo.gameObject.GetComponentsInChildren<TutorialObject>(true);
                for (int i = 0; i < objs.Length; ++i)
                    objs[i].PushObject();

                Singleton<TutorialManager>.instance.StartTutorial();
            }
        }

        // The list is created once per component, in Awake. OpenUI and CloseUI only open and close
        // it afterward.
        HeroListBottom = UIHeroListMng_Base.CreateComponent(AnchorBottom);
        HeroListBottom.InitUI(UIHeroListMng_Base.eUIType.HeroMng, new UIHeroInfo.SelectCallback(OnSelectHero), null);
    }

    /// <summary>
    /// Walks the account's heroes and stops at the first one that meets the stat mastery
    /// conditions. With no heroes, or none that qualify, it returns false and the mastery tutorial
    /// is not started.
    /// </summary>
    bool _HasStatUpgradableHero()
    {
        bool hasUpgradable = false;

        var e = Singleton<AccountInfo>.instance.Heroes.GetEnumerator();
        while (e.MoveNext())
        {
            if (e.Current.Value.HasEnoughConditionsForStatMastery())
            {
                hasUpgradable = true;
                break;
            }
        }

        return hasUpgradable;
    }
    #endregion
    #region Open_UI
    public void OpenUI() {
        // The growth production view is closed first, so reopening the screen always starts on the
        // management view.
        HeroGrowupProd.CloseUI(true);

        RightButtons.SetActive(!IsVisit);

        cachedGameObject.SetActive(true);
        HeroListBottom.OpenUI();

        // 기획 요청으로 인한 팝업 실행 : 실행 조건은 명시되어있지 않아 팝업 오브젝트 초기화 상태를 확인하는것으로...
        Singleton_AssetUI<ModelViewController>.instance.SetBG(ModelViewController.eBGKind.HeroMngNew);
        // The analysis popup is only activated if it already exists. Popup_HeroAnalysis.instance
        // is not touched otherwise, so no popup is created here.
        if (Popup_HeroAnalysis.IsInstantiate() && !IsVisit)
            Popup_HeroAnalysis.instance.ActivePopup();
    }

    public void CloseUI(bool bDontDestroy) {
        // The production view is closed only if it is showing. bDontDestroy is passed on to the
        // bottom list alone.
        if (HeroGrowupProd.cachedGameObject.activeSelf)
            HeroGrowupProd.CloseUI(false);
        HeroListBottom.CloseUI(bDontDestroy);
        Singleton_AssetUI<ModelViewController>.instance.CloseModelView();
        Singleton_AssetUI<ModelViewController>.instance.CloseBackground();
        HeroGrowupSlots.CloseUI();
        HeroStateWindow.CloseUI();
        // Deactivating the object last triggers OnDisable, which clears the selection after the
        // child windows have closed.
        cachedGameObject.SetActive(false);
    }

    void OnDisable()
    {
        // With the selection cleared, the click handlers that check for null return early until
        // the list selects a hero again.
        SelectedHeroInfo = null;
    }
    #endregion
    #region UI_Update

    //캐릭터 메니지 UI와 강화 재료 선택 UI를 변경해주는 함수.
    public void ActiveHeroMngUI(bool bActive)
    {
        // The model is closed in both directions. Only on reactivation is the background reset,
        // the selected hero's model reattached if there is one, and the tab content rebuilt.
        HeroManage.SetActive(bActive);

        Singleton_AssetUI<ModelViewController>.instance.CloseModelView();
        if (bActive)
        {
            Singleton_AssetUI<ModelViewController>.instance.SetBG(ModelViewController.eBGKind.HeroMngNew);
            if (SelectedHeroInfo != null)
                Singleton_AssetUI<ModelViewController>.instance.AttachModel_HeroMng(SelectedHeroInfo.heroIndex);
            CallbackUpdateStateTab();
        }
    }

    /// <summary>
    /// Order matters here. The static slot number is copied from the hero before
    /// RefreshEquipSlotSelectLine reads it, and the state window is opened before the list marks
    /// the selection. This method is reused after sealing, to switch to another hero.
    /// </summary>
    void OnSelectHero(HeroInfo hInfo)
    {
        SelectedHeroInfo = hInfo;
        iSelectedEquipSlotNum = hInfo.SlotNum;
        RefreshEquipSlotSelectLine();

        Singleton_AssetUI<ModelViewController>.instance.AttachModel_HeroMng(SelectedHeroInfo.heroIndex);
        HeroStateWindow.OpenUI(hInfo);

        HeroListBottom.SetSelectHero(hInfo);
        HeroListBottom.UpdateSelectMark();
    }

    /// <summary>
    /// Forwards to the growth slots and returns their result unchanged.
    /// </summary>
    public int AddConsumeSlotHero(HeroInfo hInfo)
    {
        return HeroGrowupSlots.AddConsumeHero(hInfo);
    }
    public bool CheckConsumeHeroInfo(HeroInfo hInfo)
    {
        return HeroGrowupSlots.CheckConsumeHero(hInfo);
    }

    /// <summary>
    /// Model and Equipments both rebuild the model info panel, and Consume shows the growth slots.
    /// The sub-menu groups are refreshed afterward in every case, including a tab value the switch
    /// does not match.
    /// </summary>
    public void CallbackUpdateStateTab()
    {
        ESlotType eCurTab = HeroStateWindow.GetSlotType();

        switch (eCurTab)
        {
            case ESlotType.Model:
                ShowModelInfos(SelectedHeroInfo);
                break;
            case ESlotType.Consume:
                ShowHeroGrowupSlot(SelectedHeroInfo);
                break;
            case ESlotType.Equipments:
                ShowModelInfos(SelectedHeroInfo);
                break;
        }

        UpdateHeroSubMenuUI();
        return;
    }

    /// <summary>
    /// Toggles the community, slot number and equipment control groups for the current tab. If
    /// ITEM_PULSSLOT is locked, the slot number group is hidden on Model and Equipments, and so is
    /// the control group on Equipments. Consume leaves the slot number group as it was and skips
    /// RefreshEquipSlotState.
    /// </summary>
    void UpdateHeroSubMenuUI()
    {
        ESlotType eCurTab = HeroStateWindow.GetSlotType();
        switch (eCurTab)
        {
            case ESlotType.Model:
                if (CommunityGroup.activeSelf == false)
                    CommunityGroup.SetActive(true);

                if (EquipControlGroup.activeSelf)
                    EquipControlGroup.SetActive(false);

                if (ResourceManager.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.ITEM_PULSSLOT))
                {
                    EquipSlotNumGroup.SetActive(false);
                }
                else if (EquipSlotNumGroup.activeSelf == false)
                    EquipSlotNumGroup.SetActive(true);

                RefreshEquipSlotState();

                break;
            case ESlotType.Consume:
                if (CommunityGroup.activeSelf == false)
                    CommunityGroup.SetActive(true);

                if (EquipControlGroup.activeSelf)
                    EquipControlGroup.SetActive(false);

                break;
            case ESlotType.Equipments:
                if (CommunityGroup.activeSelf)
                    CommunityGroup.SetActive(false);

                if (ResourceManager.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.ITEM_PULSSLOT))
                {
                    EquipSlotNumGroup.SetActive(false);
                    EquipControlGroup.SetActive(false);
                }
                else
                {
                    if (EquipSlotNumGroup.activeSelf == false)
                        EquipSlotNumGroup.SetActive(true);
                    if (EquipControlGroup.activeSelf == false)
                        EquipControlGroup.SetActive(true);
                }

                RefreshEquipSlotState();

                break;
        }
        return;
    }

    /// <summary>
    /// Hides the model info panel, then hands the hero to the growth slots.
    /// </summary>
    public void ShowHeroGrowupSlot(HeroInfo hInfo)
    {
        if (HeroModelInfo.activeSelf)
            HeroModelInfo.SetActive(false);

        HeroGrowupSlots.OpenUI(hInfo);
    }

    /// <summary>
    /// Fills the model info panel: name and grade, lock, share and seal buttons, race,
    /// constellation, class, birth grade, combine and death knight info, and the help button. It
    /// reads both hInfo and SelectedHeroInfo, and every caller in this class passes
    /// SelectedHeroInfo.
    /// </summary>
    public void ShowModelInfos(HeroInfo hInfo)
    {
        if (HeroModelInfo.activeSelf == false)
            HeroModelInfo.SetActive(true);

        HeroGrowupSlots.CloseUI();

        SetHeroNameInfo(hInfo.heroIndex, hInfo.grade, hInfo.DeathKnightLevel);

        ResCreature Hero = ResourceManager.instance.GetResCreature(hInfo.heroIndex);

        string strHoldBtn = SelectedHeroInfo.IsHoldHero ? HeroHoldOn : HeroHoldOff;

        if (SelectedHeroInfo != null)
        {
            // All four conditions must hold: grade of at least 6, awakening of at least 3, a level
            // of at least the last entry of HeroMaxLevel, and KABBALAH_HERO not locked. For
            // example, a grade 6 hero with awakening 2 gets no seal button.
            if (SelectedHeroInfo.grade >= 6 && SelectedHeroInfo.awakening >= 3 && SelectedHeroInfo.level >= Utility.Game.HeroMaxLevel[Utility.Game.HeroMaxLevel.Length - 1] && !ResourceManager.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.KABBALAH_HERO))
                BtSealedHero.cachedGameObject.SetActive(true);
            else
                BtSealedHero.cachedGameObject.SetActive(false);
        }
        BtLockIcon.normalSprite = strHoldBtn;
        // The share sprite is recomputed from the account on every refresh, so it follows
        // whichever hero the server last set as shared.
        BtSharedHero.normalSprite = Singleton<AccountInfo>.instance.account.SharedHeroUID == SelectedHeroInfo.uid ? HeroShared : HeroSharedOff;

        RaceInfo.SetData(Hero.Race, hInfo.heroIndex);
        ConstellationInfo.SetData(Hero.Constellation);
        ClassInfo.SetData(Hero.Class);
        HeroBirthGradeInfo.SetData(Hero.ShowingGrade);

        // 조합 버튼
        List<int> combHeroIndexList = Singleton<AccountInfo>.instance.HeroCombineEx.GetHeroCombineIndexInfo(Hero.GroupID);
        // On the Equipments tab the combine button is always hidden. Elsewhere it shows only when
        // the hero's group has a combine index list and the hero is not a DeathKnight, and the
        // list is passed to it as an array.
        ESlotType eCurTab = HeroStateWindow.GetSlotType();
        if (eCurTab == ESlotType.Equipments)
            CombineInfo.cachedGameObject.SetActive(false);
        else if (combHeroIndexList != null && Hero.Type != ResCreature.eType.DeathKnight)
        {
            if (CombineInfo.cachedGameObject.activeSelf == false)
                CombineInfo.cachedGameObject.SetActive(true);

            CombineInfo.SetData(Hero.Index, combHeroIndexList.ToArray());
        }
        else
        {
            CombineInfo.cachedGameObject.SetActive(false);
        }

        DeathKnightInfo.SetData(hInfo);

        _ActivateQuestionButton(Hero.Type);
    }

    /// <summary>
    /// The awake count is looked up from the hero index, not from a HeroInfo instance. A
    /// DeathKnightLevel above 0 switches to the formatted death knight name, and the grade sprite
    /// depends on grade, awake count and creature type.
    /// </summary>
    public void SetHeroNameInfo(int iHeroIndex, int iGrade, int DeathKnightLevel)
    {
        int iAwrakeCount = HeroInfo.GetHeroAwake(iHeroIndex);
        ResCreature Hero = ResourceManager.instance.GetResCreature(iHeroIndex);
        if (DeathKnightLevel > 0)
        {
            LbHeroName.text = Utility.Game.GetDeathKnightNameFormatString(Hero, DeathKnightLevel);
        }
        else
        {
            LbHeroName.text = Hero.Name;
        }
        SpHeroGrade.spriteName = Utility.Game.GetGradeStarOfSprite(iGrade, iAwrakeCount, Hero.Type);
        SpHeroGrade.AdjustBaseSize();
    }

    private void _ActivateQuestionButton(ResCreature.eType type)
    {
        // The help button is visible only for the evolution, EXP, transcend and wish creature
        // types, and hidden for all others.
        btHelp.cachedGameObject.SetActive(type == ResCreature.eType.EvolutionCharacter || type == ResCreature.eType.EXPCharacter || type == ResCreature.eType.TranscendCharacter || ResCreature.eType.Wishcharacter == type);
    }

    /// <summary>
    /// Only Character and DeathKnight heroes have an analysis, and any other type gets a tooltip.
    /// The wiki is keyed by the hero's GroupID rather than its own index.
    /// </summary>
    public void OnClickAnalysis()
    {
        if (SelectedHeroInfo == null) return;

        ResCreature Hero = ResourceManager.instance.GetResCreature(SelectedHeroInfo.heroIndex);
        if (Hero.Type != ResCreature.eType.Character && Hero.Type != ResCreature.eType.DeathKnight)
        {
            Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Localization.Get(LocKeys.Msg_HeroWikiNot));
            return;
        }

        Singleton<WikiInfo>.instance.HeroIndex = Hero.GroupID;
        Popup_HeroAnalysis.instance.OpenPopup();
    }

    /// <summary>
    /// The max level check comes before the CanEnchant check, so a maxed hero always gets the max
    /// level message. On success, RefreshHeroExpPotionEnchant is handed to the popup as its
    /// callback.
    /// </summary>
    public void OnClickHeroExpUp()
    {
        if (SelectedHeroInfo == null) return;

        ResCreature Hero = ResourceManager.instance.GetResCreature(SelectedHeroInfo.index);

        if (SelectedHeroInfo.IsMaxLevel())
        {
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.HeroExpDrugEnchant), Localization.Get(LocKeys.NotHeroExpDrugEnchantDesc));
            return;
        }

        if (!Hero.CanEnchant())
        {
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.HeroExpDrugEnchant), Localization.Get(LocKeys.Msg_HeroNotEnchant));
            return;
        }

        Popup_HeroPotionEnchant.instance.OpenPopup(SelectedHeroInfo, RefreshHeroExpPotionEnchant);
    }

    /// <summary>
    /// Runs whatever bResult is: the list's category data and the growth slot data are reset, and
    /// the consume hero list is rebuilt.
    /// </summary>
    void RefreshHeroExpPotionEnchant(bool bResult)
    {
        HeroListBottom.ResetHeroCategoryData(true);
        HeroGrowupSlots.ResetSlotData();
        HeroGrowupSlots.HeroMaterialUI.ResetConsumeHeroList();
        HeroGrowupSlots.HeroMaterialUI.UpdateConsumes(true);
    }

    /// <summary>
    /// The shared hero and any hero in the arena defense party cannot be toggled, and each case
    /// gets its own notice. Otherwise the confirm text is chosen from the current hold state: the
    /// unlock wording when held, the lock wording when not.
    /// </summary>
    public void OnClickHeroLock()
    {
        if (SelectedHeroInfo == null) return;

        if (Singleton<AccountInfo>.instance.account.SharedHeroUID == SelectedHeroInfo.uid)
        {
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.LOC_Notice), Localization.Get(LocKeys.Msg_HeroNotUnlock));
            return;
        }

        if (Singleton<AccountInfo>.instance.Arena.IsHeroInDefParty(SelectedHeroInfo.uid))
        {
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.LOC_Notice), NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_Hero_UnHold_Not_def_party));
            return;
        }

        ResCreature Hero = ResourceManager.instance.GetResCreature(SelectedHeroInfo.heroIndex);
        // sharedSB is one builder shared across the game. Every use here formats into it, reads
        // it, and then sets Length to 0, so the next user starts from an empty buffer.
        Utility.Game.sharedSB.AppendFormat(SelectedHeroInfo.IsHoldHero ? Localization.Get(LocKeys.Msg_HeroUnlock) : Localization.Get(LocKeys.Msg_HeroLock), Utility.Game.GetHeroNameColor(Hero.Name, SelectedHeroInfo.awakening));
        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, Callback_HeroLock, Localization.Get(LocKeys.HeroLock), Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    void Callback_HeroLock(bool bResult)
    {
        if (bResult)
        {
            NetWork_HeroHold NetPacket = (NetWork_HeroHold)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HEROHODL, NetHoldCallback);
            // Sends 0 to release a held hero and 1 to hold an unheld one. The reply arrives in
            // NetHoldCallback.
            NetPacket.Send(SelectedHeroInfo.uid, SelectedHeroInfo.IsHoldHero ? 0 : 1);
        }
    }

    void NetHoldCallback(ErrorCode Code)
    {
        // Only COMMON_SUCCESS updates anything, and other codes leave the screen unchanged. The
        // sprite and the lock or unlock message are both chosen from IsHoldHero as read at this
        // point.
        if (Code == ErrorCode.COMMON_SUCCESS)
        {
            string strHoldBtn = SelectedHeroInfo.IsHoldHero ? HeroHoldOn : HeroHoldOff;
            BtLockIcon.normalSprite = strHoldBtn;
            ResCreature Hero = ResourceManager.instance.GetResCreature(SelectedHeroInfo.heroIndex);
            Utility.Game.sharedSB.AppendFormat(SelectedHeroInfo.IsHoldHero ? Localization.Get(LocKeys.Msg_HeroLockOk) : Localization.Get(LocKeys.Msg_HeroUnlockOk), Utility.Game.GetHeroNameColor(Hero.Name, SelectedHeroInfo.awakening));
            Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Utility.Game.sharedSB.ToString());
            Utility.Game.sharedSB.Length = 0;

            HeroListBottom.ResetHeroCategoryData(false);
        }
    }

    public void OnClickShareHero()
    {
        // Does nothing when no hero is selected or the hero is already the shared one. Only
        // Character and DeathKnight heroes can be shared.
        if (SelectedHeroInfo == null || SelectedHeroInfo.uid == Singleton<AccountInfo>.instance.account.SharedHeroUID) return;

        ResCreature Hero = ResourceManager.instance.GetResCreature(SelectedHeroInfo.heroIndex);
        if (Hero.Type != ResCreature.eType.Character && Hero.Type != ResCreature.eType.DeathKnight)
        {
            Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Localization.Get(LocKeys.Msg_HeroSharedNot));
            return;
        }
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_HeroShared), Utility.Game.GetHeroNameColor(Hero.Name, SelectedHeroInfo.awakening));
        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, Callback_HeroShared, Localization.Get(LocKeys.HeroShared), Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    void Callback_HeroShared(bool bResult)
    {
        if (bResult)
        {
            NetWork_ChangeLeaderHero NetPacket = (NetWork_ChangeLeaderHero)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_CHANGE_LEADER_HERO, NetHeroShared);
            // Sends the selected hero's uid as the new shared hero, with the reply going to
            // NetHeroShared.
            NetPacket.Send(SelectedHeroInfo.uid);
        }
    }

    void NetHeroShared(ErrorCode Code)
    {
        if (Code == ErrorCode.COMMON_SUCCESS)
        {
            ResCreature Hero = ResourceManager.instance.GetResCreature(SelectedHeroInfo.heroIndex);
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_HeroSharedOk), Utility.Game.GetHeroNameColor(Hero.Name, SelectedHeroInfo.awakening));
            Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Utility.Game.sharedSB.ToString());
            Utility.Game.sharedSB.Length = 0;

            // The share sprite is recomputed from the account's SharedHeroUID. The lock sprite is
            // refreshed too, and the list is then reset to reflect the change.
            BtSharedHero.normalSprite = Singleton<AccountInfo>.instance.account.SharedHeroUID == SelectedHeroInfo.uid ? HeroShared : HeroSharedOff;
            string strHoldBtn = SelectedHeroInfo.IsHoldHero ? HeroHoldOn : HeroHoldOff;
            BtLockIcon.normalSprite = strHoldBtn;

            HeroListBottom.ResetHeroCategoryData(false);
        }
    }

    /// <summary>
    /// A seal is refused for a held hero, the shared hero and a defense party hero, checked in that
    /// order, each with its own notice. The price in the confirm text comes from the hero's birth
    /// grade and whether it is a death knight.
    /// </summary>
    public void OnClickSealedHero()
    {
        if (SelectedHeroInfo == null)
            return;

        if(SelectedHeroInfo.IsHoldHero)
        {
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.LOC_Notice), Localization.Get(LocKeys.NotSealedDesc1));
            return;
        }

        if (Singleton<AccountInfo>.instance.account.SharedHeroUID == SelectedHeroInfo.uid)
        {
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.LOC_Notice), Localization.Get(LocKeys.NotSealedDesc2));
            return;
        }

        if (Singleton<AccountInfo>.instance.Arena.IsHeroInDefParty(SelectedHeroInfo.uid))
        {
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.LOC_Notice), Localization.Get(LocKeys.NotSealedDesc3));
            return;
        }
        // The builder is cleared before formatting as well as after, so leftover text from another
        // user is not included in the message.
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HeroSealedDesc), ResourceManager.instance.GetHeroSealNeedPrice(HeroInfo.GetHeroBirthGrade(SelectedHeroInfo.heroIndex), SelectedHeroInfo.isDK));
        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, Callback_SealedHero, null, Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    void Callback_SealedHero(bool bResult)
    {
        if(bResult)
        {
            NetWork_WareHouseInHero NetPacket = (NetWork_WareHouseInHero)Singleton<NetWorkObject>.instance.GetPacket(
                                                                                                PacketCode.COMM_PROTOCOL_WAREHOUSE_IN_HERO, NetSealedHero);
            // Sends the selected hero's uid to be moved into the warehouse, with the reply going
            // to NetSealedHero.
            NetPacket.Send(SelectedHeroInfo.uid);
        }
    }

    void NetSealedHero(ErrorCode Code)
    {
        if (Code != ErrorCode.COMMON_SUCCESS)
            return;

        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
            MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.SealedComplete));

        // Flags the Kabbalah temple screen to refresh. The shared hero is then selected: sealing
        // refuses the shared hero, so that hero is always a different one from the hero just
        // sealed.
        UIKabbalahTemple.heroSealedNeedRefresh = true;
        OnSelectHero(Singleton<AccountInfo>.instance.GetSharedHeroInfo());
        HeroListBottom.ResetHeroCategoryData(true);
    }

    /// <summary>
    /// Works only for a hero with an expanded slot. A value of 2 becomes 1 and any other value
    /// becomes 2, so a starting 1 shows 2. The state window is redrawn for that number, and an open
    /// slot info popup is closed.
    /// </summary>
    public void OnClickEquipSlotSwitch()
    {
        if (SelectedHeroInfo != null)
        {
            if (!SelectedHeroInfo.IsExpandSlot)
                return;

            if (showEquipSlotNum == 2)
                showEquipSlotNum = 1;
            else
                showEquipSlotNum = 2;

            LbEquipSlotNumActive.text = showEquipSlotNum.ToString();

            HeroStateWindow.Refresh(showEquipSlotNum);

            if (Popup_EquipmentsSlotInfo.IsOpen)
                Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.OnClickClose();
        }
    }

    /// <summary>
    /// Changes nothing if slot 1 is already chosen. Otherwise the state window and select line are
    /// redrawn and an open slot info popup is closed. The server is not told until Apply.
    /// </summary>
    public void OnClickEquipSlotNum1()
    {
        if (SelectedHeroInfo != null)
        {
            if (iSelectedEquipSlotNum != 1)
            {
                iSelectedEquipSlotNum = 1;

                HeroStateWindow.Refresh();
                RefreshEquipSlotSelectLine();

                if (Popup_EquipmentsSlotInfo.IsOpen)
                    Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.OnClickClose();
            }
        }
    }

    /// <summary>
    /// Same as slot 1, but only allowed when the hero has the expanded second slot.
    /// </summary>
    public void OnClickEquipSlotNum2()
    {
        if (SelectedHeroInfo != null)
        {
            if (SelectedHeroInfo.IsExpandSlot)
            {
                if (iSelectedEquipSlotNum != 2)
                {
                    iSelectedEquipSlotNum = 2;

                    HeroStateWindow.Refresh();
                    RefreshEquipSlotSelectLine();

                    if (Popup_EquipmentsSlotInfo.IsOpen)
                        Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.OnClickClose();
                }
            }
        }
    }

    /// <summary>
    /// Any value other than 1 highlights slot 2, including the initial -1.
    /// </summary>
    void RefreshEquipSlotSelectLine()
    {
        if (iSelectedEquipSlotNum == 1)
        {
            SpEquipSlotNum1SelectLine.cachedGameObject.SetActive(true);
            SpEquipSlotNum2SelectLine.cachedGameObject.SetActive(false);
        }
        else
        {
            SpEquipSlotNum1SelectLine.cachedGameObject.SetActive(false);
            SpEquipSlotNum2SelectLine.cachedGameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Outside the Equipments tab, the two slot buttons are replaced by one active button labelled
    /// with the hero's SlotNum. On the Equipments tab, slot 2 and Apply appear only with an
    /// expanded slot, and Plus only without one. The highlight follows the hero's stored SlotNum,
    /// not iSelectedEquipSlotNum.
    /// </summary>
    void RefreshEquipSlotState()
    {
        if (SelectedHeroInfo != null)
        {
            if (HeroStateWindow.GetSlotType() != ESlotType.Equipments)
            {
                if (BtEquipSlotNum1.cachedGameObject.activeSelf)
                    BtEquipSlotNum1.cachedGameObject.SetActive(false);

                if (BtEquipSlotNum2.cachedGameObject.activeSelf)
                    BtEquipSlotNum2.cachedGameObject.SetActive(false);

                if (!BtEquipSlotNumActive.cachedGameObject.activeSelf)
                    BtEquipSlotNumActive.cachedGameObject.SetActive(true);

                showEquipSlotNum = SelectedHeroInfo.SlotNum;
                LbEquipSlotNumActive.text = showEquipSlotNum.ToString();
            }
            else
            {
                if (!BtEquipSlotNum1.cachedGameObject.activeSelf)
                    BtEquipSlotNum1.cachedGameObject.SetActive(true);

                if (BtEquipSlotNumActive.cachedGameObject.activeSelf)
                    BtEquipSlotNumActive.cachedGameObject.SetActive(false);

                BtEquipSlotNum2.cachedGameObject.SetActive(SelectedHeroInfo.IsExpandSlot);
                BtEquipSlotPlus.cachedGameObject.SetActive(!SelectedHeroInfo.IsExpandSlot);
                BtEquipSlotApply.cachedGameObject.SetActive(SelectedHeroInfo.IsExpandSlot);

                if (SelectedHeroInfo.SlotNum == 1)
                {
                    BtEquipSlotNum1.normalSprite = ItemSlotSelected;
                    BtEquipSlotNum2.normalSprite = ItemSlotUnSelected;
                }
                else
                {
                    BtEquipSlotNum1.normalSprite = ItemSlotUnSelected;
                    BtEquipSlotNum2.normalSprite = ItemSlotSelected;
                }
            }
        }
    }

    /// <summary>
    /// Returns without a popup when CheckEnoughPrice fails. Otherwise a buy popup opens with the
    /// expansion cost and currency type, and the cost is also formatted into its description.
    /// </summary>
    public void OnClickEquipSlotPlus()
    {
        if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(Utility.Game.ExpandEquipSlotConsumeType, Utility.Game.ExpandEquipSlotCost))
            return;

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HeroEquipSlotDesc), Utility.Game.ExpandEquipSlotCost);
        Singleton_AssetUI<PopupMessagebox_Buy>.instance.OpenPopup(Utility.Game.ExpandEquipSlotConsumeType,
                                Utility.Game.ExpandEquipSlotCost,
                                CallbackEquipSlotPlus,
                                Localization.Get(LocKeys.HeroEquipSlotTitle),
                                Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    void CallbackEquipSlotPlus(bool bResult)
    {
        if (bResult)
        {
            NetWork_HeroItemSlotExpand NetPacket = (NetWork_HeroItemSlotExpand)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_SLOT_EXPAND, NetHeroExpandSlot);
            // Sends the hero uid together with the currency type used to pay for the expansion.
            NetPacket.Send(SelectedHeroInfo.uid, Utility.Game.ExpandEquipSlotConsumeType);
        }
    }

    void NetHeroExpandSlot(ErrorCode Code)
    {
        if (Code == ErrorCode.COMMON_SUCCESS)
        {
            // The hero is marked with two slots locally on success. The tooltip and the slot
            // button refresh then read that updated value.
            SelectedHeroInfo.MaxSlotCount = 2;

            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HeroEquipSlot_Expand), SelectedHeroInfo.MaxSlotCount);
            Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Utility.Game.sharedSB.ToString(), 0, 0.7f);
            Utility.Game.sharedSB.Length = 0;

            RefreshEquipSlotState();
        }
    }

    /// <summary>
    /// Compares the hero's stored SlotNum with the chosen number. If they are equal, a tooltip
    /// names the number and nothing is sent; otherwise a confirm popup asks before sending.
    /// </summary>
    public void OnClickEquipSlotApply()
    {
        if (SelectedHeroInfo.SlotNum == iSelectedEquipSlotNum)
        {
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_HeroEquipSlotSame), iSelectedEquipSlotNum);
            Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Utility.Game.sharedSB.ToString());
            Utility.Game.sharedSB.Length = 0;
            return;
        }

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_HeroEquipSlotApplyAsk), iSelectedEquipSlotNum);
        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackEquipSlotApply, null, Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    void CallbackEquipSlotApply(bool bResult)
    {
        if (bResult)
        {
            NetWork_HeroItemSlotChange NetPacket = (NetWork_HeroItemSlotChange)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_SLOT_CHANGE, NetHeroEquipSlotChanage);
            // Sends the chosen loadout number, and the reply goes to NetHeroEquipSlotChanage.
            NetPacket.Send(SelectedHeroInfo.uid, iSelectedEquipSlotNum);
        }
    }

    void NetHeroEquipSlotChanage(ErrorCode Code)
    {
        if (Code == ErrorCode.COMMON_SUCCESS)
        {
            Utility.Game.sharedSB.Length = 0;
            // The success tooltip shows SelectedHeroInfo.SlotNum as read after the reply, then the
            // slot buttons are redrawn.
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HeroEquipSlot_Select), SelectedHeroInfo.SlotNum);
            Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Utility.Game.sharedSB.ToString(), 0, 0.7f);
            Utility.Game.sharedSB.Length = 0;

            RefreshEquipSlotState();
        }
    }

    #endregion

    /// <summary>
    /// Each getter loads its prefab from its bundle by the matching StringKeys name and returns it
    /// as a plain Object for the caller to instantiate.
    /// </summary>
    public static Object GetPrefab_UIHeroCheckBG()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, StringKeys.UIHeroCheckBG);
    }

    public static Object GetPrefab_UIHeroStatMasteryItem()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, StringKeys.UIHeroStatMasteryItem);
    }

    public static Object GetPrefab_UIHeroAwakeItem()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, StringKeys.UIHeroAwakeItem);
    }

    public static Object GetPrefab_UIHeroInfo_Big()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, StringKeys.UIHeroInfo_Big);
    }

    public static Object GetPrefab_UIHeroInfoStatLabel()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, StringKeys.UIHeroInfoStatLabel);
    }

    public static Object GetPrefab_UIHeroSkillUpItem()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, StringKeys.UIHeroSkillUpItem);
    }

    public static Object GetPrefab_UIEquipSet()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, StringKeys.UIEquipSet);
    }

    public static Object GetPrefab_UIEquipments_Grid()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, StringKeys.UIEquipments_Grid);
    }

    public static Object GetPrefab_UIEquipments_Spell()
    {
        // The only getter that reads from the UISpell bundle rather than UIHeroMng.
        return ResourceManager.LoadData<Object>(AssetBundleNames.UISpell, StringKeys.UIEquipments_Spell);
    }

    public static Object GetPrefab_SelectedLine()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, StringKeys.SelectedLine);
    }

    public static Object GetPrefab_UIStatisticsGraphItem_ItemSet()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, StringKeys.UIStatisticsGraphItem_ItemSet);
    }
}
