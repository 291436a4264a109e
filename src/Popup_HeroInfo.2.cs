using UnityEngine;

/// <summary>
/// Hero detail popup that switches between a pentagon summary and a detailed stat list for either
/// an owned hero or a bare resource entry.
/// </summary>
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

    private bool isHeroDetailStat = false;

    [HideInInspector]
    public HeroInfo hInfo;

    [HideInInspector]
    public int resIndex;

    [HideInInspector]
    public int level;

    public void OpenPopup(int iResIndex, int iLevel, int iDeathKnightLevel, int iGrade = -1, HeroInfo info = null, int iActiveEquipSlotNum = -1, ResultDelegate resultDele = null)
    {
        AttachCamera();
        OpenWindow(resultDele);

        // A non-null info wins over the index and level arguments, so the labels and skill list
        // always describe the owned hero.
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

            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(Localization.Get(LocKeys.NormalLevel));
            // Max level is looked up by grade - 1, so grade must be at least 1; e.g. level 7 at
            // grade 3 prints "07/" followed by HeroMaxLevel[2] zero-padded to two digits.
            Utility.Game.sharedSB.AppendFormat(" {0:D2}/{1:D2}", hInfo.level, Utility.Game.HeroMaxLevel[(int)hInfo.grade - 1]);
            LbHeroLevel.text = Utility.Game.sharedSB.ToString();
            // The shared builder is cleared after each use because other popups append to the same
            // instance.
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
            // A grade argument of zero or below falls back to the resource grade, which keeps the
            // HeroMaxLevel index valid.
            int grade = (iGrade > 0) ? iGrade : res.Grade;

            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(Localization.Get(LocKeys.NormalLevel));
            Utility.Game.sharedSB.AppendFormat(" {0:D2}/{1:D2}", level, Utility.Game.HeroMaxLevel[grade - 1]);
            LbHeroLevel.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;

            Utility.Game.sharedSB.Append(Localization.Get(LocKeys.TranscendLevel));
            // A hero that isn't owned has no transcend progress, so the current value is always 0.
            Utility.Game.sharedSB.AppendFormat(" {0:D2}/{1:D2}", 0, Utility.Game.HeroTranscendMaxLevel);
            LbHeroTransLevel.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;

            // This passes the raw argument, so the default -1 reaches the skill list even when the
            // label used the resource grade.
            iResGrade = iGrade;
        }

        uiHeroSkillListInfo.SetData(false, resIndex, iResGrade, 0, hInfo);
        // Every open starts in the simple view, whatever was showing last time.
        isHeroDetailStat = false;

        // 상단 표시
        SetTopInfo();

        // 스탯창 변경.
        UpdateHeroStatView();
    }

    /// <summary>
    /// Exactly one of the two stat panels is active; the label names the view a click would switch
    /// to, not the current one.
    /// </summary>
    void UpdateHeroStatView()
    {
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

    /// <summary>
    /// Returns before the race, constellation and grade marks are set when the resource is missing,
    /// so those keep the previous hero's values.
    /// </summary>
    void SetTopInfo()
    {
        var resHero = Singleton<ResourceManager>.instance.GetResCreature(resIndex);
        if (resHero == null)
        {
            lbHeroName.text = string.Empty;
            return;
        }

        // The death knight level comes from uiHeroInfo, so this must run after uiHeroInfo.SetData.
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

/// <summary>
/// Notice shown when a hero is received; it shrinks when there is no message.
/// </summary>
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

    Vector3 vBaseBodyPos;
    Vector3 vBaseTopPos;
    Vector2 vSizeWindow;

    // 스킬 창
    public UIButton BtSkillMinMax;
    public UILabel LbSkillMinMax;
    public UIHeroSkillList uiHeroSkillList;
    bool bSkillMax = false;

    bool isEnabledBtn = false;



    /// <summary>
    /// The panel is pushed to z = -500 on every open.
    /// </summary>
    Vector3 vPanelPos = new Vector3(0f, 0f, -500f);

    public static bool IsInstantiate()
    {
        return Singleton_AssetUI<Popup_HeroInfo_Get>.s_Instance != null;
    }

    #region Unity Callback
    /// <summary>
    /// The base positions and size are captured once here; FitWindowSize always works from them, so
    /// repeated opens don't add up offsets.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        vBaseBodyPos = goBody.transform.localPosition;
        vBaseTopPos = goTop.transform.localPosition;
        vSizeWindow = new Vector2(spMainBackground.width, spMainBackground.height);
    }
    #endregion

    public void OpenPopup(int iResIndex, Popup_BattleGet.MesssageType msgType = Popup_BattleGet.MesssageType.None, int iLevel = 0, HeroInfo info = null, ResultDelegate resultDele = null)
    {
        OpenWindow(resultDele);

        transform.localPosition = vPanelPos;

        hInfo = info;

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
            uiHeroInfo.SetData(resIndex, level, 0, 0, false, false, true);
            uiPentagon.SetData(resIndex, level, 0, -1);
        }

        // 처음 시작은 최소,최대 스탯 버튼 비활성화
        isEnabledBtn = false;
        BtSkillMinMax.tweenTarget.GetComponent<UISprite>().spriteName = Utility.Game.GetButtonColorSprite(Utility.Game.eButtonColor.gray);
        LbSkillMinMax.color = Color.gray;
        LbSkillMinMax.text = Localization.Get(LocKeys.Maximum);
        bSkillMax = false;

        SetTopInfo();
        // Must follow uiHeroInfo.SetData because it reads uiHeroInfo.iGrade.
        uiHeroSkillList.SetData(bSkillMax, resIndex, uiHeroInfo.iGrade, 0, hInfo);

        // Any message type not listed leaves lbMessage with its previous text, which also decides
        // the layout in FitWindowSize.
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


        FitWindowSize();
    }

    public void OnClick_SkillMinMax()
    {
        if (!isEnabledBtn)
        {
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.Tut_HeroSkill), Localization.Get(LocKeys.HeroSkillNotDesc));
            return;
        }

        bSkillMax = !bSkillMax;
        uiHeroSkillList.UpdateData(bSkillMax, resIndex, uiHeroInfo.iGrade, 0, hInfo);

        // The button names the opposite of the current mode, while the tooltip names the mode now
        // shown.
        var strKey = (bSkillMax == false) ? LocKeys.Maximum : LocKeys.Minimum;
        var strKey2 = (bSkillMax == false) ? LocKeys.Minimum : LocKeys.Maximum;
        LbSkillMinMax.text = Localization.Get(strKey);

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HeroSkillDesc), Localization.Get(strKey2));
        Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.Tut_HeroSkill), Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    /// <summary>
    /// With no message, the message box height is removed and body and top each move half of it
    /// toward the middle; e.g. a 100-high box moves body up 50, top down 50, and the background
    /// loses 100.
    /// </summary>
    void FitWindowSize()
    {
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
            // The sprite is fetched before deactivating; its size is read afterwards.
            UISprite spMsg = goMessage.GetComponentInChildren<UISprite>();
            goMessage.SetActive(false);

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

        // Death knights always show their level 1 name in this popup.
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


/// <summary>
/// Lets the player pick one hero from a mail reward after a confirmation box.
/// </summary>
public class Popup_HeroInfo_Select : Singleton_AssetUI<Popup_HeroInfo_Select>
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
    Vector3 vSpringPanelTarget;

    SMailBoxItem mail;

    public UIButton BtSkillMinMax;
    public UILabel LbSkillMinMax;
    public UIHeroSkillList uiHeroSkillList;
    public UIButton BtChoose;

    string popupName;
    bool bSkillMax = false;


    bool isEnabledBtn = false;


    public void OnClickChoose()
    {
        var resHero = Singleton<ResourceManager>.instance.GetResCreature(resIndex);

        Utility.Game.sharedSB.Length = 0;
        // resHero isn't null-checked, so resIndex must name an existing creature.
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.SelectHeroConfirmDesc), popupName, resHero.Name);
        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both,
                                                                SelectFinished,
                                                                null,
                                                                Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    #region Unity Callback
    /// <summary>
    /// Outside the tutorial a full hero inventory stops here and the popup stays open; otherwise
    /// the popup closes before the mail receive starts.
    /// </summary>
    private void SelectFinished(bool b)
    {
        if (b)
        {
            if (!TutorialManager.isTutorial)
            {
                if (!Singleton<AccountInfo>.instance.CheckEnoughHeroInventory(1))
                {
                    return;
                }
            }
            ClosePopup(b);

            if (mail != null)
            {
                Popup_MailBox.instance.OnClickReceive(mail.iIndex, resIndex);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // The tutorial touch target is only attached when the popup is created during a tutorial.
        if (TutorialManager.isTutorial)
            TutorialManager.CreateTutorialObject<TutorialObject>(BtChoose.gameObject, (int)eTutorialTouch.HeroSelect_Choose);
    }
    #endregion

    public void OpenPopup(int iResIndex, string inPopupName, SMailBoxItem mailBoxItem, ResultDelegate resultDele = null, int iLevel = 1, int iDeathKnightLevel = 0, int iGrade = -1, HeroInfo info = null)
    {
        AttachCamera();

        OpenWindow(resultDele);

        popupName = inPopupName;
        mail = mailBoxItem;

        hInfo = info;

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
            uiHeroInfo.SetData(resIndex, level, iDeathKnightLevel, iGrade, false, false, true);
            uiPentagon.SetData(resIndex, level, iDeathKnightLevel, iGrade);
        }


        // 처음 시작은 최소,최대 스탯 버튼 비활성화
        isEnabledBtn = false;
        BtSkillMinMax.tweenTarget.GetComponent<UISprite>().spriteName = Utility.Game.GetButtonColorSprite(Utility.Game.eButtonColor.gray);
        LbSkillMinMax.color = Color.gray;
        LbSkillMinMax.text = Localization.Get(LocKeys.Maximum);
        bSkillMax = false;

        SetTopInfo();
        uiHeroSkillList.SetData(bSkillMax, resIndex, uiHeroInfo.iGrade, 0, hInfo);
    }

    public void OnClick_SkillMinMax()
    {
        if (!isEnabledBtn)
        {
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.Tut_HeroSkill), Localization.Get(LocKeys.HeroSkillNotDesc));
            return;
        }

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

    public void ClosePopup(bool b)
    {
        CloseWindow(b);
    }

    void SetTopInfo()
    {
        var resHero = Singleton<ResourceManager>.instance.GetResCreature(resIndex);
        if (resHero == null)
        {
            lbHeroName.text = string.Empty;
            return;
        }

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
