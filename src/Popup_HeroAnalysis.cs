/*
 * Hero analysis screen for the hero held in WikiInfo.HeroIndex. It shows the hero's identity
 * widgets, and three tabs switch between constellation statistics, equipment statistics and a wiki
 * board. Writing a wiki post opens the native touch keyboard, which Update polls until it
 * finishes. The text is then checked for byte size, filtered and sent, and a successful write
 * reloads the board at page 1 of the newest posts.
 */
using UnityEngine;
using System.Text;

public class Popup_HeroAnalysis : SingletonUiInterface
{
	/// <summary>
	/// Values match tab indexes: 0 Default, 1 Equip, 2 Board.
	/// </summary>
	public enum eState
	{
		Default,
		Equip,
		Board,
	}

	//싱글톤 핸들
	protected static Popup_HeroAnalysis s_Instance = null;
	public static Popup_HeroAnalysis instance
	{
		get
		{
			// An existing scene object is used first. Only if none exists is the prefab loaded
			// from the UIHeroMng bundle, instantiated and given Init.
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(Popup_HeroAnalysis)) as Popup_HeroAnalysis;
			}

			if (s_Instance == null)
			{
				// 프리팹의 메모리 올리기
				GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UIHeroMng, typeof(Popup_HeroAnalysis).Name);
				// prefab을 통해 생성한 Instance 정보는 prefabInstance에 존재하게 된다.                
				GameObject prefabInstance = (GameObject)Instantiate(prefab);
				s_Instance = prefabInstance.GetComponent(typeof(Popup_HeroAnalysis)) as Popup_HeroAnalysis; //인스턴스 화 된 prefabInstance에서 스크립트를 template 에 할당
				s_Instance.Init();
			}

			return s_Instance;
		}
	}

	public void OnDestroy()
	{
		s_Instance = null;
	}

	protected virtual void Awake()
	{
		// The first Awake claims the static handle; a later duplicate destroys its own component.
		if (s_Instance == null)
		{
			s_Instance = cachedGameObject.GetComponent<Popup_HeroAnalysis>();
		}
		else if (s_Instance != this)
		{
			Destroy(this);
		}
	}
	public static bool IsInstantiate()
	{
		return s_Instance != null;
	}

	public UIHeroInfo heroInfo;
	public UIInput InputBox;
	public UILabel LbHeroName;
	public HeroBirthGradeMark HeroBirthGradeInfo;
	public ButtonConstellation ConstellationInfo;
	public ButtonDeathKnight DeathKnightInfo;
	public ButtonRace RaceInfo;
	public UIWikiList UIWikiList;
	public UIHeroWiki_Statistics UIStatistics;
	public UIHeroConstellaction_Statistics UIConstellactionStatistics;
	public SimpleTabs tabs;
	public GameObject GoContentsUsingGrade;
	public GameObject GoDefault;
	public GameObject GoNoData;
	public GameObject GoEquipStatistics;
	public GameObject GoBoard;

	TouchScreenKeyboard keyboard;
	/// <summary>
	/// Blocks a second keyboard from opening and tells Update when to poll.
	/// </summary>
	bool isKeyboardOpen = false;

	Color selectedColor = new Color(1, 0.75f, 0.75f);

	private eState currentState;

	public void OpenPopup()
	{
		tabs.Init(false);
		tabs.SelectedCallback = OnSelectTab;
		UIWikiList.loadPageDele = WikiLoad;
		// The board's result callback hides the whole popup when passed true; ActivePopup shows it
		// again.
		UIWikiList.resultDele = DeActivePopup;

		// 키보드 입력창 닫기
		if (InputBox.cachedGameObject.activeSelf)
			InputBox.cachedGameObject.SetActive(false);

		// Tutorial
		if (!TutorialManager.isTutorial && TutorialManager.CheckTutorialContents( TutorialManager.eTutorial.HeroWiki ) )
		{
			Singleton<TutorialManager>.instance.StartTutorial();
		}

		// Both statistics panels call back into SetHeroInfo, which re-reads WikiInfo.HeroIndex and
		// redraws the header. The constellation panel starts at the last shown constellation and
		// stays closed until the Default tab needs it.
		UIStatistics.Init(SetHeroInfo);
		UIConstellactionStatistics.Init(Singleton<WikiInfo>.instance.eLastConstellation,SetHeroInfo);
		UIConstellactionStatistics.CloseUI();
		SetHeroInfo();

		tabs.ChangeTabImage(0);
		cachedGameObject.SetActive(true);
		OpenWindow();
	}

	void DeActivePopup( bool bResult )
	{
		if ( bResult )
			cachedGameObject.SetActive(false);
	}

	public void ActivePopup()
	{
		cachedGameObject.SetActive(true);
	}

	void SetHeroInfo()
	{
		// Constellation groups are rebuilt before one is looked up by the hero's UpgradeID.
		// eLastConstellation is stored so later switches to the Default tab reopen that
		// constellation.
		Singleton<WikiInfo>.instance.SetConstellationGroup();
		ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(Singleton<WikiInfo>.instance.HeroIndex);
		Singleton<WikiInfo>.instance.SetAwakenHeros(Singleton<WikiInfo>.instance.GetConstellationGroup(res.UpgradeID));
		Singleton<WikiInfo>.instance.eLastConstellation = res.Constellation;
		ChangeHeroInfo();
	}

	void ChangeHeroInfo()
	{
		ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(Singleton<WikiInfo>.instance.HeroIndex);

		// Hero Info Setting
		heroInfo.SetData(Singleton<WikiInfo>.instance.HeroIndex, 0, 0, -1, true, true, true);
		
		LbHeroName.text = res.Name;
		ConstellationInfo.SetData(res.Constellation,false);
		HeroBirthGradeInfo.SetData(res.ShowingGrade);		//각성 처리
		DeathKnightInfo.SetData(res.GroupID);
		RaceInfo.SetData(res.Race, 0);

		// With null or empty statistics items, the no-data panel replaces the constellation
		// statistics and grade-usage content. SetActive runs only when a state actually changes.
		if(Singleton<AccountInfo>.instance.StatisticsItems == null || Singleton<AccountInfo>.instance.StatisticsItems.Count <= 0)
		{
			if(!GoNoData.activeSelf)
				GoNoData.SetActive(true);
			if(UIConstellactionStatistics.cachedGameObject.activeSelf)
				UIConstellactionStatistics.cachedGameObject.SetActive(false);
			if(GoContentsUsingGrade.activeSelf)
				GoContentsUsingGrade.SetActive(false);
		}
		else
		{
			if(GoNoData.activeSelf)
				GoNoData.SetActive(false);
			if(!UIConstellactionStatistics.cachedGameObject.activeSelf)
				UIConstellactionStatistics.cachedGameObject.SetActive(true);
			if(!GoContentsUsingGrade.activeSelf)
				GoContentsUsingGrade.SetActive(true);
		}
	}

	public void ClosePopup()
	{
		UIWikiList.CloseUI();
		UIStatistics.CloseUI();
		UIConstellactionStatistics.CloseUI();
		cachedGameObject.SetActive(false);
		CloseWindow();
	}

	public void OnSelectTab(int index)
	{
		// currentState is stored for any index, but an index outside 0-2 matches no case and
		// leaves the panels as they were.
		currentState = (eState)index;
		switch ((eState)index)
		{
		case eState.Default:
			if(!GoDefault.activeSelf)
				GoDefault.SetActive(true);
			if(GoEquipStatistics.activeSelf)
				GoEquipStatistics.SetActive(false);
			if(GoBoard.activeSelf)
				GoBoard.SetActive(false);
			UIConstellactionStatistics.Init(Singleton<WikiInfo>.instance.eLastConstellation,SetHeroInfo);
			UIStatistics.CloseUI();
			UIWikiList.CloseUI();
			break;
		case eState.Equip:
			if(GoDefault.activeSelf)
				GoDefault.SetActive(false);
			if(!GoEquipStatistics.activeSelf)
				GoEquipStatistics.SetActive(true);
			if(GoBoard.activeSelf)
				GoBoard.SetActive(false);
			UIStatistics.OpenUI();
			UIWikiList.CloseUI();
			break;
		case eState.Board:
			if(GoDefault.activeSelf)
				GoDefault.SetActive(false);
			if(GoEquipStatistics.activeSelf)
				GoEquipStatistics.SetActive(false);
			if(!GoBoard.activeSelf)
				GoBoard.SetActive(true);
			UIStatistics.CloseUI();
			UIWikiList.OpenUI();
			break;
		}
	}

	#region Wiki
	public void WikiLoad()
	{
		NetWork_Hero_Wiki_Load netPacket = (NetWork_Hero_Wiki_Load)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_WIKI_LOAD, NetCallbackLoad);
		ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(Singleton<WikiInfo>.instance.HeroIndex);
		// The request uses the hero's UpgradeID rather than its own index, plus the list type and
		// page stored in WikiInfo; the list redraws only on a SUCCESS reply.
		netPacket.Send( res.UpgradeID, (int)Singleton<WikiInfo>.instance.eLastType, Singleton<WikiInfo>.instance.currentPage );
	}

	void NetCallbackLoad(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS)
		{
			return;
		}

		UIWikiList.UpdateWindow();
	}
	#endregion

	#region Event

	/// <summary>
	/// 영웅을 눌렀을 때 발생하는 이벤트.
	/// </summary>
	public void OnClickHero()
	{
		Singleton_AssetUI<Popup_HeroInfo>.instance.OpenPopup(Singleton<WikiInfo>.instance.HeroIndex,1, 0,-2);
	}

	/// <summary>
	/// 위키 쓰기를 할 때 발생하는 이벤트.
	/// </summary>
	public void OnClickWikiWrite()
	{
		// Accounts below WikiInfo.WriteMinUserLevel get a centered tooltip instead; an open
		// tooltip is hidden first so the new one replaces it.
		if (Singleton<AccountInfo>.instance.account.Level < WikiInfo.WriteMinUserLevel)
		{
			if (Popup_TooltipCenter.bActiveTooltip)
				Singleton_AssetUI<Popup_TooltipCenter>.instance.Hide();
			
			Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Utility.Game.AppendForamtString(Localization.Get(LocKeys.Msg_CantMinAccountLevel), WikiInfo.WriteMinUserLevel), 0, 1.3f, true);
			return;
		}

		if(!isKeyboardOpen)
		{
			keyboard =  TouchScreenKeyboard.Open("",TouchScreenKeyboardType.Default,false,false);
			isKeyboardOpen = true;
			Singleton_AssetUI<PopupShadowbox>.instance.OpenPopup();
		}
	}

	void Update()
	{
		if( keyboard != null && isKeyboardOpen)
		{
			// Text is validated once the keyboard reports done. When it is no longer active, the
			// flag clears and the shadow box closes, so the next write can open a new keyboard.
			if(keyboard.done)
			{
				validateContents(keyboard.text);
			}
			if(!keyboard.active)
			{
				isKeyboardOpen = false;
				Singleton_AssetUI<PopupShadowbox>.instance.ClosePopup();
			}
		}

	}


	/// <summary>
	/// 기입된 내용의 기준을 검사하는 함수.
	/// </summary>
	/// <param name="contents">Contents.</param>
	void validateContents(string contents)
	{
		if(string.IsNullOrEmpty(contents))
			return;

		// Limits count UTF-8 bytes, not characters: three Hangul syllables make 9 bytes, while
		// three ASCII letters make 3.
		int iSize = UTF8Encoding.UTF8.GetBytes(contents).Length;

		// 글자수 검사
		if (iSize < WikiInfo.ContentsMinSize)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, Localization.Get(LocKeys.Wiki_Write),
				Utility.Game.AppendForamtString(Localization.Get(LocKeys.Wiki_WriteContentsErrorLow),WikiInfo.ContentsMinSize));
			return;
		}
		else if(iSize > WikiInfo.ContentsMaxSize)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, Localization.Get(LocKeys.Wiki_Write),
				Utility.Game.AppendForamtString(Localization.Get(LocKeys.Wiki_WriteContentsErrorMax),WikiInfo.ContentsMaxSize));
			return;
		}

		// 욕설 필터링.
		{
			// Filtering runs after the size checks, so the limits apply to the text as typed.
			contents = Utility.FilterManager.Replace_Filter(contents);
		}

		NetWork_Hero_Wiki_Write netPacket = (NetWork_Hero_Wiki_Write)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_WIKI_WRITE, NetCallbackWrite);
		ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(Singleton<WikiInfo>.instance.HeroIndex);
		netPacket.Send( res.UpgradeID, Singleton<WikiInfo>.instance.GetLanguage(), contents );
	}

	void NetCallbackWrite(ErrorCode Code)
	{
		if (Code == ErrorCode.SUCCESS)
		{
			// After a successful write the board switches to the newest posts, page 1, and
			// reloads.
			Singleton<WikiInfo>.instance.eLastType = WikiInfo.eWikiType.New;
			Singleton<WikiInfo>.instance.currentPage = 1;
			WikiLoad();
		}
	}
    #endregion

}
