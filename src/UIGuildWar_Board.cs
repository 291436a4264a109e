/*
 * Opening activates the board and fills the member, attack log and defence log grids through one
 * generic helper. The helper reuses the grid's existing children and creates only the missing
 * rows, from a prefab named after the row type. Attack and defence logs share a row type and
 * differ only in the flag passed to SetData.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Guild war board: the guild's members with their attacks and stars, and the attack and
/// defence logs.
/// </summary>
public class UIGuildWar_Board : MonoBehaviour
{
	public UIGrid MemberGrid;
	public UIGrid AttackLogGrid;
	public UIGrid DefenceLogGrid;

	public static UIGuildWar_Board CreateComponent(Transform parent)
	{
		GameObject go = NGUITools.AddChild(parent.gameObject, ResourceManager.LoadData<GameObject>(AssetBundleNames.UIGuildWar, typeof(UIGuildWar_Board).Name));
		return go.GetComponent<UIGuildWar_Board>();
	}

	public void OpenUI(List<GuildCrestInfo> guilds, List<GuildWarMemberInfo> members, List<GuildWarLogInfo> attackLogs, List<GuildWarLogInfo> defenceLogs)
	{
		gameObject.SetActive(true);
		Fill<UIGW_MemberItem, GuildWarMemberInfo>(MemberGrid, members, (ui, m) => ui.SetData(m));
		Fill<UIGW_LogItem, GuildWarLogInfo>(AttackLogGrid, attackLogs, (ui, l) => ui.SetData(l, false));
		Fill<UIGW_LogItem, GuildWarLogInfo>(DefenceLogGrid, defenceLogs, (ui, l) => ui.SetData(l, true));
	}

	static void Fill<TItem, TData>(UIGrid grid, List<TData> list, System.Action<TItem, TData> set) where TItem : Component
	{
		Transform parent = grid.transform;
		GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UIGuildWar, typeof(TItem).Name);
		// The grid's child count is the pool size. Rows beyond the list are hidden, not destroyed,
		// so a later shorter list reuses them. For example, with 5 children and 3 logs, the first
		// three are set and the last two are hidden.
		while (parent.childCount < list.Count)
			NGUITools.AddChild(grid.gameObject, prefab);
		for (int i = 0; i < parent.childCount; ++i)
		{
			GameObject go = parent.GetChild(i).gameObject;
			go.SetActive(i < list.Count);
			if (i < list.Count) set(go.GetComponent<TItem>(), list[i]);
		}
		// Repositions after the active states change, so the layout follows the rows just shown or
		// hidden.
		grid.Reposition();
	}

	public void CloseUI()
	{
		gameObject.SetActive(false);
	}
}
