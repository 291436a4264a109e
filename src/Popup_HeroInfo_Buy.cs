/*
 * Shows a hero offered for purchase: header data, a stat pentagon, name, race, constellation and
 * birth grade, plus a skill list built from the creature resource into a grid of simple skill
 * items. Awake records the skill panel's starting scroll state, and OpenPopup restores it on each
 * opening, so every opening starts from the same position. OpenPopup greys out the min/max button
 * and shows minimum levels. The Buy and Cancel handlers close the window with and without
 * confirmation.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_HeroInfo_Buy : Singleton_AssetUI<Popup_HeroInfo_Buy>
{
    // right
    public UIHeroInfo uiHeroInfo;
    public UILabel lbHeroName;
    public ButtonRace RaceInfo;
    public ButtonConstellation ConstellationInfo;
    public HeroBirthGradeMark HeroBirthGradeInfo;
    public UIStatusPentagon uiPentagon;

    public UIPanel pnSkillList;
    public UITable grid;

    public HeroInfo hInfo;
    public int resIndex;
    public int level;

    public SpringPanel springPanel;

    // left
    public UIButton BtSkillMinMax;
    public UILabel LbSkillMinMax;

    /// <summary>
    /// These three values are filled in Awake and put back in OpenPopup.
    /// </summary>
    Vector2 vClipOffset;
    Vector3 vPanelPosition;
    Vector3 vSpringPanelTarget;

    List<sTempSkillInfo> skills = new List<sTempSkillInfo>();
    bool bSkillMax = false;

    bool isEnabledBtn = false;

    #region Open, Close
    protected override void Awake()
    {
        base.Awake();

        vClipOffset = pnSkillList.clipOffset;
        vPanelPosition = pnSkillList.transform.localPosition;
        vSpringPanelTarget = springPanel.target;
    }

    public void OpenPopup(int iResIndex, int iLevel, HeroInfo info = null, ResultDelegate resultDele = null)
    {
        OpenWindow(resultDele);

        // Scrolling a panel shifts both its transform and its clip offset, so both are restored.
        // The spring target is reset as well, so a pending spring does not drag the panel back to
        // an old spot.
        pnSkillList.clipOffset = vClipOffset;
        pnSkillList.transform.localPosition = vPanelPosition;

        springPanel.target = vSpringPanelTarget;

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
        }
        else
        {
            uiHeroInfo.SetData(resIndex, level, 0, 0, false, false, true);
            uiPentagon.SetData(resIndex, level, 0, -1);
        }

        // Disable Btn
        isEnabledBtn = false;
        // The button is greyed and disabled on every opening, so OnClick_SkillMinMax only shows
        // the explanatory tooltip.
        BtSkillMinMax.tweenTarget.GetComponent<UISprite>().spriteName = Utility.Game.GetButtonColorSprite(Utility.Game.eButtonColor.gray);
        LbSkillMinMax.color = Color.gray;

        // minmax button
        LbSkillMinMax.text = Localization.Get(LocKeys.Maximum);
        // bSkillMax is set to true so that !bSkillMax passes false. SetSkillItems then stores that
        // false back into bSkillMax and builds the minimum-level list.
        bSkillMax = true;

        SetTopInfo();
        SetSkillItems(!bSkillMax);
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

        // SetSkillItems writes its argument into bSkillMax, so the label and tooltip lines below
        // already see the new mode.
        SetSkillItems(!bSkillMax);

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
    void SetSkillItems(bool bMax = false)
    {
        bSkillMax = bMax;

        List<sTempSkillInfo> currentSkills = MakeSkillListInfo(bMax);

        // The grid is resized to exactly one child per skill before any child is filled, so the
        // loop below can index currentSkills by child position.
        if (currentSkills.Count > grid.transform.childCount)
        {
            while (currentSkills.Count > grid.transform.childCount)
            {
                UISimpleSkillItem.CreateGameObject(grid.transform);
            }
        }
        else if (currentSkills.Count < grid.transform.childCount)
        {
            while (currentSkills.Count < grid.transform.childCount)
            {
                // Children are removed from the front. DestroyImmediate removes each one at once,
                // so childCount drops on every pass; a deferred Destroy would leave the count
                // unchanged inside this loop.
                DestroyImmediate(grid.transform.GetChild(0).gameObject);
            }
        }

        Transform gridT = grid.transform;
        for (int i = 0; i < gridT.childCount; i++)
        {
            UISimpleSkillItem skillItem = gridT.GetChild(i).GetComponent<UISimpleSkillItem>();

            // Each item also receives the total number of skills in the list.
            skillItem.SetData(resIndex, uiHeroInfo.iGrade, 0
                , currentSkills[i].res.Index, currentSkills[i].type
                , currentSkills[i].level, currentSkills[i].normalCount
                , currentSkills.Count);

            skillItem.RefreshSkillDesc();
        }

        // Asks the table to lay out its children again on its next update.
        grid.repositionNow = true;
    }

    List<sTempSkillInfo> MakeSkillListInfo(bool bMaxSkilLevel)
    {
        ResCreature resC = Singleton<ResourceManager>.instance.GetResCreature(resIndex);
        // The same skills field is cleared and refilled on each call, so the returned list is
        // overwritten by the next call.
        skills.Clear();

        // Entries are added in a fixed order: race, ultimate, leader, hero slots, then normal
        // slots. An index of 0 or less, or one with no skill resource, is skipped.
        int hSkillIndex = resC.RaceSkill;
        if (hSkillIndex > 0)
		{
            ResSkill res = Singleton<ResourceManager>.instance.GetResSkill(hSkillIndex);

            if (res != null)
			{
                sTempSkillInfo info;
				info = new sTempSkillInfo();

                info.res = res;
                info.type = Skill.ESkillType.Race;

				// An owned hero uses its own skill level. Otherwise the level is 1, or the maximum
				// when bMaxSkilLevel is set: 6 for race, leader and hero skills, and
				// Utility.Game.HeroSkillMaxLevel for ultimate and normal skills.
				if (hInfo != null)
                    info.level = hInfo.GetSkillLevel(hSkillIndex);
				else
					info.level = bMaxSkilLevel ? 6 : 1;

				info.normalCount = 0;

                skills.Add(info);
            }
        }

        hSkillIndex = resC.UltimateSkill;
        if (hSkillIndex > 0)
        {
            ResSkill res = Singleton<ResourceManager>.instance.GetResSkill(hSkillIndex);

            if (res != null)
            {
                sTempSkillInfo info;
				info = new sTempSkillInfo();

                info.res = res;
                info.type = Skill.ESkillType.Ultimate;

				if (hInfo != null)
                    info.level = hInfo.GetSkillLevel(hSkillIndex);
				else
                    info.level = bMaxSkilLevel ? Utility.Game.HeroSkillMaxLevel : 1;

                info.normalCount = 0;

                skills.Add(info);
            }
        }

        hSkillIndex = resC.LeaderSkill;
        if (hSkillIndex > 0)
        {
            ResSkill res = Singleton<ResourceManager>.instance.GetResSkill(hSkillIndex);

            if (res != null)
            {
                sTempSkillInfo info;
				info = new sTempSkillInfo();

                info.res = res;
                info.type = Skill.ESkillType.Leader;

				if (hInfo != null)
                    info.level = hInfo.GetSkillLevel(hSkillIndex);
				else
					info.level = bMaxSkilLevel ? 6 : 1;

				info.normalCount = 0;

                skills.Add(info);
            }
        }

        for (int i = 0; i < ResCreature.HeroSkillNum; i++)
        {
            hSkillIndex = resC.GetHeroSkill(i);
            if (hSkillIndex > 0)
            {
                ResSkill res = Singleton<ResourceManager>.instance.GetResSkill(hSkillIndex);

                if (res != null)
                {
                    sTempSkillInfo info;
					info = new sTempSkillInfo();

                    info.res = res;
                    info.type = Skill.ESkillType.Hero;

					if (hInfo != null)
                        info.level = hInfo.GetSkillLevel(hSkillIndex);
					else
						info.level = bMaxSkilLevel ? 6 : 1;

					// normalCount keeps the slot position, so a creature with hero slots 0 and 2
					// filled yields entries with normalCount 0 and 2. Race, ultimate and leader
					// entries use 0.
					info.normalCount = i;

                    skills.Add(info);
                }
            }
        }

        for (int i = 0; i < ResCreature.SkillNum; i++)
        {
            hSkillIndex = resC.GetSkill(i);
            if (hSkillIndex > 0)
            {
                ResSkill res = Singleton<ResourceManager>.instance.GetResSkill(hSkillIndex);

                if (res != null)
                {
                    sTempSkillInfo info;
					info = new sTempSkillInfo();

                    info.res = res;
                    info.type = Skill.ESkillType.Normal;

					if (hInfo != null)
                        info.level = hInfo.GetSkillLevel(hSkillIndex);
					else
                        info.level = bMaxSkilLevel ? Utility.Game.HeroSkillMaxLevel : 1;

                    info.normalCount = i;

                    skills.Add(info);
                }
            }
        }
        return skills;
    }

    /// <summary>
    /// Same as the hero info popup's header, but without the death-knight name form.
    /// </summary>
    void SetTopInfo()
    {
        ResCreature resC = Singleton<ResourceManager>.instance.GetResCreature(resIndex);

        if (resC == null)
        {
            lbHeroName.text = string.Empty;
            return;
        }

        // hero name
        lbHeroName.text = resC.Name;

        RaceInfo.SetData(resC.Race, resIndex);
        ConstellationInfo.SetData(resC.Constellation, false);
        HeroBirthGradeInfo.SetData(resC.ShowingGrade);

        int iLeaderSkill = resC.LeaderSkill;
        ResSkill resS = Singleton<ResourceManager>.instance.GetResSkill(iLeaderSkill);

        if (resS == null) return; // 리더 스킬이 없는 영웅일 경우
    }
    #endregion
    #region Popup_Buy_Callback
    public void OnClick_Buy()
    {
        // Passes bConfirm as true; OnClick_Cancel closes with the default false.
        CloseWindow(true);
    }

    public void OnClick_Cancel()
    {
        CloseWindow();
    }
    #endregion
    /// <summary>
    /// One row of skill data gathered by MakeSkillListInfo and handed to a UISimpleSkillItem.
    /// </summary>
    private struct sTempSkillInfo
    {
        public ResSkill res;
        public int level;
        public Skill.ESkillType type;
        public int normalCount;
    }
}
