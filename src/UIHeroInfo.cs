/*
 * Drives one hero slot widget: it shows a hero's portrait, slot frame, grade stars, level or
 * death-knight mark, class and leader-skill icons, and status overlays, then reports taps and long
 * presses. Data comes in through SetMasterData or one of the two SetData overloads. Each first
 * clears the block flag, popup flags and check mark, stores iHeroIndex, and then runs the Set*
 * helpers, which look up the creature resource by that index. Press, drag and click messages feed
 * a realtime long-press timer that Update polls to open a hero popup. SUIHeroInfos binds a
 * container's children to shared selection callbacks.
 */
using UnityEngine;

public struct SUIHeroInfos
{
    public GameObject cachedGameObject;
    public UIHeroInfo[] HeroItems;

    /// <summary>
    /// Binds the first Count children of go, in child order, as slots and gives every slot the same
    /// two callbacks. If there are fewer than Count children, GetChild throws; a child without a
    /// UIHeroInfo throws on the callback assignment. When both callbacks are set, OnClick calls
    /// only selectCallback.
    /// </summary>
    public SUIHeroInfos(GameObject go, int Count, UIHeroInfo.SelectCallback selectCallback, IntDelegate selectedHeroIndex = null)
    {
        cachedGameObject = go;
        Transform pTr = go.transform;
        HeroItems = new UIHeroInfo[Count];
        for(int i = 0; i < Count; ++i)
        {
            HeroItems[i] = pTr.GetChild(i).GetComponent<UIHeroInfo>();
            HeroItems[i].OnSelectedHero = selectCallback;
            HeroItems[i].OnSelectedHeroIndex = selectedHeroIndex;
        }
    }
}

public class UIHeroInfo : MonoBehaviour {
	public delegate void SelectCallback(HeroInfo hInfo);
    /// <summary>
    /// Set to the clicked slot only while OnClick runs its callbacks, so a callback can tell which
    /// slot fired; it is null at all other times.
    /// </summary>
    public static UIHeroInfo current = null;

    /// <summary>
    /// Receives hInfo on click. After SetMasterData or the index-based SetData, hInfo is null, so
    /// the callback gets null.
    /// </summary>
    [HideInInspector]
    public SelectCallback OnSelectedHero = null;
    [HideInInspector]
    public IntDelegate OnSelectedHeroIndex = null;
	
    #region // Variables
    #region // root
    public UISprite SpGradeSlot = null;
    public UISprite SpSlotLine = null;
    public UISprite SpUnitIcon = null;
    public UISprite SpSkillIcon = null;
    public UISprite SpSubIcon = null;
    public UISprite SpClassIcon = null;
    #endregion
    #region // main
    public UISprite SpGrade = null;
    public UISprite SpDeathKnightIcon = null;
    public UILabel LbLevel = null;
    public GameObject SpHold = null;
    public GameObject GoBanned = null;
    public GameObject GoSoulStone = null;
    public GameObject GoSelectText = null;
    public UISprite SpPartyNum = null;
	public UILabel LbNumber = null;
    #endregion
    #endregion

    #region // prefab name & sprite
    static readonly string sharedIcon = "icon_shared";
    static readonly string lockIcon = "icon_lock";
    static readonly string arenaDefIcon = "icon_arenadef";

    static readonly string selectedLine = "ui_select_01";           // 파티 선택 idle색상
    static readonly string selectedLine_LabMtrl = "ui_select_03";  // 영웅 연성 재료선택 색상

    /// <summary>
    /// Asset names loaded by the static GetPrefab_* methods at the end of the class.
    /// </summary>
    static readonly string prefab_UIHeroInfo = "UIHeroInfo";
    static readonly string prefab_UIHeroInfo_Mng = "UIHeroInfo_Mng";
    static readonly string prefab_UIHeroInfo_Party = "UIHeroInfo_Party";
    #endregion

