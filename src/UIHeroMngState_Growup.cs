/*
 * Drives the hero growth panel, which switches between a menu state (None) and four views: stat
 * mastery, enchant, evolution and awakening. OpneUI stores the selected hero and runs OnEnable,
 * and OnEnable calls UpdateList, which turns panels on or off according to CurrentGrowType. For
 * enchant and evolution, ResetConsumeHeroList fills ListHeros with filtered account heroes, and a
 * pooled wrap list shows them four per row. A picked hero goes to HeroMain.AddConsumeSlotHero, and
 * the slot index it returns links ConsumeHeros to CheckBoxs. A stat mastery upgrade sends a
 * network request and sets UIButton.DisableAll. The callback then animates from the static point
 * arrays, and the animation coroutine clears the lock when it ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Utility;

public class UIHeroMngState_Growup : MonoBehaviour
{
	/// <summary>
	/// None shows the menu of growth types; each other value selects one panel in UpdateList, and
	/// CheckTutorial maps Enchant, Evolution and Awake to tutorials.
	/// </summary>
	public enum EGrowType
	{
        None        = 0,
        StatMastery = 1,
        Enchant     = 2,
        Evolution   = 3,
        Awake       = 4,        
	}

    private const int CountAtOpenSlot = 4;
    /// <summary>
    /// Used both as the number of pooled rows and as the number of hero items per row;
    /// ResetMaterialHeroData divides by the literal 4, which matches this value.
    /// </summary>
    private const int WrapItemMax = 4;

    /// <summary>
    /// Backing field for cachedGameObject, filled on first access.
    /// </summary>
    protected GameObject mGo;

    /// <summary>
    /// Reused to build pooled row names; its Length is reset to 0 after each use so names do not
    /// accumulate.
    /// </summary>
    private StringBuilder sb = new StringBuilder();

    public HeroInfo SelectedHero;
    /// <summary>
    /// Material candidates for the current enchant or evolution view, indexed as row * WrapItemMax
    /// + column; rebuilt by ResetConsumeHeroList, sorted in place by SelectedSortSlider and cleared
    /// by CloseUI.
    /// </summary>
    List<HeroInfo> ListHeros = new List<HeroInfo>();

    // - Module Event --------------------------------------------------------------
    HeroInfo LastHeroInfo;
    /// <summary>
    /// The list widget that was clicked, captured from UIHeroInfo.current, so the checkmark can be
    /// placed on it once the slot is granted.
    /// </summary>
    UIHeroInfo OldSelectHero;

    /// <summary>
    /// Values are cast straight from the sort slider's int: 0 is Race, 1 is Level, 2 is Grade.
    /// </summary>
    private enum ESortType : int { Race, Level, Grade }
    /// <summary>
    /// Kept across list rebuilds; ResetConsumeHeroList re-selects it on the slider.
    /// </summary>
    private ESortType CurrentSortType = ESortType.Grade;

    [HideInInspector]
    public EGrowType CurrentGrowType;

    public GameObject ReturnButton;
    public GameObject GrowupTypes;

    public UIScrollView MatScrollLView;
    public UIWrapContent WrapContent;
    /// <summary>
    /// Row pool of WrapItemMax entries; a row's position matches the wrapIndex that UIWrapContent
    /// passes to OnInitializeHeroList.
    /// </summary>
    List<SUIHeroInfos> HeroItemConsumes = new List<SUIHeroInfos>();

    public UIScrollView AwakeScroll;
    public UITable AwakeTable;
    /// <summary>
    /// Grows to the largest awaken data length seen and never shrinks; extra items are hidden
    /// instead.
    /// </summary>
    List<UIHeroAwakeItem> AwakeItems = new List<UIHeroAwakeItem>();
    // Basic Awaken Item
    public GameObject AwakeBasic;
    public UISprite AwakeBasic_Constellation;
    public UISprite AwakeBasic_HeroIcon;
    public UILabel AwakeBasic_HeroName;

    /// <summary>
    /// Parallel to ConsumeHeros: the slot index from HeroMain.AddConsumeSlotHero selects both the
    /// hero entry and its checkmark object, which is moved onto whichever widget shows that hero.
    /// </summary>
    GameObject[] CheckBoxs = new GameObject[5];
    HeroInfo[] ConsumeHeros = new HeroInfo[5];
    public UILabel LbCantEnchantDesc;

    public UIHeroMngMain HeroMain;

    public UILabel LbListTitiel;
    public ButtonSlider btSortSlider;
    // -----------------------------------------------------------------------------

    // - Stat Mastery    

    public GameObject btHeroStatMastery;
    public GameObject StatMasteryView;
    public UIScrollView StatMasteryScroll;
    public UITable StatMasteryTable;
    [SerializeField]
    List<UIHeroStatMasteryItem> StatMasteryItems = new List<UIHeroStatMasteryItem>();
    public GameObject luckyEffect;
    public UILabel LbStatUpgradePotionAmount;
    public GameObject[] btStatUpgrade;
    public UILabel[] lbStatUpgradePrice;
    /// <summary>
    /// One entry per lottery group (the first of each group's list), sorted by ConsumeCount
    /// ascending; a button index is used directly as an index into this list.
    /// </summary>
    List<ResStatMasteryLotteryChance> _statMasteryPriceList = new List<ResStatMasteryLotteryChance>();
    /// <summary>
    /// -1 until the stat mastery tutorial takes a step; otherwise the last price index the tutorial
    /// has "spent", used by the potion display.
    /// </summary>
    int _statMasteryTutorialStep = -1;
    /// <summary>
    /// Set once the price labels are written, so they are filled a single time per component.
    /// </summary>
    bool _isStatUpgradeButtonInitialized;

    public GameObject StatMasteryRedDot;
    public GameObject EvolutionRedDot;
    public GameObject AwakenRedDot;
    public UIGrid grid;
    public ButtonShowHelp BtHelp;
    /// <summary>
    /// Captured in Awake so the help button keeps its original z; each view overwrites only x and
    /// y.
    /// </summary>
    Vector3 vBtHelpPos;

    /// <summary>
    /// Read by NetworkCallbackStatUpgrade after a successful request; a lucky value above 1 plays
    /// the lucky effect before the points animate.
    /// </summary>
    public static int LuckyStat = 0;
    /// <summary>
    /// Gap, old and new point per stat slot, sized by Game.StatMasterySlotCount; slot i drives
    /// StatMasteryItems[i].
    /// </summary>
    public static int[] StatPointGaps = new int[(int)(Game.StatMasterySlotCount)];
    public static int[] OldStatPoints = new int[(int)(Game.StatMasterySlotCount)];
    public static int[] NewStatPoints = new int[(int)(Game.StatMasterySlotCount)];

    [HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            if (mGo == null)
            {
                mGo = base.gameObject;
            }

            return mGo;
        }
    }
    #region Mono Behaviour
    /// <summary>
    /// Hooks the wrap list and sort slider callbacks, then creates five hidden checkmark objects
    /// parented here and builds the row pool; the help button's starting position is cached last.
    /// </summary>
    void Awake()
    {
        this.WrapContent.onInitializeItem = this.OnInitializeHeroList;
        this.btSortSlider.eventDele = new IntDelegate(SelectedSortSlider);

        UnityEngine.Object prefab = UIHeroMngMain.GetPrefab_UIHeroCheckBG();
        for (int index = 0; index < CheckBoxs.Length; ++index )
        {
            GameObject nextObject = GameObject.Instantiate( prefab ) as GameObject;
            Transform tr = nextObject.transform;

            tr.parent = this.transform;
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;

            nextObject.SetActive(false);

            this.CheckBoxs[index] = nextObject;
        }

        this.InitMaterialHeroData();
        vBtHelpPos = BtHelp.cachedTransform.localPosition;
    }
    #endregion
    #region Open / Close
    /// <summary>
    /// Clears any pending selection before refreshing. If the object is inactive, SetActive(true)
    /// makes Unity call OnEnable; if it is already active, OnEnable is called directly so the view
    /// still refreshes. When stat mastery is locked its button is hidden and the grid repositioned.
    /// </summary>
    public void OpneUI(HeroInfo info)
    {
        SelectedHero = info;

        LastHeroInfo = null;
        OldSelectHero = null;

        if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.STATMASTERY))
        {
            this.btHeroStatMastery.SetActive(false);
            grid.repositionNow = true;

            if (cachedGameObject.activeSelf == false)
                cachedGameObject.SetActive(true);
            else
                OnEnable();
        }
        else
        {
            // Price labels and the potion amount are set before the view refreshes, so the stat
            // view shows current values.
            _InitStatUpgradeButtons();
            _UpdateStatUpgradePotionAmount();

            if (cachedGameObject.activeSelf == false)
            {
                cachedGameObject.SetActive(true);

                // Here the refresh has already run through OnEnable; if the stat view no longer
                // applies, it drops back to the menu.
                _ReturnFormerStepBecauseCantUpgradeStat();
            }
            else
            {
                // When already active, the check comes first; on true, OnClick_Return has already
                // refreshed the view, so OnEnable is skipped.
                if (_ReturnFormerStepBecauseCantUpgradeStat()) return;

                OnEnable();
            }
        }
    }

    /// <summary>
    /// Returns true after switching to the menu through OnClick_Return when the stat mastery view
    /// is current but the hero no longer meets its conditions.
    /// </summary>
    bool _ReturnFormerStepBecauseCantUpgradeStat()
    {
        if (this.CurrentGrowType == EGrowType.StatMastery && !this.SelectedHero.HasEnoughConditionsForStatMastery())
        {
            OnClick_Return();
            return true;
        }
        else return false;
    }

    /// <summary>
    /// Does nothing while SelectedHero is null. Passes true to UpdateList so the HeroMain model and
    /// slot calls are skipped on this path.
    /// </summary>
    void OnEnable()
    {
        if (this.SelectedHero == null) return;

        UpdateList(true);

        if (!this.WrapContent.cachedGameObject.activeSelf)
            this.WrapContent.cachedGameObject.SetActive(true);
    }

    /// <summary>
    /// Drops the list, the hero and every consume slot reference, then hides the panel.
    /// </summary>
    public void CloseUI()
    {
        ListHeros.Clear();
        this.SelectedHero = null;

        for (int i = 0; i < this.ConsumeHeros.Length; ++i)
        {
            this.ConsumeHeros[i] = null;
        }

        cachedGameObject.SetActive(false);
    }

    /// <summary>
    /// Only Enchant and Evolution fill the list; other types leave it empty. Every consume slot is
    /// cleared and all five checkmarks are hidden afterwards.
    /// </summary>
    public void ResetConsumeHeroList()
    {
        this.ListHeros.Clear();

        if( CurrentGrowType == EGrowType.Enchant )
        {
            _ResetEnchantMaterialList();
        }
        else if( CurrentGrowType == EGrowType.Evolution )
        {
            _ResetEvolutionMaterialList();
        }

        // Re-selects the current sort on the slider for the freshly built list.
        this.btSortSlider.ForceClickButton((int)CurrentSortType);

        for (int i = 0; i < this.ConsumeHeros.Length; ++i)
        {
            this.ConsumeHeros[i] = null;
            this.CheckBoxs[i].SetActive(false);
        }
    }

    /// <summary>
    /// Builds the enchant material list. A hero at both max level and max transcend gets a message
    /// and an empty list. Otherwise each other account hero that can be enchant material is kept or
    /// dropped by the branches below.
    /// </summary>
    void _ResetEnchantMaterialList()
    {
        bool bMaxLevel = SelectedHero.IsMaxLevel();
        bool bHeroMaxTrans = SelectedHero.transcendLevel >= Game.HeroTranscendMaxLevel;
        bool isCantEnchantInfo = false;

        if( bMaxLevel && bHeroMaxTrans )
        {
            isCantEnchantInfo = true;
            LbCantEnchantDesc.text = Localization.Get(LocKeys.CantEnchantHeroMaxTransLevel);
            LbCantEnchantDesc.cachedGameObject.SetActive(isCantEnchantInfo);

            return;
        }

        ResCreature enchantHeroInfo = Singleton<ResourceManager>.instance.GetResCreature(this.SelectedHero.heroIndex);

        foreach( KeyValuePair<long, HeroInfo> data in Singleton<AccountInfo>.instance.GetHeroDatasCheckTutorial() )
        {
            // The hero being enchanted is never its own material.
            if (data.Key == SelectedHero.uid) continue;

            ResCreature MatHeroInfo = Singleton<ResourceManager>.instance.GetResCreature(data.Value.heroIndex);

            if( MatHeroInfo.CanEnchantMaterial() == false ) continue;

            // Grade 6 and above is allowed only when the UpgradeID matches the selected hero's.
            if( data.Value.grade >= 6 && enchantHeroInfo.UpgradeID != MatHeroInfo.UpgradeID) continue;

            // Example: at max level, a grade 3 normal hero with a different UpgradeID is dropped,
            // while the same hero of type TranscendCharacter is kept. At max transcend but not max
            // level, TranscendCharacter heroes are dropped. Otherwise every material passing the
            // earlier checks is kept.
            if( bMaxLevel )
            {
                if( enchantHeroInfo.UpgradeID == MatHeroInfo.UpgradeID ||
                    MatHeroInfo.Type == ResCreature.eType.TranscendCharacter )
                {
                    ListHeros.Add(data.Value);
                }
            }
            else if( bHeroMaxTrans )
            {
                if( MatHeroInfo.Type != ResCreature.eType.TranscendCharacter )
                {
                    ListHeros.Add(data.Value);
                }
            }
            else
                ListHeros.Add(data.Value);
        }


        // The "max level" message appears only when no material qualified; in every other case the
        // label is hidden below.
        if (bMaxLevel && ListHeros.Count <= 0)
        {
            isCantEnchantInfo = true;
            LbCantEnchantDesc.text = Localization.Get(LocKeys.CantEnchantHeroMaxLevel);
        }
                    

        LbCantEnchantDesc.cachedGameObject.SetActive(isCantEnchantInfo);
    }

    /// <summary>
    /// Builds the evolution material list: other account heroes of exactly the same grade that can
    /// be evolution material. If either hero is a Wishcharacter, both must have the same type.
    /// Example: a grade 4 Wishcharacter accepts only grade 4 Wishcharacters.
    /// </summary>
    void _ResetEvolutionMaterialList()
    {        
        ResCreature currentInfo   = Singleton<ResourceManager>.instance.GetResCreature(this.SelectedHero.heroIndex);        

        foreach( KeyValuePair<long, HeroInfo> data in Singleton<AccountInfo>.instance.GetHeroDatasCheckTutorial() )
        {
            if (data.Key == SelectedHero.uid) continue;

            ResCreature MatHeroInfo = Singleton<ResourceManager>.instance.GetResCreature(data.Value.heroIndex);

            if( data.Value.grade != SelectedHero.grade ) continue;

            if( MatHeroInfo.CanEvolutionMaterial() == false ) continue;

            ResCreature matInfo  = Singleton<ResourceManager>.instance.GetResCreature(data.Value.heroIndex);
            if( (currentInfo.Type == ResCreature.eType.Wishcharacter || matInfo.Type == ResCreature.eType.Wishcharacter) && matInfo.Type != currentInfo.Type) continue;

            ListHeros.Add(data.Value);
        }
    }
    #endregion
    #region UI Message
    /// <summary>
    /// Shows the awakened form's model and name through RealHeroIndex, keeping the hero's own grade
    /// and DeathKnightLevel; OnClick_Return in the Awake view puts the base model back.
    /// </summary>
    public void OnClick_BasicAwaken()
    {
        ResHeroAwake awaken = Singleton<ResourceManager>.instance.GetResHeroAwake(this.SelectedHero.heroIndex);

        Singleton_AssetUI<ModelViewController>.instance.AttachModel_HeroMng(awaken.RealHeroIndex);
        HeroMain.SetHeroNameInfo(awaken.RealHeroIndex, this.SelectedHero.grade, SelectedHero.DeathKnightLevel);
    }

    /// <summary>
    /// Hides the basic awaken entry when the hero has no awaken data; otherwise fills its icon,
    /// constellation sprite and name from the awakened creature.
    /// </summary>
    void UpdateBasicAwakenItem()
    {
        ResHeroAwake awaken = Singleton<ResourceManager>.instance.GetResHeroAwake(this.SelectedHero.heroIndex);

        if( awaken == null )
        {
            if (this.AwakeBasic.activeSelf) this.AwakeBasic.SetActive(false);
            return;
        }
        else
        {
            if (!this.AwakeBasic.activeSelf) this.AwakeBasic.SetActive(true);
        }

        ResCreature creatureInfo = Singleton<ResourceManager>.instance.GetResCreature(awaken.RealHeroIndex);

        this.AwakeBasic_HeroIcon.spriteName    = creatureInfo.IconName;
        this.AwakeBasic_Constellation.spriteName    = Utility.Game.GetHeroSlotOfSprite(creatureInfo.Constellation);
        this.AwakeBasic_HeroName.text          = creatureInfo.Name;
    }

    /// <summary>
    /// Grows the item pool to the awaken data length, then fills one item per data entry.
    /// </summary>
    void ResetAwakeItems()
    {
        UpdateBasicAwakenItem();

        ResHeroAwake awaken = Singleton<ResourceManager>.instance.GetResHeroAwake(this.SelectedHero.heroIndex);

        if( awaken == null )
        {
            for( int index = 0; index < AwakeItems.Count; ++index )
            {
                AwakeItems[index].cachedGameObject.SetActive(false);
            }

            return;
        }

        int dataLength = awaken.data.Length;
        if (AwakeItems.Count < dataLength)
        {
            Transform parent = AwakeTable.transform;
            int addCount = dataLength - AwakeItems.Count;
            UnityEngine.Object prefab = UIHeroMngMain.GetPrefab_UIHeroAwakeItem();

            for (int index = 0; index < addCount; ++index)
            {
                GameObject nextObject = GameObject.Instantiate(prefab) as GameObject;
                Transform tr = nextObject.transform;

                tr.parent = parent;
                tr.localPosition = Vector3.zero;
                tr.localRotation = Quaternion.identity;
                tr.localScale = Vector3.one;

                UIHeroAwakeItem script = nextObject.GetComponent<UIHeroAwakeItem>();
                script.callbackAwaken = callbackAwaken;
                script.HeroMain = HeroMain;
                AwakeItems.Add(script);
            }
        }

        // Stays true until the first entry whose Level exceeds the hero's awakening, then stays
        // false for the rest. Example: awakening 2 with levels 1, 2, 3, 4 gives true, true, false,
        // false.
        bool isPreRank = true;
        bool bPossibleAwaken = SelectedHero.CanAwaken();
        // This loop runs over every pooled item and indexes awaken.data with the same index.
        // Pooled items beyond the current data array are hidden.
        for( int index = 0; index < AwakeItems.Count; ++index )
        {
            if (index >= dataLength)
            {
                AwakeItems[index].cachedGameObject.SetActive(false);
                continue;
            }
            AwakeItems[index].cachedGameObject.SetActive(true);

            if (awaken.data[index].Level > SelectedHero.awakening)
                isPreRank = false;

            AwakeItems[index].SetData(awaken.data[index], SelectedHero, isPreRank, bPossibleAwaken, AwakeScroll, AwakeTable);
        }

        AwakeTable.Reposition();
        AwakeScroll.ResetPosition();


        // Outside visit mode and only during a tutorial, the first awaken item gets tutorial
        // object 50037.
        if (UIHeroMngMain.IsVisit == false)
        {
            if (TutorialManager.isTutorial)
            {
                if( this.AwakeItems.Count > 0 )
                    TutorialManager.CreateTutorialObject<TutorialObject>(AwakeItems[0].gameObject, 50037);
            }
        }
    }

    /// <summary>
    /// Passed to every awaken item; a successful awaken opens the growth production view in Awake
    /// mode.
    /// </summary>
    void callbackAwaken(bool bResult)
    {
        if (bResult)
        {
            HeroMain.HeroGrowupProd.OpenUI(SelectedHero, EGrowType.Awake);
        }
    }

    /// <summary>
    /// Refuses heroes holding equipment. Stores the hero and clicked widget before any popup,
    /// because the add may wait for the player's answer.
    /// </summary>
    public void OnSelectedHero(HeroInfo hInfo)
    {
        if (hInfo.CheckHoldEquipments())
        {
            Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Localization.Get(LocKeys.Msg_NoConsumeHero_ItemHold), 0);
            return;
        }

        LastHeroInfo = hInfo;
        OldSelectHero = UIHeroInfo.current;

        // A hero with an expanded slot that HeroMain does not yet accept asks for confirmation,
        // and CallbackAddConsumeSlotHero is passed to the popup; every other hero is added at
        // once.
        if (  hInfo.IsExpandSlot && HeroMain.CheckConsumeHeroInfo(hInfo) == false)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackAddConsumeSlotHero, null, Localization.Get(LocKeys.Msg_HeroExpandEquipSlotAsk));
        }
        else
        {
            CallbackAddConsumeSlotHero(true);
        }
    }

    void CallbackAddConsumeSlotHero(bool bResult)
    {
        if (bResult)
        {
            int shareIndex = HeroMain.AddConsumeSlotHero(LastHeroInfo);
            // A negative index means no slot was granted; then nothing is recorded or marked.
            if (shareIndex >= 0 && OldSelectHero != null)
            {
                ConsumeHeros[shareIndex] = LastHeroInfo;
                OldSelectHero.SetCheckMark(CheckBoxs[shareIndex]);
            }
        }
        
        LastHeroInfo = null;
        OldSelectHero = null;
    }

    /// <summary>
    /// Clears every slot holding this exact HeroInfo reference and hides that slot's checkmark.
    /// </summary>
    public void RemovedSlotHeroCallback(HeroInfo hInfo)
    {
        for( int index = 0; index < ConsumeHeros.Length; ++index )
        {
            if( ConsumeHeros[index] == hInfo )
            {
                ConsumeHeros[index] = null;
                CheckBoxs[index].SetActive(false);
            }
        }
    }

    #endregion
    #region ScrollList

    /// <summary>
    /// Creates WrapItemMax rows named UIHeroInfos_000 to UIHeroInfos_003, each with WrapItemMax
    /// items wired to OnSelectedHero.
    /// </summary>
    void InitMaterialHeroData()
    {
        Transform parent = WrapContent.transform;

        UnityEngine.Object prefab = UIHeroMngMain.GetPrefab_UIHeroInfo_Big();
        for (int index = 0; index < WrapItemMax; ++index)
        {
            GameObject nextObject = GameObject.Instantiate(prefab) as GameObject;

            sb.AppendFormat("UIHeroInfos_{0:D3}", index);
            nextObject.name = sb.ToString();
            sb.Length = 0;

            Transform tr = nextObject.transform;

            tr.parent = parent;
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;

            SUIHeroInfos nextHeroItems = new SUIHeroInfos(nextObject, WrapItemMax, OnSelectedHero, null);

            HeroItemConsumes.Add(nextHeroItems);
        }
    }

    /// <summary>
    /// Works out how many rows the list needs and shows only those. Example: 10 heroes give remain
    /// 2 and count 3, so minIndex is -2, rows 0 to 2 are active and row 3 is hidden. With 0 heroes
    /// count is 0, minIndex becomes 1, every row is hidden and the partial-row step is skipped.
    /// </summary>
    void ResetMaterialHeroData( bool bUpdateData )
    {
        int remain = (ListHeros.Count % 4);
        int count = ListHeros.Count / 4 + (remain > 0 ? 1 : 0);

        WrapContent.minIndex = -1 * (count - 1);

        for (int index = 0; index < this.HeroItemConsumes.Count; ++index)
        {
            this.HeroItemConsumes[index].cachedGameObject.SetActive((index < count));
        }

        // Only when every needed row is on screen at once (count below WrapItemMax) is the last
        // row trimmed here: with 10 heroes, row 2 shows its first 2 items. Longer lists are
        // trimmed per row in OnInitializeHeroList.
        if (remain > 0 && count < WrapItemMax)
        {
            for (int heroIndex = 0; heroIndex < WrapItemMax; ++heroIndex)
            {
                this.HeroItemConsumes[count - 1].HeroItems[heroIndex].cachedGameObject.SetActive((heroIndex < remain));
            }
        }

        if (bUpdateData)
        {
            WrapContent.ResetChildPositions();
        }
    }

    /// <summary>
    /// Fills one recycled row. The wrap list reports rows as 0, -1, -2 and so on (minIndex is
    /// negative), so the absolute value is the row number. Example: row -2, column 1 reads
    /// ListHeros[9]. Items past the list end are hidden.
    /// </summary>
    void OnInitializeHeroList(GameObject go, int wrapIndex, int realIndex)
    {
        realIndex = Mathf.Abs(realIndex);

        for (int heroIndex = 0; heroIndex < WrapItemMax; ++heroIndex)
        {
            int dataIndex = realIndex * WrapItemMax + heroIndex;

            if (dataIndex < ListHeros.Count)
            {
                this.HeroItemConsumes[wrapIndex].HeroItems[heroIndex].cachedGameObject.SetActive(true);
                this.HeroItemConsumes[wrapIndex].HeroItems[heroIndex].SetData(ListHeros[dataIndex], false, false);

                // A recycled row must show the checkmarks of heroes already chosen, so each
                // consume slot holding this hero moves its checkmark onto the item.
                for (int conIndex = 0; conIndex < ConsumeHeros.Length; ++conIndex)
                {
                    if (ListHeros[dataIndex] == ConsumeHeros[conIndex])
                    {
                        this.HeroItemConsumes[wrapIndex].HeroItems[heroIndex].SetCheckMark(CheckBoxs[conIndex]);
                    }
                }
            }
            else
            {
                this.HeroItemConsumes[wrapIndex].HeroItems[heroIndex].cachedGameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Turns panels on or off for CurrentGrowType. IsCalledOpenUI true skips the HeroMain model and
    /// slot updates. The help button gets a view-specific help index and position.
    /// </summary>
    void UpdateList( bool IsCalledOpenUI = false )
    {
        switch( this.CurrentGrowType )
        {
            case EGrowType.None:
                {
                    this.ReturnButton.SetActive(false);
                    this.btSortSlider.cachedGameObject.SetActive(false);
                    this.MatScrollLView.gameObject.SetActive(false);
                    this.AwakeScroll.cachedGameObject.SetActive(false);
                    this.StatMasteryView.SetActive(false);

                    if (false == IsCalledOpenUI)
                        this.HeroMain.ShowModelInfos(SelectedHero);

                    this.BtHelp.cachedGameObject.SetActive(false);

                                // In the menu the stat mastery button is greyed when conditions
                                // are not met, not hidden; OnClickStatMasteryType then shows the
                                // reason.
                                bool hasEnoughConditionsForStatMastery = this.SelectedHero.HasEnoughConditionsForStatMastery();
                                _SetStatButtonState(this.btHeroStatMastery, hasEnoughConditionsForStatMastery);
                    break;
                }
            case EGrowType.StatMastery:
                {
                    this.ReturnButton.SetActive(true);
                    this.btSortSlider.cachedGameObject.SetActive(false);
                    this.MatScrollLView.gameObject.SetActive(false);
                    this.AwakeScroll.cachedGameObject.SetActive(false);
                    this.StatMasteryView.SetActive(true);

                    if (false == IsCalledOpenUI)
                        this.HeroMain.ShowModelInfos(SelectedHero);

                    // Items and buttons are refreshed only when the hero qualifies; otherwise they
                    // keep their last contents.
                    if (SelectedHero.HasEnoughConditionsForStatMastery())
                    {
                        _ResetStatMasteryItems();
                        _UpdateStatUpgradeButtons();
                    }

                    BtHelp.cachedGameObject.SetActive(true);
                    BtHelp.HelpIndex      = 10305;
                    vBtHelpPos.y = 250f;
                    vBtHelpPos.x = 50f;
                    BtHelp.cachedTransform.localPosition = vBtHelpPos;
                    break;
                }
            case EGrowType.Enchant:
            case EGrowType.Evolution:
                {
                    this.ReturnButton.SetActive(true);
                    this.btSortSlider.cachedGameObject.SetActive(true);

                    // The list is rebuilt before HeroMain's slot view and the row layout so both
                    // see the new candidates.
                    ResetConsumeHeroList();

                    if( false == IsCalledOpenUI )
                        HeroMain.ShowHeroGrowupSlot(SelectedHero);

                    this.MatScrollLView.gameObject.SetActive(true);
                    this.AwakeScroll.cachedGameObject.SetActive(false);
                    this.StatMasteryView.SetActive(false);

                    UpdateConsumes(true);

                    this.BtHelp.cachedGameObject.SetActive(true);
                    this.BtHelp.HelpIndex      = CurrentGrowType == EGrowType.Enchant ? 10301 : 10303;
                    vBtHelpPos.y = 253f;
                    vBtHelpPos.x = 85f;
                    BtHelp.cachedTransform.localPosition = vBtHelpPos;
                    break;
                }
            case EGrowType.Awake:
                {
                    this.ReturnButton.SetActive(true);
                    this.btSortSlider.cachedGameObject.SetActive(false);
                    this.MatScrollLView.gameObject.SetActive(false);
                    this.AwakeScroll.cachedGameObject.SetActive(true);
                    this.StatMasteryView.SetActive(false);

                    ResetAwakeItems();

                    if (false == IsCalledOpenUI)
                        this.HeroMain.ShowModelInfos(SelectedHero);

                    this.BtHelp.cachedGameObject.SetActive(true);
                    this.BtHelp.HelpIndex      = 10304;
                    vBtHelpPos.y = 253f;
                    vBtHelpPos.x = 240f;
                    BtHelp.cachedTransform.localPosition = vBtHelpPos;
                    break;
                }
        }

        // The type menu shows exactly when the return button is hidden, which in this switch is
        // only the None view; red dots are computed only then.
        GrowupTypes.SetActive( !ReturnButton.activeSelf );
        if (GrowupTypes.activeSelf)
        {
            StatMasteryRedDot.SetActive(CanUpgradeStatMastery(SelectedHero));
            EvolutionRedDot.SetActive(SelectedHero.CanEvolution());
            AwakenRedDot.SetActive(SelectedHero.CanAwaken());
            LbCantEnchantDesc.cachedGameObject.SetActive(false);
        }

        if (UIHeroMngMain.IsVisit == false)
        {
            if (TutorialManager.isTutorial)
            {
                // 튜토리얼 진행중에만 사용
                if (this.HeroItemConsumes.Count > 0)
                {
                    if (this.HeroItemConsumes[0].HeroItems.Length > 1)
                    {
                        TutorialManager.CreateTutorialObject<TutorialObject>(this.HeroItemConsumes[0].HeroItems[0].gameObject, 50033);
                        TutorialManager.CreateTutorialObject<TutorialObject>(this.HeroItemConsumes[0].HeroItems[1].gameObject, 500333);
                    }
                }
            }
        }
    }

    /// <summary>
    /// No-op in the menu. Leaving the Awake view restores the base model and name that
    /// OnClick_BasicAwaken may have replaced. Any running stat animation is stopped before the type
    /// changes.
    /// </summary>
    public void OnClick_Return()
    {
        if (this.CurrentGrowType == EGrowType.None) return;

        if (this.CurrentGrowType == EGrowType.Awake )
        {
            // Launch Basic Animation in Model View
            Singleton_AssetUI<ModelViewController>.instance.AttachModel_HeroMng(SelectedHero.heroIndex);
            HeroMain.SetHeroNameInfo(this.SelectedHero.heroIndex, this.SelectedHero.grade, SelectedHero.DeathKnightLevel);
        }

        _CancelStatMasteryAnimating();

        this.CurrentGrowType = EGrowType.None;
        UpdateList(false);
    }

    /// <summary>
    /// Sets the UIButton's default color and state, then tints every child widget, including
    /// inactive ones, white or the disabled color.
    /// </summary>
    void _SetStatButtonState(GameObject button, bool active)
    {
        UIButton uiButton = button.GetComponent<UIButton>();
        if (null != uiButton)
        {
            uiButton.defaultColor = active ? Color.white : Utility.ColorTable.DisabledWidgetColor;
            uiButton.SetState(active ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
        }

        // 비활성화 상태이면 버튼, 퀵 버튼 둘다 회색전환
        UIWidget[] widgets = button.GetComponentsInChildren<UIWidget>(true);
        if (widgets != null && widgets.Length > 0)
        {
            for (int i = 0; i < widgets.Length; i++)
                widgets[i].color = active ? Color.white : Utility.ColorTable.DisabledWidgetColor;
        }
    }

    /// <summary>
    /// Slot count comes from the class's stat masteries keyed by order, or 0 when that lookup
    /// returns null. The item pool only grows; the table is laid out again after the data update.
    /// </summary>
    void _ResetStatMasteryItems()
    {
        ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(SelectedHero.heroIndex);
        if (resCreature == null) return;

        Dictionary<int, ResStatMastery> dic = Singleton<ResourceManager>.instance.GetResStatMasteriesByOrder(resCreature.Class);
        int slotCount = 0;
        if (dic != null)
            slotCount = dic.Count;

        // 생성
        if (StatMasteryItems.Count < slotCount)
        {
            Transform parent = StatMasteryTable.transform;
            int addCount = slotCount - StatMasteryItems.Count;
            UnityEngine.Object prefab = UIHeroMngMain.GetPrefab_UIHeroStatMasteryItem();

            for (int index = 0; index < addCount; ++index)
            {
                GameObject nextObject = GameObject.Instantiate(prefab) as GameObject;
                Transform tr = nextObject.transform;

                tr.parent = parent;
                tr.localPosition = Vector3.zero;
                tr.localRotation = Quaternion.identity;
                tr.localScale = Vector3.one;

                UIHeroStatMasteryItem script = nextObject.GetComponent<UIHeroStatMasteryItem>();
                StatMasteryItems.Add(script);
            }
        }

        // 갱신
        _UpdateStatMasteryItems(dic);

        StatMasteryTable.Reposition();
        StatMasteryScroll.ResetPosition();
    }

    void _UpdateStatMasteryItems()
    {
        ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(SelectedHero.heroIndex);
        if (resCreature == null) return;

        Dictionary<int, ResStatMastery> dic = Singleton<ResourceManager>.instance.GetResStatMasteriesByOrder(resCreature.Class);
        _UpdateStatMasteryItems(dic);
    }

    /// <summary>
    /// Walks items while looking up orders from 1 upward. An order that is found is used and
    /// advanced; a missing one gives the item null data and 0 points, and the order stays put.
    /// Example: keys 1 and 3 with three items give item 0 order 1, then null for items 1 and 2.
    /// </summary>
    void _UpdateStatMasteryItems(Dictionary<int, ResStatMastery> dic)
    {
        int dataLength = dic.Count;
        int order = 1;
        for (int index = 0; index < StatMasteryItems.Count; ++index)
        {
            ResStatMastery resStatMastery = null;
            float pointValue = 0f;

            if (dic.ContainsKey(order) && index < dataLength)
            {
                resStatMastery = dic[order];
                pointValue = SelectedHero.GetStatMasteryPoint(resStatMastery.order);
                ++order;
            }

            StatMasteryItems[index].SetData(resStatMastery, pointValue);
        }
    }

    /// <summary>
    /// Loads prices if needed, then writes each price in ascending order into the labels, stopping
    /// when labels run out.
    /// </summary>
    void _InitStatUpgradeButtons()
    {
        if (_statMasteryPriceList.Count <= 0)
            _InitStatStatMasteryLotteryChances();

        if (_isStatUpgradeButtonInitialized == false)
        {
            int index = 0;
            for (int order = 0; order < _statMasteryPriceList.Count; ++order)
            {
                int consumeCount = _statMasteryPriceList[order].ConsumeCount;

                // Prices beyond the number of labels are ignored.
                if (index >= lbStatUpgradePrice.Length) break;
                lbStatUpgradePrice[index].text = consumeCount.ToString();
                ++index;
            }

            _isStatUpgradeButtonInitialized = true;
        }
    }

    /// <summary>
    /// Rebuilds the price list from the first chance of each lottery group.
    /// </summary>
    void _InitStatStatMasteryLotteryChances()
    {
        _statMasteryPriceList.Clear();

        Dictionary<int, List<ResStatMasteryLotteryChance>> dic = Singleton<ResourceManager>.instance.GetResStatMasteryLotteryChances();
        var iter = dic.GetEnumerator();
        while (iter.MoveNext())
        {
            _statMasteryPriceList.Add(iter.Current.Value[0]);
        }

        // Ascending by ConsumeCount, so index 0 is the cheapest option.
        _statMasteryPriceList.Sort(delegate(ResStatMasteryLotteryChance res1, ResStatMasteryLotteryChance res2) { return res1.ConsumeCount - res2.ConsumeCount; });
    }

    /// <summary>
    /// Each button is active when the hero can upgrade and the account can pay that button's price
    /// index; during the stat mastery tutorial every button is active.
    /// </summary>
    void _UpdateStatUpgradeButtons()
    {
        bool hasStat = SelectedHero.CanUpgradeStatMastery();
        for (int index = 0; index < btStatUpgrade.Length; ++index)
        {
            if (null == btStatUpgrade[index]) continue;
            bool active = hasStat && _HasEnoughMoneyForStatUpgrade(index);

            // TutorialStatMastery에서 사용법 체크하기
            if (_CanPlayStatMasteryTutorial()) active = true;

            _SetStatButtonState(btStatUpgrade[index], active);
        }
    }

    /// <summary>
    /// True only while the tutorial is running, its manager exists and its current step is
    /// HeroStatMastery.
    /// </summary>
    bool _CanPlayStatMasteryTutorial()
    {
        return TutorialManager.isTutorial && TutorialManager.IsInstantiate() &&
               Singleton<TutorialManager>.instance.CurrentStep == TutorialManager.eTutorial.HeroStatMastery;
    }

    /// <summary>
    /// Outside the tutorial shows the real arcanum count. In the tutorial shows all prices summed,
    /// minus those spent through the current step. Example: prices 10 and 50 show 60 at step -1, 50
    /// after step 0 and 0 after step 1.
    /// </summary>
    void _UpdateStatUpgradePotionAmount()
    {
        int stemCount = Singleton<AccountInfo>.instance.account.ArcanumCount;
        if (_CanPlayStatMasteryTutorial())
        {
            stemCount = 0;
            for (int index = 0; index < _statMasteryPriceList.Count; ++index)
            {
                stemCount += _statMasteryPriceList[index].ConsumeCount;
            }

            if (_statMasteryTutorialStep >= 0)
            {
                for (int index = 0; index <= _statMasteryTutorialStep; ++index)
                {
                    stemCount -= _statMasteryPriceList[index].ConsumeCount;
                }
            }
        }

        LbStatUpgradePotionAmount.text = Utility.Game.GetMoneyFormatString(stemCount);
    }

    /// <summary>
    /// Also refreshes the red dot of a parent UIHeroMngState when one exists.
    /// </summary>
    public void UpdateStatMasteryWidgets()
    {
        _UpdateStatUpgradeButtons();
        _UpdateStatUpgradePotionAmount();

        UIHeroMngState heroMng = this.GetComponentInParent<UIHeroMngState>();
        if (null != heroMng)
            heroMng.UpdateRedDot();
    }

    /// <summary>
    /// Returns false outside the tutorial so the caller takes the real network path. Inside it, the
    /// step and stat index are clamped to the last valid entries, and the chosen item animates by
    /// the price's Multiple from its current point without any request.
    /// </summary>
    public bool TutorialStatMastery(int step, int upgradeType)
    {
        if (!_CanPlayStatMasteryTutorial()) return false;

        _statMasteryTutorialStep = step;
        if (_statMasteryTutorialStep >= _statMasteryPriceList.Count)
            _statMasteryTutorialStep = _statMasteryPriceList.Count - 1;

        _UpdateStatUpgradeButtons();
        _UpdateStatUpgradePotionAmount();
        // -------------------------------
        int multiple = _statMasteryPriceList[_statMasteryTutorialStep].Multiple;

        if (upgradeType >= StatMasteryItems.Count)
            upgradeType = StatMasteryItems.Count - 1;

        // Stat orders start at 1 while items start at 0, so item index i reads order i + 1.
        int oldPoint = (int)SelectedHero.GetStatMasteryPoint(upgradeType + 1);

        StatMasteryItems[upgradeType].Animate(multiple, oldPoint, oldPoint + multiple);

        return true;
    }

    /// <summary>
    /// Index must be valid in the price list; compares that price with the account's arcanum.
    /// </summary>
    bool _HasEnoughMoneyForStatUpgrade(int index)
    {
        int potionCount = _statMasteryPriceList[index].ConsumeCount;
        return (potionCount <= Singleton<AccountInfo>.instance.account.ArcanumCount);
    }

    /// <summary>
    /// Drives the menu's red dot: true when the hero can upgrade and at least one price is
    /// affordable. Loads prices on demand, so it works before the stat view has opened.
    /// </summary>
    public bool CanUpgradeStatMastery(HeroInfo hero)
    {
        if (hero == null || !hero.CanUpgradeStatMastery()) return false;

        if (_statMasteryPriceList.Count <= 0)
            _InitStatStatMasteryLotteryChances();

        for (int index = 0; index < _statMasteryPriceList.Count; ++index)
        {
            if (_HasEnoughMoneyForStatUpgrade(index))
                return true;
        }

        return false;
    }
    #endregion
    #region StatMastery

    /// <summary>
    /// Price index 0, the cheapest option after sorting.
    /// </summary>
    public void OnClickStatNormalGrow()
    {
        _OnClickStatUpgradeButton(0);
    }

    /// <summary>
    /// Price index 1, the second cheapest option.
    /// </summary>
    public void OnClickStatFastGrow()
    {
        _OnClickStatUpgradeButton(1);
    }

    /// <summary>
    /// Order matters: the tutorial intercept comes first, then the input lock, the arcanum and max
    /// checks, and only then the request.
    /// </summary>
    void _OnClickStatUpgradeButton(int step)
    {
        if (TutorialStatMastery(step, step)) return;

        // DisableAll stays set from the send until the animation coroutine finishes or the request
        // fails, which blocks repeated requests.
        if (UIButton.DisableAll || WaitingIndicator.PlayIndicator) return;

        // An open tooltip is hidden first so the new message replaces it.
        if( Singleton<AccountInfo>.instance.account.ArcanumCount < _statMasteryPriceList[step].ConsumeCount )
        {
            if (Popup_TooltipCenter.bActiveTooltip)
                Singleton_AssetUI<Popup_TooltipCenter>.instance.Hide();

            Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Localization.Get(LocKeys.Msg_RequireArcanum), 0);
            return;
        }

        if (SelectedHero.HasReachedMaxStatMastery())
        {
            if (Popup_TooltipCenter.bActiveTooltip)
                Singleton_AssetUI<Popup_TooltipCenter>.instance.Hide();

            Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Localization.Get(LocKeys.Msg_MaxStatMastery), 0);
            return;
        }

        NetWork_HeroMastery netWork = (NetWork_HeroMastery)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_MASTERY, NetworkCallbackStatUpgrade);
        // The request carries the LotteryType of the price at this step.
        netWork.Send(SelectedHero.uid, _statMasteryPriceList[step].LotteryType);

        // On an error code the callback clears DisableAll before returning.
        UIButton.DisableAll = true;
    }

    /// <summary>
    /// On success the widgets are refreshed first, then the points animate from the static arrays.
    /// </summary>
    void NetworkCallbackStatUpgrade(ErrorCode Code)
    {
        if (ErrorCode.None != Code) 
        {
            UIButton.DisableAll = false;
            return;
        }

        UpdateStatMasteryWidgets();
        AnimateStatMastery(LuckyStat, StatPointGaps, OldStatPoints, NewStatPoints);
    }

    /// <summary>
    /// Stops every coroutine on this component, including a running stat animation, and hides the
    /// lucky effect if it is showing.
    /// </summary>
    void _CancelStatMasteryAnimating()
    {
        this.StopAllCoroutines();        
        if (luckyEffect.activeSelf)
        {
            Animation effectAni = luckyEffect.GetComponent<Animation>();
            effectAni.Stop();
            luckyEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Seconds the lucky effect plays before the point animations start.
    /// </summary>
    static float _luckyAnimatingTime = 0.54f; 

    public void AnimateStatMastery(int lucky, int[] pointGaps, int[] oldPoints, int[] newPoints)
    {
        _CancelStatMasteryAnimating();
        this.StartCoroutine(_AnimateStatMastery(lucky, pointGaps, oldPoints, newPoints));
    }

    /// <summary>
    /// Plays the lucky effect and waits only when the effect has an Animation. Then each slot with
    /// a positive gap animates; example: gaps {0, 3, 0} animate only item 1, from oldPoints[1] to
    /// newPoints[1].
    /// </summary>
    IEnumerator _AnimateStatMastery(int lucky, int[] pointGaps, int[] oldPoints, int[] newPoints)
    {
        if (lucky > 1)
        {
            luckyEffect.SetActive(true);
            Animation ani = luckyEffect.GetComponent<Animation>();
            if (null != ani)
            {
                ani.Stop();
                ani.Play();
                yield return new WaitForSeconds(_luckyAnimatingTime);
            }

            luckyEffect.SetActive(false);
        }

        for (int i = 0; i < pointGaps.Length; ++i)
        {
            if (pointGaps[i] <= 0) continue;

            UIHeroStatMasteryItem item = StatMasteryItems[i];
            item.Animate(pointGaps[i], oldPoints[i], newPoints[i]);
        }

        yield return new WaitForSeconds(0.165f); // 스킬타입 애니 시간에 맞춰서 딜레이
        // Releases the input lock set when the request was sent.
        UIButton.DisableAll = false;
    }

    public void OnClickPlusStatUpgradePotion()
    {
    }

    /// <summary>
    /// Entering the stat view is refused with a tooltip when the hero does not meet its conditions.
    /// </summary>
    public void OnClickStatMasteryType()
    {
        if (CurrentGrowType == EGrowType.StatMastery)
            return;

        if (!SelectedHero.HasEnoughConditionsForStatMastery())
        {
            if (Popup_TooltipCenter.bActiveTooltip)
                Singleton_AssetUI<Popup_TooltipCenter>.instance.Hide();

            Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Localization.Get(LocKeys.Msg_RequiredStatMasteryCondition), 0);
            return;
        }

        CurrentGrowType = EGrowType.StatMastery;
        this.LbListTitiel.text = Localization.Get(LocKeys.LOC_HeroStatMastery);
        UpdateList(false);
    }
    #endregion
    #region GrowUp

    /// <summary>
    /// The type is set before CheckTutorial because that method switches on CurrentGrowType.
    /// </summary>
    public void OnClickEnchantType()
    {
        if (CurrentGrowType == EGrowType.Enchant) return;

        CurrentGrowType = EGrowType.Enchant;
        CheckTutorial();
        this.LbListTitiel.text = Localization.Get(LocKeys.LOC_HeroEnchant);
        UpdateList(false);
    }

    /// <summary>
    /// Same order as OnClickEnchantType: set the type, check the tutorial, set the title, refresh.
    /// </summary>
    public void OnClickEvolutionType()
    {
        if (CurrentGrowType == EGrowType.Evolution) return;

        CurrentGrowType = EGrowType.Evolution;
        CheckTutorial();
        this.LbListTitiel.text = Localization.Get(LocKeys.LOC_HeroEvolution);
        UpdateList(false);
    }

    /// <summary>
    /// Same order as OnClickEnchantType: set the type, check the tutorial, set the title, refresh.
    /// </summary>
    public void OnClickAwakeType()
    {

        if (CurrentGrowType == EGrowType.Awake) return;

        CurrentGrowType = EGrowType.Awake;
        CheckTutorial();
        this.LbListTitiel.text = Localization.Get(LocKeys.LOC_HeroAwake);
        UpdateList(false);

    }

    /// <summary>
    /// Only outside visit mode and while no tutorial runs. Maps the current type to a tutorial
    /// (None for other types); when CheckTutorialContents approves it, the tutorial starts and the
    /// hero UI is reopened through the main lobby.
    /// </summary>
    private void CheckTutorial()
    {
        if (UIHeroMngMain.IsVisit == false)
        {
            if (TutorialManager.isTutorial == false)
            {
                TutorialManager.eTutorial currentTutorial = TutorialManager.eTutorial.None;

                switch (CurrentGrowType)
                {
                    case EGrowType.Enchant:
                        {
                            currentTutorial = TutorialManager.eTutorial.HeroEnchant;
                        }
                        break;

                    case EGrowType.Evolution:
                        {
                            currentTutorial = TutorialManager.eTutorial.HeroEvolution;
                        }
                        break;

                    case EGrowType.Awake:
                        {
                            currentTutorial = TutorialManager.eTutorial.HeroAwaken;
                        }
                        break;
                }

                if (TutorialManager.CheckTutorialContents(currentTutorial))
                {
                    Singleton<TutorialManager>.instance.StartTutorial();                    
                    UIHeroMngMain heromain = (UIHeroMngMain)MainLobbyController.mc.GetUI(eUI.UI_HERO);
                    heromain.OpenUI();
                }


            }
        }
    }

    /// <summary>
    /// Lays out the rows, then resets the scroll position and stops any spring motion.
    /// </summary>
    public void UpdateConsumes( bool bUpdateData )
    {
        this.ResetMaterialHeroData(bUpdateData);

        this.MatScrollLView.ResetPosition();
        this.MatScrollLView.DisableSpring();
    }

    /// <summary>
    /// Casts the slider index to ESortType, sorts ListHeros in place and rebuilds the rows.
    /// </summary>
    void SelectedSortSlider( int i )
    {
        ESortType sortType = (ESortType)i;
        CurrentSortType = sortType;

        switch (sortType)
        {
            case ESortType.Grade: this.ListHeros.Sort(CompareGradeFunc_Reverse); break;
            case ESortType.Level: this.ListHeros.Sort(CompareLevelFunc_Reverse); break;
            case ESortType.Race: this.ListHeros.Sort(CompareRaceFunc_Reverse); break;
        }

        this.UpdateConsumes(true);
    }

    /// <summary>
    /// Sorts ascending: lower grade first, then level, birth grade, transcend level, awakening,
    /// heroIndex and total stat mastery points; returns 0 only when all match. Example: two grade 3
    /// heroes at levels 30 and 10 return 1, so the level 10 hero comes first.
    /// </summary>
    static public int CompareGradeFunc_Reverse(HeroInfo h1, HeroInfo h2)
    {
        // Held heroes always sort after every other hero, whichever argument they are passed as.
        // If both are held, the remaining keys decide their order.
        if (h1.IsHoldHero && !h2.IsHoldHero) return 1;
        if (h2.IsHoldHero && !h1.IsHoldHero) return -1;

		if (h1.grade > h2.grade) return 1;
		if (h1.grade < h2.grade) return -1;

        if (h1.level > h2.level) return 1;
        if (h1.level < h2.level) return -1;

        int indexH1 = h1.heroIndex;
        int indexH2 = h2.heroIndex;

        if (HeroInfo.GetHeroBirthGrade(indexH1) > HeroInfo.GetHeroBirthGrade(indexH2)) return 1;
        if (HeroInfo.GetHeroBirthGrade(indexH1) < HeroInfo.GetHeroBirthGrade(indexH2)) return -1;

        if (h1.transcendLevel > h2.transcendLevel) return 1;
        if (h1.transcendLevel < h2.transcendLevel) return -1;

        if (h1.awakening > h2.awakening) return 1;
        if (h1.awakening < h2.awakening) return -1;

        if (indexH1 > indexH2) return 1;
        if (indexH1 < indexH2) return -1;

        int p1 = h1.GetTotalStatMasteryPoints();
        int p2 = h2.GetTotalStatMasteryPoints();

        if (p1 > p2) return 1;
        if (p1 < p2) return -1;

        return 0;
    }

    /// <summary>
    /// Same as the grade comparer, but race value is compared first; held heroes still go last.
    /// </summary>
    static public int CompareRaceFunc_Reverse(HeroInfo h1, HeroInfo h2)
    {
        if (h1.IsHoldHero && !h2.IsHoldHero) return 1;
        if (h2.IsHoldHero && !h1.IsHoldHero) return -1;

        ResCreature resCreature1 = Singleton<ResourceManager>.instance.GetResCreature(h1.heroIndex);
        ResCreature resCreature2 = Singleton<ResourceManager>.instance.GetResCreature(h2.heroIndex);

        int race01 = (int)resCreature1.Race;
        int race02 = (int)resCreature2.Race;

        if (race01 > race02) return 1;
        if (race01 < race02) return -1;

        if (h1.grade > h2.grade) return 1;
        if (h1.grade < h2.grade) return -1;

        if (h1.level > h2.level) return 1;
        if (h1.level < h2.level) return -1;

        int indexH1 = h1.heroIndex;
        int indexH2 = h2.heroIndex;

        if (HeroInfo.GetHeroBirthGrade(indexH1) > HeroInfo.GetHeroBirthGrade(indexH2)) return 1;
        if (HeroInfo.GetHeroBirthGrade(indexH1) < HeroInfo.GetHeroBirthGrade(indexH2)) return -1;

        if (h1.transcendLevel > h2.transcendLevel) return 1;
        if (h1.transcendLevel < h2.transcendLevel) return -1;

        if (h1.awakening > h2.awakening) return 1;
        if (h1.awakening < h2.awakening) return -1;

        if (indexH1 > indexH2) return 1;
        if (indexH1 < indexH2) return -1;

        int p1 = h1.GetTotalStatMasteryPoints();
        int p2 = h2.GetTotalStatMasteryPoints();

        if (p1 > p2) return 1;
        if (p1 < p2) return -1;

        return 0;
    }

    /// <summary>
    /// Held heroes last, then ascending by level, transcend level, grade, awakening, heroIndex and
    /// total stat mastery points; birth grade is not used.
    /// </summary>
    static public int CompareLevelFunc_Reverse(HeroInfo h1, HeroInfo h2)
    {
        if (h1.IsHoldHero && !h2.IsHoldHero) return 1;
        if (h2.IsHoldHero && !h1.IsHoldHero) return -1;

        if (h1.level > h2.level) return 1;
        if (h1.level < h2.level) return -1;

        if (h1.transcendLevel > h2.transcendLevel) return 1;
        if (h1.transcendLevel < h2.transcendLevel) return -1;

        if (h1.grade > h2.grade) return 1;
        if (h1.grade < h2.grade) return -1;

        if (h1.awakening > h2.awakening) return 1;
        if (h1.awakening < h2.awakening) return -1;

        if (h1.heroIndex > h2.heroIndex) return 1;
        if (h1.heroIndex < h2.heroIndex) return -1;

        int p1 = h1.GetTotalStatMasteryPoints();
        int p2 = h2.GetTotalStatMasteryPoints();

        if (p1 > p2) return 1;
        if (p1 < p2) return -1;

        return 0;
    }
    #endregion
}
