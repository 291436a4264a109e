/*
 * Shows a candidate hero that the player may pick, for example from a hero mail, and confirms the
 * choice through a message box. OpenPopup stores the caller's name and the mail item and fills the
 * hero widgets from a HeroInfo or a resource index. OnClickChoose asks for confirmation. On yes,
 * SelectFinished checks hero inventory room outside the tutorial, closes with a confirmed result,
 * and then claims the mail with the hero's resource index as the chosen item.
 */
using UnityEngine;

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

    /// <summary>
    /// The mail being answered. When it is null, no claim is sent after confirming.
    /// </summary>
    SMailBoxItem mail;

    public UIButton BtSkillMinMax;
    public UILabel LbSkillMinMax;
    public UIHeroSkillList uiHeroSkillList;
    public UIButton BtChoose;

    /// <summary>
    /// A name supplied by the caller and inserted into the confirmation text.
    /// </summary>
    string popupName;
    bool bSkillMax = false;


    bool isEnabledBtn = false;


    /// <summary>
    /// The confirmation text combines popupName with the hero's resource name. The message box
    /// passes the player's answer to SelectFinished.
    /// </summary>
    public void OnClickChoose()
    {
        var resHero = Singleton<ResourceManager>.instance.GetResCreature(resIndex);

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.SelectHeroConfirmDesc), popupName, resHero.Name);
        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both,
                                                                SelectFinished,
                                                                null,
                                                                Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    #region Unity Callback
    private void SelectFinished(bool b)
    {
        if (b)
        {
            // Inventory room for one hero is not checked during the tutorial. Without room, the
            // popup stays open and nothing is claimed.
            if (!TutorialManager.isTutorial)
            {
                if (!Singleton<AccountInfo>.instance.CheckEnoughHeroInventory(1))
                {
                    return;
                }
            }
            // The popup closes first with the confirmed flag and then claims. resIndex goes in as
            // itemIndex, the option chosen for the hero mail.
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

        // Awake runs when the singleton is created, so the tutorial touch target on the choose
        // button is added only if the tutorial is active at that moment.
        if (TutorialManager.isTutorial)
            TutorialManager.CreateTutorialObject<TutorialObject>(BtChoose.gameObject, (int)eTutorialTouch.HeroSelect_Choose);
    }
    #endregion

    /// <summary>
    /// A given HeroInfo replaces iResIndex and iLevel. iLevel defaults to 1 in this popup.
    /// </summary>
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
        // The gray button and label show the min/max toggle as unavailable at open, with the label
        // offering Maximum.
        BtSkillMinMax.tweenTarget.GetComponent<UISprite>().spriteName = Utility.Game.GetButtonColorSprite(Utility.Game.eButtonColor.gray);
        LbSkillMinMax.color = Color.gray;
        LbSkillMinMax.text = Localization.Get(LocKeys.Maximum);
        bSkillMax = false;

        SetTopInfo();
        // This reads the grade from uiHeroInfo, so it follows uiHeroInfo.SetData.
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

        // After a tap that turns max on, the button reads Minimum and the tooltip text is
        // formatted with Maximum.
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