    /// <summary>
    /// Lazily cached GameObject behind cachedGameObject, so repeated activation checks avoid the
    /// gameObject property.
    /// </summary>
    protected GameObject mGo = null;
    [HideInInspector]
    public GameObject cachedGameObject { get { if (mGo == null) { mGo = this.gameObject; } return mGo; } }
    [HideInInspector]
    public HeroInfo hInfo = null;
    public int iHeroIndex { get; private set; }
    public int iLevel { get; private set; }
    public int iGrade { get; private set; }
    public int iDeathKnightLevel { get; private set; }
    [HideInInspector]
    public bool bClickVoice = false;

    /// <summary>
    /// Shows a hero from master data alone, with no owned-hero record: hInfo is cleared, the slot
    /// frame uses the neutral constellation, and the skill and sub icons are blanked. A Grade of 0
    /// or less falls back to the resource grade; for example, Grade 0 with a resource grade of 3
    /// shows three stars. The slot is activated at the end, even for index 0.
    /// </summary>
    public void SetMasterData(int HeroIndex, int Level, int DeathKnightLevel, int Grade)
    {
        // The slot keeps no state across refills, so block state, popup flags and any attached
        // check mark are reset before new data is drawn.
        IsBlock = false;
        bShowHeroInfoPopupWindow = false;
        bShowDetailHeroInfo = false;
        ClearCheckMark();
        
        iHeroIndex = HeroIndex;
        hInfo = null;
        // The lookup result is dereferenced directly, so HeroIndex must name an existing creature.
        ResCreature pResCreature = Singleton<ResourceManager>.instance.GetResCreature(iHeroIndex);
        int iGrade = Grade > 0 ? Grade : pResCreature.Grade;
        // root
        if (SpUnitIcon != null)
            SpUnitIcon.spriteName = pResCreature.IconName;
        if (SpGradeSlot != null)
            SpGradeSlot.spriteName = Utility.Game.GetHeroSlotOfSprite(ResCreature.eConstellation.None);
        if (SpSlotLine != null)
            SpSlotLine.spriteName = Utility.Game.GetHeroSlotLineOfSprite(pResCreature.Race);
        if (SpSkillIcon != null)
            SpSkillIcon.spriteName = string.Empty;
        if (SpSubIcon != null)
            SpSubIcon.spriteName = string.Empty;

        // SetClass, SetGrade and SetLevel all read the creature by iHeroIndex, so they must run
        // after it is assigned. The -1 and false calls hide the party number, the count label, and
        // the banned and soul-stone overlays.
        SetClass(iHeroIndex);
        SetGrade(iGrade);
        SetLevel(iGrade, Level, DeathKnightLevel);
        SetBanHero(false);
        SetSoulStone(false);
		SetPartyNum(-1);
        SetNumber(-1);

        if (!cachedGameObject.activeSelf)
            cachedGameObject.SetActive(true);
    }

