/*
 * Shows the stats and replaced skills of one death knight group and lets the player step the
 * previewed death knight level up and down. OpenUI records the controller, hero and group,
 * resolves the group's ResCreature and sets the baseline fields in UpdateMyHeroInfo. Refresh then
 * redraws the name, base stats, stat gains and skill slots. iHeroDeathLevel holds the owned level,
 * and iCurDeathKngihtLevel holds the previewed level, which is the only one the level buttons
 * move. Each skill slot keeps its original and replacement indices in mReplaceSkillList so that a
 * click can open UIDeathKnightSkillInfo for it.
 */
using UnityEngine;
using System.Collections.Generic;


public class UIDeathKnightStat : MonoBehaviour
{
    protected GameObject            mGo;
    [HideInInspector]
    public new GameObject cachedGameObject
    {
        get
        {
            if (mGo == null) mGo = gameObject;
            return mGo;
        }
    }

	[SerializeField]
	private UIHeroInfo				uiHeroInfo;
    [SerializeField]
    private UILabel                 LbHeroName;
	[SerializeField]
	private UILabel					LbHeroStatus;
    [SerializeField]
    private UILabel[]               LbOriStat;
    [SerializeField]
    private UILabel[]               LbPlusStat;
    [SerializeField]
    private UIButton[]              BtSkillIcon;
    [SerializeField]
    private UILabel[]               LbSkillPlusDesc;
    [SerializeField]
    private UILabel                 LbHeroDeathKnightLevel;
    [SerializeField]
    private UIDeathKnightSkillInfo  uiSkillInfo;

	private DeathKnightCtrl         mRefDeathKnightCtrl;
    private HeroInfo                mRefHeroInfo;
    private int                     iGroupIndex;
    /// <summary>
    /// One entry per skill button. Key is the original skill index and Value is the replacement at
    /// the previewed level, or (0, 0) for an empty slot.
    /// </summary>
    private KeyValuePair<int, int>[] mReplaceSkillList;
    /// <summary>
    /// Previewed death knight level. The level buttons keep it between the owned level (or 1) and
    /// HeroDeathKnightMaxLevel.
    /// </summary>
    private int                     iCurDeathKngihtLevel;
    private int                     iHeroLevel;
    private int                     iHeroTranscendLevel;
    private int                     iHeroGrade;
    /// <summary>
    /// Death knight level the hero owns. It is 0 when there is no hero or the hero has none, and it
    /// only changes when OpenUI runs again.
    /// </summary>
    private int                     iHeroDeathLevel;
    private ResCreature             resCharInfo;

	/// <summary>
	/// InitUI must run before OpenUI. It allocates mReplaceSkillList once, sized to the button
	/// array, and hides both this panel and the skill popup.
	/// </summary>
	public void InitUI()
    {
        if (mReplaceSkillList == null)
            mReplaceSkillList = new KeyValuePair<int, int>[BtSkillIcon.Length];

		mRefHeroInfo = null;
		if (cachedGameObject.activeSelf) cachedGameObject.SetActive(false);

		uiSkillInfo.CloseUI();
	}

	public void OpenUI(DeathKnightCtrl InDeathKnightCtrl, HeroInfo InInfo, int InGroupIndex)
	{
		mRefDeathKnightCtrl = InDeathKnightCtrl;
        mRefHeroInfo = InInfo;
        iGroupIndex = InGroupIndex;
        // resCharInfo must be resolved before Refresh, which reads it in every step.
        // UpdateMyHeroInfo must run before Refresh because it sets the level fields that Refresh
        // uses.
        resCharInfo = Singleton<ResourceManager>.instance.GetResDeathKnightCharInfo(iGroupIndex);

        UpdateMyHeroInfo();
        Refresh();

        if (uiSkillInfo.IsOpenedUI()) uiSkillInfo.CloseUI();

		cachedGameObject.SetActive(true);
	}

	public void CloseUI()
	{
        uiSkillInfo.CloseUI();
		cachedGameObject.SetActive(false);
	}

