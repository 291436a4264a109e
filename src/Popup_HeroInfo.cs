/*
 * Shows a hero's details: header data, a stat pentagon, name, race, constellation and birth grade,
 * and a skill list that a button switches between minimum and maximum skill levels. OpenPopup
 * takes either an owned HeroInfo, whose index and level replace the passed ones, or a resource
 * index with level, death-knight level and grade. The grade argument also decides whether the
 * switch button works. The button's original look is saved the first time it is greyed, so it can
 * be restored later.
 */
using UnityEngine;

public class Popup_HeroInfo : Singleton_AssetUI<Popup_HeroInfo>
{
    // right
    public UIHeroInfo uiHeroInfo;
    public UILabel lbHeroName;
    public ButtonRace RaceInfo;
    public ButtonConstellation ConstellationInfo;
    public HeroBirthGradeMark HeroBirthGradeInfo;
    public UIStatusPentagon uiPentagon;

    public HeroInfo hInfo;
    public int resIndex;
    public int level;
    public int heroGrade;

    // left
    public UIButton BtSkillMinMax;
    public UILabel LbSkillMinMax;
    bool bSkillMax = false;
    public UIHeroSkillList uiHeroSkillList;

    bool isEnabledBtn = true;
    bool bBtnLookSaved = false;
    Color colSkillMinMaxLabel;
    string strSkillMinMaxSprite;

    #region Open, Close
    public void OpenPopup(int iResIndex, int iLevel, int iDeathKnightLevel, int iGrade = -1, HeroInfo info = null, ResultDelegate resultDele = null)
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

        // upper
        if (hInfo != null)
        {
            uiHeroInfo.SetData(hInfo, false, false);
            uiPentagon.SetData(hInfo, hInfo.SlotNum);

            heroGrade = hInfo.grade;
        }
        else
        {
            uiHeroInfo.SetData(resIndex, level, iDeathKnightLevel, iGrade, false, false, true);
            uiPentagon.SetData(resIndex, level, iDeathKnightLevel, iGrade);

            heroGrade = iGrade;
        }

        // The default grade of -1 passes this test, so the button is greyed and disabled; only a
        // grade of -2 or lower keeps it usable. The test uses the iGrade argument even when a
        // HeroInfo supplies the data.
        if (iGrade > -2)
        {
            // The colour and sprite are captured only before the first greying, so later greyings
            // cannot overwrite the original look with grey.
            if (!bBtnLookSaved)
            {
                colSkillMinMaxLabel = LbSkillMinMax.color;
                strSkillMinMaxSprite = BtSkillMinMax.tweenTarget.GetComponent<UISprite>().spriteName;
                bBtnLookSaved = true;
            }

            isEnabledBtn = false;

            // Disable Btn
            LbSkillMinMax.color = Color.gray;
            BtSkillMinMax.tweenTarget.GetComponent<UISprite>().spriteName = Utility.Game.GetButtonColorSprite(Utility.Game.eButtonColor.gray);
        }
        else
        {
            isEnabledBtn = true;

            if (bBtnLookSaved)
            {
                LbSkillMinMax.color = colSkillMinMaxLabel;
                BtSkillMinMax.tweenTarget.GetComponent<UISprite>().spriteName = strSkillMinMaxSprite;
            }
        }

        // minmax button
        LbSkillMinMax.text = Localization.Get(LocKeys.Maximum);
        // The list starts at minimum levels, and the label names the mode that a click will switch
        // to.
        bSkillMax = false;

        // left
        SetTopInfo();
        uiHeroSkillList.SetData(bSkillMax, resIndex, heroGrade, 0, hInfo);
    }

    public void OnClose()
    {
        CloseWindow(false, false, false);
    }
    #endregion
    #region Button
    public void OnClick_SkillMinMax()
    {
        if (!isEnabledBtn)
        {
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.Tut_HeroSkill), Localization.Get(LocKeys.HeroSkillNotDesc));
            return;
        }

        bSkillMax = !bSkillMax;

        uiHeroSkillList.UpdateData(bSkillMax, resIndex, heroGrade, 0, hInfo);

        // After the toggle, the label names the other mode again and the tooltip describes the
        // mode now shown. For example, switching to maximum sets the label to Minimum and fills
        // the tooltip with the Maximum wording.
        string strTmp = !bSkillMax ? LocKeys.Maximum : LocKeys.Minimum;
        string strTmpDesc = !bSkillMax ? LocKeys.Minimum : LocKeys.Maximum;
        LbSkillMinMax.text = Localization.Get(strTmp);

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HeroSkillDesc), Localization.Get(strTmpDesc));
        Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.Tut_HeroSkill), Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }
    #endregion
    #region Private Method
    void SetTopInfo()
    {
        // The death-knight level is read from uiHeroInfo, so this must run after
        // uiHeroInfo.SetData in OpenPopup.
        ResCreature resC = Singleton<ResourceManager>.instance.GetResCreature(resIndex);

        // A missing creature clears the name and leaves the race, constellation and grade widgets
        // as they were.
        if (resC == null)
        {
            lbHeroName.text = string.Empty;
            return;
        }

        // hero name
        if (uiHeroInfo.iDeathKnightLevel > 0)
            lbHeroName.text = Utility.Game.GetDeathKnightNameFormatString(resC, uiHeroInfo.iDeathKnightLevel);
        else
            lbHeroName.text = resC.Name;

        RaceInfo.SetData(resC.Race, resIndex);
        ConstellationInfo.SetData(resC.Constellation, false);
        HeroBirthGradeInfo.SetData(resC.ShowingGrade);

        int iLeaderSkill = resC.LeaderSkill;
        ResSkill resS = Singleton<ResourceManager>.instance.GetResSkill(iLeaderSkill);

        if (resS == null) return; // 리더 스킬이 없는 영웅일 경우
    }
    #endregion
}
