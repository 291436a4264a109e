/*
 * Shows a paged bar graph of hero statistics for one game content at a time, with tabs for the
 * content and up to two category sliders, one primary (league, difficulty or boss) and one
 * secondary (party type). OpenUI picks a default tab from previousUI and sets up the tabs.
 * OnSelectTab then seeds currentCategoryNum_1/2 and calls RequestStatistics. NetCallback sorts the
 * rows held in AccountInfo.StatisticsItems and calls RefreshUI, which draws the bars and rebuilds
 * the sliders. Slider picks turn button indexes into server parameters through the
 * GetParamIndexOn* helpers, and SetCategoryIndex turns those parameters back into button indexes
 * for display.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHeroStatistics : MonoBehaviour, IManagerUI 
{
	#region Enums
	/// <summary>
	/// Values step by three so that SelectedCategory1 can use i * 3 + 1 and SetCategoryIndex can
	/// use (n - 1) / 3. For example, button 2 gives 7 (Gold), and 7 gives back button 2.
	/// </summary>
	private enum eArenaLeague
	{
		Bronz_League = 1,
		Silver_League = 4,
		Gold_League = 7,
		Platinum_League = 10,
		Diamond_League = 13,
		Master_League = 16
	}

	/// <summary>
	/// Values are button index + 2, so button 0 is 2 (Bronz) and button 5 is 7 (Master).
	/// </summary>
	private enum eArenaCupLeague
	{
		Bronz_League = 2,
		Silver_League = 3,
		Gold_League = 4,
		Platinum_League = 5,
		Diamond_League = 6,
		Master_League = 7
	}

	/// <summary>
	/// Derived in RefreshUI from which sliders ChangeCategory left active, and used there to
	/// position the sliders.
	/// </summary>
	private enum eCategoryUseType
	{
		None = 0,
		Both = 1,
		First = 2,
		Second = 3
	}
	
	/// <summary>
	/// Member names must match the secondary category key strings, because GetBtnIndexOnPartyMode
	/// compares keys with ToString() and GetParamIndexOnPartyMode parses keys back into this enum.
	/// </summary>
	private enum ePartyType
	{
		DefenseParty = 1,
		AttackParty = 2,
		BanHero = 3
	}
	
	/// <summary>
	/// Values are button index + 3, so button 0 sends 3 and button 1 sends 4.
	/// </summary>
	private enum eStoryDifficulty
	{
		Difficulty_VeryHard = 3,
		Difficulty_Hell = 4
	}
	
	/// <summary>
	/// Race values run 1 to 3 and Race_Max is 4, while Difficulty_Hell jumps to 10 and END to 11.
	/// treasureGap uses that jump to place Hell on the button right after the races.
	/// </summary>
	private enum eTreasureDifficulty
	{
		Race_Alliance = 1,
		Race_Nature,
		Race_Emperor,
		Race_Max,
		Difficulty_Hell = 10,
		END
	}
	
	/// <summary>
	/// Used in place of ePartyType for the secondary slider on the GUILD_RAID tab only.
	/// </summary>
	private enum eGuildRaidInfoType
	{
		MyHero = 1,
		FriendHero
	}
	#endregion

	/// <summary>
	/// Caps forward paging in OnClickNextPage alongside maxPageCount, whichever is reached first.
	/// </summary>
	public int pageLimit = 7;

	/// <summary>
	/// Per-row height for the slider background: ChangeCategory sets it to itemHeight * (keys + 1),
	/// so 3 keys give 200.
	/// </summary>
	private const int itemHeight = 50;

	/// <summary>
	/// Top value from page 1, used as the denominator for every bar's fill. Because it is only
	/// replaced on page 1, bars on later pages are scaled against the overall leader.
	/// </summary>
	private double dBestValue = 0;
	private double dBaseValue = 0;

	[HideInInspector]
	protected GameObject mGo;
	
	/// <summary>
	/// Set before opening, to choose the default tab in SetDefaultTab. CloseUI resets it to NONE,
	/// so the next open without it falls back to WINNERS_LEAGUE.
	/// </summary>
	[HideInInspector]
	public static eUI previousUI;
		
	/// <summary>
	/// Rows per page. Used for the rank range label and, in NetCallback, for maxPageCount.
	/// </summary>
	public static int graphCountPerPage = 7;

	public GameObject GoGraphArea;
	public GameObject GoNoData;
	public UIStatisticsGraphItem[] uiGraphItem;

	public SimpleTabs contentsTab;
	public ButtonSlider Category1;
	public ButtonSlider Category2;
	public Transform TrCategory1;

	public UISprite Category1_BG;
	public UISprite Category2_BG;

	public UILabel LbRankRange;
	public UILabel LbRefreshTime;
	
	public UIGrid grid;
	
	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if(mGo == null)
				mGo = this.gameObject;
			return mGo;
		}
	}

	/// <summary>
	/// 11 (END) - 4 (Race_Max) = 7, so Difficulty_Hell (10) maps to button 3, right after the three
	/// race buttons 0 to 2.
	/// </summary>
	private int treasureGap
	{
		get { return (int)eTreasureDifficulty.END - (int)eTreasureDifficulty.Race_Max; }
	}
	
	/// <summary>
	/// When true, the next SetGraph force-clicks the slider buttons to match the current
	/// parameters, then clears the flag.
	/// </summary>
	private bool changedTab = false;
	private eCategoryUseType categoryType;

	/// <summary>
	/// ceil(total rows / graphCountPerPage) from the last successful reply. For example, 30 rows
	/// give 5 pages.
	/// </summary>
	private int maxPageCount;
	private int currentPage;
	private int lastPage;
	
	/// <summary>
	/// Server parameters rather than button indexes; they are sent with each request as the primary
	/// and secondary filters.
	/// </summary>
	private int currentCategoryNum_1;
	private int currentCategoryNum_2;

	/// <summary>
	/// lastTabState lets OnSelectTab ignore a click on the tab that is already loaded.
	/// </summary>
	private ResContentsNameKey.eContentsState currentTabState;
	private ResContentsNameKey.eContentsState lastTabState;

	// bottom button index
	private int category1_btnIndex;
	private int category2_btnIndex;

	#region Initialize, Setup
	/// <summary>
	/// Maps the player's arena rank tier to a league. Bronze and any rank not listed fall to the
	/// default Bronz_League.
	/// </summary>
	private eArenaLeague DefaultLeagueSelect()
	{
		switch (Singleton<AccountInfo>.instance.account.ArenaRank)
		{
		case ResArenaLeague.eLeague.Silver1:
		case ResArenaLeague.eLeague.Silver2:
		case ResArenaLeague.eLeague.Silver3:
			return eArenaLeague.Silver_League;
		case ResArenaLeague.eLeague.Gold1:
		case ResArenaLeague.eLeague.Gold2:
		case ResArenaLeague.eLeague.Gold3:
			return eArenaLeague.Gold_League;
		case ResArenaLeague.eLeague.Platinum1:
		case ResArenaLeague.eLeague.Platinum2:
		case ResArenaLeague.eLeague.Platinum3:
			return eArenaLeague.Platinum_League;
		case ResArenaLeague.eLeague.Diamond1:
		case ResArenaLeague.eLeague.Diamond2:
		case ResArenaLeague.eLeague.Diamond3:
			return eArenaLeague.Diamond_League;
		case ResArenaLeague.eLeague.Master1:
		case ResArenaLeague.eLeague.Master2:
		case ResArenaLeague.eLeague.Master3:
			return eArenaLeague.Master_League;
		default:
			return eArenaLeague.Bronz_League;
		}
	}

	/// <summary>
	/// Same tier mapping as DefaultLeagueSelect but with the cup values; Bronze is listed
	/// explicitly, and unknown ranks also give Bronz_League.
	/// </summary>
	private eArenaCupLeague DefaultCupLeagueSelect()
	{
		switch (Singleton<AccountInfo>.instance.account.ArenaRank)
		{
		case ResArenaLeague.eLeague.Bronze1:
		case ResArenaLeague.eLeague.Bronze2:
		case ResArenaLeague.eLeague.Bronze3:
			return eArenaCupLeague.Bronz_League;
		case ResArenaLeague.eLeague.Silver1:
		case ResArenaLeague.eLeague.Silver2:
		case ResArenaLeague.eLeague.Silver3:
			return eArenaCupLeague.Silver_League;
		case ResArenaLeague.eLeague.Gold1:
		case ResArenaLeague.eLeague.Gold2:
		case ResArenaLeague.eLeague.Gold3:
			return eArenaCupLeague.Gold_League;
		case ResArenaLeague.eLeague.Platinum1:
		case ResArenaLeague.eLeague.Platinum2:
		case ResArenaLeague.eLeague.Platinum3:
			return eArenaCupLeague.Platinum_League;
		case ResArenaLeague.eLeague.Diamond1:
		case ResArenaLeague.eLeague.Diamond2:
		case ResArenaLeague.eLeague.Diamond3:
			return eArenaCupLeague.Diamond_League;
		case ResArenaLeague.eLeague.Master1:
		case ResArenaLeague.eLeague.Master2:
		case ResArenaLeague.eLeague.Master3:
			return eArenaCupLeague.Master_League;
		default:
			return eArenaCupLeague.Bronz_League;
		}
	}

	public void OpenUI()
	{
		// The root stays inactive while tabs and callbacks are wired, and is reactivated once
		// setup is done.
		cachedGameObject.SetActive(false);
		
		GoGraphArea.SetActive(false);

		// SetTabLabel must fill LocalizationKeys before GetTabIndex searches them to find the
		// default tab.
		contentsTab.Init(false);
		SetTabLabel();
		
		SetDefaultTab();
		// Reset so that OnSelectTab does not treat the default tab as already loaded and skip its
		// first request.
		lastTabState = ResContentsNameKey.eContentsState.NONE;
		
		// The callback is assigned before the forced click on the default tab, and the image is
		// updated to the same index.
		contentsTab.SelectedCallback = OnSelectTab;
		contentsTab.ForceClickTab(GetTabIndex(currentTabState));
		contentsTab.ChangeTabImage(GetTabIndex(currentTabState));

		Category1.eventDele = SelectedCategory1;
		Category2.eventDele = SelectedCategory2;
		
		cachedGameObject.SetActive(true);

		// If the analysis popup already exists, it is re-activated and the graph area is shown
		// alongside it.
		if (Popup_HeroAnalysis.IsInstantiate())
		{
			Popup_HeroAnalysis.instance.ActivePopup();

			if (GoGraphArea.activeSelf == false)
				GoGraphArea.SetActive(true);
		}
	}

	/// <summary>
	/// Labels the tab slots in the enumeration order of dicContentsNameKey, then hides the slots
	/// beyond the dictionary's entries.
	/// </summary>
	private void SetTabLabel()
	{
		int i = -1;
		foreach (KeyValuePair<ResContentsNameKey.eContentsState, string> item in Singleton<ResourceManager>.instance.dicContentsNameKey)
		{
			// The counter advances even for entries with an empty key, so slot i always matches
			// the i-th dictionary entry; an empty entry leaves its slot as it was.
			++i;
			string localizedKey = item.Value;
			if (string.IsNullOrEmpty(localizedKey))
			{
				continue;
			}
			contentsTab.TabLabels[i].text = Localization.Get(localizedKey);
			contentsTab.LocalizationKeys[i] = localizedKey;
		}

		// For example, with 8 slots and 6 entries, i ends at 5, so slots 6 and 7 have their label
		// and sprite hidden.
		while (contentsTab.LocalizationKeys.Length > i + 1)
		{
			++i;
			if (contentsTab.TabLabels[i].cachedGameObject.activeSelf)
			{
				contentsTab.TabLabels[i].cachedGameObject.SetActive(false);
			}
			if (contentsTab.TabSprites[i].cachedGameObject.activeSelf)
			{
				contentsTab.TabSprites[i].cachedGameObject.SetActive(false);
			}
		}

		grid.repositionNow = true;
	}
	
	/// <summary>
	/// Sets changedTab so that the first graph refresh syncs both sliders to the default
	/// categories.
	/// </summary>
	private void SetDefaultTab()
	{
		changedTab = true;
		
		switch (previousUI)
		{
		case eUI.UI_ARENA:
			currentTabState = ResContentsNameKey.eContentsState.WINNERS_LEAGUE;
			break;
		case eUI.UI_ARENA_CUP:
			currentTabState = ResContentsNameKey.eContentsState.WINNERS_CUP;
			break;
		case eUI.UI_WORLD_MAP:
			currentTabState = ResContentsNameKey.eContentsState.STORY_MODE;
			break;
		case eUI.UI_GUILDWAR:
			currentTabState = ResContentsNameKey.eContentsState.GUILD_WAR;
			break;
		case eUI.UI_GUILDRAID:
			currentTabState = ResContentsNameKey.eContentsState.GUILD_RAID;
			break;
		case eUI.UI_PERSONALRAID:
			currentTabState = ResContentsNameKey.eContentsState.PERSONAL_RAID;
			break;
		case eUI.UI_TREASURE_HOUSE:
			currentTabState = ResContentsNameKey.eContentsState.TREASURE_DUNGEON;
			break;
		default:
			currentTabState = ResContentsNameKey.eContentsState.WINNERS_LEAGUE;
			break;
		}
	}
	
	/// <summary>
	/// Seeds the parameters for the current tab: the player's own league on the arena tabs,
	/// otherwise button 0. PERSONAL_RAID, STORY_MODE and TREASURE_DUNGEON leave
	/// currentCategoryNum_2 at its previous value, and it is still sent by RequestStatistics.
	/// </summary>
	private void SetDefaultCategories()
	{
		switch (currentTabState)
		{
		case ResContentsNameKey.eContentsState.WINNERS_LEAGUE:
			currentCategoryNum_1 = (int)DefaultLeagueSelect();
			currentCategoryNum_2 = GetParamIndexOnPartyMode(0);
			break;
			
		case ResContentsNameKey.eContentsState.WINNERS_CUP:
			currentCategoryNum_1 = (int)DefaultCupLeagueSelect();
			currentCategoryNum_2 = GetParamIndexOnPartyMode(0);
			break;
			
		case ResContentsNameKey.eContentsState.GUILD_RAID:
			currentCategoryNum_1 = GetParamIndexOnRaid(0, ResContentsNameKey.eContentsState.GUILD_RAID);
			currentCategoryNum_2 = GetParamIndexOnPartyMode(0);
			break;
			
		case ResContentsNameKey.eContentsState.PERSONAL_RAID:
			currentCategoryNum_1 = GetParamIndexOnRaid(0, ResContentsNameKey.eContentsState.PERSONAL_RAID);
			break;
			
		case ResContentsNameKey.eContentsState.STORY_MODE:
			currentCategoryNum_1 = (int)eStoryDifficulty.Difficulty_VeryHard;
			break;
			
		case ResContentsNameKey.eContentsState.TREASURE_DUNGEON:
			currentCategoryNum_1 = (int)GetParamIndexOnTreasure(0);
			break;
			
		case ResContentsNameKey.eContentsState.GUILD_WAR:
			currentCategoryNum_1 = 0;
			currentCategoryNum_2 = GetParamIndexOnPartyMode(0);
			break;
		}
	}
	#endregion

	#region Select
	/// <summary>
	/// Converts the tapped primary button index into the server parameter for the current tab. It
	/// then goes back to page 1, folds the slider and reloads.
	/// </summary>
	private void SelectedCategory1(int i)
	{
		switch (currentTabState)
		{
		case ResContentsNameKey.eContentsState.WINNERS_LEAGUE:
			// Button 0 gives 1 (Bronz), button 1 gives 4 (Silver), button 5 gives 16 (Master).
			currentCategoryNum_1 = (i * 3) + 1;
			break;
			
		case ResContentsNameKey.eContentsState.WINNERS_CUP:
			currentCategoryNum_1 = i + 2;
			break;
			
		case ResContentsNameKey.eContentsState.STORY_MODE:
			currentCategoryNum_1 = i + 3;
			break;
			
		case ResContentsNameKey.eContentsState.GUILD_RAID:
			// The parameter is the raid key string at that button, parsed as an int.
			currentCategoryNum_1 = GetParamIndexOnRaid(i, currentTabState);
			break;
			
		case ResContentsNameKey.eContentsState.PERSONAL_RAID:
			currentCategoryNum_1 = GetParamIndexOnRaid(i, currentTabState);
			break;
			
		case ResContentsNameKey.eContentsState.TREASURE_DUNGEON:
			currentCategoryNum_1 = (int)GetParamIndexOnTreasure(i);
			break;
			
		case ResContentsNameKey.eContentsState.GUILD_WAR:
			currentCategoryNum_1 = 0;
			break;
		}
		
		currentPage = 1;
		Category1.FoldSlider(false);
		RequestStatistics();
	}
	
	/// <summary>
	/// Converts the tapped secondary button into an ePartyType value, or an eGuildRaidInfoType
	/// value on GUILD_RAID, then reloads from page 1. Other tabs keep the old value.
	/// </summary>
	private void SelectedCategory2(int i)
	{
		switch (currentTabState)
		{
		case ResContentsNameKey.eContentsState.WINNERS_LEAGUE:
		case ResContentsNameKey.eContentsState.WINNERS_CUP:
			currentCategoryNum_2 = GetParamIndexOnPartyMode(i);
			break;
			
		case ResContentsNameKey.eContentsState.GUILD_RAID:
			currentCategoryNum_2 = GetParamIndexOnPartyMode(i);
			break;
			
		case ResContentsNameKey.eContentsState.GUILD_WAR:
			currentCategoryNum_2 = GetParamIndexOnPartyMode(i);
			break;
		}
		
		currentPage = 1;
		Category2.FoldSlider(false);
		RequestStatistics();
	}
	#endregion

	#region Action
	/// <summary>
	/// Reselecting the loaded tab does nothing. A new tab resets its categories to their defaults,
	/// goes back to page 1 and marks changedTab so the sliders resync after the reply.
	/// </summary>
	public void OnSelectTab(int index)
	{
		currentTabState = GetTabState(index);

		if (lastTabState == currentTabState)
			return;

		lastTabState = currentTabState;
		
		SetDefaultCategories();

		currentPage = 1;
		changedTab = true;
		RequestStatistics();
	}
		
	public void CloseUI(bool bDontDestroy)
	{
		previousUI = eUI.NONE;
		cachedGameObject.SetActive(false);
	}
	#endregion

	#region Refresh
	/// <summary>
	/// SetGraph runs first because it computes category1_btnIndex and category2_btnIndex, which
	/// ChangeCategory reads through SetCategoryButtonText.
	/// </summary>
	private void RefreshUI()
	{
		SetGraph();
		ChangeCategory(Category1, Category1_BG, ResStatisticsCategoryKey.CategoryType.Primary);
		ChangeCategory(Category2, Category2_BG, ResStatisticsCategoryKey.CategoryType.Secondary);
		
		if (Category1.cachedGameObject.activeSelf && Category2.cachedGameObject.activeSelf)
		{
			categoryType = eCategoryUseType.Both;
		}
		else if (Category1.cachedGameObject.activeSelf && !Category2.cachedGameObject.activeSelf)
		{
			categoryType = eCategoryUseType.First;
		}
		else if (!Category1.cachedGameObject.activeSelf && Category2.cachedGameObject.activeSelf)
		{
			categoryType = eCategoryUseType.Second;
		}
		else
		{
			categoryType = eCategoryUseType.None;
		}
		
		// With one slider, Category1 is moved to Category2's spot; with both, it is put back at
		// the TrCategory1 anchor. When neither slider has keys, both stay hidden.
		if (categoryType == eCategoryUseType.Both)
		{
            Category1.transform.localPosition = TrCategory1.transform.localPosition;
            if (Category1.cachedGameObject.activeSelf == false) Category1.cachedGameObject.SetActive(true);
            if (Category2.cachedGameObject.activeSelf == false) Category2.cachedGameObject.SetActive(true);
		}
		else if (categoryType == eCategoryUseType.First)
		{
            Category1.transform.localPosition = Category2.transform.localPosition;
            if (Category1.cachedGameObject.activeSelf == false) Category1.cachedGameObject.SetActive(true);
            if (Category2.cachedGameObject.activeSelf == true) Category2.cachedGameObject.SetActive(false);
		}
		else if (categoryType == eCategoryUseType.Second)
		{
			if(Category1.cachedGameObject.activeSelf == true) Category1.cachedGameObject.SetActive(false);
			if(Category2.cachedGameObject.activeSelf == false) Category2.cachedGameObject.SetActive(true);
		}
	}
	
	private void SetGraph()
	{
		// The refresh date is shown only when it has been set past DateTime.MinValue. The shared
		// StringBuilder is emptied before and after each use, because other code shares it.
		if (Singleton<AccountInfo>.instance.DTStatisticsRefreshTime > System.DateTime.MinValue)
		{
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Statistics_RefreshTime), Singleton<AccountInfo>.instance.DTStatisticsRefreshTime.ToString("yyyy-MM-dd"));
			LbRefreshTime.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
		}
		else
		{
			LbRefreshTime.text = string.Empty;
		}

		int iNumCount = Singleton<AccountInfo>.instance.StatisticsItems.Count;
		if (iNumCount > 0)
		{
			// For example, on page 3 with 5 rows the start is 14, and the label reads rank 15 to
			// rank 19.
			int iRankRangeStartingPoint = graphCountPerPage * (currentPage - 1);
			
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.RankFormat), iRankRangeStartingPoint + 1);
			Utility.Game.sharedSB.Append("~");
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.RankFormat), iRankRangeStartingPoint + iNumCount);
			LbRankRange.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
		}
		else
		{
			LbRankRange.text = string.Empty;
		}

		SetCategoryIndex(currentCategoryNum_1, currentCategoryNum_2);
		
		// The slider callbacks are detached during the forced clicks, so that syncing the buttons
		// cannot call SelectedCategory1/2 and send another request. They are reattached
		// afterwards.
		if (changedTab)
		{
			changedTab = false;

			Category1.eventDele = null;
			Category2.eventDele = null;
			Category1.ForceClickButton(category1_btnIndex);
			Category2.ForceClickButton(category2_btnIndex);
			Category1.eventDele = SelectedCategory1;
			Category2.eventDele = SelectedCategory2;
		}

		int i = 0;
		// The flag passed to SetData is false only for the ban list on WINNERS_LEAGUE.
		bool bFlag = !(currentTabState == ResContentsNameKey.eContentsState.WINNERS_LEAGUE && currentCategoryNum_2 == (int)ePartyType.BanHero);
		if (Singleton<AccountInfo>.instance.StatisticsItems.Count > 0)
		{
			double dPreValue = dBestValue;
			// uiGraphItem must have at least as many entries as a page returns. Each bar is
			// hidden, filled and shown again.
			for (i = 0; i < Singleton<AccountInfo>.instance.StatisticsItems.Count; ++i)
			{
				if (uiGraphItem[i].cachedGameObject.activeSelf)
				{
					uiGraphItem[i].cachedGameObject.SetActive(false);
				}
				uiGraphItem[i].SetData(Singleton<AccountInfo>.instance.StatisticsItems[i].Key, Singleton<AccountInfo>.instance.StatisticsItems[i].Value, bFlag);
				// Fill is the value divided by the page-1 top value. For example, 10 against a
				// best of 40 gives 0.25.
				float amount = (float)(Singleton<AccountInfo>.instance.StatisticsItems[i].Value / dPreValue);
				uiGraphItem[i].SetFillAmount(amount);
				uiGraphItem[i].cachedGameObject.SetActive(true);
			}
		}

		// Continues from the first unused index, so leftover bars from a longer previous page are
		// hidden.
		for (; i < uiGraphItem.Length; ++i)
		{
			if (uiGraphItem[i].cachedGameObject.activeSelf)
			{
				uiGraphItem[i].cachedGameObject.SetActive(false);
			}
		}
		
		GoGraphArea.SetActive(true);
	}
	
	/// <summary>
	/// Builds one slider from the category keys for the current tab. A null key list hides the
	/// whole slider, and buttons beyond the key count are hidden.
	/// </summary>
	private void ChangeCategory(ButtonSlider category, UISprite spriteBG, ResStatisticsCategoryKey.CategoryType categoryType)
	{
		List<string> keyList = Singleton<ResourceManager>.instance.GetStatisticsCategoryKey(currentTabState, categoryType);
		if (keyList != null)
		{
			SetCategoryButtonText(category, categoryType, keyList);
			// The extra row in keys + 1 leaves space for the main button above the list.
			spriteBG.height = itemHeight * (keyList.Count + 1);
			
			for (int i = 0;i < category.Buttons.Length; ++i)
			{
				if (i >= keyList.Count)
				{
					if (category.Buttons[i].cachedGameObject.activeSelf)
					{
						category.Buttons[i].cachedGameObject.SetActive(false);
					}
					continue;
				}
				
				UILabel label = category.Buttons[i].GetComponentInChildren<UILabel>();
				
				// A button without a child UILabel is neither relabelled nor activated.
				if (label != null)
				{
					if (categoryType == ResStatisticsCategoryKey.CategoryType.Primary)
					{
						if (currentTabState == ResContentsNameKey.eContentsState.GUILD_RAID) // 부족 습격전
						{
							// On this tab the key is a map id, and the button shows the name of
							// the map's first monster.
							ResMap map = Singleton<ResourceManager>.instance.GetResMap(int.Parse(keyList[i]));
							
							int creatureKey = map.GetMonsterIndex(0);
							ResCreature monster = Singleton<ResourceManager>.instance.GetResCreature(creatureKey);
							
							label.text = monster.Name;
							category.LocalizationKeys[i] = monster.cachedName;
						}
						else if (currentTabState == ResContentsNameKey.eContentsState.PERSONAL_RAID) // 영웅 토벌전
						{
							// On this tab the key is a creature id.
							ResCreature monster = Singleton<ResourceManager>.instance.GetResCreature(int.Parse(keyList[i]));
							label.text = monster.Name;
							category.LocalizationKeys[i] = monster.cachedName;
						}
						else
						{
							label.text = Localization.Get(keyList[i]);
							category.LocalizationKeys[i] = keyList[i];
						}
					}
					else
					{
						label.text = Localization.Get(keyList[i]);
						category.LocalizationKeys[i] = keyList[i];
					}
					
					if (!category.Buttons[i].cachedGameObject.activeSelf)
					{
						category.Buttons[i].cachedGameObject.SetActive(true);
					}
				}
			}
			
			category.cachedGameObject.SetActive(true);
		}
		else
		{
			category.cachedGameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Sets the slider's main button text from the button index that SetCategoryIndex computed. The
    /// index must be within keyList.
    /// </summary>
    private void SetCategoryButtonText(ButtonSlider category, ResStatisticsCategoryKey.CategoryType categoryType, List<string> keyList)
	{
		if (categoryType == ResStatisticsCategoryKey.CategoryType.Primary)
		{
			if (currentTabState == ResContentsNameKey.eContentsState.GUILD_RAID) // 부족 습격전
			{
				ResMap map = Singleton<ResourceManager>.instance.GetResMap(int.Parse(keyList[category1_btnIndex]));

				int creatureKey = map.GetMonsterIndex(0);
				ResCreature monster = Singleton<ResourceManager>.instance.GetResCreature(creatureKey);
				
				category.LbMainButton.text = monster.Name;
			}
			else if (currentTabState == ResContentsNameKey.eContentsState.PERSONAL_RAID) // 영웅 토벌전
			{
				ResCreature monster = Singleton<ResourceManager>.instance.GetResCreature(int.Parse(keyList[category1_btnIndex]));
				category.LbMainButton.text = monster.Name;
			}
			else
			{
				category.LbMainButton.text = Localization.Get(keyList[category1_btnIndex]);
			}
		}
        else
        {
            category.LbMainButton.text = Localization.Get(keyList[category2_btnIndex]);
        }
	}

	/// <summary>
	/// Reverse of the SelectedCategory mappings: turns the stored parameters back into button
	/// indexes, then labels both main buttons.
	/// </summary>
	private void SetCategoryIndex(int category1_index, int category2_index)
	{
		switch (currentTabState)
		{
			case ResContentsNameKey.eContentsState.WINNERS_LEAGUE:
				// For example, parameter 13 (Diamond) gives (13 - 1) / 3 = 4.
				category1_btnIndex = (category1_index - 1) / 3;
				category2_btnIndex = GetBtnIndexOnPartyMode(category2_index);
				break;
				
			case ResContentsNameKey.eContentsState.WINNERS_CUP:
				category1_btnIndex = (category1_index - 2);
				category2_btnIndex = GetBtnIndexOnPartyMode(category2_index);
				break;
				
			case ResContentsNameKey.eContentsState.STORY_MODE:
				category1_btnIndex = category1_index - 3;
				break;
				
			case ResContentsNameKey.eContentsState.GUILD_RAID:
				category1_btnIndex = GetBtnIndexOnRaid(category1_index, ResContentsNameKey.eContentsState.GUILD_RAID);
				category2_btnIndex = GetBtnIndexOnPartyMode(category2_index);
				break;
				
			case ResContentsNameKey.eContentsState.PERSONAL_RAID:
				category1_btnIndex = GetBtnIndexOnRaid(category1_index, ResContentsNameKey.eContentsState.PERSONAL_RAID);
				break;
				
			case ResContentsNameKey.eContentsState.TREASURE_DUNGEON:
				// Hell (10) gives 10 - 7 = 3. The races 1 to 3 give buttons 0 to 2.
				if (category1_index == (int)eTreasureDifficulty.Difficulty_Hell)
				{
					category1_btnIndex = category1_index - treasureGap;
				}
				else
				{
					category1_btnIndex = category1_index - 1;
				}
				break;
			case ResContentsNameKey.eContentsState.GUILD_WAR:// No category. only party. 
				category1_btnIndex = 0;
				category2_btnIndex = GetBtnIndexOnPartyMode(category2_index);
				break;
		}
		
		List<string> keyList = Singleton<ResourceManager>.instance.GetStatisticsCategoryKey(currentTabState, ResStatisticsCategoryKey.CategoryType.Primary);
		
		if (keyList != null)
		{
			if (currentTabState == ResContentsNameKey.eContentsState.GUILD_RAID) // 부족 습격전
			{
				ResMap map = Singleton<ResourceManager>.instance.GetResMap(int.Parse(keyList[category1_btnIndex]));

				int creatureKey = map.GetMonsterIndex(0);
				ResCreature monster = Singleton<ResourceManager>.instance.GetResCreature(creatureKey);
				
				Category1.LbMainButton.text = monster.Name;
			}
			else if (currentTabState == ResContentsNameKey.eContentsState.PERSONAL_RAID) // 영웅 토벌전
			{
				ResCreature monster = Singleton<ResourceManager>.instance.GetResCreature(int.Parse(keyList[category1_btnIndex]));
				Category1.LbMainButton.text = monster.Name;
			}
			else
			{
				Category1.LbMainButton.text = Localization.Get(keyList[category1_btnIndex]);
			}
		}
		
		keyList = Singleton<ResourceManager>.instance.GetStatisticsCategoryKey(currentTabState, ResStatisticsCategoryKey.CategoryType.Secondary);
		
		if (keyList != null)
		{
			Category2.LbMainButton.text = Localization.Get(keyList[category2_btnIndex]);
		}
	}

	/// <summary>
	/// Finds the button whose raid key equals the id's string form. Falls back to button 0 when no
	/// key matches.
	/// </summary>
	private int GetBtnIndexOnRaid(int index, ResContentsNameKey.eContentsState type)
	{
		List<string> keyList = Singleton<ResourceManager>.instance.GetStatisticsCategoryKey(type, ResStatisticsCategoryKey.CategoryType.Primary);
		
		for (int i = 0; i < keyList.Count; ++i)
		{
			if (keyList[i] == index.ToString())
			{
				return i;
			}
		}

		return 0;
	}
	
	private int GetParamIndexOnRaid(int btnIndex, ResContentsNameKey.eContentsState type)
	{
		List<string> keyList = Singleton<ResourceManager>.instance.GetStatisticsCategoryKey(type, ResStatisticsCategoryKey.CategoryType.Primary);
		return int.Parse(keyList[btnIndex]);
	}
	
	/// <summary>
	/// Turns a parameter into its enum name and finds the matching secondary key. For example, 2
	/// gives "AttackParty". A value the enum does not define gives a numeric name, which matches
	/// nothing, so the result is button 0.
	/// </summary>
	private int GetBtnIndexOnPartyMode(int index)
	{
		string typeName;
		List<string> keyList = Singleton<ResourceManager>.instance.GetStatisticsCategoryKey(currentTabState, ResStatisticsCategoryKey.CategoryType.Secondary);
		
		if (currentTabState == ResContentsNameKey.eContentsState.GUILD_RAID)
		{
			eGuildRaidInfoType type = (eGuildRaidInfoType)index;
			typeName = type.ToString();
		}
		else // 공통
		{
			ePartyType type = (ePartyType)index;
			typeName = type.ToString();
		}
		
		for (int i = 0; i < keyList.Count; ++i)
		{
			if (keyList[i] == typeName)
			{
				return i;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Parses the key at the button index back into the enum's numeric value, using
	/// eGuildRaidInfoType on GUILD_RAID.
	/// </summary>
	private int GetParamIndexOnPartyMode(int btnIndex)
	{
		List<string> keyList = Singleton<ResourceManager>.instance.GetStatisticsCategoryKey(currentTabState, ResStatisticsCategoryKey.CategoryType.Secondary);

		if (currentTabState == ResContentsNameKey.eContentsState.GUILD_RAID)
		{
			return (int)Utility.Game.ParseToEnum<eGuildRaidInfoType>(keyList[btnIndex], true);
		}

		return (int)Utility.Game.ParseToEnum<ePartyType>(keyList[btnIndex], true);
	}
	
	/// <summary>
	/// Parses the treasure key into eTreasureDifficulty. Its result is stored as the primary
	/// parameter, for example 10 for Hell.
	/// </summary>
	private eTreasureDifficulty GetParamIndexOnTreasure(int index)
	{
		List<string> keyList = Singleton<ResourceManager>.instance.GetStatisticsCategoryKey(ResContentsNameKey.eContentsState.TREASURE_DUNGEON, ResStatisticsCategoryKey.CategoryType.Primary);
		return (eTreasureDifficulty)Utility.Game.ParseToEnum<eTreasureDifficulty>(keyList[index], true);
	}

	/// <summary>
	/// Finds the tab slot whose stored key equals the content's name key; returns slot 0 when none
	/// matches.
	/// </summary>
	private int GetTabIndex(ResContentsNameKey.eContentsState tabState)
	{
		string contentsKey = Singleton<ResourceManager>.instance.GetContentsNameKey(tabState);
		
		for (int iTemp = 0; iTemp < contentsTab.LocalizationKeys.Length; ++iTemp)
		{
			if (contentsTab.LocalizationKeys[iTemp] == contentsKey)
			{
				return iTemp;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Reverse of GetTabIndex: maps a slot's stored key back to its content state, or NONE when no
	/// entry has that key.
	/// </summary>
	private ResContentsNameKey.eContentsState GetTabState(int index)
	{
		string localizedKey = contentsTab.LocalizationKeys[index];
		foreach (KeyValuePair<ResContentsNameKey.eContentsState, string> item in Singleton<ResourceManager>.instance.dicContentsNameKey)
		{
			if (localizedKey == item.Value)
			{
				return item.Key;
			}
		}
		return ResContentsNameKey.eContentsState.NONE;
	}
	#endregion
	
	#region General
	public void OnClickNextPage()
	{
		// Paging forward stops at whichever is lower, maxPageCount or pageLimit. For example, 60
		// rows give 9 pages, but only 7 can be reached.
		if (maxPageCount <= currentPage || pageLimit <= currentPage)
		{
			Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.Wiki_NextPage), Localization.Get(LocKeys.EndPageDesc), 0, 4f);
            return;
		}
		currentPage++;
		RequestStatistics();
	}

	public void OnClickPrevPage()
	{
        if (currentPage <= 1)
        {
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.Wiki_PrevPage), Localization.Get(LocKeys.EndPageDesc), 0, 4f);
            return;
        }
        currentPage = Mathf.Max(1, currentPage - 1);
        RequestStatistics();
	}
	
	/// <summary>
	/// The old rows are cleared before sending. Note the argument order: tab, secondary parameter,
	/// primary parameter, page.
	/// </summary>
	private void RequestStatistics()
	{
		Singleton<AccountInfo>.instance.StatisticsItems.Clear();

		NetWork_Load_Statistics_Contents packet = (NetWork_Load_Statistics_Contents)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_STATISTICS_CONTENTS, NetCallback, 0f);
		packet.Send((int)currentTabState, currentCategoryNum_2, currentCategoryNum_1, currentPage);
	}

	/// <summary>
	/// On failure, both sliders and all bars are hidden and the no-data view is shown, without
	/// calling RefreshUI. On success, the rows are sorted and RefreshUI runs, even when there are
	/// no rows.
	/// </summary>
	private void NetCallback(ErrorCode Code)
	{
		if (Code != ErrorCode.CLEAR)
		{
			Category1.cachedGameObject.SetActive(false);
			Category2.cachedGameObject.SetActive(false);

			if (!GoNoData.activeSelf)
				GoNoData.SetActive(true);

			for (int i = 0; i < uiGraphItem.Length; ++i)
			{
				if (uiGraphItem[i].cachedGameObject.activeSelf)
				{
					uiGraphItem[i].cachedGameObject.SetActive(false);
				}
			}
		}
		else
		{
			lastPage = currentPage;
			// For example, 30 total rows / 7 = 4.29, which rounds up to 5 pages.
			maxPageCount = Mathf.CeilToInt((float)Singleton<AccountInfo>.instance.iTotalStatisticsItemCount / graphCountPerPage);
			
			if (GoNoData.activeSelf)
			{
				GoNoData.SetActive(false);
			}

			if (Singleton<AccountInfo>.instance.StatisticsItems.Count > 0)
			{
				// sorting
				Singleton<AccountInfo>.instance.StatisticsItems.Sort(CompareStatisticsItem);
				
				// set best value
				if (currentPage == 1)
				{
					// Only page 1 sets the best value, since after sorting its first row is the
					// overall top.
					dBestValue = Singleton<AccountInfo>.instance.StatisticsItems[0].Value;
				}

				for (int i = 0; i < Singleton<AccountInfo>.instance.StatisticsItems.Count; ++i)
				{
					if (dBaseValue < Singleton<AccountInfo>.instance.StatisticsItems[i].Value)
					{
						dBaseValue = Singleton<AccountInfo>.instance.StatisticsItems[i].Value;
					}
				}
			}
			else
			{
				// With no rows, RefreshUI still runs; its bar loop then hides every item.
				dBaseValue = 0;

				if (!GoNoData.activeSelf)
					GoNoData.SetActive(true);
			}

			RefreshUI();
		}
	}
	
	/// <summary>
	/// Sorts by value, highest first, with equal values ordered by ascending key. For example, (5,
	/// 10.0) comes before (2, 8.0), and (2, 8.0) comes before (7, 8.0).
	/// </summary>
	private int CompareStatisticsItem(KeyValuePair<int, double> lhs, KeyValuePair<int, double> rhs)
	{
		if (lhs.Value > rhs.Value)
		{
			return -1;
		}
		else if (lhs.Value < rhs.Value)
		{
			return 1;
		}
		else if (lhs.Key > rhs.Key)
		{
			return 1;
		}
		else if (lhs.Key < rhs.Key)
		{
			return -1;
		}
		return 0;
	}
	#endregion
}