    public void Refresh()
    {
        UpdateHeroData();
        UpdateOriStat();
        UpdatePlusStat();
        UpdateSkillPlus();
    }

    private void UpdateMyHeroInfo()
    {
        // Hero level, transcend level and grade come from Utility.Game and the constant 6, not
        // from the hero, so the stats are computed at those fixed values.
        iHeroLevel = Utility.Game.HeroMaxLevel[5];
        iHeroTranscendLevel = Utility.Game.HeroTranscendMaxLevel;
        iHeroGrade = 6;

        // There are five status cases, each with its own label text and colour: an owned death
        // knight at the maximum level, one below it, a hero the controller allows to evolve, a
        // hero it does not, and no hero.
        if (mRefHeroInfo != null)
        {
            iHeroDeathLevel = mRefHeroInfo.DeathKnightLevel;
            if (mRefHeroInfo.DeathKnightLevel > 0)
            {
                Utility.Game.sharedSB.Length = 0;
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocExistDeathKnight), Utility.Game.GetDeathKnightLevel(mRefHeroInfo.DeathKnightLevel));
                LbHeroStatus.text = Utility.Game.sharedSB.ToString();
                Utility.Game.sharedSB.Length = 0;
                // The preview starts at the owned level. Without a death knight it starts at 1.
                iCurDeathKngihtLevel = iHeroDeathLevel;
                if (mRefHeroInfo.DeathKnightLevel == Utility.Game.HeroDeathKnightMaxLevel)LbHeroStatus.color = new Color32(194, 71, 240, 255);
                else LbHeroStatus.color = new Color32(247, 148, 29, 255);
            }
            else
            {
                if (mRefDeathKnightCtrl.CanEvolution(mRefHeroInfo))
                {
                    LbHeroStatus.text = Localization.Get(LocKeys.LocExistHero);
                    LbHeroStatus.color = new Color32(222, 169, 112, 255);
                }
                else
                {
                    LbHeroStatus.text = Localization.Get(LocKeys.LocNoGrowHero);
                    LbHeroStatus.color = new Color32(112, 191, 49, 255);
                }
                iCurDeathKngihtLevel = 1;
            }
        }
        else
        {
            iHeroDeathLevel = 0;
            iCurDeathKngihtLevel = 1;
            LbHeroStatus.text = Localization.Get(LocKeys.LocNoExistHero);
            LbHeroStatus.color = new Color32(130, 127, 127, 255);
        }
    }

    private void UpdateHeroData()
    {
        uiHeroInfo.SetData(resCharInfo.Index, iHeroLevel, iCurDeathKngihtLevel, iHeroGrade, false, false, true);

    	// The name is formatted with the previewed level. The plain resource name is used only if
    	// that level is 0 or less.
    	if (iCurDeathKngihtLevel > 0)
   			LbHeroName.text = Utility.Game.GetDeathKnightNameFormatString(resCharInfo, iCurDeathKngihtLevel);
    	else
    		LbHeroName.text = resCharInfo.Name;

    	LbHeroDeathKnightLevel.text = Utility.Game.GetDeathKnightLevel(iCurDeathKngihtLevel);
    }

    public void OnClickPrevDeathLevel()
    {
        int iSelectedLevel = iCurDeathKngihtLevel;
        // The lower bound is the owned level, or 1 without one, so the preview never drops below
        // what the hero already has. Example: owned level 3 while previewing 3 leaves the level at
        // 3 and skips Refresh.
        iCurDeathKngihtLevel = Mathf.Max((iHeroDeathLevel > 0) ? iHeroDeathLevel : 1, iCurDeathKngihtLevel - 1);
		if (iSelectedLevel != iCurDeathKngihtLevel) Refresh();
    }

    public void OnClickNextDeathLevel()
    {
        int iSelectedLevel = iCurDeathKngihtLevel;
        // The level is capped at HeroDeathKnightMaxLevel, and Refresh runs only when it changed.
        iCurDeathKngihtLevel = Mathf.Min(Utility.Game.HeroDeathKnightMaxLevel, iCurDeathKngihtLevel + 1);
		if (iSelectedLevel != iCurDeathKngihtLevel) Refresh();
    }

    private void UpdateOriStat()
    {
		// Base stats use the sum of level and transcend level with the fixed grade. They add only
		// the bonus of the owned death knight level, so these labels do not change as the preview
		// level moves.
		int iLevel = iHeroLevel + iHeroTranscendLevel;

        float atkValue = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.ATK, resCharInfo, iLevel, iHeroGrade);
        float defValue = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.DEF, resCharInfo, iLevel, iHeroGrade);
        float hpValue = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.HP, resCharInfo, iLevel, iHeroGrade);

        if (iHeroDeathLevel > 0)
        {
            atkValue += UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.ATK, resCharInfo, iHeroDeathLevel, iLevel, iHeroGrade);
            defValue += UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.DEF, resCharInfo, iHeroDeathLevel, iLevel, iHeroGrade);
            hpValue += UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.HP, resCharInfo, iHeroDeathLevel, iLevel, iHeroGrade);
        }

        LbOriStat[0].text = Utility.Game.GetCurStatFormatString(atkValue);
        LbOriStat[1].text = Utility.Game.GetCurStatFormatString(defValue);
        LbOriStat[2].text = Utility.Game.GetCurStatFormatString(hpValue);
    }

    /// <summary>
    /// Shows what the previewed level adds. Without an owned death knight the whole bonus is shown.
    /// With one, the bonus at the owned level is subtracted, so the label shows the gain from
    /// upgrading. Example: a bonus of 300 at level 4 against 120 at owned level 2 shows 180. At the
    /// owned level itself the labels are blank.
    /// </summary>
    private void UpdatePlusStat()
    {
        if (iCurDeathKngihtLevel > 0)
        {
			int iLevel = iHeroLevel + iHeroTranscendLevel;
			
            float atkValue = UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.ATK, resCharInfo, iCurDeathKngihtLevel, iLevel, iHeroGrade);
            float defValue = UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.DEF, resCharInfo, iCurDeathKngihtLevel, iLevel, iHeroGrade);
            float hpValue = UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.HP, resCharInfo, iCurDeathKngihtLevel, iLevel, iHeroGrade);

            if (iHeroDeathLevel > 0)
            {
                if (iCurDeathKngihtLevel != iHeroDeathLevel)
                {
                    atkValue -= UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.ATK, resCharInfo, iHeroDeathLevel, iLevel, iHeroGrade);
                    defValue -= UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.DEF, resCharInfo, iHeroDeathLevel, iLevel, iHeroGrade);
                    hpValue -= UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.HP, resCharInfo, iHeroDeathLevel, iLevel, iHeroGrade);

                    LbPlusStat[0].text = Utility.Game.GetPlusStatFormatString(atkValue);
                    LbPlusStat[1].text = Utility.Game.GetPlusStatFormatString(defValue);
                    LbPlusStat[2].text = Utility.Game.GetPlusStatFormatString(hpValue);
                }
                else
                {
                    LbPlusStat[0].text = string.Empty;
                    LbPlusStat[1].text = string.Empty;
                    LbPlusStat[2].text = string.Empty;
                }
            }
            else
            {
	            LbPlusStat[0].text = Utility.Game.GetPlusStatFormatString(atkValue);
    	        LbPlusStat[1].text = Utility.Game.GetPlusStatFormatString(defValue);
        	    LbPlusStat[2].text = Utility.Game.GetPlusStatFormatString(hpValue);
			}
        }
        else
        {
            LbPlusStat[0].text = string.Empty;
            LbPlusStat[1].text = string.Empty;
            LbPlusStat[2].text = string.Empty;
        }
    }

    private void UpdateSkillPlus()
    {
        if (iCurDeathKngihtLevel > 0)
        {
            // Original skills are collected in a fixed order: leader, ultimate and race skills
            // first, then hero skills and regular skills with an index above 0.
            List<int> OriSkillList = new List<int>();
            OriSkillList.Add(resCharInfo.LeaderSkill);
            OriSkillList.Add(resCharInfo.UltimateSkill);
            OriSkillList.Add(resCharInfo.RaceSkill);
            for (int i = 0; i < ResCreature.HeroSkillNum; i++)
            {
                int iSkillIndex = resCharInfo.GetHeroSkill(i);
                if (iSkillIndex > 0) OriSkillList.Add(iSkillIndex);
            }
            for (int i = 0; i < ResCreature.SkillNum; i++)
            {
                int iSkillIndex = resCharInfo.GetSkill(i);
                if (iSkillIndex > 0) OriSkillList.Add(iSkillIndex);
            }

            int iPlusIndex = 0;
            // Each skill whose replacement at the previewed level differs fills the next button,
            // until the buttons run out; any further replacements are not shown. The remaining
            // buttons get (0, 0) and skill index 0.
            for (int i = 0; i < OriSkillList.Count; i++)
            {
                int ConvertedSkillIndex = resCharInfo.GetReplaceDeathKnightSkillIndex(OriSkillList[i], iCurDeathKngihtLevel);
                if (ConvertedSkillIndex != OriSkillList[i])
                {
                    SetSkillPlusInfo(iPlusIndex, ConvertedSkillIndex);
                    // Stored at the button's own position so that OnClickSkillPlus can look the
                    // pair up by button index.
                    mReplaceSkillList[iPlusIndex] = new KeyValuePair<int, int>(OriSkillList[i], ConvertedSkillIndex);
                    iPlusIndex++;
                    if (iPlusIndex >= BtSkillIcon.Length) break;
                }
            }
            for (int i = iPlusIndex; i < BtSkillIcon.Length; i++)
            {
                mReplaceSkillList[i] = new KeyValuePair<int, int>(0, 0);
                SetSkillPlusInfo(i, 0);
            }
        }
        else
        {
            for (int i = 0; i < BtSkillIcon.Length; i++)
            {
                mReplaceSkillList[i] = new KeyValuePair<int, int>(0, 0);
                SetSkillPlusInfo(i, 0);
            }
        }
    }

    /// <summary>
    /// Shows or hides one button and its label together, depending on whether GetResSkill returns a
    /// resource. The enchant level shown is the one for this group at the previewed level.
    /// </summary>
    private void SetSkillPlusInfo(int index, int InSkillIndex)
    {
        ResSkill ResSkill = Singleton<ResourceManager>.instance.GetResSkill(InSkillIndex);
        if (ResSkill != null)
        {
            // Activation is checked first, so SetActive is only called on a real change.
            if (!BtSkillIcon[index].cachedGameObject.activeSelf) BtSkillIcon[index].cachedGameObject.SetActive(true);
            if (!LbSkillPlusDesc[index].cachedGameObject.activeSelf) LbSkillPlusDesc[index].cachedGameObject.SetActive(true);

            BtSkillIcon[index].normalSprite = ResSkill.IconName;

            int iSkillLevel = Singleton<ResourceManager>.instance.GetDeathKnightEnchantSkillLevel(iGroupIndex, iCurDeathKngihtLevel, InSkillIndex);
            LbSkillPlusDesc[index].text = Utility.Game.GetEnchantSkillNameFormatString(ResSkill, iSkillLevel);
        }
        else
        {
            if (BtSkillIcon[index].cachedGameObject.activeSelf) BtSkillIcon[index].cachedGameObject.SetActive(false);
            if (LbSkillPlusDesc[index].cachedGameObject.activeSelf) LbSkillPlusDesc[index].cachedGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Finds the clicked button by reference and passes its stored pair to the popup as the
    /// previous and replacement skill, along with the previewed level.
    /// </summary>
    public void OnClickSkillPlus(UIButton receiver)
    {
        for (int i = 0; i < BtSkillIcon.Length; i++)
        {
            if (BtSkillIcon[i] == receiver)
            {
                uiSkillInfo.OpenUI(mRefHeroInfo, iCurDeathKngihtLevel, resCharInfo, mReplaceSkillList[i].Key, mReplaceSkillList[i].Value);
                break;
            }
        }
    }
}
