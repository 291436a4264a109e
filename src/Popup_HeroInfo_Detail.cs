/*
 * Shows a hero's full detail popup, built from an owned HeroInfo or, when none is given, from a
 * resource index, level and grade. OpenPopup fills the child widgets and writes the level and
 * transcend labels through the shared string builder. It then calls SetTopInfo and
 * UpdateHeroStatView. SetTopInfo reads the death knight level back from uiHeroInfo, so it has to
 * run after uiHeroInfo.SetData. The stat area switches between the pentagon and the detailed stat
 * list, and isHeroDetailStat records which of the two is shown.
 */
using UnityEngine;

public class Popup_HeroInfo_Detail : Singleton_AssetUI<Popup_HeroInfo_Detail>
{
    // Top
    public UIHeroInfo uiHeroInfo;
    public UILabel lbHeroName;
    public ButtonRace RaceInfo;
    public ButtonConstellation ConstellationInfo;
    public HeroBirthGradeMark HeroBirthGradeInfo;
    public UIHeroSkillList uiHeroSkillListInfo;

    // Middle
    public UIStatusPentagon uiPentagon;
    public UIHeroDetailStatInfo uiHeroDetailStatInfo;

    // Bottom
    public UILabel LbHeroLevel;
    public UILabel LbHeroTransLevel;
    public UILabel LbHeroStatView;

    /// <summary>
    /// True while the detailed stat list is shown in place of the pentagon. OnClick_StatView flips
    /// it.
    /// </summary>
    private bool isHeroDetailStat = false;

    [HideInInspector]
    public HeroInfo hInfo;

    [HideInInspector]
    public int resIndex;

    [HideInInspector]
    public int level;

    /// <summary>
    /// A non-null info takes priority: its heroIndex and level replace iResIndex and iLevel. An
    /// iGrade of -1 or 0 makes the level cap come from the resource's own grade.
    /// </summary>
    public void OpenPopup(int iResIndex, int iLevel, int iDeathKnightLevel, int iGrade = -1, HeroInfo info = null, int iActiveEquipSlotNum = -1, ResultDelegate resultDele = null)
    {
        AttachCamera();
        OpenWindow(resultDele);

        hInfo = info;
        if (info != null)
        {
            iResIndex = info.heroIndex;
            iLevel = info.level;
        }

        resIndex = iResIndex;
        level = iLevel;
        int iResGrade = 0;
        if (hInfo != null)
        {
            uiHeroInfo.SetData(hInfo, false, false);
            uiPentagon.SetData(hInfo, hInfo.SlotNum);
            uiHeroDetailStatInfo.SetData(hInfo, hInfo.SlotNum);

            // sharedSB is a shared StringBuilder. Setting Length to 0 before and after each use
            // empties it, so the next caller starts from an empty buffer.
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(Localization.Get(LocKeys.NormalLevel));
            // HeroMaxLevel is indexed by grade - 1, so grade 1 reads entry 0. D2 pads to two
            // digits: level 7 with a cap of 30 shows " 07/30" after the label.
            Utility.Game.sharedSB.AppendFormat(" {0:D2}/{1:D2}", hInfo.level, Utility.Game.HeroMaxLevel[(int)hInfo.grade - 1]);
            LbHeroLevel.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;

            Utility.Game.sharedSB.Append(Localization.Get(LocKeys.TranscendLevel));
            Utility.Game.sharedSB.AppendFormat(" {0:D2}/{1:D2}", hInfo.transcendLevel, Utility.Game.HeroTranscendMaxLevel);
            LbHeroTransLevel.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;

            iResGrade = hInfo.grade;
        }
        else
        {
            uiHeroInfo.SetData(resIndex, level, iDeathKnightLevel, iGrade, false, false, true);
            uiPentagon.SetData(resIndex, level, iDeathKnightLevel, iGrade);
            uiHeroDetailStatInfo.SetData(resIndex, level, iGrade);
            ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(resIndex);
            // A positive iGrade is used as given; otherwise the resource grade applies. For
            // example, iGrade -1 on a grade-3 resource reads HeroMaxLevel[2].
            int grade = (iGrade > 0) ? iGrade : res.Grade;

            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(Localization.Get(LocKeys.NormalLevel));
            Utility.Game.sharedSB.AppendFormat(" {0:D2}/{1:D2}", level, Utility.Game.HeroMaxLevel[grade - 1]);
            LbHeroLevel.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;

            Utility.Game.sharedSB.Append(Localization.Get(LocKeys.TranscendLevel));
            // A hero that is not owned has no transcend progress, so 0 is shown against the
            // maximum.
            Utility.Game.sharedSB.AppendFormat(" {0:D2}/{1:D2}", 0, Utility.Game.HeroTranscendMaxLevel);
            LbHeroTransLevel.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;

            iResGrade = iGrade;
        }

        uiHeroSkillListInfo.SetData(false, resIndex, iResGrade, 0, hInfo);
        // Every open starts on the pentagon view, whatever was shown the last time.
        isHeroDetailStat = false;

        // 상단 표시
        SetTopInfo();

        // 스탯창 변경.
        UpdateHeroStatView();
    }

    void UpdateHeroStatView()
    {
        // Only one stat view is active at a time. activeSelf is checked first, so SetActive is
        // called only on a real change. The button label names the view that a tap would switch
        // to.
        if (isHeroDetailStat)
        {
            if (uiPentagon.cachedGameObject.activeSelf)
                uiPentagon.cachedGameObject.SetActive(false);

            if (!uiHeroDetailStatInfo.cachedGameObject.activeSelf)
                uiHeroDetailStatInfo.cachedGameObject.SetActive(true);

            LbHeroStatView.text = Localization.Get(LocKeys.LOC_ViewSimple); 
        }
        else
        {
            if (!uiPentagon.cachedGameObject.activeSelf)
                uiPentagon.cachedGameObject.SetActive(true);

            if (uiHeroDetailStatInfo.cachedGameObject.activeSelf)
                uiHeroDetailStatInfo.cachedGameObject.SetActive(false);

            LbHeroStatView.text = Localization.Get(LocKeys.LOC_ViewDetail);
        }
    }

    public void OnClose()
    {
        CloseWindow();
    }

    public void OnClick_StatView()
    {
        isHeroDetailStat = !isHeroDetailStat;
        UpdateHeroStatView();
    }

    void SetTopInfo()
    {
        var resHero = Singleton<ResourceManager>.instance.GetResCreature(resIndex);
        // An unknown index blanks the name and returns, leaving the race, constellation and grade
        // widgets as they were.
        if (resHero == null)
        {
            lbHeroName.text = string.Empty;
            return;
        }

        // A positive death knight level held by uiHeroInfo switches the name to the death knight
        // format for that level.
        if (uiHeroInfo.iDeathKnightLevel > 0)
            lbHeroName.text = Utility.Game.GetDeathKnightNameFormatString(resHero, uiHeroInfo.iDeathKnightLevel);
        else
            lbHeroName.text = resHero.Name;

        RaceInfo.SetData(resHero.Race, resIndex);
        ConstellationInfo.SetData(resHero.Constellation, false);
        HeroBirthGradeInfo.SetData(resHero.ShowingGrade);
        int skillIndex = resHero.LeaderSkill;
        ResSkill resSkill = Singleton<ResourceManager>.instance.GetResSkill(skillIndex);
        if (resSkill == null)
        {
            return;
        }
    }
}
