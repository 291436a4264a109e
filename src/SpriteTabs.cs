/*
 * Switches a row of tabs between on and off sprites, with optional label colors and backgrounds,
 * and reports the chosen tab through SelectedCallback. Init caches the active colors from the
 * first label and background sprite. CurrentTab starts at 99, so no tab counts as current until
 * one is chosen. ChangeTabImage only repaints, ForceClickTab repaints and fires the callback, and
 * OnClickTabs maps the clicked object to a tab, ignoring repeats and blocked tabs.
 */
using UnityEngine;

public class SpriteTabs : MonoBehaviour
{
	[HideInInspector]
	public int CurrentTab = 99;
	[HideInInspector]
	public IntDelegate SelectedCallback;

	public UISprite[] OnTabSprites;
	public UISprite[] OffTabSprites;
	public UISprite[] OnTabBgSprites;
	public UISprite[] OffTabBgSprites;
	public UILabel[] TabLabels;

	public bool UseBackgroud;
	public bool UseTabLabel;

	private Color TabActiveLabelColor;
	public Color DisableLabelColor  = new Color(1,1,1,0.5f);

	private Color TabActiveBgColor;
	private Color TabDisableBgColor; 
	public Color DisableBgColor = new Color(1, 1, 1, 0.5f);

	private bool bInit = false;

	/// <summary>
	/// One flag per tab; a true entry makes OnClickTabs ignore that tab.
	/// </summary>
	private bool[] IsBlocks;
	private void Awake()
	{
		Init();
	}

	/// <summary>
	/// Guarded by bInit, so it can be called before Awake without running twice.
	/// </summary>
	public void Init()
	{
		if (bInit)
			return;

		if (UseTabLabel)
			TabActiveLabelColor = TabLabels[0].color;

		if (UseBackgroud)
		{
			TabActiveBgColor = OnTabBgSprites[0].color;
			TabDisableBgColor = new Color(1,1,1, 0.5f);
		}

		IsBlocks = new bool[OnTabSprites.Length];
		bInit = true;
	}

	public void SetSpriteTab(int i, string onSpriteName, string offSpriteName, string label)
	{
		// Indexes past the tab count are ignored: with 3 tabs, i = 3 returns.
		if (OnTabSprites.Length < i +1)
			return;

		OnTabSprites[i].spriteName = onSpriteName;
		OffTabSprites[i].spriteName = offSpriteName;

		if (UseTabLabel)
			TabLabels[i].text = label;
	}

	public void ChangeTabImage(int Tab)
	{
		CurrentTab = Tab;

		for (int i = 0; i < OnTabSprites.Length; ++i)
		{
			if (CurrentTab == i)
				SetActiveTab(i, true);
			else
				SetActiveTab(i, false);
		}
	}

	public void ForceClickTab(int Tab)
	{
		CurrentTab = Tab;

		for (int i = 0; i < OnTabSprites.Length; ++i)
		{
			if (CurrentTab == i)
				SetActiveTab(i, true);
			else
				SetActiveTab(i, false);
		}

		// A negative tab repaints every tab as off and skips the callback.
		if (SelectedCallback != null && CurrentTab >= 0)
			SelectedCallback(CurrentTab);
	}

	public void OnClickTabs(GameObject go)
	{
		int index = -1;

		for (int i = 0; i < OnTabSprites.Length; ++i)
		{
			if (OnTabSprites[i].cachedGameObject == go)
			{
				index = i;
				break;
			}
		}

		if (index >= 0 && index != CurrentTab && IsBlocks[index] == false)
		{
			if (CurrentTab >= 0 && OnTabSprites.Length > CurrentTab)
				SetActiveTab(CurrentTab, false);

			SetActiveTab(index, true);
			CurrentTab = index;

			if( SelectedCallback != null )
				SelectedCallback(CurrentTab);
		}
	}

	public void SetActiveTab(int i, bool active)
	{
		// Calls SetActive only when the state actually changes.
		if (OnTabSprites[i].gameObject.activeSelf == !active)
			OnTabSprites[i].gameObject.SetActive(active);

		if (OffTabSprites[i].gameObject.activeSelf == active)
			OffTabSprites[i].gameObject.SetActive(!active);

		if (UseTabLabel)
			TabLabels[i].color = (active ? TabActiveLabelColor : DisableLabelColor);

		if (UseBackgroud)
		{
			// When both background sprites exist they are swapped; otherwise only the on
			// background is tinted.
			if (OnTabBgSprites[i] != null && OffTabBgSprites[i] != null)
			{
				if (OnTabBgSprites[i].gameObject.activeSelf == !active)
					OnTabBgSprites[i].gameObject.SetActive(active);

				if (OffTabBgSprites[i].gameObject.activeSelf == active)
					OffTabBgSprites[i].gameObject.SetActive(!active);
			}
			else
				OnTabBgSprites[i].color = (active ? TabActiveBgColor : TabDisableBgColor);
		}
	}
}