    /// <summary>
    /// Index-based fill. HeroIndex 0 hides the slot and returns before any lookup. The two popup
    /// flags enable a long press that opens the basic or detailed hero popup.
    /// </summary>
    public void SetData(int HeroIndex, int Level = 0, int DeathKnightLevel = 0, int Grade = 0, bool InShowHeroInfoPopupWindow = false, bool InShowDetailHeroInfo = false, bool bUseConstellation = true)
    {
        IsBlock = false;
        bShowHeroInfoPopupWindow = InShowHeroInfoPopupWindow;
        bShowDetailHeroInfo = InShowDetailHeroInfo;
        ClearCheckMark();

        iHeroIndex = HeroIndex;
        if (iHeroIndex == 0)
        {
            cachedGameObject.SetActive(false);
            return;
        }
        if (!cachedGameObject.activeSelf)
            cachedGameObject.SetActive(true);
        hInfo = null;
        ResCreature pResCreature = Singleton<ResourceManager>.instance.GetResCreature(iHeroIndex);
        int iGrade = Grade > 0 ? Grade : pResCreature.Grade;
        // Death knights always take the death-knight path in SetLevel. A level of 0 becomes 1, so
        // the death-knight icon replaces the level label, and the grade is raised to at least 6
        // (grade 3 becomes 6).
        if (pResCreature.Type == ResCreature.eType.DeathKnight)
        {
            if(DeathKnightLevel == 0)
                DeathKnightLevel = 1;
            if(iGrade < 6)      // 데스나이트는 모두 6성 이상
                iGrade = 6;
        }
        // root
        if (SpUnitIcon != null)
            SpUnitIcon.spriteName = pResCreature.IconName;
        // With bUseConstellation false, the frame uses the neutral constellation and the slot line
        // is hidden. The true branch re-enables the line because an earlier false call on the same
        // slot may have hidden it.
        if (SpGradeSlot != null && bUseConstellation == true)
            SpGradeSlot.spriteName = Utility.Game.GetHeroSlotOfSprite(pResCreature.Constellation);
        else if (SpGradeSlot != null)
            SpGradeSlot.spriteName = Utility.Game.GetHeroSlotOfSprite(ResCreature.eConstellation.None);

        if (SpSlotLine != null && bUseConstellation == true)
        {
            SpSlotLine.spriteName = Utility.Game.GetHeroSlotLineOfSprite(pResCreature.Race);
            SpSlotLine.cachedGameObject.SetActive(true);        // 셀 안보이게 처리됐던 것
        }
        else if (SpSlotLine != null)
            SpSlotLine.cachedGameObject.SetActive(false);

        if (SpSkillIcon != null)
        {
            int iLeaderSkillIndex = pResCreature.LeaderSkill;
            ResSkill pResSkill = Singleton<ResourceManager>.instance.GetResSkill(iLeaderSkillIndex);
            // Here the leader-skill icon shows whenever the skill resource exists. ResetData also
            // requires that the owned hero has the skill at a level above 0.
            SpSkillIcon.spriteName = pResSkill != null ? pResSkill.IconName : string.Empty;
        }

        SetClass(iHeroIndex);
        SetGrade(iGrade);
        SetLevel(iGrade, Level, DeathKnightLevel);
        SetBanHero(false);
        SetSoulStone(false);
		SetPartyNum(-1);
        SetNumber(-1);
    }
	
	/// <summary>
	/// Owned-hero fill. A null info hides the slot. The sub icon marks the account's shared hero
	/// first, then a held hero, and is hidden when neither applies.
	/// </summary>
	public void SetData(HeroInfo info, bool InShowHeroInfoPopupWindow = false, bool InShowDetailHeroInfo = false)
	{
        IsBlock = false;
        bShowHeroInfoPopupWindow = InShowHeroInfoPopupWindow;
        bShowDetailHeroInfo = InShowDetailHeroInfo;
        ClearCheckMark();

        hInfo = info;
        if (hInfo == null)
        {
            cachedGameObject.SetActive(false);
            return;
        }
        if (!cachedGameObject.activeSelf)
            cachedGameObject.SetActive(true);
        iHeroIndex = hInfo.heroIndex;

        
        string iconName = string.Empty;
        if (info.uid == Singleton<AccountInfo>.instance.account.SharedHeroUID)
            iconName = sharedIcon;
        else if (info.IsHoldHero)
            iconName = lockIcon;
        
        if (SpSubIcon != null)
        {
            SpSubIcon.cachedGameObject.SetActive(string.IsNullOrEmpty(iconName) == false);
            if (SpSubIcon.cachedGameObject.activeSelf)
                SpSubIcon.spriteName = iconName;
        }

        // ResetData reads hInfo, so it must run after hInfo and iHeroIndex are assigned above.
        ResetData();
    }

