using UnityEngine;

/// <summary>
/// One row of item slots in a wrapped list: the first Count children of the row prefab (each a
/// Slot with its icon and name), each showing an item and reporting its index when tapped.
/// </summary>
public struct SUIItemInfos
{
	public GameObject cachedGameObject;
	public Slot[] SelectItems;

	public SUIItemInfos(GameObject go, int Count, IntDelegate onSelect)
	{
		cachedGameObject = go;
		Transform parent = go.transform;
		SelectItems = new Slot[Count];
		for (int i = 0; i < Count; i++)
		{
			Slot slot = parent.GetChild(i).GetComponent<Slot>();
			slot.onSelect = onSelect;
			SelectItems[i] = slot;
		}
	}

	public class Slot : MonoBehaviour
	{
		public UISprite SpIcon;
		public UILabel LbName;
		public int itemIndex;
		public IntDelegate onSelect;

		GameObject mGo;
		public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

		public void SetData(int index)
		{
			itemIndex = index;
			ResItem res = Singleton<ResourceManager>.instance.GetResItem(index);
			if (SpIcon != null)
				SpIcon.spriteName = res != null ? res.IconName : string.Empty;
			if (LbName != null)
				LbName.text = res != null ? res.Name : string.Empty;
		}

		void OnClick()
		{
			if (onSelect != null)
				onSelect(itemIndex);
		}
	}
}
