/*
 * A tab strip built from parallel arrays of sprites and labels, where the active tab takes
 * OnTabName and ActiveLabelColor and the others take the off look. A click finds the clicked tab
 * by its GameObject and calls SelectedCallback with its index; clicks on blocked tabs are ignored.
 * ChangeTabImage only changes the look, while ForceClickTab also fires the callback.
 */
using UnityEngine;


public class SimpleTabs : MonoBehaviour {
	private bool bInit = false;

	[HideInInspector]
	public IntDelegate SelectedCallback;

	// 선택된 탭 번호
	[HideInInspector]
	public int CurrentTab = 99;

	// 각 탭 별 차단
	private bool[] IsBlocks;

	// 우선 사용될 탭 컨텐츠
	public UISprite[] TabSprites;
	public UILabel[] TabLabels;
	[HideInInspector]
	public string[] LocalizationKeys;
	public string OnTabName;
	public string OffTabName;

	/// <summary>
	/// Counts the sprites; every method also indexes TabLabels with the same index, so the two
	/// arrays must be the same length.
	/// </summary>
	public int Length{get{return TabSprites.Length;}}

	public Color DisableLabelColor = new Color(1,1,1,0.5f);
	public Color ActiveLabelColor = new Color( 1, 200.0f / 255.0f, 131.0f / 255.0f, 1);
	// Use this for initialization
	void Awake () {
		Init();
	}

	/// <summary>
	/// Copies each label's UILocalize key into LocalizationKeys and stops at the first null entry.
	/// </summary>
	private void SetLocalizationKeys()
	{
		if(LocalizationKeys == null)
			return;

		for(int i = 0; i < LocalizationKeys.Length; ++i) {
			if(LocalizationKeys[i] == null)
				return;

			UILocalize uiLocalize = TabLabels[i].GetComponent<UILocalize>();
			if(uiLocalize != null)
				LocalizationKeys[i] = uiLocalize.key;
		}
	}

	/// <summary>
	/// bInit makes repeated calls do nothing; Awake calls this, so the arrays exist before any
	/// other method runs.
	/// </summary>
	public void Init(bool bUseLocalizeKeys = false)
	{
		if(bInit) return;

		IsBlocks = new bool[TabSprites.Length];
		LocalizationKeys = new string[TabLabels.Length];

		SetLocalizationKeys();

		bInit = true;
	}

	/// <summary>
	/// Only changes the look and fires no callback; an index outside the array leaves every tab
	/// off.
	/// </summary>
	public void ChangeTabImage(int Tab)
	{
		CurrentTab = Tab;

		for(int i = 0; i < TabSprites.Length; i++) {
			if(CurrentTab == i) {
				TabSprites[i].spriteName = OnTabName;
				TabLabels[i].color = ActiveLabelColor;
			} else {
				TabSprites[i].spriteName = OffTabName;
				TabLabels[i].color = DisableLabelColor;
			}
		}
	}

	/// <summary>
	/// Same look change as ChangeTabImage, then reports the tab unless it is negative.
	/// </summary>
	public void ForceClickTab(int Tab)
	{
		CurrentTab = Tab;

		for(int i = 0; i < TabSprites.Length; i++) {
			if(CurrentTab == i) {
				TabSprites[i].spriteName = OnTabName;
				TabLabels[i].color = ActiveLabelColor;
			} else {
				TabSprites[i].spriteName = OffTabName;
				TabLabels[i].color = DisableLabelColor;
			}
		}

		// 인자로 받은 값만 보내니까, 음수 _ 체크
		if(SelectedCallback != null && CurrentTab >= 0)
			SelectedCallback(CurrentTab);
	}

	/// <summary>
	/// Ignores an unknown object, the current tab and blocked tabs; the previous tab is turned off
	/// only when CurrentTab is a valid index.
	/// </summary>
	public void OnClickTabs(GameObject go)
	{
		int index = -1;
		for(int i = 0; i < TabSprites.Length; ++i) {
			if(TabSprites[i].cachedGameObject == go) {
				index = i;
				break;
			}
		}

		if(index >= 0 && index != CurrentTab && IsBlocks[index] == false) {
			if( CurrentTab >= 0 && TabSprites.Length > CurrentTab )
				TabSprites[CurrentTab].spriteName = OffTabName;

			TabSprites[index].spriteName = OnTabName;

			if( CurrentTab >= 0 && TabSprites.Length > CurrentTab )
				TabLabels[CurrentTab].color = DisableLabelColor;

			TabLabels[index].color = ActiveLabelColor;

			CurrentTab = index;
			if(SelectedCallback != null)
				SelectedCallback(CurrentTab);
		}
	}

	/// <summary>
	/// Shows or hides the parent of the tab's sprite, which is the object IsActiveTab checks.
	/// </summary>
	public void SetActiveTab(int i, bool active)
	{
		TabSprites[i].cachedTransform.parent.gameObject.SetActive(active);
	}

	public bool IsActiveTab(int i)
	{
		return TabSprites[i].cachedTransform.parent.gameObject.activeSelf;
	}

	/// <summary>
	/// Blocking greys the tab; unblocking sets white and the inactive label color, even on the
	/// current tab.
	/// </summary>
	public void BlockTab(int i, bool bBlock)
	{
		IsBlocks[i] = bBlock;

		TabSprites[i].color = bBlock ? new Color(172.0f / 255.0f,172.0f / 255.0f,172.0f / 255.0f) : Color.white;
		TabLabels[i].color = bBlock ? Color.grey : DisableLabelColor;
	}
}
