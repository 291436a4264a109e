/*
 * Shows one of two arena rankings, reopening on the sub-tab last chosen. Selecting a tab sends
 * that tab's request, and the reply handler reads the matching list from the account's arena info
 * and fills pooled rows through FillRankRows, which the my-league tab also uses.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Arena rank tab with two lists, the top ranking and the friends' ranking, each loaded from the
/// server when its sub-tab opens and drawn with UIArenaList_Rank rows.
/// </summary>
public class UIArena_Rank : MonoBehaviour
{
	public enum eArenaRankTab
	{
		TopRanking,
		Friend,
	}

	/// <summary>
	/// Static, so the choice survives closing and picks the tab on the next OpenUI; OnSelectTab
	/// casts the tab index straight to this enum, so tab order must match it.
	/// </summary>
	public static eArenaRankTab eArenaRankLastTab;

	public SimpleTabs Tabs;
	public UIScrollView ScrollList;
	public UIGrid Grid;

	readonly List<UIArenaList_Rank> rows = new List<UIArenaList_Rank>();

	protected GameObject mGo;
	[HideInInspector]
	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	void Awake()
	{
		Tabs.Init(false);
		Tabs.SelectedCallback = OnSelectTab;
	}

	public void OpenUI()
	{
		cachedGameObject.SetActive(true);
		// The forced click runs OnSelectTab, so the list is fetched from the server on every open.
		Tabs.ForceClickTab((int)eArenaRankLastTab);
	}

	public void CloseUI()
	{
		cachedGameObject.SetActive(false);
	}

	public void OnSelectTab(int index)
	{
		eArenaRankLastTab = (eArenaRankTab)index;
		if (eArenaRankLastTab == eArenaRankTab.TopRanking)
		{
			NetWork_ArenaTophundred packet = (NetWork_ArenaTophundred)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_ARENA_HUNDRED, NetAck_List);
			packet.Send();
		}
		else
		{
			NetWork_ArenaFriendInfo packet = (NetWork_ArenaFriendInfo)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_ARENA_FRIENDINFO, NetAck_List);
			packet.Send();
		}
	}

	void NetAck_List(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS) return;
		// Reads the tab at reply time, so a switch made before the reply arrives decides which
		// list is shown.
		bool bFriend = eArenaRankLastTab == eArenaRankTab.Friend;
		List<SArenaRankInfo> list = bFriend ? Singleton<AccountInfo>.instance.Arena.ListFriendRanking : Singleton<AccountInfo>.instance.Arena.ListTopRanking;
		FillRankRows(rows, Grid, list, bFriend);
		ScrollList.ResetPosition();
	}

	/// <summary>Shows the list in pooled UIArenaList_Rank rows under the grid.</summary>
	public static void FillRankRows(List<UIArenaList_Rank> rows, UIGrid grid, List<SArenaRankInfo> list, bool bFriend)
	{
		GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UIArena, typeof(UIArenaList_Rank).Name);
		// Rows are only ever added and surplus ones hidden, so a 100-entry list followed by a
		// 5-entry list leaves 95 inactive rows for reuse.
		while (rows.Count < list.Count)
			rows.Add(NGUITools.AddChild(grid.gameObject, prefab).GetComponent<UIArenaList_Rank>());
		for (int i = 0; i < rows.Count; ++i)
		{
			rows[i].cachedGameObject.SetActive(i < list.Count);
			if (i < list.Count) rows[i].SetData(list[i], bFriend);
		}
		grid.Reposition();
	}
}
