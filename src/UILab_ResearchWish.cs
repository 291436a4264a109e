/*
 * Each opening destroys every row of the grid and rebuilds one plain label per wish in the
 * dictionary's enumeration order. A row shows the item name (or the item index when no item
 * resource exists), the count and the price.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Laboratory wish tab: the items the wish research can grant, with their count and price.
/// </summary>
public class UILab_ResearchWish : MonoBehaviour
{
	public UIGrid Grid;
	public GameObject GoEmpty;

	GameObject mGo;
	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	public void OpenUI()
	{
		cachedGameObject.SetActive(true);
		Transform parent = Grid.transform;
		// DestroyImmediate removes the child at once, so childCount drops on each pass. A deferred
		// Destroy would keep the count unchanged and the loop would never end.
		while (parent.childCount > 0)
			DestroyImmediate(parent.GetChild(0).gameObject);
		Dictionary<int, ResGenieWishItem> wishes = NetDataManager.DicGenieWishItem;
		int count = 0;
		if (wishes != null)
		{
			foreach (ResGenieWishItem wish in wishes.Values)
			{
				GameObject go = NGUITools.AddChild(Grid.gameObject);
				go.name = "Wish" + wish.Index;
				ResItem res = Singleton<ResourceManager>.instance.GetResItem(wish.ItemIndex);
				go.AddComponent<UILabel>().text = string.Format("{0} x{1} ({2})", res != null ? res.Name : wish.ItemIndex.ToString(), wish.Count, wish.Price);
				++count;
			}
		}
		// The empty marker also shows when the dictionary is null.
		GoEmpty.SetActive(count == 0);
		Grid.Reposition();
	}

	public void CloseUI()
	{
		cachedGameObject.SetActive(false);
	}

	public void Reset3DModel()
	{
		Singleton_AssetUI<ModelViewController>.instance.AttachModel_LaboratoryResearch(910020001);
	}
}
