using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Random box draw: shows what a lottery box may give; the draw button hands the confirm to the
/// caller, whose request's reply names the won item through SetTargetIndex. The highlight then
/// runs over the candidates and stops on it, and the won item is shown.
/// </summary>
public class Popup_DestinyRandomBox : Singleton_AssetUI<Popup_DestinyRandomBox>
{
	/// <summary>True from the draw until the won item is shown; replies route the item here meanwhile.</summary>
	public static bool isGambling = false;
	/// <summary>Asked by the shop: its goods labels wait until the draw is over.</summary>
	public static bool isDelayUpdateGoodsInfo = false;

	public UILabel LbTitle;
	public UIGrid Grid;
	public UIButton BtGamble;
	public UISprite SpSelect;

	readonly List<GameObject> items = new List<GameObject>();
	int[] itemIndexes;
	ResultDelegate gambleDele;
	int refIndex;
	bool isChkEnabledSameItem;

	public void OpenUI(int[] InItemIndexes, string InTitle, ResultDelegate InGambleDele, int InRefIndex = 0, bool isChkEnabledSameItem = false)
	{
		itemIndexes = InItemIndexes;
		gambleDele = InGambleDele;
		refIndex = InRefIndex;
		this.isChkEnabledSameItem = isChkEnabledSameItem;
		LbTitle.text = InTitle;

		for (int i = 0; i < items.Count; ++i)
			Destroy(items[i]);
		items.Clear();
		GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UICommon, typeof(UIEquipments).Name);
		for (int i = 0; i < itemIndexes.Length; ++i)
		{
			GameObject go = NGUITools.AddChild(Grid.gameObject, prefab);
			go.GetComponent<UIEquipments>().SetData(itemIndexes[i]);
			items.Add(go);
		}
		Grid.Reposition();
		SpSelect.cachedGameObject.SetActive(false);
		BtGamble.isEnabled = true;
		OpenWindow();
	}

	public void OnClickGamble()
	{
		if (isGambling) return;
		isGambling = true;
		BtGamble.isEnabled = false;
		if (gambleDele != null)
			gambleDele(true);
	}

	/// <summary>The reply's won item: the highlight runs over the candidates and stops on it.</summary>
	public void SetTargetIndex(ItemInfo info, eGetItemLoc loc)
	{
		int target = info == null ? -1 : System.Array.IndexOf(itemIndexes, info.index);
		StartCoroutine(CoRoulette(target, info, loc));
	}

	IEnumerator CoRoulette(int target, ItemInfo info, eGetItemLoc loc)
	{
		if (target >= 0 && items.Count > 0)
		{
			SpSelect.cachedGameObject.SetActive(true);
			int steps = items.Count * 2 + target;
			for (int i = 0; i <= steps; ++i)
			{
				SpSelect.cachedTransform.position = items[i % items.Count].transform.position;
				yield return new WaitForSeconds(0.05f);
			}
		}
		isGambling = false;
		isDelayUpdateGoodsInfo = false;
		if (info != null)
			AccountInfo.ShowPopup_GetItem(info, null, loc, true);
		BtGamble.isEnabled = isChkEnabledSameItem;
	}

	public void OnClickClose()
	{
		StopAllCoroutines();
		isGambling = false;
		isDelayUpdateGoodsInfo = false;
		CloseWindow();
	}
}