    /// <summary>
    /// Redraws every part from hInfo's grade, level and death-knight level. If a hold marker
    /// exists, a held hero shows it and is blocked, which greys the slot and makes OnPress and
    /// OnClick ignore input.
    /// </summary>
    void ResetData()
    {
        ResCreature pResCreature = Singleton<ResourceManager>.instance.GetResCreature(iHeroIndex);
        // root
        if (SpUnitIcon != null)
            SpUnitIcon.spriteName = pResCreature.IconName;
        if (SpGradeSlot != null)
            SpGradeSlot.spriteName = Utility.Game.GetHeroSlotOfSprite(pResCreature.Constellation);
        if (SpSlotLine != null)
            SpSlotLine.spriteName = Utility.Game.GetHeroSlotLineOfSprite(pResCreature.Race);

        if (SpSkillIcon != null)
        {
            int iLeaderSkillIndex = pResCreature.LeaderSkill;
            ResSkill pResSkill = Singleton<ResourceManager>.instance.GetResSkill(iLeaderSkillIndex);
            int iLeaderSkillLevel = hInfo.GetSkillLevel(iLeaderSkillIndex);
            SpSkillIcon.spriteName = (pResSkill != null && iLeaderSkillLevel > 0) ? pResSkill.IconName : string.Empty;
        }

        SetClass(iHeroIndex);
        SetGrade(hInfo.grade);
        SetLevel(hInfo.grade, hInfo.level, hInfo.DeathKnightLevel);
        SetBanHero(false);
        SetSoulStone(false);
		SetPartyNum(-1);
        SetNumber(-1);

        if (SpHold != null)
        {
            SpHold.SetActive(hInfo.IsHoldHero);

            SetBlock(hInfo.IsHoldHero);
        }
    }
	
	/// <summary>
	/// Stores the grade used later by the standard popup. The star sprite depends on the grade, the
	/// hero's awakening state from HeroInfo.GetHeroAwake and the creature type.
	/// </summary>
	public void SetGrade(int Grade)
	{
        iGrade = Grade;
        if (SpGrade != null)
        {
            ResCreature pResCreature = Singleton<ResourceManager>.instance.GetResCreature(iHeroIndex);
            SpGrade.spriteName = Utility.Game.GetGradeStarOfSprite(iGrade, HeroInfo.GetHeroAwake(iHeroIndex), pResCreature.Type);
            SpGrade.AdjustBaseSize();
        }
	}

    /// <summary>
    /// A death-knight level above 0 shows the death-knight icon, hides the level label and returns.
    /// Otherwise a level of 0 hides the label. A positive level shows "Lv{n}", or the MAX text when
    /// a character-type creature has reached the level cap for its grade.
    /// </summary>
    public void SetLevel(int iGrade, int Level, int DeathKnightLevel)
    {
        iLevel = Level;
        iDeathKnightLevel = DeathKnightLevel;
        if (iDeathKnightLevel > 0)
        {
            if (SpDeathKnightIcon != null)
            {
                if (!SpDeathKnightIcon.cachedGameObject.activeSelf)
                    SpDeathKnightIcon.cachedGameObject.SetActive(true);
            }
            if (LbLevel != null)
            {
                if (LbLevel.cachedGameObject.activeSelf)
                    LbLevel.cachedGameObject.SetActive(false);
            }
            return;
        }

        if (LbLevel != null)
        {
            if (iLevel > 0)
            {
                bool bShowLevelOfMAX = false;
                ResCreature pResCreature = Singleton<ResourceManager>.instance.GetResCreature(iHeroIndex);
                if (pResCreature != null)
                {
                    switch (pResCreature.Type)
                    {
                        case ResCreature.eType.Character:
                        case ResCreature.eType.EvolutionCharacter:
                        case ResCreature.eType.EXPCharacter:
                        case ResCreature.eType.MaterialCharacter:
                        case ResCreature.eType.TranscendCharacter:
                        case ResCreature.eType.Wishcharacter:
                        {
                            bShowLevelOfMAX = true;
                        }
                        break;
                    }
                }

                // sharedSB is a shared builder, so it is emptied before use and again afterwards
                // to keep its text from leaking into other callers.
                Utility.Game.sharedSB.Length = 0;
                // HeroMaxLevel is indexed by grade - 1, so only grades 1 through its length are
                // valid. For example, with a length of 6, grade 7 shows "Lv-99".
                if (iGrade <= 0 || iGrade > Utility.Game.HeroMaxLevel.Length)
                {
                    Utility.Game.sharedSB.Append("Lv-99");
                }
                else
                {
                    if (bShowLevelOfMAX && iLevel >= Utility.Game.HeroMaxLevel[iGrade - 1])
                        Utility.Game.sharedSB.Append(Utility.Game.stringMAX_color);
                    else
                        Utility.Game.sharedSB.AppendFormat("Lv{0}", iLevel);
                }
                LbLevel.text = Utility.Game.sharedSB.ToString();
                LbLevel.cachedGameObject.SetActive(iLevel > 0);
                Utility.Game.sharedSB.Length = 0;

                if (!LbLevel.cachedGameObject.activeSelf)
                    LbLevel.cachedGameObject.SetActive(true);
            }
            else if (LbLevel.cachedGameObject.activeSelf)
                LbLevel.cachedGameObject.SetActive(false);
        }
        if (SpDeathKnightIcon != null)
        {
            if (SpDeathKnightIcon.cachedGameObject.activeSelf)
                SpDeathKnightIcon.cachedGameObject.SetActive(false);
        }
    }
	
