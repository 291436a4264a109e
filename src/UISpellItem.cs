/*
 * Shows one spell stone entry with its icon, name, option, grade, count and new mark, and reports
 * clicks through a delegate. SUISpellItem_Grid wires a prefab row of these items to one shared
 * callback.
 */
using UnityEngine;

public struct SUISpellItem_Grid
{
	public static readonly string prefab_UISpellItem_BoxSet = "UISpellItem_BoxSet";

	public GameObject cachedGameObject;
	public UISpellItem[] Spells;

	/// <summary>
	/// The array has Count slots but the loop runs over the children, so Count must be at least the
	/// child count and every child needs a UISpellItem.
	/// </summary>
	public SUISpellItem_Grid(GameObject go, UISpellItem.SelectCallback callback, int Count)
	{
		cachedGameObject = go;

		var tr = go.transform;
		Spells = new UISpellItem[Count];
		for (int i = 0; i < tr.childCount; ++i)
		{
			Spells[i] = tr.GetChild(i).GetComponent<UISpellItem>();
			Spells[i].eventDele = callback;
		}
	}
	public static Object GetPrefab_UISpellItem_Grid()
	{
		return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UISpell, prefab_UISpellItem_BoxSet, ResourceManager.StringKeys.ext);
	}
}

public class UISpellItem : MonoBehaviour
{
	public static readonly string prefab_UISpellItem = "UISpellItem";

	protected GameObject mGo;
	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null) mGo = gameObject;
			return mGo;
		}
	}

	public static UISpellItem current;
	[HideInInspector]
	public SelectCallback eventDele;

	public delegate void SelectCallback(ResSpellOption resSpell);
	[HideInInspector]
	public ResSpellOption resSpell;

	public UISprite SpIcon;
	public UILabel LbName;
	public UILabel LbOption;
	public UILabel LbRange;
	public UILabel LbCount;
	public UISprite SpGrade;
	public UISprite SpSlotBG;
	public GameObject Disable;
	public UISprite SpNewMark;

	/// <summary>
	/// A count of 0 or less shows the Disable overlay. The new mark shows only when the item is
	/// owned and the account's entry for it is flagged isNew.
	/// </summary>
	public void SetData(ResSpellOption resData, int HasCount = 0)
	{
		resSpell = resData;

		ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(resData.Index);

		SpIcon.spriteName = resItem.IconName;
		SpSlotBG.spriteName = Utility.Game.GetSpellSlotOfSprite(resSpell.Grade);
		LbName.text = resSpell.NameWithGrade;
		LbOption.text = resSpell.GetOptionString();

		Utility.Game.sharedSB.Length = 0;
		if (LbCount != null)
			LbCount.text = HasCount.ToString();

		SpGrade.spriteName = (resSpell != null) ? Utility.Game.GetSpellGradeSprite(resSpell.Grade) : string.Empty;

		if (Disable != null)
			Disable.SetActive(HasCount <= 0);

		if (LbRange != null)
		{
			LbRange.text = resSpell.GetOptionRangeString();
			Utility.Game.sharedSB.Length = 0;
		}

		if (SpNewMark != null)
		{
			SpNewMark.cachedGameObject.SetActive(Singleton<AccountInfo>.instance.DicSpellStones.ContainsKey(resData.Index) && HasCount > 0 ? Singleton<AccountInfo>.instance.DicSpellStones[resData.Index].isNew : false);
		}

	}

	/// <summary>
	/// Plays the touch sound and sets current only while the callback runs, so handlers can tell
	/// which item was clicked.
	/// </summary>
	public void OnClick()
	{
		if (eventDele != null)
		{
			Singleton<SoundManager>.instance.Active(null, UIPlaySound.normalTouch, eSoundType.SoundsUI);

			current = this;
			eventDele(resSpell);
			current = null;
		}
	}

	public static Object GetPrefab_UISpellItem()
	{
		return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UISpell, prefab_UISpellItem, ResourceManager.StringKeys.ext);
	}
}
