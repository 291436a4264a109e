/*
 * Runs the lobby's top bar. ChangedUI picks, for each UI type, up to four currency displays, which
 * of the mail, config and chat buttons appear, and the return button, title and background, then
 * asks the table to lay out again. Update refreshes the visible currency displays every frame
 * unless FakeUpdatePropery has frozen them. ReturnMenu calls the static ReturnDelegate when one is
 * set and otherwise pops the lobby's UI stack. The mail mark follows the account's mail counts
 * each time the bar is enabled.
 */
using UnityEngine;

public class UITopInfo : MonoBehaviour
{
    protected GameObject mGo;

    [HideInInspector]
    public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
    /// <summary>
    /// The static ReturnDelegate is shared by all instances and is cleared when any instance is
    /// destroyed.
    /// </summary>
    public static EmptyDelegate ReturnDelegate;
    public GameObject ReturnButton;
    public GameObject BG;
    public UITable PropertyTables;
    public ButtonGoods[] PropertyInfos;

    public GameObject Options_Mail;
    public GameObject Options_Conf;
    public GameObject Options_Chat;
    public UILabel LbTopTitle;

    public UISprite SpHaveMailMark;

    /// <summary>
    /// fTablePosY_Option is the table's layout height from the scene. fTablePosY_NoOption is used
    /// when no option button shows.
    /// </summary>
    float fTablePosY_Option;
    readonly float fTablePosY_NoOption = -20.8f;

    enum eOptionType { ShowAll, OnlyChat, Disable }


    bool bImmediatelyUpdate = true;

    private void Awake()
    {
        // Captured before any ActiveOption call moves the table.
        fTablePosY_Option = PropertyTables.cachedTransform.localPosition.y;
    }

    public void ChangedUI(eUI uiType)
    {
        switch (uiType)
        {
            case eUI.UI_LOBBY:
                // The lobby shows four currencies and all three options, with no return button or
                // background, and uses the localized UI name as the title.
                ActiveProperty(eConsumeType.Key, eConsumeType.BattleStone, eConsumeType.Gold, eConsumeType.Crystal);
                ActiveOption(true, true, true);
                ActiveReturn(false, Localization.Get(uiType.ToString()), false);
                break;
            case eUI.UI_TREASURE_HOUSE:
                ActiveProperty(eConsumeType.Key, eConsumeType.Crystal);
                ActiveOption(false, false, true);
                ActiveReturn(true, Localization.Get(uiType.ToString()), true);
                break;
            case eUI.UI_FRIENDS:
            // Both friend screens show only hearts, no options and an empty title.
            case eUI.UI_KAKAOFRIEND:
                ActiveProperty(eConsumeType.Heart);
                ActiveOption(false, false, false);
                ActiveReturn(true, string.Empty, true);
                break;
            case eUI.UI_GUILD:
                // The guild screen does not call ActiveReturn, so the return button, title and
                // background keep their previous values. The same holds for UI_FRIENDVIST and
                // UI_PICTORIAL_BOOK.
                ActiveProperty(eConsumeType.Heart);
                ActiveOption(false, false, false);
                break;
            case eUI.UI_GUILDRAID:
                ActiveProperty(eConsumeType.Raidpoint);
                ActiveOption(false, false, false);
                ActiveReturn(true, Localization.Get(uiType.ToString()), true);
                break;
            case eUI.UI_ARENA:
            case eUI.UI_WORLD_MAP:
                // With no arguments, all four currency slots receive eConsumeType.None.
                ActiveProperty();
                ActiveOption(false, false, false);
                ActiveReturn(false, string.Empty, false);
                break;
            case eUI.UI_TREASURE_SHOP:
                ActiveProperty(eConsumeType.Gold, eConsumeType.Crystal);
                ActiveOption(false, false, true);
                ActiveReturn(true, Localization.Get(uiType.ToString()), true);
                break;
            case eUI.UI_ACCOUNT_SKILL:
                ActiveProperty(eConsumeType.Arenapoint, eConsumeType.Crystal);
                ActiveOption(false, false, true);
                ActiveReturn(true, Localization.Get(uiType.ToString()), true);
                break;
            case eUI.UI_HERO_SUMMON:
                ActiveProperty(eConsumeType.Gold, eConsumeType.Crystal, eConsumeType.Heart);
                ActiveOption(false, false, true);
                ActiveReturn(true, Localization.Get(uiType.ToString()), true);
                break;
            case eUI.UI_FRIENDVIST:
                ActiveProperty();
                ActiveOption(false, false, false);
                break;
            case eUI.UI_DESTINY_TEMPLE:
                ActiveProperty(eConsumeType.Key, eConsumeType.Gold, eConsumeType.Crystal, eConsumeType.Clearticket);
                ActiveOption(false, false, false);
                ActiveReturn(true, Localization.Get(uiType.ToString()), true);
                break;
            case eUI.UI_STAR_DUNGEON:
				 // When the hero dungeon content is reported as locked only keys appear, otherwise
				 // keys and hero dungeon tickets.
				 if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.HERODUNGEON))
                {
                    ActiveProperty(eConsumeType.Key);
                }
                else
                {
                    ActiveProperty(eConsumeType.Key, eConsumeType.HeroDungeonTicket);
                }
                ActiveOption(false, false, false);
                ActiveReturn(true, Localization.Get(uiType.ToString()), true);
                break;
            case eUI.UI_HERO_COMBINE:
                ActiveProperty(eConsumeType.Gold);
                ActiveOption(false, false, true);
                ActiveReturn(true, Localization.Get(uiType.ToString()), true);
                break;
            case eUI.UI_PERSONALRAID:
                ActiveProperty(eConsumeType.Key);
                ActiveOption(false, false, true);
                ActiveReturn(true, Localization.Get(uiType.ToString()), true);
                break;
            case eUI.UI_LABORATORY:
                ActiveProperty(eConsumeType.Key, eConsumeType.HeroExpDrug, eConsumeType.Gold, eConsumeType.Crystal);
                ActiveOption(true, false, true);
                ActiveReturn(true, Localization.Get(uiType.ToString()), true);
                break;
           
