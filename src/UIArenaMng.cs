/*
 * Hosts the arena screen's tab bar and switches between its league, battle and rank panels. The
 * selected tab is kept in a static field, so reopening the screen returns to the last tab. Tab
 * selection goes through OnSelectTab, which closes every other open panel before opening the
 * chosen one. Each frame it refreshes the goods counters that are active.
 */
using UnityEngine;

public class UIArenaMng : MonoBehaviour, IManagerUI 
{
    public enum eArenaTab
    {
        MyLeage,
        Battle,
        Rank,
        Statistics,
    }

    protected GameObject mGo;
    [HideInInspector]
    public new GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

    public SimpleTabs Tabs;

    public ButtonGoods[] GoodsInfo;

    public UIArena_MyLeague MyLeagueTab;    
    public UIArena_Battle BattleTab;
    public UIArena_Rank RankTab;

    /// <summary>
    /// Static, so it outlives this component and survives closing and reopening the UI.
    /// </summary>
    public static eArenaTab eLastTab;


	void Awake()
	{
        Tabs.Init(false);
        Tabs.SelectedCallback = OnSelectTab;
	}

	public void OpenUI()
	{
        if (TutorialManager.isTutorial == false && TutorialManager.CheckTutorialContents(TutorialManager.eTutorial.Arena))
        {
            Singleton<TutorialManager>.instance.StartTutorial();
        }

        cachedGameObject.SetActive(true);
        // Tabs 1 and 2 (Battle and Rank) stay blocked until the account has set a defence party.
        Tabs.BlockTab(1, !Singleton<AccountInfo>.instance.Arena.bSetDefParty);
        Tabs.BlockTab(2, !Singleton<AccountInfo>.instance.Arena.bSetDefParty);

        // Reselects the remembered tab through the tab bar.
        Tabs.ForceClickTab((int)eLastTab);
	}

    public void CloseUI(bool bDontDestroy)
    {
        cachedGameObject.SetActive(false);
        System.GC.Collect();
    }

    public void ReturnMenu()
    {
        if (MainLobbyController.mc != null) 
            MainLobbyController.mc.PopUIStack();
    }


    public void OnSelectTab(int index)
    {
        eLastTab = (eArenaTab)index;
        UpdateWindow((eArenaTab)index);
    }

    private void UpdateWindow(eArenaTab CurrentTab)
    {
        if (CurrentTab != eArenaTab.MyLeage && MyLeagueTab.cachedGameObject.activeSelf)
        {
            MyLeagueTab.CloseUI();
        }
        if (CurrentTab != eArenaTab.Battle && BattleTab.cachedGameObject.activeSelf)
        {
            BattleTab.CloseUI();
        }
        if (CurrentTab != eArenaTab.Rank && RankTab.cachedGameObject.activeSelf)
        {
            RankTab.CloseUI();
        }

        // The Statistics tab has no case here, so selecting it only closes the other panels.
        switch (CurrentTab)
        {
            case eArenaTab.MyLeage:
                MyLeagueTab.OpenUI();
                break;
            case eArenaTab.Battle:
                BattleTab.OpenUI();
                break;
            case eArenaTab.Rank:
                RankTab.OpenUI();
                break;
        }
    }

    void Update()
    {
        for (int cnt = 0; cnt < GoodsInfo.Length; cnt++)
        {
            if (GoodsInfo[cnt].cachedGameObject.activeSelf == true)
            {
                GoodsInfo[cnt].UpdateGoodsValue();
            }
        }
    }
}
