/*
 * A row shows a name and a check mark for its state. A click does not flip the stored state; it
 * reports the index and the opposite state to the callback, so the row changes only when SetData
 * is called again.
 */
using UnityEngine;

/// <summary>
/// One on/off row of the chat options (a notice kind or a language).
/// </summary>
public class UIOptionItem : MonoBehaviour
{
	public delegate void OnClickDelegate(int index, bool bOn);

	public UILabel LbName;
	public UISprite SpCheck;

	int index;
	bool isOn;
	OnClickDelegate clickDele;

	GameObject mGo;
	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	public static Object GetPrefab_UIOptionItem()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, typeof(UIOptionItem).Name);
	}

	public void SetData(int InIndex, bool bOn, string name, OnClickDelegate InClickDele)
	{
		index = InIndex;
		isOn = bOn;
		clickDele = InClickDele;
		LbName.text = name;
		SpCheck.cachedGameObject.SetActive(isOn);
	}

	public void OnClick()
	{
		if (clickDele != null)
			clickDele(index, !isOn);
	}
}
