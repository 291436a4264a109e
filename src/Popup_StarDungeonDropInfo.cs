using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the star (constellation) dungeons drop: a localized description and one row per
/// constellation with its awaken stones and how many of each the account holds.
/// </summary>
public class Popup_StarDungeonDropInfo : Singleton_AssetUI<Popup_StarDungeonDropInfo>
{
	public string DescKey = "StarDungeonDropInfo";
	public UILabel LbDesc;
	public UIGrid Grid;
	public UIButton BtClose;

	readonly List<UIStarDGDropInfoItem> rows = new List<UIStarDGDropInfoItem>();

	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		LbDesc.text = Localization.Get(DescKey);
		GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UIConstellation, typeof(UIStarDGDropInfoItem).Name);
		for (ResCreature.eConstellation c = ResCreature.eConstellation.Crown; c < ResCreature.eConstellation.MAX; ++c)
		{
			int i = (int)c - 1;
			if (rows.Count <= i)
			{
				rows.Add(NGUITools.AddChild(Grid.gameObject, prefab).GetComponent<UIStarDGDropInfoItem>());
				rows[i].name = "UIStarDGDropInfoItem" + i;
			}
			rows[i].SetDropInfo(c);
		}
		Grid.Reposition();
		base.OpenWindow(resultDele);
	}

	public void OnClickClose()
	{
		CloseWindow();
	}
}