    /// <summary>
    /// Uses the parameter rather than the iHeroIndex property. A missing creature falls back to
    /// class None. The icon is hidden when the atlas has no sprite under the resolved name.
    /// </summary>
    public void SetClass(int iHeroIndex)
    {
        if (SpClassIcon == null)
            return;

        ResCreature.eClass Class = ResCreature.eClass.None;
        ResCreature pResCreature = Singleton<ResourceManager>.instance.GetResCreature(iHeroIndex);
        if (pResCreature != null)
            Class = pResCreature.Class;
        
        SpClassIcon.spriteName = Utility.Game.GetHeroClassSprite(Class);
        UISpriteData spriteData = SpClassIcon.GetAtlasSprite();
        if (spriteData == null)
            SpClassIcon.cachedGameObject.SetActive(false);
        else
        {
            if (!SpClassIcon.cachedGameObject.activeSelf)
                SpClassIcon.cachedGameObject.SetActive(true);
        }
    }
	
	/// <summary>
	/// Sets the flag that OnPress and OnClick check, and tints the visible parts grey when blocked
	/// or white when not.
	/// </summary>
	public void SetBlock(bool bBlock)
	{
        IsBlock = bBlock;
        Color colorValue = bBlock ? Color.gray : Color.white;

        if (SpGradeSlot != null)
            SpGradeSlot.color = colorValue;
        if (SpGrade != null)
            SpGrade.color = colorValue;
        if (SpUnitIcon != null)
            SpUnitIcon.color = colorValue;
        if (SpSkillIcon != null)
            SpSkillIcon.color = colorValue;
        if (LbLevel != null)
            LbLevel.color = colorValue;
        if (SpClassIcon != null)
            SpClassIcon.color = colorValue;
	}

    /// <summary>
    /// -1 hides the badge. Any other value is treated as zero-based and shown one-based with two
    /// digits; for example, 0 selects "ui_slot_num_01".
    /// </summary>
    public void SetPartyNum(int iPartyNum)
	{
        if (SpPartyNum == null)
            return;

		if (iPartyNum == -1)
		{
			if (SpPartyNum.cachedGameObject.activeSelf)
				SpPartyNum.cachedGameObject.SetActive(false);
		}
		else
		{	
            iPartyNum++;
			if (!SpPartyNum.cachedGameObject.activeSelf)
				SpPartyNum.cachedGameObject.SetActive(true);
			SpPartyNum.spriteName = Utility.Game.AppendForamtString("ui_slot_num_{0:D2}", (int)iPartyNum);
		}
	}
	
