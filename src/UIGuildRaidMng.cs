/*
 * Hosts the guild raid screen with three tabs: main page (0), current raid ranking (1) and
 * per-user ranking (2). OpenUI hides the main and rank pages and requests the raid main data; when
 * the reply succeeds, NetLoadGuildRaid reselects select_tab, so the tab last chosen comes back on
 * each reopen.
 */
using UnityEngine;

/// <summary>
/// The UI guild raid mng.
/// </summary>
public class UIGuildRaidMng : MonoBehaviour, IManagerUI
{
	private GameObject cachedGameObject;

	public UIGuildRaidMng_Main MainPage;
	public UIGuildRaidMng_NowRank RankPage;
	public UIGuildRaidMng_UserRank UserRankPage;
	public SimpleTabs Tabs;
	public GameObject SecondsCamera;

	/// <summary>
	/// Last selected tab index; written only in Awake and UpdateWindow, so it survives CloseUI.
	/// </summary>
	private int select_tab;

	private void Awake()
	{
		cachedGameObject = gameObject;
		NGUITools.SetLayer(SecondsCamera, 9);

		Tabs.Init(false);
		Tabs.SelectedCallback = OnSelectTab;

		select_tab = 0;
	}

	public void OpenUI()
	{
		cachedGameObject.SetActive(true);
		if (MainPage.cachedGameObject) MainPage.cachedGameObject.SetActive(false);
		if (RankPage.cachedGameObject) RankPage.cachedGameObject.SetActive(false);

		NetWork_LoadGuildRaidMain packet = (NetWork_LoadGuildRaidMain)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_GUILDRAID_MAIN, NetLoadGuildRaid);
		packet.Send();		
	}

	private void NetLoadGuildRaid(ErrorCode Code)
	{
		if (Code == ErrorCode.NONE)
		{
			Tabs.ForceClickTab(select_tab);
		}
	}

	public void CloseUI(bool bDontDestroy)
	{ 
		// Raid data on the main and rank pages is dropped on every close regardless of
		// bDontDestroy; OpenUI requests it from the server again.
		ClearDatas();
		MainPage.CloseUI();
		RankPage.CloseUI();
		cachedGameObject.SetActive(false); 
	}

	private void ClearDatas()
	{
		MainPage.ClearDatas();
		RankPage.ClearDatas();
	}
	
	public void OnSelectTab(int index)
	{
		UpdateWindow(index);
	}
	
	private void UpdateWindow(int index)
	{
		select_tab = index;

        if (index != 0 && MainPage.cachedGameObject.activeSelf) MainPage.CloseUI();
        if (index != 1 && RankPage.cachedGameObject.activeSelf) RankPage.CloseUI();
        if (index != 2 && UserRankPage.cachedGameObject.activeSelf) UserRankPage.CloseUI();
        switch (index)
        {
            case 0: MainPage.OpenUI(); break;
            case 1: RankPage.OpenUI(UIGuildRaidMng_NowRank.eRankType.CurrentRaidRank); break;
            case 2: UserRankPage.OpenUI(); break;
        }
	}
}
