using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// While a guild war runs: each guild's share of the stars in play, as a labelled bar.
/// </summary>
public class UIGuildWar_StarShare : MonoBehaviour
{
	public UIGrid Grid;

	public void OpenUI(List<GuildCrestInfo> guilds)
	{
		gameObject.SetActive(true);
		int total = 0;
		for (int i = 0; i < guilds.Count; ++i)
			total += guilds[i].has_star;
		Transform parent = Grid.transform;
		while (parent.childCount < guilds.Count)
			NGUITools.AddChild(Grid.gameObject).AddComponent<UILabel>();
		for (int i = 0; i < parent.childCount; ++i)
		{
			GameObject go = parent.GetChild(i).gameObject;
			go.SetActive(i < guilds.Count);
			if (i >= guilds.Count) continue;
			float share = total > 0 ? guilds[i].has_star * 100f / total : 0f;
			go.GetComponent<UILabel>().text = string.Format("{0} {1} ({2:0.#}%)", guilds[i].name, guilds[i].has_star, share);
		}
		Grid.Reposition();
	}

	public void CloseUI()
	{
		gameObject.SetActive(false);
	}
}
