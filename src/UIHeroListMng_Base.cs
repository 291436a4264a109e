/*
 * Shows the player's heroes in a recycled scrolling list, grouped by a chosen category, either to
 * pick one hero (HeroMng) or to fill party slots (PartyMng). InitUI must run first: it sets the UI
 * type, builds the twelve pooled item widgets and restores the saved category. OpenUI then lazily
 * sizes the selection arrays and opens the list. Category data flows from GetHeroDataByCategory
 * into HeroDatas groups and then into DataIndexing, a flat list of header and hero rows. The wrap
 * callbacks turn each scroll position into one of those rows. SelectedHeroUID and the pooled
 * SelectedLines check marks are shared by every selection and blocking routine.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIHeroListMng_Base : MonoBehaviour
{
	public enum eUIType
	{
		HeroMng = 0,	//바로 영웅 선택.
		PartyMng,		//파티 가져오고 세팅.
	}
	/// <summary>
	/// The values are cast to int for the slider button index and for PlayerPrefs, so their order
	/// is part of the saved data.
	/// </summary>
	public enum eCategory
	{
		All = 0,
		All_Ascending,
		Grade_Descending,
		Grade_Ascending,
		Race,
		Roll,
		Constellation,
	}

	/// <summary>
	/// Only this many item widgets exist; UIWrapContent repositions and re-binds them as the list
	/// scrolls, so an item never owns a hero for long.
	/// </summary>
	const int WrapItemMax = 12;

	/// <summary>
	/// Set once in InitUI; it selects the item prefab, the shape of SelectedHeroUID, the
	/// PlayerPrefs keys and which wrap callback fills the rows.
	/// </summary>
	eUIType Ui_Type;

	public delegate void SelectCallback(bool isSameHero, HeroInfo hInfo);
	/// <summary>
	/// Invoked with just the HeroInfo from OnSelectedHero; a null callback is skipped.
	/// </summary>
	UIHeroInfo.SelectCallback OnSelectHero;

	/// <summary>
	/// Indexed as [party][slot] and holding hero uids. A slot whose uid is not a key of
	/// AccountInfo.Heroes counts as empty, including the 0 left by Array.Clear. HeroMng uses a
	/// single 1x1 array.
	/// </summary>
	long[][] SelectedHeroUID;
	[HideInInspector]
	public List<GameObject> SelectedLines = new List<GameObject>();
	/// <summary>
	/// Row of SelectedHeroUID read by IsSelectedHero and the ban checks; it stays -1 until OpenUI
	/// (hero mode) or UpdatePartySelected sets it, so those methods need one of them to run first.
	/// </summary>
	int SelectPartyNum = -1;

	/// <summary>
	/// Only created in party mode; it stays null in hero mode, which GetPartyTabState and
	/// UpdateFriendDisabled check for.
	/// </summary>
	UIHeroListMng_Friend uiHeroListFriend = null;

	// cache
	protected GameObject mGo;

	// Inspector Link
	[SerializeField] UIScrollView HeroScroll;
	[SerializeField] UIWrapContent HeroWrap;
	[SerializeField] UIDragScrollView DragBG;
	[SerializeField] ButtonSlider Slider;
	[SerializeField] GameObject BtCloseAllCategory;
	[SerializeField] UIButton BtSlotExpandBt;
	[SerializeField] UILabel LbSlotCount;
	[SerializeField] GameObject SliderMainButton;

	[HideInInspector]
	public UIHeroInfo[] uiHeroItems = new UIHeroInfo[WrapItemMax];

	static readonly string prefab_UIHeroListMng_Base = "UIHeroListMng_Base";

	#region Properties
	[HideInInspector]
	public new GameObject cachedGameObject
	{
		// Resolves gameObject once and keeps it in mGo for later calls.
		get {
			if (mGo == null) {
				mGo = gameObject;
			}
			return mGo;
		}
	}
	#endregion Properties

	#region Category System
	/// <summary>
	/// Refreshed in OpenUI and UpdatePartyDisabled; when true, every hero that is not already
	/// selected is drawn blocked.
	/// </summary>
	bool IsFullParty;
	/// <summary>
	/// Sum of the heroes across all groups from the last UpdateCategoryData; UpdateSlotCount shows
	/// it against the maximum.
	/// </summary>
	int iHeroCount;
	eCategory CurrentCategory;
	List<UIHeroListCategory> ListCategory = new List<UIHeroListCategory>();
	/// <summary>
	/// One entry per category group, reused across rebuilds and resized by AdjustCategoryDatas.
	/// </summary>
	List<HeroCategoryData> HeroDatas = new List<HeroCategoryData>();
	/// <summary>
	/// Flat row list for the scroll view. A Category row uses index00 as the group; a Hero row uses
	/// index00 as the group and index01 as the position in that group's ListHeroes.
	/// </summary>
	List<SCategoryIndexing> DataIndexing = new List<SCategoryIndexing>();
	#endregion Category System

	#region Control
	public void InitUI(eUIType InUi_Type,
		UIHeroInfo.SelectCallback CallbackSelectHero,
		UIHeroInfo_Helper.SelectCallback CallbackSelectHelper,
		IntDelegate CallbackPartyChange = null)
	{
		Ui_Type = InUi_Type;
		OnSelectHero = CallbackSelectHero;

		// Items are built before anything else because InitHeroScroll picks the prefab from
		// Ui_Type.
		InitHeroScroll();

		// Party mode also hosts the friend hero list, which shares this scroll view's dragging.
		if( Ui_Type != eUIType.HeroMng )
		{
			uiHeroListFriend = UIHeroListMng_Friend.GetComponent(transform);
			uiHeroListFriend.InitUI( this, CallbackSelectHelper, CallbackPartyChange);
			uiHeroListFriend.MatchDragScroll( HeroScroll );
		}

		// 카테고리 초기값 세팅
		string key = (Ui_Type == eUIType.HeroMng) ? Utility.PrefKeys.HeroListCategory : Utility.PrefKeys.PartyListCategory;
		// The stored int is cast straight back to eCategory; with no saved value the view starts
		// at All.
		CurrentCategory = PlayerPrefs.HasKey(key) ? (eCategory)PlayerPrefs.GetInt(key) : eCategory.All;
		BtCloseAllCategory.SetActive(CurrentCategory != eCategory.All);
		Slider.ForceClickButton((int)CurrentCategory);
		// The category handler is attached after the forced button click.
		Slider.eventDele = OnChooseCategory;
	}

	/// <summary>
	/// Builds the selection arrays once; later calls return early, so selections survive closing
	/// and reopening.
	/// </summary>
	void InitSelectLists()
	{
		if( SelectedHeroUID != null )
		{
			return;
		}

		if( Ui_Type == eUIType.HeroMng )
		{
			SelectedHeroUID = new long[1][];
			SelectedHeroUID[0] = new long[1];

			CreateCheckMark(1);
		}
		else
		{
			// Example: three parties of five slots give a 3x5 array and five check-mark lines, one
			// per slot index.
			SelectedHeroUID = new long[Singleton<AccountInfo>.instance.PartyManager.GetMaxPartyCount()][];
			for( int i=0;i<SelectedHeroUID.Length;++i )
			{
				SelectedHeroUID[i] = new long[Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount()];
			}

			CreateCheckMark( Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount() );
		}
	}

	public void OpenUI()
	{
		// Runs before the tutorial setup, which clears these arrays and would otherwise touch null
		// rows.
		InitSelectLists();

		cachedGameObject.SetActive(true);

		//튜토리얼 광역폭파
		if (TutorialManager.isTutorial)
		{
			InitTutorialState();
		}


		if( Ui_Type == eUIType.HeroMng )
		{
			// Hero mode always reads row 0, the only row it has.
			SelectPartyNum = 0;

			OpenHeroMng();
		}
		else
		{
			// Read before the forced click below so the rebuilt rows block heroes against the
			// current fill state.
			IsFullParty = Singleton<AccountInfo>.instance.PartyManager.party.IsFullPartySlot();
			uiHeroListFriend.OpenUI();

			//파티 변경 또는 보상으로 영웅이 사라지거나 업데이트가 되었을 수 있기 때문에 카테고리 갱신
			Slider.ForceClickButton((int)CurrentCategory);
		}

	}

	/// <summary>
	/// If the previously selected hero still exists, only the selection callback is fired and the
	/// list is not rebuilt. Otherwise the category data is rebuilt, a default hero is selected and
	/// the list scrolls back to the top.
	/// </summary>
	void OpenHeroMng()
	{
		HeroScroll.cachedGameObject.SetActive(true);
		// The callback is set before any reset so that the rows the wrap fills receive hero data.
		HeroWrap.onInitializeItem = this.OnInitializeHeroData;

		if( Singleton<AccountInfo>.instance.Heroes.ContainsKey( SelectedHeroUID[0][0] ) )
		{
			OnSelectedHero( Singleton<AccountInfo>.instance.Heroes[ SelectedHeroUID[0][0] ] );
		}
		else
		{
			UpdateCategoryData();
			UpdateDefaultSelect();
			ResetHeroList();
		}

		if( UIHeroMngMain.IsVisit ) InitVisitUserUI();
	}

	/// <summary>
	/// Switches between this own-hero list and the friend list. When true, the friend list closes,
	/// the slider and close button are restored, the party callback is installed and block states
	/// are re-evaluated. When false, the slider is folded, its label is set to All, the scroll view
	/// is hidden and the wrap callback is removed so hidden items are not re-bound.
	/// </summary>
	public void AcivePartyMng_Hero(bool bActive)
	{
		if( bActive )
		{
			uiHeroListFriend.CloseUI();

			DragBG.enabled = true;

			SliderMainButton.SetActive(true);
			Slider.UpdateMainLabel();
			BtCloseAllCategory.SetActive(CurrentCategory != eCategory.All);

			HeroScroll.cachedGameObject.SetActive(true);
			HeroWrap.onInitializeItem = this.OnInitializePartyData;

			UpdatePartyDisabled();
		}
		else
		{
			SliderMainButton.SetActive(false);
			Slider.FoldSlider(true);
			Slider.LbMainButton.text = Localization.Get("CategoryAll");
			BtCloseAllCategory.SetActive(false);

			DragBG.enabled = false;

			HeroScroll.cachedGameObject.SetActive(false);
			HeroWrap.onInitializeItem = null;
		}
	}

	void InitVisitUserUI()
	{
		// Builds the top-bar title from the visit packet: the localized visit label, a colon and
		// space, the level/name text, and then the guild title when a guild name exists.
		NetWork_Visit_User net = (NetWork_Visit_User)Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_VISIT_USER );

		// The StringBuilder is shared, so it is emptied before use and again after the string is
		// taken.
		Utility.Game.sharedSB.Length = 0;

		Utility.Game.sharedSB.Append( Localization.Get(LocKeys.Visit) );
		Utility.Game.sharedSB.Append( Utility.Game.stringColon );
		Utility.Game.sharedSB.Append( Utility.Game.stringSpace );
		Utility.Game.sharedSB.Append( Utility.Game.GetLvNameFormat( (int)net.VisitInfo.Level, net.VisitInfo.Nickname ) );

		if( string.IsNullOrEmpty( net.VisitInfo.GuildName ) == false )
		{
			Utility.Game.sharedSB.Append( Utility.Game.stringSpace );
			Utility.Game.sharedSB.AppendFormat( Localization.Get(LocKeys.VisitTitle), net.VisitInfo.GuildName );
		}
		
		MainLobbyController.mc.TopInfo.ActiveReturn(true, Utility.Game.sharedSB.ToString(), true);

		Utility.Game.sharedSB.Length = 0;
	}
	/// <summary>
	/// Puts the list into a fixed tutorial state: the All category label, a folded slider and no
	/// hero selected in any party. In party mode it then spawns tutorial objects pointed at the
	/// scroll views and ally slots.
	/// </summary>
	void InitTutorialState()
	{
		//카테고리 전체보기로 설정
		CurrentCategory = eCategory.All;
		Slider.FoldSlider(true);
		Slider.LbMainButton.text = Localization.Get("CategoryAll");
		BtCloseAllCategory.SetActive(false);

		//파티 전환시 영웅을 전부 해제
		for (int i = 0; i < SelectedHeroUID.Length; i++)
			Array.Clear(SelectedHeroUID[i], 0, SelectedHeroUID[i].Length);

		if (Ui_Type == eUIType.PartyMng)
		{
			//파티3 영웅선택 튜토리얼
			TutorialObject_PartyCountWait partycountwait = TutorialManager.CreateTutorialObject<TutorialObject_PartyCountWait>(cachedGameObject, 50052);
			
			// In guild war or arena cup defence modes, the party-count tutorial is pointed at the
			// friend scroll view. A second, mode-specific tutorial gets this own-hero scroll view.
			// Every other mode points the party-count tutorial at the own-hero scroll view.
			if (SceneController.Mode == eBattleMode.GUILDWAR_DEFENSEPARTY)
			{
				UIPartyMng_Base pmng = (UIPartyMng_Base)MainLobbyController.mc.GetUI(eUI.UI_GUILDWAR_PARTY);
				partycountwait.HeroScroll = uiHeroListFriend.FriendScrollView.gameObject;
				partycountwait.AllySlots = pmng.AllySlots.gameObject;

				TutorialObject_GuildWarParty gparty = TutorialManager.CreateTutorialObject<TutorialObject_GuildWarParty>(cachedGameObject, 50070);
				gparty.HeroScroll = HeroScroll.gameObject;
				gparty.AllySlots = pmng.AllySlots.gameObject;
			}
			else if (SceneController.Mode == eBattleMode.ARENACUP_DEFENSEPARTY)
			{
				UIPartyMng_Base pmng = (UIPartyMng_Base)MainLobbyController.mc.GetUI(eUI.UI_ARENA_CUP_PARTY);
				partycountwait.HeroScroll = uiHeroListFriend.FriendScrollView.gameObject;
				partycountwait.AllySlots = pmng.AllySlots.gameObject;

				TutorialObject_ArenaCupParty gparty = TutorialManager.CreateTutorialObject<TutorialObject_ArenaCupParty>(cachedGameObject, 50072);
				gparty.HeroScroll = HeroScroll.gameObject;
				gparty.AllySlots = pmng.AllySlots.gameObject;
			}
			else
			{

				UIPartyMng_Base pmng = (UIPartyMng_Base)MainLobbyController.mc.GetUI(eUI.UI_PARTY);
				partycountwait.HeroScroll = HeroScroll.gameObject;
				partycountwait.AllySlots = pmng.AllySlots.gameObject;
			}


			//영웅 선택 가이드
			TutorialManager.CreateTutorialObject<TutorialObject_PartyJoin>(HeroWrap.cachedGameObject, 50086);

		}
	}

	/// <summary>
	/// Clears the visit packet's info and the IsVisit flag on teardown so the next hero screen does
	/// not open in visit mode.
	/// </summary>
	void OnDestroy()
	{
		if( UIHeroMngMain.IsVisit )
		{
			NetWork_Visit_User net = (NetWork_Visit_User)Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_VISIT_USER );
			net.VisitInfo = null;

			UIHeroMngMain.IsVisit = false;
		}
	}

	/// <summary>
	/// Only hides the object; pooled items, category data and selections stay for the next OpenUI.
	/// </summary>
	public void CloseUI(bool bDontDestroy)
	{
		cachedGameObject.SetActive(false);
	}

	/// <summary>
	/// Instantiates one item per pooled slot under the wrap, named by a three-digit index (slot 7
	/// becomes UIHeroInfo_007). Each item's transform is reset so the wrap controls its placement,
	/// and its click is routed to OnSelectedHero.
	/// </summary>
	void InitHeroScroll()
	{
		Transform parent = HeroWrap.transform;
		Utility.Game.sharedSB.Length = 0;

		UnityEngine.Object prefab = (Ui_Type == eUIType.HeroMng) ? UIHeroInfo.GetPrefab_UIHeroInfo_Mng() : UIHeroInfo.GetPrefab_UIHeroInfo_Party();
		for( int i=0;i<uiHeroItems.Length;++i )
		{
			GameObject goObj = Instantiate( prefab ) as GameObject;

			Utility.Game.sharedSB.AppendFormat( "UIHeroInfo_{0:D3}", i );
			goObj.name = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;

			Transform ts = goObj.transform;
			ts.parent = parent;
			ts.localPosition = Vector3.zero;
			ts.localRotation = Quaternion.identity;
			ts.localScale = Vector3.one;

			uiHeroItems[i] = goObj.GetComponent< UIHeroInfo >();
			uiHeroItems[i].OnSelectedHero = this.OnSelectedHero;
			uiHeroItems[i].bClickVoice = true;
		}
	}

	void UpdateWrap()
	{
		// Hero mode allows one position past the last row for the slot-expand button, while party
		// mode stops at the last row. Example: 30 rows give maxIndex 30 in hero mode and 29 in
		// party mode.
		HeroWrap.maxIndex = (Ui_Type == eUIType.HeroMng) ? DataIndexing.Count : DataIndexing.Count - 1;

		if (HeroWrap.cachedGameObject.activeSelf == false)
			HeroWrap.cachedGameObject.SetActive(true);
	}

	/// <summary>
	/// Hides the expand button, the category headers and the check marks before re-filling; the
	/// wrap callbacks re-show only the ones that land on visible positions. Unlike UpdateHeroList,
	/// this version also scrolls back to the top.
	/// </summary>
	void ResetHeroList()
	{
		// 아이템 슬롯 확장
		BtSlotExpandBt.cachedGameObject.SetActive(false);

		// 카테고리 UI 제거
		SetActiveCategoryUI(false);

		// 체크마크 제거
		ClearCheckMark();

		UpdateWrap();
		HeroWrap.ResetChildPositions();

		HeroScroll.ResetPosition();
		// The existing comment covers the spring; DisableSpring is called after ResetPosition so
		// the spring cannot move the list afterwards.
		HeroScroll.DisableSpring(); // 위치리셋시 튕겨서 위치가 바뀌는걸 방지
	}

	/// <summary>
	/// Same hiding as ResetHeroList, but rows are re-bound in place and the scroll position is
	/// kept, with bounds recalculated and the view clamped back inside them.
	/// </summary>
	void UpdateHeroList()
	{
		// 아이템 슬롯 확장
		BtSlotExpandBt.cachedGameObject.SetActive(false);

		// 카테고리 UI 제거
		SetActiveCategoryUI(false);

		// 체크마크 제거
		ClearCheckMark();

		// 영웅 데이터 갱신
		UpdateWrap();
		HeroWrap.UpdateDatas();

		// 스크롤 조정
		HeroScroll.InvalidateBounds();
		HeroScroll.RestrictWithinBounds(false, true, false);
	}

	/// <summary>
	/// Hero-mode wrap callback: go is the pooled item at wrapIndex and realIndex is the row it now
	/// shows. A header row moves its category widget to the item's position in panel space, hides
	/// the item and nulls its hInfo so the mark routines skip it. A hero row binds the hero and
	/// marks it if it is the selected one.
	/// </summary>
	void OnInitializeHeroData(GameObject go, int wrapIndex, int realIndex)
	{
		if (realIndex < 0)
			return;

		if( DataIndexing.Count > realIndex )
		{
			if( DataIndexing[realIndex].type == SCategoryIndexing.eType.Category )
			{
				ListCategory[ DataIndexing[realIndex].index00 ].cachedGameObject.SetActive(true);
				Vector3 localPos = HeroScroll.panel.cachedTransform.InverseTransformPoint(go.transform.position);
				ListCategory[ DataIndexing[realIndex].index00 ].cachedTransform.localPosition = localPos;
				go.SetActive(false);
				uiHeroItems[wrapIndex].hInfo = null;
			}
			else
			{
				HeroInfo hInfo = HeroDatas[ DataIndexing[realIndex].index00 ].ListHeroes[ DataIndexing[realIndex].index01 ];

				go.SetActive(true);
				uiHeroItems[wrapIndex].SetData(hInfo, false, false);

				if (hInfo.uid == SelectedHeroUID[0][0])
				{
					uiHeroItems[wrapIndex].SetCheckMark(SelectedLines[0]);
				}
			}
		}
		else
		{
			// Positions past the data are hidden and unbound, so stale heroes cannot match a uid
			// later.
			uiHeroItems[wrapIndex].hInfo = null;
			if( uiHeroItems[wrapIndex].cachedGameObject.activeSelf ) uiHeroItems[wrapIndex].cachedGameObject.SetActive(false);
		}


		//슬롯확장버튼은 항상 맨 아래에 위치
		if(  Ui_Type == eUIType.HeroMng && !UIHeroMngMain.IsVisit && realIndex == DataIndexing.Count )
		{
			if (BtSlotExpandBt.cachedGameObject.activeSelf == false)
				BtSlotExpandBt.cachedGameObject.SetActive(true);

			Vector3 localPos = HeroScroll.panel.cachedTransform.InverseTransformPoint(go.transform.position);
			BtSlotExpandBt.transform.localPosition = localPos;
		}
	}

	/// <summary>
	/// Party-mode wrap callback. Header and out-of-range rows are handled as in hero mode, and hero
	/// rows also get a check mark, a party number, a block flag and a ban mark computed from every
	/// party's slots.
	/// </summary>
	void OnInitializePartyData(GameObject go, int wrapIndex, int realIndex)
	{
		if( realIndex < 0 )
			return;

		if( realIndex < DataIndexing.Count )
		{
			//카테고리
			if( DataIndexing[realIndex].type == SCategoryIndexing.eType.Category )
			{
				ListCategory[ DataIndexing[realIndex].index00 ].cachedGameObject.SetActive(true);
				Vector3 localPos = HeroScroll.panel.cachedTransform.InverseTransformPoint(go.transform.position);
				ListCategory[ DataIndexing[realIndex].index00 ].cachedTransform.localPosition = localPos;
				go.SetActive(false);
				uiHeroItems[ wrapIndex ].hInfo = null;
			}
			else //영웅데이타
			{
				HeroInfo hInfo = HeroDatas[ DataIndexing[realIndex].index00 ].ListHeroes[ DataIndexing[realIndex].index01 ];

				go.SetActive(true);
				uiHeroItems[ wrapIndex ].SetData(hInfo, true, true);

				ResCreature rCreature = Singleton<ResourceManager>.instance.GetResCreature( hInfo.heroIndex );

				int iPartyNum = -1;
				bool isSameGroup = false;
				bool isSelected = false;

				// The inner loop condition stops scanning a party once any flag is set, and later
				// parties are skipped the same way.
				for( int i = 0 ; i < SelectedHeroUID.Length; ++i )
				{
					for( int a = 0 ; a < SelectedHeroUID[i].Length && isSelected == false && isSameGroup == false && iPartyNum == -1 ; ++a )
					{
						if( Singleton<AccountInfo>.instance.Heroes.ContainsKey( SelectedHeroUID[i][a] ) == false )
							continue;

						// A match in the current party means the hero is selected, and it takes
						// the check mark of the slot it sits in.
						if( SelectedHeroUID[i][a] == hInfo.uid && i == Singleton<AccountInfo>.instance.PartyManager.iCurPartyNumber )
						{
							//선택된 영웅 또는 하이라이트 또는 블락
							uiHeroItems[ wrapIndex ].SetCheckMark(SelectedLines[a]);
							isSelected = true;
							break;
						}
						else if ( Singleton<AccountInfo>.instance.PartyManager.CheckSameHeroPartyByMode(SceneController.Mode) == false )
						{
							//다른 파티
							if( SelectedHeroUID[i][a] == hInfo.uid )
							{
								iPartyNum = i;
								break;
							}
							else
							{
								//같은 그룹
								ResCreature rMyCreature = Singleton<ResourceManager>.instance.GetResCreature( Singleton<AccountInfo>.instance.Heroes[ SelectedHeroUID[i][a] ].index );
								if( rMyCreature.GroupID == rCreature.GroupID )
								{
									isSameGroup = true;
									break;
								}
							}
						}
						else
						{
							// In the other case only the current party's slot a is compared by
							// GroupID, and the hero itself is excluded by uid.
							int curPartyNum = Singleton<AccountInfo>.instance.PartyManager.iCurPartyNumber;
							if( Singleton<AccountInfo>.instance.Heroes.ContainsKey( SelectedHeroUID[curPartyNum][a] ) )
							{
								ResCreature rMyCreature = Singleton<ResourceManager>.instance.GetResCreature( Singleton<AccountInfo>.instance.Heroes[ SelectedHeroUID[curPartyNum][a] ].index );
								if( rMyCreature.GroupID == rCreature.GroupID && Singleton<AccountInfo>.instance.Heroes[ SelectedHeroUID[curPartyNum][a] ].uid != hInfo.uid )
								{
									isSameGroup = true;
									break;
								}
							}
						}
					}
				}

				//Check Same Group In Friend Hero ( Guild War / Arena Cup )
				if( !isSameGroup && CheckSameGroupHeroByMode() && isSameGroup_FriendHero(rCreature) ) { isSameGroup = true; }

				if( isSelected == false )
				{
					//선택 리셋
					uiHeroItems[ wrapIndex ].ClearCheckMark();
				}

				uiHeroItems[ wrapIndex ].SetPartyNum(iPartyNum);
				// A selected hero is never blocked; any other hero is blocked by a full party, a
				// group clash or membership in another party.
				uiHeroItems[ wrapIndex ].SetBlock( isSelected == false && (IsFullParty || isSameGroup || iPartyNum != -1) );
				uiHeroItems[ wrapIndex ].SetBanHero( Singleton<AccountInfo>.instance.EnemyParty.IsBannedMyHero( hInfo.heroIndex, hInfo.grade ) );
			}
		}
		else
		{
			uiHeroItems[ wrapIndex ].hInfo = null;
			uiHeroItems[ wrapIndex ].cachedGameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Checks only the row SelectPartyNum points at.
	/// </summary>
	public bool IsSelectedHero(long uid)
	{
		for( int i=0;i<SelectedHeroUID[SelectPartyNum].Length;++i )
		{
			if( SelectedHeroUID[SelectPartyNum][i] == uid )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns true if any filled slot of the current row holds a hero that the enemy party's ban
	/// list rejects; empty slots are skipped.
	/// </summary>
	public bool CheckHasBanHero_Enemy()
	{
		for( int i=0;i<SelectedHeroUID[SelectPartyNum].Length;++i )
		{
			if( Singleton<AccountInfo>.instance.Heroes.ContainsKey( SelectedHeroUID[SelectPartyNum][i] ) == false )
				continue;

			HeroInfo hInfo = Singleton<AccountInfo>.instance.Heroes[ SelectedHeroUID[SelectPartyNum][i] ];

			// 아레나 Cup(전후반에 밴 둘다 체크), 길드전 밴().
			if( Singleton<AccountInfo>.instance.EnemyParty.IsBannedMyHero( hInfo.heroIndex, hInfo.grade ) )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Same scan as CheckHasBanHero_Enemy, but against the ban list of the player's own current
	/// party.
	/// </summary>
	public bool CheckHasBanHero_Defence()
	{
		for( int i=0;i<SelectedHeroUID[SelectPartyNum].Length;++i )
		{
			if( Singleton<AccountInfo>.instance.Heroes.ContainsKey( SelectedHeroUID[SelectPartyNum][i] ) == false )
				continue;

			HeroInfo hInfo = Singleton<AccountInfo>.instance.Heroes[ SelectedHeroUID[SelectPartyNum][i] ];

			// 방어전 (전후반에 밴 둘다 체크), 길드전 밴, 던전 밴(둘다 체크), 레이드 밴(보류).
			if( Singleton<AccountInfo>.instance.PartyManager.party.IsBannedMyHero( hInfo.heroIndex, hInfo.grade ) )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Hero mode only. If the stored uid still exists, it is zeroed and then passed through the
	/// selection callback. Otherwise the first hero of the first non-empty group is selected and
	/// its voice is played.
	/// </summary>
	void UpdateDefaultSelect()
	{
		if( Ui_Type != eUIType.HeroMng )
			return;

		if( Singleton<AccountInfo>.instance.Heroes.ContainsKey(SelectedHeroUID[0][0]) )
		{
			HeroInfo hInfo = Singleton<AccountInfo>.instance.Heroes[ SelectedHeroUID[0][0] ];
			SelectedHeroUID[0][0] = 0;
			OnSelectedHero(hInfo);
		}
		else
		{
			HeroInfo hInfo = null;

			for (int i = 0; i < HeroDatas.Count; i++)
			{
				// The break takes element 0 at once, so each group contributes at most its first
				// hero.
				for (int r = 0; r < HeroDatas[i].ListHeroes.Count; r++)
				{
					hInfo = HeroDatas[i].ListHeroes[r];
					break;
				}

				if (hInfo != null)
					break;
			}

			OnSelectedHero(hInfo);

			Utility.Game.PlayHeroMainSound(hInfo.heroIndex);
		}
	}

	/// <summary>
	/// Only stores the uid; UpdateSelectMark must run for the mark to move.
	/// </summary>
	public void SetSelectHero(HeroInfo hInfo)
	{
		if (Ui_Type != eUIType.HeroMng)
			return;

		SelectedHeroUID[0][0] = hInfo.uid;
	}

	/// <summary>
	/// Moves check mark 0 onto the visible item holding the selected uid. Inactive or unbound items
	/// are skipped because pooled items can keep old data.
	/// </summary>
	public void UpdateSelectMark()
	{
		if( Ui_Type != eUIType.HeroMng )
			return;

		ClearCheckMark();

		for (int i = 0; i < uiHeroItems.Length; i++)
		{
			if (uiHeroItems[i].hInfo == null || uiHeroItems[i].cachedGameObject.activeSelf == false)
				continue;

			if (SelectedHeroUID[0][0] == uiHeroItems[i].hInfo.uid)
			{
				uiHeroItems[i].SetCheckMark(SelectedLines[0]);
				break;
			}
		}
	}

	public void ClearCheckMark()
	{
		for (int i = 0; i < uiHeroItems.Length; ++i)
		{
			uiHeroItems[i].ClearCheckMark();
		}
	}

	void OnSelectedHero(HeroInfo hInfo)
	{
		if (OnSelectHero != null)
		{
			OnSelectHero(hInfo);
		}
	}
	#endregion Control

	#region Check Mark
	/// <summary>
	/// Creates only the lines still missing and never removes any. Example: Count 5 with 1 existing
	/// line creates 4. Each line is sized 108x108 and stays hidden until SetCheckMark uses it.
	/// </summary>
	void CreateCheckMark(int Count = 1)
	{
		Transform parent = transform;
		UnityEngine.Object prefab = UIHeroMngMain.GetPrefab_SelectedLine();

		int createCount = Mathf.Max( 0, Count - SelectedLines.Count );
		for( int i=0;i<createCount;++i )
		{
			GameObject goLine = Instantiate( prefab, Vector3.zero, Quaternion.identity ) as GameObject;

			UISprite sp = goLine.GetComponent<UISprite>();
			sp.width = 108;
			sp.height = 108;

			goLine.transform.parent = parent;
			goLine.SetActive(false);

			SelectedLines.Add(goLine);
		}
	}
	#endregion Check Mark

	#region Common Select Functions
	public UIHeroListMng_Friend.eHeroListSetting GetPartyTabState()
	{
		// Hero mode has no friend list, so None is returned.
		if( uiHeroListFriend == null ) return UIHeroListMng_Friend.eHeroListSetting.None;

		return uiHeroListFriend.OldSelectedTab;
	}

	/// <summary>
	/// Re-applies the party blocking rules to the items that are currently bound, without
	/// re-running the wrap. It returns early while the scroll view is hidden behind the friend tab,
	/// and skips items whose creature resource is missing. Ban marks are not touched here.
	/// </summary>
	public void UpdatePartyDisabled()
	{
		if( HeroScroll.cachedGameObject.activeSelf == false )
			return;

		// 체크상태 리셋
		ClearCheckMark();

		IsFullParty = Singleton<AccountInfo>.instance.PartyManager.party.IsFullPartySlot();
		bool bCheckSameGroupHeroByMode = CheckSameGroupHeroByMode();
		// 현재 아이템들 슬롯 갱신.
		for (int i = 0; i < uiHeroItems.Length; ++i)
		{
			if (uiHeroItems[i].hInfo == null)
				continue;

			ResCreature rCreature = Singleton<ResourceManager>.instance.GetResCreature(uiHeroItems[i].hInfo.index);
			if (rCreature == null)
				continue;

			int iPartyNum = -1;
			bool isSameGroup = false;
			bool isSelected = false;

			// 중첩 while문 대신에 이니셜라이저를 사용하여 조건식에서 빠져나가도록 bool값 체크.
			for (int p = 0; p < SelectedHeroUID.Length; ++p)
			{
				for (int s = 0; s < SelectedHeroUID[p].Length && isSelected == false && isSameGroup == false && iPartyNum == -1; ++s)
				{
					if (Singleton<AccountInfo>.instance.Heroes.ContainsKey(SelectedHeroUID[p][s]) == false)
						continue;

					if (SelectedHeroUID[p][s] == uiHeroItems[i].hInfo.uid && p == Singleton<AccountInfo>.instance.PartyManager.iCurPartyNumber)
					{
						//선택된 영웅 또는 하이라이트 또는 블락
						uiHeroItems[i].SetCheckMark(SelectedLines[s]);
						isSelected = true;
						break;
					}
					else if (Singleton<AccountInfo>.instance.PartyManager.CheckSameHeroPartyByMode(SceneController.Mode) == false)
					{
						//다른 파티
						if (SelectedHeroUID[p][s] == uiHeroItems[i].hInfo.uid)
						{
							iPartyNum = p;
							break;
						}
						else
						{
							//같은 그룹
							ResCreature rMyCreature = Singleton<ResourceManager>.instance.GetResCreature(Singleton<AccountInfo>.instance.Heroes[SelectedHeroUID[p][s]].index);
							if (rMyCreature.GroupID == rCreature.GroupID)
							{
								isSameGroup = true;
								break;
							}
						}
					}
					else
					{
						int curPartyNum = Singleton<AccountInfo>.instance.PartyManager.iCurPartyNumber;
						if (Singleton<AccountInfo>.instance.Heroes.ContainsKey(SelectedHeroUID[curPartyNum][s]))
						{
							ResCreature rMyCreature = Singleton<ResourceManager>.instance.GetResCreature(Singleton<AccountInfo>.instance.Heroes[SelectedHeroUID[curPartyNum][s]].index);
							if (rMyCreature.GroupID == rCreature.GroupID && Singleton<AccountInfo>.instance.Heroes[SelectedHeroUID[curPartyNum][s]].uid != uiHeroItems[i].hInfo.uid)
							{
								isSameGroup = true;
								break;
							}
						}
					}
				}
			}

			//Check Same Group In Friend Hero ( Guild War / Arena Cup )
			if( !isSameGroup && bCheckSameGroupHeroByMode && isSameGroup_FriendHero(rCreature) ) { isSameGroup = true; }
			
			
			uiHeroItems[i].SetPartyNum(iPartyNum);
			uiHeroItems[i].SetBlock( isSelected == false && (IsFullParty || isSameGroup || iPartyNum != -1) );
		}
	}

	bool CheckSameGroupHeroByMode()
	{
		// True only for the guild war and arena cup defence party modes, where friend heroes also
		// count for group clashes.
		return SceneController.Mode == eBattleMode.GUILDWAR_DEFENSEPARTY || SceneController.Mode == eBattleMode.ARENACUP_DEFENSEPARTY;
	}

	/// <summary>
	/// Reloads the selection rows from PartyManager. While SelectPartyNum is still -1 every party
	/// is reloaded; after that only the current party is. Each row is cleared, and then only
	/// positive slot uids are copied back, so empty slots stay 0.
	/// </summary>
	public void UpdatePartySelected()
	{
		// 전체 슬롯 갱신.
		if( Ui_Type == eUIType.PartyMng )
		{
			// 이전 파티가 메인이 아니고, 빈파티 슬롯이라면? 이전 파티는 지우고.
			for( int i = 0 ; i < Singleton<AccountInfo>.instance.PartyManager.GetMaxPartyCount() ; ++i )
			{
				if(i != Singleton<AccountInfo>.instance.PartyManager.iCurPartyNumber && SelectPartyNum != -1)
					continue;

				Array.Clear( SelectedHeroUID[i], 0, SelectedHeroUID[i].Length );

				//2016-03-25 GuildWarParty 의 slot count는 4인데, longslot의 slot count는 6이기 때문에 out of range 에러 발생. party count 기준으로 체크해서 해결.
				PartyInfo info = Singleton<AccountInfo>.instance.PartyManager.GetParty( i );
				for( int s = 0; s < info.GetSlotCount(); s++ )
				{
					long partyslotuid = info.GetPartySlotUID( s, true );   //원격 파티도 찍을 수 있게 한다.
					if( partyslotuid > 0 ) SelectedHeroUID[ i ][ s ] = partyslotuid;
				}
			}
		}

		// 파티 넘버 갱신.
		SelectPartyNum = Singleton<AccountInfo>.instance.PartyManager.iCurPartyNumber;
	}

	public void UpdateFriendDisabled()
	{
		if (uiHeroListFriend == null) return;
		uiHeroListFriend.UpdateFriendDisabled();
	}

	/// <summary>
	/// True if any filled slot in any party, including the current one, holds a hero whose GroupID
	/// matches the given hero index.
	/// </summary>
	public bool isSameGroup_MyHero(int target_heroindex)
	{
		ResCreature rCreature = Singleton<ResourceManager>.instance.GetResCreature( target_heroindex );

		for( int i = 0 ; i < SelectedHeroUID.Length ; ++i )
		{
			for( int a = 0 ; a < SelectedHeroUID[i].Length ; ++a )
			{
				if( Singleton<AccountInfo>.instance.Heroes.ContainsKey( SelectedHeroUID[i][a] ) == false )
					continue;

				ResCreature rMyCreature = Singleton<ResourceManager>.instance.GetResCreature( Singleton<AccountInfo>.instance.Heroes[ SelectedHeroUID[i][a] ].index );
				if( rMyCreature.GroupID == rCreature.GroupID )
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Compares the hero's GroupID against each friend hero in the current party.
	/// </summary>
	bool isSameGroup_FriendHero(ResCreature target_hero)
	{
		for( int i = 0 ; i < Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Count ; ++i )
		{
			ResCreature rFriend = Singleton<ResourceManager>.instance.GetResCreature(Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[i].heroIndex);
			if (rFriend.GroupID == target_hero.GroupID) return true;
		}
		return false;
	}
	#endregion Common Select Functions

	#region Inven Expand
	public void OnClick_ExpandSlot()
	{
		// Once the expand count reaches the table maximum, only a notice is shown.
		if (Singleton<AccountInfo>.instance.account.HeroExpandCount >= Singleton<ResourceManager>.instance.GetHeroInvenExpand().iMaxCount)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.Msg_MaxHeroInventory));
			return;
		}

		Popup_HeroInvenExpand.instance.OpenUI(this.PopupResult_InvenExpand);
	}

	void PopupResult_InvenExpand(int iSelectConsume)
	{
		// None means the popup was cancelled.
		eConsumeType type = (eConsumeType)iSelectConsume;

		if (type == eConsumeType.None)
			return;

		int iExpandCount = Singleton<AccountInfo>.instance.account.HeroExpandCount;
		// The current expand count indexes the cost tables, so a count of 2 reads the third entry.
		// Gold is the default cost and crystal replaces it.
		int iConsumeCount = Singleton<ResourceManager>.instance.GetHeroInvenExpand().iSlotExpand_Gold[iExpandCount];

		if (type == eConsumeType.Crystal)
			iConsumeCount = Singleton<ResourceManager>.instance.GetHeroInvenExpand().iSlotExpand_Crystal[iExpandCount];

		// Nothing is sent when the price check fails.
		if (Singleton<AccountInfo>.instance.CheckEnoughPrice(type, iConsumeCount, false) == false)
			return;

		NetWork_Hero_Inventory_Expand Net = (NetWork_Hero_Inventory_Expand)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_INVENTORY_EXPAND, NetAck_SlotExpand);
		Net.Send(type);
	}

	void NetAck_SlotExpand(ErrorCode Code)
	{
		// The label is refreshed only when the server reports no error.
		if (Code != ErrorCode.None)
			return;

		UpdateSlotCount();
	}

	void UpdateSlotCount()
	{
		// The count label is kept only for the player's own hero-mode list.
		if ( UIHeroMngMain.IsVisit ||
			Ui_Type != eUIType.HeroMng )
			return;

		// 슬롯정보 업데이트.
		LbSlotCount.text = Utility.Game.GetCurSlashMaxFormat(iHeroCount, Singleton<AccountInfo>.instance.account.MaxHeroNum);
	}
	#endregion Inven Expand

	#region Organize Category
	void OnChooseCategory(int i)
	{
		// Saved open bits belong to the old grouping, so they are reset when the category really
		// changes.
		if( CurrentCategory != (eCategory)i )
			PlayerPrefs.SetInt( (Ui_Type == eUIType.HeroMng) ? Utility.PrefKeys.HeroCategoryState : Utility.PrefKeys.PartyCategoryState, 0 );

		CurrentCategory = (eCategory)i;
		UpdateCategoryData();
		ResetHeroList();
		BtCloseAllCategory.SetActive( CurrentCategory != eCategory.All && CurrentCategory != eCategory.All_Ascending );
	}

	/// <summary>
	/// With recreate_data, the heroes are regathered without resizing HeroDatas or saving the
	/// category. In both cases the list is re-bound in place without scrolling to the top.
	/// </summary>
	public void ResetHeroCategoryData(bool recreate_data)
	{
		if (recreate_data)
		{
			UpdateCategoryData(false);

			ClearCheckMark();
		}
		UpdateHeroList();
	}

	/// <summary>
	/// Regroups the heroes for the current category and sorts each group by grade, reversed for
	/// All_Ascending. The steps then run in order: load open flags, build rows, ensure headers and
	/// bind them. Indexing needs the open flags because only open groups contribute hero rows.
	/// </summary>
	void UpdateCategoryData(bool ChangedCategory = true)
	{
		//카테고리별 데이타 정렬
		Dictionary<int, List<HeroInfo>> dicListHeroes = GetHeroDataByCategory();
		//HeroDatas 정보 리셋
		if (ChangedCategory)
		{
			PlayerPrefs.SetInt( (Ui_Type == eUIType.HeroMng) ? Utility.PrefKeys.HeroListCategory : Utility.PrefKeys.PartyListCategory, (int)CurrentCategory );

			AdjustCategoryDatas(dicListHeroes.Count);
		}

		iHeroCount = 0;
		int i = 0;

		foreach (KeyValuePair<int, List<HeroInfo>> data in dicListHeroes)
		{			
			HeroDatas[i].enum_index = data.Key;
			HeroDatas[i].ListHeroes = data.Value;
			HeroDatas[i].ListHeroes.Sort(HeroInfo.CompareGradeFunc);
			if( CurrentCategory == eCategory.All_Ascending ) HeroDatas[i].ListHeroes.Reverse();

			iHeroCount += HeroDatas[i].ListHeroes.Count;

			i++;
		}

		//열려있는 카테고리 정보 로드
		UpdateCategoryOpenState();
		//인덱싱 정보 갱신
		UpdateCategoryIndexing();
		//카테고리 UI 생성/제거
		AdjustCategoryUI(HeroDatas.Count);
		// 카테고리 데이터 갱신
		UpdateDataCategoryUI();

		//슬롯수 갱신 - 2016-06-09(목) - 슬롯을 확장해도 ResetHeroCategoryData가 호출되므로 아이템 갯수가 표시가 갱신되지않았음
		UpdateSlotCount();
	}

	/// <summary>
	/// All and All_Ascending share one grouping; the ascending order is applied later by reversing
	/// each group. The flag tells each builder whether this is party mode.
	/// </summary>
	Dictionary<int, List<HeroInfo>> GetHeroDataByCategory()
	{
		Dictionary<int, List<HeroInfo>> dicListHeroes = null;
		switch (CurrentCategory)
		{
			case eCategory.All:
			case eCategory.All_Ascending: dicListHeroes = HeroCategoryData.GetHeroCateroy_All(Ui_Type == eUIType.PartyMng); break;
			case eCategory.Grade_Descending: dicListHeroes = HeroCategoryData.GetHeroCateroy_Grade(Ui_Type == eUIType.PartyMng, true); break;
			case eCategory.Grade_Ascending: dicListHeroes = HeroCategoryData.GetHeroCateroy_Grade(Ui_Type == eUIType.PartyMng, false); break;
			case eCategory.Race: dicListHeroes = HeroCategoryData.GetHeroCateroy_Race(Ui_Type == eUIType.PartyMng); break;
			case eCategory.Roll: dicListHeroes = HeroCategoryData.GetHeroCateroy_Roll(Ui_Type == eUIType.PartyMng); break;
			case eCategory.Constellation: dicListHeroes = HeroCategoryData.GetHeroCateroy_Constellation(Ui_Type == eUIType.PartyMng); break;
		}
		return dicListHeroes;
	}

	/// <summary>
	/// Resizes HeroDatas to Count and empties every entry. Example: 5 entries and Count 3 removes
	/// the first 2 and clears 3; Count 7 clears 5 and appends 2.
	/// </summary>
	void AdjustCategoryDatas(int Count)
	{
		// 갯수없으면 데이타 삭제하고 나간다.
		if (Count <= 0)
		{
			HeroDatas.Clear();
			return;
		}

		// 데이타 갯수 조정
		int gap_count = Count - HeroDatas.Count;
		if (gap_count < 0) HeroDatas.RemoveRange(0, Math.Abs(gap_count));

		// 모든 데이타 리스트 정리.
		for (int i = 0; i < HeroDatas.Count; ++i)
		{
			HeroDatas[i].Clear();
		}

		// 데이타 생성해서 넣는다.
		if (gap_count > 0)
		{
			for (int i = 0; i < gap_count; ++i)
			{
				HeroCategoryData data = new HeroCategoryData();
				HeroDatas.Add(data);
			}
		}
	}

	/// <summary>
	/// Only adds headers when there are more groups than headers, and never destroys any. New
	/// headers start hidden, and unused ones stay hidden because only header rows activate them.
	/// </summary>
	void AdjustCategoryUI(int Count)
	{
		Transform parent = HeroScroll.transform;

		int create_Count = Count - ListCategory.Count;
		for (int i = 0; i < Mathf.Max(0, create_Count); ++i)
		{
			UIHeroListCategory obj = UIHeroListCategory.GetComponent(parent);
			obj.cachedGameObject.SetActive(false);
			ListCategory.Add(obj);
		}
	}

	void UpdateDataCategoryUI()
	{
		for (int i = 0; i < HeroDatas.Count; ++i)
		{
			// Header i is bound to group i, and clicks come back to OnSelectCategoryItem.
			ListCategory[i].SetData(CurrentCategory, HeroDatas[i], OnSelectCategoryItem);
		}
	}

	void SetActiveCategoryUI(bool isActive)
	{
		for (int i = 0; i < ListCategory.Count; ++i)
		{
			ListCategory[i].cachedGameObject.SetActive(isActive);
		}
	}

	/// <summary>
	/// Toggles a group and splices its hero rows into DataIndexing right after its header, shifting
	/// the stored indexing of every later group. Example: group A at 0 with 3 heroes and group B at
	/// 1; opening A inserts rows 1 to 3 and moves B to 4. Empty groups only flip the flag.
	/// </summary>
	void OnSelectCategoryItem(HeroCategoryData data)
	{
		if (data == null || data.real_index < 0)
			return;

		data.isOpen = !data.isOpen;

		if (data.ListHeroes.Count > 0)
		{
			if (data.isOpen)
			{
				SCategoryIndexing[] new_Idx = new SCategoryIndexing[data.ListHeroes.Count];
				for (int i = 0; i < new_Idx.Length; ++i)
				{
					new_Idx[i] = new SCategoryIndexing(SCategoryIndexing.eType.Hero, data.real_index, i);
				}
				DataIndexing.InsertRange(data.indexing + 1, new_Idx);

				for (int i = 0; i < HeroDatas.Count; ++i)
				{
					if (data.indexing < HeroDatas[i].indexing)
						HeroDatas[i].indexing += new_Idx.Length;
				}
			}
			else
			{
				DataIndexing.RemoveRange(data.indexing + 1, data.ListHeroes.Count);

				for (int i = 0; i < HeroDatas.Count; ++i)
				{
					if (data.indexing < HeroDatas[i].indexing)
						HeroDatas[i].indexing -= data.ListHeroes.Count;
				}
			}
		}

		RecordCategoryOpenState();
		UpdateHeroList();
	}

	/// <summary>
	/// Rebuilds the row list from scratch. Each group records its own index and the row where it
	/// starts. Category views add a header row first. Example: Race groups of 2 (open) and 4
	/// (closed) give four rows, and the groups start at 0 and 3.
	/// </summary>
	void UpdateCategoryIndexing()
	{
		DataIndexing.Clear();

		for (int i = 0; i < HeroDatas.Count; ++i)
		{
			HeroDatas[i].real_index = i;

			HeroDatas[i].indexing = DataIndexing.Count;

			// All views have no header rows, and UpdateCategoryOpenState keeps their groups open.
			if (CurrentCategory != eCategory.All && CurrentCategory != eCategory.All_Ascending)
				DataIndexing.Add(new SCategoryIndexing(SCategoryIndexing.eType.Category, i, 0));

			if (HeroDatas[i].isOpen && HeroDatas[i].ListHeroes != null)
			{
				for (int r = 0; r < HeroDatas[i].ListHeroes.Count; r++)
				{
					DataIndexing.Add(new SCategoryIndexing(SCategoryIndexing.eType.Hero, i, r));
				}
			}
		}
	}

	public void CloseAllCategory()
	{
		// The All views have no headers to close.
		if (CurrentCategory == eCategory.All || CurrentCategory == eCategory.All_Ascending)
			return;

		bool bClose = false;

		for (int i = 0; i < HeroDatas.Count; ++i)
		{
			if (HeroDatas[i].isOpen)
			{
				HeroDatas[i].isOpen = false;
				bClose = true;
			}
		}

		// Nothing is rebuilt or saved if every group was already closed.
		if (bClose)
		{
			UpdateCategoryIndexing();
			ResetHeroList();
			UpdateDataCategoryUI();
			RecordCategoryOpenState();
		}
	}

	void RecordCategoryOpenState()
	{
		// Bit i stands for group i, so groups 0 and 2 open give 5. The i & 31 mask makes group 32
		// share bit 0.
		int categoryOpenState = 0;
		for (int i = 0; i < HeroDatas.Count; ++i)
		{
			if (HeroDatas[i].isOpen)
				categoryOpenState |= (1 << (i & 31));
		}

		PlayerPrefs.SetInt((Ui_Type == eUIType.HeroMng) ? Utility.PrefKeys.HeroCategoryState : Utility.PrefKeys.PartyCategoryState, categoryOpenState);
	}

	void UpdateCategoryOpenState()
	{
		string prefsKey = (Ui_Type == eUIType.HeroMng) ? Utility.PrefKeys.HeroCategoryState : Utility.PrefKeys.PartyCategoryState;
		int categoryOpenState = PlayerPrefs.HasKey(prefsKey) ? PlayerPrefs.GetInt(prefsKey) : 0;
		for (int i = 0; i < HeroDatas.Count; ++i)
		{
			// C# masks an int shift count to five bits, so 1 << 32 equals 1, which matches the
			// mask used when recording.
			int idxOffset = 1 << i;
			HeroDatas[i].isOpen = (CurrentCategory == eCategory.All || CurrentCategory == eCategory.All_Ascending) || ((categoryOpenState & idxOffset) == idxOffset);
		}
	}
	#endregion Organize Category

	//______________________________________________________________________________

	public static UIHeroListMng_Base CreateComponent( Transform parent )
	{
		// Loads the prefab from the hero-management asset bundle, instantiates it under parent
		// with an identity local transform, and returns its component.
		GameObject goObj = Instantiate( GetPrefab_UIHeroListMng_Base() ) as GameObject;

		Transform ts = goObj.transform;
		ts.parent = parent;
		ts.localPosition = Vector3.zero;
		ts.localRotation = Quaternion.identity;
		ts.localScale = Vector3.one;

		return goObj.GetComponent< UIHeroListMng_Base >();
	}

	static UnityEngine.Object GetPrefab_UIHeroListMng_Base()
	{
		return ResourceManager.LoadData<UnityEngine.Object>( AssetBundleNames.UIHeroMng, prefab_UIHeroListMng_Base, ResourceManager.StringKeys.ext, false );
	}
}