	/// <summary>
	/// Toggles the overlay only when its state differs. SetSoulStone below follows the same
	/// pattern.
	/// </summary>
	public void SetBanHero(bool bBan)
	{
        if (GoBanned == null)
            return;

		if (GoBanned.activeSelf != bBan)
			GoBanned.SetActive(bBan);
	}
	
	public void SetSoulStone(bool bSoulStone)
	{
		if (GoSoulStone == null)
			return;
		
		if(GoSoulStone.activeSelf != bSoulStone)
			GoSoulStone.SetActive(bSoulStone);
	}
	
    /// <summary>
    /// Shows the selection text and swaps the slot line between the selection sprite and the
    /// race-based line. The line is left alone when the creature can't be resolved.
    /// </summary>
    public void SetSelect(bool bValue)
	{
		if (GoSelectText != null)
		{
	        if (GoSelectText.activeSelf != bValue)
		        GoSelectText.SetActive(bValue);
		}

        ResCreature pResCreature = Singleton<ResourceManager>.instance.GetResCreature(iHeroIndex);
        if(pResCreature != null)
        {
            if(SpSlotLine != null)
            {
                if(bValue)
                    SpSlotLine.spriteName = selectedLine;
                else
                    SpSlotLine.spriteName = Utility.Game.GetHeroSlotLineOfSprite(pResCreature.Race);
            }
        }
	}
    // 연성에서 따로 만들것보다 입력배열로..
    public void SetSelect_Lab(bool isTarget, bool isMtrl)
    {
        // A slot that is both target and material uses the target sprite. When neither applies,
        // the race-based line is restored.
        bool isSelcet = isTarget || isMtrl;
        if (GoSelectText != null)
        {
            if (GoSelectText.activeSelf != isSelcet)
                GoSelectText.SetActive(isSelcet);
        }
        if (isSelcet)
        {
            if (isTarget)
                SpSlotLine.spriteName = selectedLine;
            else
                SpSlotLine.spriteName = selectedLine_LabMtrl;
        }
        else
        {
            ResCreature pResCreature = Singleton<ResourceManager>.instance.GetResCreature(iHeroIndex);
            if (pResCreature != null)
            {
                if (SpSlotLine != null)
                    SpSlotLine.spriteName = Utility.Game.GetHeroSlotLineOfSprite(pResCreature.Race);
            }
        }
    }

