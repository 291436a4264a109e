/*
 * Shows a read-only detail view of one hero, or of a death knight, in a collection book popup.
 * OpenPopup records the awaken level and hero type, then runs SelectHeroIndex_ConstellationList,
 * which is also the callback the constellation icon list fires when another group is picked. That
 * method reloads resCharInfo and refreshes the info widgets, the skill list and the stat text. Two
 * buttons flip isHeroMaxLevel and isSkillMaxLevel and redraw only what each affects. The static
 * instance property finds or loads the popup prefab, and Awake keeps one registered instance and
 * records the background height that OnEnable rescales.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityObject = UnityEngine.Object;

public class Popup_PictorialBookInfo: Singleton_AssetUI<Popup_PictorialBookInfo>
{
    [SerializeField] private UIHeroConstellationIconList uiHeroConstellationList = null;
    [SerializeField] private UIHeroInfo                  uiHeroInfo              = null;
    [SerializeField] private ButtonRace                  RaceInfo                = null;
    [SerializeField] private ButtonConstellation         ConstellationInfo       = null;
    [SerializeField] private HeroBirthGradeMark          HeroBirthGradeInfo      = null;
    [SerializeField] private UILabel LbHeroGradeStatus                           = null;
    [SerializeField] private UILabel LbSkillLevelStatus                          = null;
    [SerializeField] private UILabel LbHeroName                                  = null;
    [SerializeField] private UILabel LbStatDesc                                  = null;
    [SerializeField] private UIHeroSkillList uiHeroSkillList                     = null;

    [SerializeField] private UISprite               SpBG                = null;
    [SerializeField] private UICustomMoveOnClick[]  uiCustomMoveOnClick = null;

    /// <summary>
    /// Preview toggles; nothing in this class resets them, so they carry over between openings and
    /// group selections.
    /// </summary>
    private bool isHeroMaxLevel  = false;
    private bool isSkillMaxLevel = false;
    private bool isDeathKnight   = false;
    /// <summary>
    /// Awake level of the hero passed to OpenPopup, reapplied to whichever group is chosen so every
    /// browsed hero is shown at that awake stage.
    /// </summary>
    private int  iAwaken         = 0;

    /// <summary>
    /// Row of the hero currently shown; it is replaced on each group selection and read by all the
    /// update methods, so they must run after it is set.
    /// </summary>
    private ResCreature resCharInfo;
    /// <summary>
    /// Background height captured in Awake before any rescaling, so each OnEnable scales from the
    /// same base instead of compounding.
    /// </summary>
    private float       OldScrollHeight;

    protected static Popup_PictorialBookInfo s_Instance = null;

    public Popup_PictorialBookInfo()
    {
    }

    public static bool IsInstantiate()
    {
        return (s_Instance != null);
    }
    
    public override void OnEnable()
    {
        base.OnEnable();
        // With r = 1 - uiResolutionScale, the height becomes H + H·r·(1 + r); for H = 1000 and a
        // scale of 0.8, r = 0.2, f goes 200 then 240, giving 1240 (the cast truncates fractions).
        // A scale of 1 leaves H unchanged.
        float r = 1.0f - Utility.Screen.uiResolutionScale;
        float f = OldScrollHeight * r;
        f += f * r;
        SpBG.height = (int)(OldScrollHeight + f);
    }

    public override void Init()
    {
        base.Init();
        uiHeroConstellationList.InitUI(SelectHeroIndex_ConstellationList);
    }

    public void OpenPopup(int InHeroIndex, ResultDelegate resultDele = null)
    {
        base.OpenWindow(resultDele);

        // The hero type is fixed here from the given index and is not recomputed when another
        // group is picked.
        iAwaken         = HeroInfo.GetHeroAwake(InHeroIndex);
        resCharInfo     = Singleton<ResourceManager>.instance.GetResCreature(InHeroIndex);
        isDeathKnight   = (resCharInfo.Type == ResCreature.eType.DeathKnight);
        SelectHeroIndex_ConstellationList(resCharInfo.GroupID);

        StartCoroutine(DelayInit());
    }

    private IEnumerator DelayInit()
    {
        // Waits one frame so the skill panel's clip region is read after the window has opened.
        yield return null;
        if (uiCustomMoveOnClick != null)
        {
            for (int i = 0; i < uiCustomMoveOnClick.Length; i++)
            {
                // Offsets each click-to-move target up by the panel clip height minus 100; a clip
                // height of 600 gives a padding of (0, -500, 0).
                uiCustomMoveOnClick[i].SetPadding(new UnityEngine.Vector3(0, -(uiHeroSkillList.pnSkillList.finalClipRegion.w - 100), 0));
            }
        }
    }

    /// <summary>
    /// Death knights resolve the group straight to a death-knight row and leave the name to
    /// UpdateDeathKnightStat, which needs the level; heroes combine the group with the stored
    /// awaken level to pick the exact index. Shared widgets are then filled from the new row, open
    /// slides collapse, and the skill list gets a full SetData.
    /// </summary>
    private void SelectHeroIndex_ConstellationList(int InGroupIndex)
    {
        int iCurHeroIndex = 0;

        if (isDeathKnight)
        {
            resCharInfo   = Singleton<ResourceManager>.instance.GetResDeathKnightCharInfo(InGroupIndex);
            iCurHeroIndex = resCharInfo.Index;
        }
        else
        {
            iCurHeroIndex    = HeroInfo.AwakeConvertToHeroIndex(InGroupIndex, iAwaken);
            resCharInfo      = Singleton<ResourceManager>.instance.GetResCreature(iCurHeroIndex);
            LbHeroName.text  = resCharInfo.Name;
        }

        uiHeroConstellationList.OpenUI(resCharInfo.GroupID, isDeathKnight);

        uiHeroInfo.SetData(iCurHeroIndex);

        RaceInfo.SetData(resCharInfo.Race, iCurHeroIndex);
        ConstellationInfo.SetData(resCharInfo.Constellation);
        HeroBirthGradeInfo.SetData(HeroInfo.GetHeroBirthGrade(iCurHeroIndex));

        uiHeroSkillList.AllCloseSlide();
        UpdateSkillList(false);
        UpdateStat();
    }

    public void OnClickClose()
    {
        uiHeroSkillList.AllCloseSlide();
        uiHeroConstellationList.CloseUI();

        base.CloseWindow(false, false, true);
    }

    public void OnClickChangeMaxSkill()
    {
        isSkillMaxLevel = !isSkillMaxLevel;
        UpdateSkillList(true);
    }

    /// <summary>
    /// Death knights also refresh skills, because their skill level follows this toggle in
    /// UpdateSkillList.
    /// </summary>
    public void OnClickChangeMaxHeroLevel()
    {
        isHeroMaxLevel = !isHeroMaxLevel;
        UpdateStat();

        //데스나이트는 영웅의 스킬 레벨 최대치가 확정성이라 변경해야함
        if (isDeathKnight)
        {
            UpdateSkillList(true);
        }
    }

    private void UpdateStat()
    {
        if (isDeathKnight)
        {
            UpdateDeathKnightStat();
        }
        else
        {
            UpdateHeroStat();
        }
    }

    private void UpdateDeathKnightStat()
    {
        // Death knights are always computed at grade 6; HeroMaxLevel is indexed by grade minus
        // one, so base stats use that cap plus the transcend cap.
        const   int iGrade          = 6;
        int     iTranscendLevel     = Utility.Game.HeroMaxLevel[(iGrade - 1)] + Utility.Game.HeroTranscendMaxLevel;

        int     iLevel  = 1;
        // The label shows the opposite state: while at max it formats 0, otherwise the
        // death-knight cap minus one.
        if (isHeroMaxLevel)
        {
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.EnchantFormatEx), 0);
            LbHeroGradeStatus.text      = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length  = 0;

            iLevel  = Utility.Game.HeroDeathKnightMaxLevel;
        }
        else
        {
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.EnchantFormatEx), (Utility.Game.HeroDeathKnightMaxLevel - 1));
            LbHeroGradeStatus.text      = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length  = 0;
        }
        // The name depends on the level, so it is rebuilt on each toggle.
        LbHeroName.text = Utility.Game.GetDeathKnightNameFormatString(resCharInfo, iLevel);

        float flAtk, flDef, flHp;

        flAtk = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.ATK, resCharInfo, iTranscendLevel, iGrade);
        flDef = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.DEF, resCharInfo, iTranscendLevel, iGrade);
        flHp  = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.HP,  resCharInfo, iTranscendLevel, iGrade);

        // Death-knight bonuses for the chosen level are added to the base stats before rounding;
        // attack speed takes only the base value.
        flAtk += UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.ATK, resCharInfo, iLevel, iTranscendLevel, iGrade);
        flDef += UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.DEF, resCharInfo, iLevel, iTranscendLevel, iGrade);
        flHp  += UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.HP , resCharInfo, iLevel, iTranscendLevel, iGrade);

        int iAtk    = Mathf.RoundToInt(flAtk);
        int iDef    = Mathf.RoundToInt(flDef);
        int iHp     = Mathf.RoundToInt(flHp);
        int iAtkSpd = Mathf.RoundToInt(UnitStat.GetUnitStatValue(UnitStat.EUnitStat.ATK_SPEED, resCharInfo, iTranscendLevel, iGrade));

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.AtkDefHpAtkSpdFormat), iAtk, iDef, iHp, iAtkSpd);
        LbStatDesc.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
    }

    private void UpdateHeroStat()
    {
        // The grade label is formatted before iBirthGrade and iLevel are overwritten, so with the
        // max preview on it shows the birth grade at level 1 while the stats use grade 6 at
        // HeroMaxLevel[5]; with it off it shows grade 6 and the max text while stats use the birth
        // grade at level 1.
        int iBirthGrade = HeroInfo.GetHeroBirthGrade(resCharInfo.Index);

        int iLevel      = 1;

        if (isHeroMaxLevel)
        {
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HeroGradeNLevelFormat), iBirthGrade, iLevel);
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LOC_Level));
            LbHeroGradeStatus.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;

            iBirthGrade = 6;
            iLevel = Utility.Game.HeroMaxLevel[5];
        }
        else
        {
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HeroGradeNLevelFormat), 6, Localization.Get(LocKeys.LOC_Max));
            LbHeroGradeStatus.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;
        }

        int iAtk    = Mathf.RoundToInt(UnitStat.GetUnitStatValue(UnitStat.EUnitStat.ATK, resCharInfo, iLevel, iBirthGrade));
        int iDef    = Mathf.RoundToInt(UnitStat.GetUnitStatValue(UnitStat.EUnitStat.DEF, resCharInfo, iLevel, iBirthGrade));
        int iHp     = Mathf.RoundToInt(UnitStat.GetUnitStatValue(UnitStat.EUnitStat.HP,  resCharInfo, iLevel, iBirthGrade));
        int iAtkSpd = Mathf.RoundToInt(UnitStat.GetUnitStatValue(UnitStat.EUnitStat.ATK_SPEED, resCharInfo, iLevel, iBirthGrade));

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.AtkDefHpAtkSpdFormat), iAtk, iDef, iHp, iAtkSpd);
        LbStatDesc.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
    }

    /// <summary>
    /// SetData serves a freshly selected hero and UpdateData a toggle change. Death knights pass
    /// grade 6 and a skill level that is the death-knight cap while the hero-max toggle is on, else
    /// 1; heroes pass their birth grade.
    /// </summary>
    private void UpdateSkillList(bool isUpdateData)
    {
        int iSkillLevel = 1;

        if (isDeathKnight && isHeroMaxLevel)
        {
            iSkillLevel = Utility.Game.HeroDeathKnightMaxLevel;
        }

        // The label names the opposite of the current state: Minimum while max skills are shown.
        if (isSkillMaxLevel)
        {
            LbSkillLevelStatus.text = Localization.Get(LocKeys.Minimum);
        }
        else
        {
            LbSkillLevelStatus.text = Localization.Get(LocKeys.Maximum);
        }
        

        if (isUpdateData)
        {
            if (isDeathKnight)
            {
                uiHeroSkillList.UpdateData(isSkillMaxLevel, resCharInfo.Index, 6, iSkillLevel);
            }
            else
            {
                uiHeroSkillList.UpdateData(isSkillMaxLevel, resCharInfo.Index, HeroInfo.GetHeroBirthGrade(resCharInfo.Index));
            }
        }
        else
        {
            if (isDeathKnight)
            {
                uiHeroSkillList.SetData(isSkillMaxLevel, resCharInfo.Index, 6, iSkillLevel);
            }
            else
            {
                uiHeroSkillList.SetData(isSkillMaxLevel, resCharInfo.Index, HeroInfo.GetHeroBirthGrade(resCharInfo.Index));
            }
        }
    }

    #region [ Instance ]
    /// <summary>
    /// Returns the registered instance, else one found in the scene, else instantiates the prefab
    /// named after this class from the UIHeroMng bundle; only that last path runs Init here.
    /// </summary>
    public static Popup_PictorialBookInfo instance
    {
        get
        {
            if ( s_Instance == null )
            {
                s_Instance  = FindObjectOfType(typeof(Popup_PictorialBookInfo)) as Popup_PictorialBookInfo;
            }
            if ( s_Instance == null )
            {
                GameObject resObject = UnityObject.Instantiate(
                    ResourceManager.LoadData<GameObject>(
                    AssetBundleNames.UIHeroMng
                    , typeof(Popup_PictorialBookInfo).Name
                    , ResourceManager.StringKeys.ext)
                    ) as GameObject;
                s_Instance  = resObject.GetComponent(typeof(Popup_PictorialBookInfo)) as Popup_PictorialBookInfo;
                s_Instance.Init();
            }
            return s_Instance;
        }
    }

    public void OnDestroy()
    {
        s_Instance = null;
    }

    protected virtual void Awake()
    {
        // The first instance registers itself and records the unscaled height; another instance
        // removes only this component, leaving its GameObject.
        if ( s_Instance == null )
        {
            s_Instance  = cachedGameObject.GetComponent<Popup_PictorialBookInfo>();
            OldScrollHeight = SpBG.height;
        }
        else if ( s_Instance != this )
        {
            Destroy(this);
        }
    }
    #endregion
}
