/*
 * Shows a hero summary popup, built from a HeroInfo or from a resource index and level, with an
 * optional message chosen by msgType. Awake records the body and top positions and the background
 * size. FitWindowSize uses them either to restore that layout when a message is shown or to close
 * the gap the message area leaves. OpenPopup resets the skill min/max button to gray, fills the
 * top info and the skill list, sets the message text, and resizes last, because the layout depends
 * on that text.
 */
using UnityEngine;

public class Popup_HeroInfo_Get : Singleton_AssetUI<Popup_HeroInfo_Get>
{
    public UIHeroInfo uiHeroInfo;
    public UILabel lbHeroName;
    public ButtonRace RaceInfo;
    public ButtonConstellation ConstellationInfo;
    public HeroBirthGradeMark HeroBirthGradeInfo;

    public UIStatusPentagon uiPentagon;

    public HeroInfo hInfo;
    public int resIndex;
    public int level;

    public GameObject goTop;
    public GameObject goBody;
    public GameObject goMessage;
    public UISprite spMainBackground;
    public UILabel lbMessage;
    public UILabel lbTitle;

    /// <summary>
    /// These are captured once in Awake. FitWindowSize works from these values in both of its
    /// branches, so repeated opens do not shift the layout any further.
    /// </summary>
    Vector3 vBaseBodyPos;
    Vector3 vBaseTopPos;
    Vector2 vSizeWindow;

    // 스킬 창
    public UIButton BtSkillMinMax;
    public UILabel LbSkillMinMax;
    public UIHeroSkillList uiHeroSkillList;
    bool bSkillMax = false;

    /// <summary>
    /// While false, the min/max button only shows an explanatory tooltip and does not toggle.
    /// </summary>
    bool isEnabledBtn = false;



    Vector3 vPanelPos = new Vector3(0f, 0f, -500f);

    /// <summary>
    /// Reads the static instance field directly to tell whether the popup object exists yet.
    /// </summary>
    public static bool IsInstantiate()
    {
        return Singleton_AssetUI<Popup_HeroInfo_Get>.s_Instance != null;
    }

    #region Unity Callback
    protected override void Awake()
    {
        base.Awake();

        // Captured before any FitWindowSize call changes them, so they hold the unshrunk layout.
        vBaseBodyPos = goBody.transform.localPosition;
        vBaseTopPos = goTop.transform.localPosition;
        vSizeWindow = new Vector2(spMainBackground.width, spMainBackground.height);
    }
    #endregion

    public void OpenPopup(int iResIndex, Popup_BattleGet.MesssageType msgType = Popup_BattleGet.MesssageType.None, int iLevel = 0, HeroInfo info = null, ResultDelegate resultDele = null)
    {
        OpenWindow(resultDele);

        // The panel position is reset on every open.
        transform.localPosition = vPanelPos;

        hInfo = info;

        // A given HeroInfo overrides the index and level arguments.
        if (info != null)
        {
            iResIndex = info.heroIndex;
            iLevel = info.level;
        }

        resIndex = iResIndex;
        level = iLevel;


        if (hInfo != null)
        {
            uiHeroInfo.SetData(hInfo, false, false);
            uiPentagon.SetData(hInfo, hInfo.SlotNum);
        }
        else
        {
            // Without an owned hero, a death knight level of 0 and default grades are used.
            uiHeroInfo.SetData(resIndex, level, 0, 0, false, false, true);
            uiPentagon.SetData(resIndex, level, 0, -1);
        }

        // 처음 시작은 최소,최대 스탯 버튼 비활성화
        isEnabledBtn = false;
        // The gray sprite and gray label mark the toggle as unavailable. The view starts at
        // minimum, and the label offers Maximum.
        BtSkillMinMax.tweenTarget.GetComponent<UISprite>().spriteName = Utility.Game.GetButtonColorSprite(Utility.Game.eButtonColor.gray);
        LbSkillMinMax.color = Color.gray;
        LbSkillMinMax.text = Localization.Get(LocKeys.Maximum);
        bSkillMax = false;

        SetTopInfo();
        // This reads the grade back from uiHeroInfo, so it runs after uiHeroInfo.SetData above.
        uiHeroSkillList.SetData(bSkillMax, resIndex, uiHeroInfo.iGrade, 0, hInfo);

        switch (msgType)
        {
            case Popup_BattleGet.MesssageType.None:
                {
                    lbMessage.text = string.Empty;
                }
                break;
            case Popup_BattleGet.MesssageType.MailBox_Full:
                {
                    lbMessage.text = Localization.Get(LocKeys.Msg_Take_HeroFull);
                }
                break;
            case Popup_BattleGet.MesssageType.MailBox_NoFull:
                {
                    lbMessage.text = Localization.Get(LocKeys.Msg_Take_NoFull);
                }
                break;
        }


        // Runs after the message text is set, because the layout depends on whether that text is
        // empty.
        FitWindowSize();
    }

    public void OnClick_SkillMinMax()
    {
        if (!isEnabledBtn)
        {
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.Tut_HeroSkill), Localization.Get(LocKeys.HeroSkillNotDesc));
            return;
        }

        // strKey names the mode the next tap switches to, and strKey2 names the mode now shown.
        // For example, turning max on makes the button read Minimum and the tooltip describe
        // Maximum.
        bSkillMax = !bSkillMax;
        uiHeroSkillList.UpdateData(bSkillMax, resIndex, uiHeroInfo.iGrade, 0, hInfo);

        var strKey = (bSkillMax == false) ? LocKeys.Maximum : LocKeys.Minimum;
        var strKey2 = (bSkillMax == false) ? LocKeys.Minimum : LocKeys.Maximum;
        LbSkillMinMax.text = Localization.Get(strKey);

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HeroSkillDesc), Localization.Get(strKey2));
        Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.Tut_HeroSkill), Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    void FitWindowSize()
    {
        // With a message, the base layout is restored and the message area is shown.
        if (!string.IsNullOrEmpty(lbMessage.text))
        {
            goBody.transform.localPosition = vBaseBodyPos;
            goTop.transform.localPosition = vBaseTopPos;
            spMainBackground.width = (int)vSizeWindow.x;
            spMainBackground.height = (int)vSizeWindow.y;

            goMessage.SetActive(true);
        }
        else
        {
            UISprite spMsg = goMessage.GetComponentInChildren<UISprite>();
            goMessage.SetActive(false);

            // With no message, the body moves up and the top moves down by half the message sprite
            // height, and the background loses the full height. A 60-high sprite shifts each part
            // by 30 and shortens the background by 60.
            var msgSize = new Vector2(spMsg.width, spMsg.height);
            var pos = vBaseBodyPos;
            pos.y += msgSize.y * 0.5f;
            goBody.transform.localPosition = pos;
            pos = vBaseTopPos;
            pos.y -= msgSize.y * 0.5f;
            goTop.transform.localPosition = pos;

            spMainBackground.height = (int)(vSizeWindow.y - msgSize.y);
        }
    }

    public void OnClose()
    {
        CloseWindow();
    }

    void SetTopInfo()
    {
        var resHero = Singleton<ResourceManager>.instance.GetResCreature(resIndex);
        if (resHero == null)
        {
            lbHeroName.text = string.Empty;
            return;
        }

        // A death knight resource gets the death knight name format at level 1.
        if (resHero.Type == ResCreature.eType.DeathKnight)
            lbHeroName.text = Utility.Game.GetDeathKnightNameFormatString(resHero, 1);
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