            case eUI.UI_PICTORIAL_BOOK:
                ActiveProperty();
                ActiveOption(false, false, false);
                break;
            default:
                // Any other UI shows no currencies and no options, but does show the return
                // button, the background and the localized title.
                ActiveProperty();
                ActiveOption(false, false, false);
                ActiveReturn(true, Localization.Get(uiType.ToString()), true);
                break;


        }

        // Forces the table to lay out again after the slots' contents have changed.
        PropertyTables.repositionNow = true;
    }

    /// <summary>
    /// PropertyInfos needs at least four entries, and unused slots receive eConsumeType.None.
    /// </summary>
    void ActiveProperty(eConsumeType type1 = eConsumeType.None,
                        eConsumeType type2 = eConsumeType.None,
                        eConsumeType type3 = eConsumeType.None,
                        eConsumeType type4 = eConsumeType.None)
    {
        PropertyInfos[0].SetData(type1);
        PropertyInfos[1].SetData(type2);
        PropertyInfos[2].SetData(type3);
        PropertyInfos[3].SetData(type4);
    }

    void ActiveOption(bool bMail, bool bConfig, bool bChat)
    {
        Options_Mail.SetActive(bMail);
        Options_Conf.SetActive(bConfig);
        Options_Chat.SetActive(bChat);

        Vector3 tv = PropertyTables.cachedTransform.localPosition;
        // Any visible option button restores the table's original height. With none it moves to
        // -20.8.
        if (bMail || bConfig || bChat)
        {
            tv.y = fTablePosY_Option;
        }
        else
        {
            tv.y = fTablePosY_NoOption;
        }

        PropertyTables.cachedTransform.localPosition = tv;
    }

    public void ActiveReturn(bool bButton, string strTitle, bool bBG = true)
    {
        ReturnButton.SetActive(bButton);
        LbTopTitle.text = strTitle;
        BG.SetActive(bBG);
    }

    public void ReturnMenu()
    {
        // A set delegate takes precedence over popping the UI stack, which uses a 0.2 delay.
        if (ReturnDelegate != null)
        {
            ReturnDelegate();
        }
        else if (MainLobbyController.mc != null)
        {
            MainLobbyController.mc.PopUIStack(0.2f);
        }
    }

    private void Update()
    {
        UpdateProperty();
    }


    void UpdateProperty()
    {
        // Nothing updates outside play mode or while the values are frozen.
        if (!Application.isPlaying || !bImmediatelyUpdate)
            return;

        for (int i = 0; i < PropertyInfos.Length; ++i)
        {
            if (PropertyInfos[i].cachedGameObject.activeSelf)
            {
                PropertyInfos[i].UpdateGoodsValue();
            }
        }
    }

    public void FakeUpdatePropery(bool bEnabled)
    {
        // Passing true freezes per-frame updates and switches each visible display with
        // SwitchGoodsValue(false). Passing false reverses both. Hidden displays are not switched.
        bImmediatelyUpdate = !bEnabled;
        for (int i = 0; i < PropertyInfos.Length; ++i)
        {
            if (PropertyInfos[i].cachedGameObject.activeSelf)
            {
                PropertyInfos[i].SwitchGoodsValue(!bEnabled);
            }
        }
    }

    public bool IsImmediatelyUpdate()
    {
        return bImmediatelyUpdate;
    }

    public void OnClickChat()
    {
        Singleton<ChatManager>.instance.OpenChat(string.Empty);
    }

    public void OnClickMail()
    {
        Popup_MailBox.instance.OpenMailBox();
        // The mail box opens first, and an ad plays only when the version checker's show type is
        // the chat-alarm trigger.
        if (Singleton<VersionChecker>.instance.vungleShowType == (int)VersionChecker.eVungleShowType.OPEN_CHAT_ALARM)
        {
            Vungle.playAd(Singleton<VersionChecker>.instance.isVungleShowOnce, false, string.Empty);
        }
    }

    public void OnClickOption()
    {
        Singleton_AssetUI<Popup_ConfigurationNew>.instance.OpenWindow(null);
        if (Singleton<VersionChecker>.instance.vungleShowType == (int)VersionChecker.eVungleShowType.OPEN_OPTION_SETTING)
        {
            Vungle.playAd(Singleton<VersionChecker>.instance.isVungleShowOnce, false, string.Empty);
        }
    }

    public void OnDestroy()
    {
        // Clearing the static delegate keeps ReturnMenu from calling a handler left over from a
        // destroyed bar.
        ReturnDelegate = null;
    }

    void OnEnable()
    {
        // The mail mark is refreshed each time the bar becomes enabled.
        UpdateHaveMailBox();
    }

    public void UpdateHaveMailBox()
    {
        // A positive count in any of the first three mail counters turns the mark on.
        bool bHaveMail = (Singleton<AccountInfo>.instance.iMailMaxCount[0] > 0 || Singleton<AccountInfo>.instance.iMailMaxCount[1] > 0 || Singleton<AccountInfo>.instance.iMailMaxCount[2] > 0);

        // SetActive is called only when the visibility actually changes.
        if (SpHaveMailMark.cachedGameObject.activeSelf != bHaveMail)
            SpHaveMailMark.cachedGameObject.SetActive(bHaveMail);
    }
}
