/*
 * Popup listing the leagues from ArenaCupDatas.ListArenaCupLeagueInfo, one mover widget per
 * league, which closes once a mover reports back. OpenUI opens the window and calls Refresh, which
 * fills the movers and sizes the wrap content. Singleton access follows the same find-or-load
 * pattern as the other arena cup popups.
 */
using UnityEngine;

public class Popup_ArenaCupLeagueSelect : SingletonUiInterface
{
    #region Variables
    protected static Popup_ArenaCupLeagueSelect s_Instance;

    public UIArenaCupLeagueMover[] uiLeagueMover;
    public UIWrapContent WrapContent;
    #endregion

    #region [SINGLETON]

    public static Popup_ArenaCupLeagueSelect instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(Popup_ArenaCupLeagueSelect)) as Popup_ArenaCupLeagueSelect;
            }
            if (s_Instance == null)
            {
                GameObject go = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIArenaCup, typeof(Popup_ArenaCupLeagueSelect).Name, ResourceManager.StringKeys.ext)) as GameObject;
                s_Instance = go.GetComponent(typeof(Popup_ArenaCupLeagueSelect)) as Popup_ArenaCupLeagueSelect;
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
        if (s_Instance == null)
        {
            s_Instance = this.cachedGameObject.GetComponent<Popup_ArenaCupLeagueSelect>();
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }
    #endregion

    #region [OVERRIDE METHOD]
    public override void Init()
    {
        base.Init();
    }
    #endregion

    #region [PUBLIC METHOD]
    public void OpenUI(ResultDelegate result = null)
    {
        OpenWindow(result);
        Refresh();
    }

    public void OnClickClose()
    {
        CloseWindow();
    }
    #endregion

    #region [PRIVATE METHOD]
    private void Refresh()
    {
        // Only as many leagues as there are movers can be shown; with 5 movers and 3 leagues, 3
        // are filled and the other 2 hidden.
        int Max = Mathf.Min(uiLeagueMover.Length, Singleton<ArenaCupDatas>.instance.ListArenaCupLeagueInfo.Count);
        int i = 0;
        for (i = 0; i < Max; ++i)
        {
            if (!uiLeagueMover[i].gameObject.activeSelf)
            {
                uiLeagueMover[i].gameObject.SetActive(true);
            }

            // Each mover gets its league's rank and grade plus RecvCompleted as the callback.
            uiLeagueMover[i].SetData(Singleton<ArenaCupDatas>.instance.ListArenaCupLeagueInfo[i].eLeagueRank,
                                     Singleton<ArenaCupDatas>.instance.ListArenaCupLeagueInfo[i].iLeagueGrade,
                                     RecvCompleted);
        }

        // Continues from where the fill loop stopped, hiding the leftover movers.
        for (; i < uiLeagueMover.Length; ++i)
        {
            if (uiLeagueMover[i].gameObject.activeSelf)
            {
                uiLeagueMover[i].gameObject.SetActive(false);
            }
        }

        // With 3 leagues minIndex is -2, so wrap indexes run 0 to -2; with no leagues it becomes
        // 1.
        WrapContent.minIndex = -(Max - 1);
    }

    /// <summary>
    /// Callback given to every mover; it closes the popup, passing true to CloseWindow.
    /// </summary>
    void RecvCompleted()
    {
        CloseWindow(true);
    }

    #endregion
}
