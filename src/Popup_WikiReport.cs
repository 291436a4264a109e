/*
 * Asks the player to pick one reason for reporting a user by nickname, and closes with a confirm
 * flag only when a reason was chosen.
 */
using UnityEngine;
using UnityObject = UnityEngine.Object;

public class Popup_WikiReport : SingletonUiInterface
{
    protected static Popup_WikiReport s_Instance = null;
    public static Popup_WikiReport instance
    {
        get
        {
            if ( s_Instance == null )
            {
                s_Instance  = FindObjectOfType(typeof(Popup_WikiReport)) as Popup_WikiReport;
            }
            if ( s_Instance == null )
            {
                GameObject resObject = UnityObject.Instantiate(
                    ResourceManager.LoadData<GameObject>(AssetBundleNames.UIHeroMng
                    , typeof(Popup_WikiReport).Name
                    , ResourceManager.StringKeys.ext)) as GameObject;
                s_Instance  = resObject.GetComponent(typeof(Popup_WikiReport)) as Popup_WikiReport;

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
        if ( s_Instance == null )
        {
            s_Instance  = cachedGameObject.GetComponent<Popup_WikiReport>();
        }
        else if ( s_Instance != this )
        {
            Destroy(this);
        }
    }

    public SimpleCheckToggle[] ToogleList;
    public UILabel LbMsg;
    [HideInInspector]
    public int toogleIndex;

    public override void Init()
    {
        base.Init();
    }
    public void OpenPopup(string nickName, ResultDelegate resultDele = null)
    {
        LbMsg.text = Utility.Game.AppendForamtString(Localization.Get(LocKeys.Wiki_ReportMessage), nickName);
        // -1 means no reason chosen; the toggle callbacks are reassigned on every opening.
        toogleIndex = -1;
        OpenWindow(resultDele);

        for ( int i = 0; i < ToogleList.Length; i++ )
        {
            ToogleList[i].ChangedCallback = ChangedCheckBox;
        }
    }
    public void OnClick_Confirm()
    {
        // Without a choice the window closes with default arguments; with one it passes true as
        // the first argument.
        if ( toogleIndex < 0 )
        {
            CloseWindow();
        }
        else
        {
            CloseWindow(true);
        }
    }

    /// <summary>
    /// Acts as a radio group: each toggle other than the one that fired is unchecked, and the fired
    /// toggle's position becomes toogleIndex; with three toggles, clicking the second leaves only
    /// it checked and sets the index to 1.
    /// </summary>
    void ChangedCheckBox(GameObject Target, bool isToggled)
    {
        for ( int i = 0; i < ToogleList.Length; i++ )
        {
            if ( ToogleList[i].gameObject != Target )
                ToogleList[i].isToggle = false;
            else toogleIndex = i;
        }
    }
}