   /// <summary>
   /// Positive values are shown as text. Zero or a negative value clears the label and hides it.
   /// </summary>
   public void SetNumber(int InValue)
	{
		if (LbNumber != null)
		{
			if (InValue > 0)
			{
				Utility.Game.sharedSB.Length = 0;
				Utility.Game.sharedSB.AppendFormat("{0}", InValue);
				LbNumber.text = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;

				if (!LbNumber.cachedGameObject.activeSelf)
					LbNumber.cachedGameObject.SetActive(true);
			}
			else
			{
				LbNumber.text = string.Empty;
				if (LbNumber.cachedGameObject.activeSelf)
					LbNumber.cachedGameObject.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Reparents the given object under this slot at the local origin with unit scale, activates it
    /// and remembers it. ClearCheckMark only deactivates it and drops the reference; the object
    /// stays parented here. A null argument is ignored.
    /// </summary>
    public void SetCheckMark(GameObject go)
    {
        if (go != null)
        {
            Transform pTr = go.transform;
            pTr.parent = this.transform;
            pTr.localScale = Vector3.one;
            pTr.localPosition = Vector3.zero;
            go.SetActive(true);
            CheckMark = go;
        }
    }

    public void ClearCheckMark()
    {
        if (CheckMark != null)
        {
            CheckMark.SetActive(false);
            CheckMark = null;
        }
    }

    #region // Interaction
    private GameObject CheckMark = null;
    private GameObject SharedMark = null;

    private bool IsBlock = false;
    private bool bShowHeroInfoPopupWindow = false;
    private bool bShowDetailHeroInfo = false;
    /// <summary>
    /// 0 means no long press is pending; otherwise it holds the realtime moment the press began.
    /// </summary>
    private float fPressTime = 0.0f;
	
    /// <summary>
    /// A press starts the timer only when the popup is enabled and no tutorial is running.
    /// Releasing the press always cancels it.
    /// </summary>
    private void OnPress(bool isPress)
    {
        if (IsBlock)
            return;

        // Hero Info Popup Display with Long-Press
        if (isPress == true)
        {
            if (bShowHeroInfoPopupWindow == false || TutorialManager.isTutorial == true)
                return;
            fPressTime = Time.realtimeSinceStartup;
        }
        else
        {
            fPressTime = 0.0f;
        }
    }

    /// <summary>
    /// A drag step longer than 7 units cancels the pending long press, so dragging across a slot
    /// doesn't open the popup.
    /// </summary>
    private void OnDrag(Vector2 delta)
    {
        if (delta.magnitude > 7.0f)
            fPressTime = 0.0f;
    }

    /// <summary>
    /// Once the press has lasted more than 1 second of real time, which Time.timeScale does not
    /// affect, the timer is zeroed so the popup opens only once. The detailed popup is passed a
    /// grade of -1; the standard popup gets iGrade.
    /// </summary>
    private void Update()
    {
        if (fPressTime > 0.0f)
        {
            if (Time.realtimeSinceStartup - fPressTime > 1.0f)
            {
                fPressTime = 0.0f;

                if (bShowDetailHeroInfo == true)
                    Singleton_AssetUI<Popup_HeroInfo_Detail>.instance.OpenPopup(iHeroIndex, iLevel, iDeathKnightLevel, -1, hInfo);
                else
                    Singleton_AssetUI<Popup_HeroInfo>.instance.OpenPopup(iHeroIndex, iLevel, iDeathKnightLevel, iGrade, hInfo);
            }
        }
    }

    /// <summary>
    /// Ignored while the slot is blocked, all buttons are disabled or the waiting indicator is
    /// playing. A click also cancels any pending long press. The HeroInfo callback takes priority
    /// over the index callback, and the hero voice plays only if a callback ran and bClickVoice is
    /// set.
    /// </summary>
    private void OnClick()
    {
        if (IsBlock == true || UIButton.DisableAll == true || WaitingIndicator.PlayIndicator == true)
            return;
        Singleton<SoundManager>.instance.Active((AudioClip)null, UIPlaySound.normalTouch, eSoundType.SoundsUI);

        fPressTime = 0.0f;
        current = this;
        if (OnSelectedHero != null)
        {
			OnSelectedHero(hInfo);
            if (bClickVoice == true)
            {
                Utility.Game.PlayHeroMainSound(hInfo.heroIndex);
            }
        }
        else if (OnSelectedHeroIndex != null)
        {
			OnSelectedHeroIndex(iHeroIndex);
            if (bClickVoice == true)
            {
                Utility.Game.PlayHeroMainSound(iHeroIndex);
            }
        }
        current = null;
    }
	#endregion

    /// <summary>
    /// These loaders differ only in the prefab name; the party prefab comes from the world-map
    /// bundle.
    /// </summary>
    public static Object GetPrefab_UIHeroInfo()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, prefab_UIHeroInfo, ResourceManager.StringKeys.ext);
    }

    public static Object GetPrefab_UIHeroInfo_Mng()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, prefab_UIHeroInfo_Mng, ResourceManager.StringKeys.ext);
    }

    public static Object GetPrefab_UIHeroInfo_Party()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIWorldMap, prefab_UIHeroInfo_Party, ResourceManager.StringKeys.ext);
    }
}
