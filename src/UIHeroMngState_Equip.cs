/*
 * Drives a hero's equipment-bag screen. It shows a list of equipment sets, then a grid of the
 * unequipped items in the chosen set, and lets the player equip, sell, combine or expand the bag.
 * Awake builds the set rows, the recycled item-grid rows and the sell-mark pool. OpneUI stores the
 * hero and activates the object, and OnEnable refreshes from the account's equipment. UIState
 * selects which panel ResetEquipUI rebuilds. ListItems is the filtered, sorted source that the
 * wrap content pages through, four items per row. Equip and sell requests go through confirmation
 * popups and network packets, and their callbacks rebuild the lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHeroMngState_Equip : MonoBehaviour
{
		/// <summary>
		/// Values are stored in PlayerPrefs and passed to the sort slider as ints, so the numeric
		/// order must stay EquipType, GradeUpper, GradeLower.
		/// </summary>
		private enum ESortType : int
		{	EquipType=0, 
			GradeUpper, 
			GradeLower
		};

		/// <summary>
		/// Filters applied by CanShowItem; sell mode uses NotHold so held items cannot be marked
		/// for sale.
		/// </summary>
		private enum EFilterType : int
		{	None=0, 
			OnlyHold, 
			NotHold, 
		};

		/// <summary>
		/// SetItem shows the set list (CloseSet active); Equipments shows one set's item grid
		/// (OpenSet active).
		/// </summary>
		private enum EState
		{
			SetItem=0,
			Equipments
		}
		/// <summary>
		/// Number of item cells in one grid row; every row and index calculation divides or
		/// multiplies by it.
		/// </summary>
		private const int CountAtOpenSlot = 4;
		private const int WrapItemMax_Set = 7;
		/// <summary>
		/// Number of grid row objects created once in InitItemAtSet and recycled by the wrap
		/// content, however many items there are.
		/// </summary>
		private const int WrapItemMax_Equip = 5;

		protected GameObject mGo;

		private EState UIState = EState.SetItem;
		private ESortType CurrentSortType = ESortType.GradeUpper;
		private List<EquipmentInfo> ListItems = new List<EquipmentInfo>();
		private List<UIEquipSet> ItemSets = new List<UIEquipSet>();
		private List<SUIEquipments_Grid> EquipGrids = new List<SUIEquipments_Grid>();
		/// <summary>
		/// Per-set count of unequipped items, indexed by set number; its length is the resource set
		/// count plus one, because index 0 is the recent-unequip row.
		/// </summary>
		private int[] SetItemCounts;
		/// <summary>
		/// True where a set holds at least one item flagged new; same indexing as SetItemCounts.
		/// </summary>
		private bool[] IsNewInSets;

		/// <summary>
		/// -1 means no set has been opened yet, and DeleteEquipmentsNewMark ignores it.
		/// </summary>
		private int SelectedSetNumber = -1;
		/// <summary>
		/// Grid cell currently showing the selection line, kept so its mark can be cleared when
		/// another item is picked.
		/// </summary>
		private UIEquipments OldSelectedItem = null;
		private EquipmentInfo SelectedItem = null;
		private HeroInfo SelectedHero = null;

		/// <summary>
		/// Set indices that were active on the hero before the last equip; ChangedEquipSlot
		/// compares against it to decide which tooltip to show.
		/// </summary>
		private List<int> AppliedSetNumber = new List<int>();
		private List<CachedObject> SelectedLines = new List<CachedObject>();

		// Sell items
		private bool bCanSellSelect = false;
		/// <summary>
		/// Used as a set of items marked for sale; only the keys matter and every value is true.
		/// </summary>
		private Dictionary<EquipmentInfo, bool> DicIsSellItems = new Dictionary<EquipmentInfo, bool>();
		/// <summary>
		/// Running total of the selling prices of the marked items, kept in step by AddSellItem and
		/// reset by ResetSellItemDic.
		/// </summary>
		private int iSellCost = 0;
		/// <summary>
		/// Count of marked items with grade 5 or above, or enchant 9 or above; when it is nonzero a
		/// second confirmation is shown before selling.
		/// </summary>
		private int iGoodSellItemCount = 0;
		/// <summary>
		/// Highest grade among the marked items; it is only raised while marking and goes back to 1
		/// on reset.
		/// </summary>
		private int HighestGrade = 1;

		[HideInInspector]
		public new GameObject cachedGameObject
		{
				// Caches gameObject on first access; the new modifier hides the base member of the
				// same name.
				get
				{
						if (mGo == null)
						{
								mGo = gameObject;
						}
						return mGo;
				}
		}

		/// <summary>
		/// SetOption이 없는 아이템이 들어갈 세트 번호, 리스트에서 맨 앞 번호
		/// </summary>
		public static int RecentUnequipSetIndex { get { return 0; } }

		public GameObject CloseSet;
		public GameObject OpenSet;
		public UITable SetUITable;
		public UIScrollView SetScrollView;

		public UIWrapContent EquipWrapContent;
		public UIScrollView EquipScrollView;

		public ButtonSlider btSortSlider;

		public UILabel LbItemCount;
		public UILabel LbSetName;
		public UILabel LbSetValue;

		public UIEquipSlots EquipSlots;
		public GameObject SelectedLine;

		// Sell
		public UIPanel PnBlockBack;

		public UIButton BtItemCombine;
		#region COMMON_FUNC

		/// <summary>
		/// Awake runs before the first OnEnable, so the arrays allocated by InitSetItems exist when
		/// FindNewItems and RefreshSetItems use them. The call to GetSellCheckMark(6) prewarms six
		/// inactive sell marks.
		/// </summary>
		private void Awake ()
	{
			UIState = EState.SetItem;
			EquipWrapContent.onInitializeItem = OnInitializeEquipments;
			btSortSlider.eventDele = SelectedSortSlider;
			InitSetItems();
			InitItemAtSet();
			GetSellCheckMark(6);
	}
		
		/// <summary>
		/// During a non-visit tutorial for item management or spell stones, this starts the
		/// tutorial, reopens the main hero UI and returns without opening this panel.
		/// </summary>
		public void OpneUI(HeroInfo hInfo)
	{
		// 해당 아이템 관련 튜토리얼을 진행한다.
		if(UIHeroMngMain.IsVisit == false)	// 방문하는게 아닐때만, 방문은 튜토리얼을 진행하지 않는다.
		{
			if(TutorialManager.isTutorial == false)
			{
				// 장비관련, 스펠스톤 같이 아이템에서 튜토리얼이 진행되는 컨텐츠
				if(TutorialManager.CheckTutorialContents(TutorialManager.eTutorial.ItemManage)
					|| TutorialManager.CheckTutorialContents(TutorialManager.eTutorial.SpellStone))
				{
					// 먼저 튜토리얼을 실행시키고
					Singleton<TutorialManager>.instance.StartTutorial();

					UIHeroMngMain mMain = (UIHeroMngMain)MainLobbyController.mc.GetUI( eUI.UI_HERO );
					mMain.OpenUI();
					return;
				}
			}
		}

		// 조합이 해금되어있는지, 튜토리얼은 나중에 검사된다.
		if(UIHeroMngMain.IsVisit == false)
		{
			// The combine button is shown only when combining is unlocked for the player and not
			// locked globally, and it is always hidden while visiting.
			if( Singleton<ResourceManager>.instance.CheckContentsUnlock(ResLockContents.eContents.UI_ITEM_COMBINE) == true 
				&& Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.ITEM_COMBINATION) == false)
			{
				if(BtItemCombine.cachedGameObject.activeSelf == false)
				{
					BtItemCombine.cachedGameObject.SetActive(true);
				}
			}
			else
			{
				if(BtItemCombine.cachedGameObject.activeSelf == true)
				{
					BtItemCombine.cachedGameObject.SetActive(false);
				}
			}
		}
		else
		{
			BtItemCombine.cachedGameObject.SetActive(false);
		}

		// Unity raises OnEnable only on the inactive-to-active transition, so an already active
		// panel calls it by hand to refresh for the new hero.
		SelectedHero = hInfo;
		if(!cachedGameObject.activeSelf)
		{
			cachedGameObject.SetActive(true);
		}
		else
		{
			OnEnable();
		}
	}

	void OnEnable()
	{
		// OnEnable also fires when the object is activated before a hero is set, for example from
		// Awake's first activation, and that case is skipped.
		if(SelectedHero == null)
			return;

		// New flags must be computed before ResetEquipUI, because RefreshSetItems copies
		// IsNewInSets into the set rows.
		FindNewItems();
		ResetEquipUI();
		CloseEquipPopups();
		EquipSlots.OpenUI(SelectedHero);
		UpdateItemCount();
		// Takes the baseline of applied set options that ChangedEquipSlot later compares against.
		UpdateItemSetOption();

		// 튜토리얼 진행시
		if(TutorialManager.isTutorial)
		{
			// 1번 세트에 튜토리얼 오브젝트 생성
			TutorialManager.CreateTutorialObject<TutorialObject>(ItemSets[0].gameObject, 50022);			
			
			// 장비 세트 아이템 첫번째 줄, 첫번째 아이템에 튜토리얼 오브젝트 생성
			TutorialManager.CreateTutorialObject<TutorialObject>(EquipGrids[0].EquipItems[0].gameObject, 50023);
		}
	}

	void OnDisable()
	{
		// Leaving the screen clears the new flags of the set that was open, just as returning to
		// the set list does.
		DeleteEquipmentsNewMark(SelectedSetNumber);
	}

	public UIEquipSet FindSetInLists(int setNumber)
	{
		// Only the upper bound is checked; the index maps to table rows, which are offset by one
		// when no recent-unequip row exists.
		if(ItemSets != null && ItemSets.Count > setNumber)
		{
			return ItemSets[setNumber];
		}

		return null;
	}

	// NEW아이템을 찾는다
	private void FindNewItems()
	{
		// Recomputed from scratch; a set is flagged when any item with that setNumber is new, and
		// items whose setNumber is out of range are ignored.
		for(int i = 0; i < IsNewInSets.Length; i++)
		{
			IsNewInSets[i] = false;
		}

		foreach(KeyValuePair<long, EquipmentInfo> info in Singleton<AccountInfo>.instance.GetEquipDatasCheckTutorial())
		{
			if(info.Value.isNew == false)
			{
				continue;
			}

			int setNumber = info.Value.setNumber;
			if (setNumber >= 0 && setNumber < IsNewInSets.Length)
			{
				IsNewInSets[setNumber] = true;
			}
		}
	}

	public void CloseUI()
	{
			if ( !UIHeroMngMain.IsVisit )
			{
				EquipSlots.CloseUI();
			}
		
			DicIsSellItems.Clear();
			ListItems.Clear();

		SelectedItem = null;
		SelectedHero = null;
		CloseEquipPopups();

		cachedGameObject.SetActive(false);

			if ( bCanSellSelect )
			{
				OnClickCancelSell();
			}
	}

	public void CloseEquipPopups()
	{
		// 아이템 정보 팝업 종료
		if(Popup_EquipmentsInfo.IsOpen)
		{
			Singleton_AssetUI<Popup_EquipmentsInfo>.instance.OnClickClose();
		}
		
		// 슬롯 아이템 정보팝업 종료
		if(Popup_EquipmentsSlotInfo.IsOpen)
		{
			Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.OnClickClose();
		}

		if(Popup_SetItemApplying.IsOpen)
		{
			Popup_SetItemApplying.instance.CloseWindow(false, false, false);
		}
	}
#endregion

#region EQUIPMENT_SETS
		private void RefreshSetItems()
		{
						// The arrays are sized on the first call only, one slot per set plus slot
						// 0, so later calls rely on the resource set count staying the same.
						int iItemSetListCount = Singleton<ResourceManager>.instance.GetItemSetListCount();
			if (SetItemCounts == null)
			{
				SetItemCounts = new int[iItemSetListCount + 1];
			}
			if (IsNewInSets == null)
			{
				IsNewInSets = new bool[iItemSetListCount + 1];
			}

			ResetSetItemData();
			int iAddCount = 0;
			// The recent-unequip row is added only outside the tutorial (or while visiting), when
			// it has items, and when mass undress is not locked.
			if ((TutorialManager.isTutorial == false || UIHeroMngMain.IsVisit) &&
				SetItemCounts[RecentUnequipSetIndex] > 0 &&
				Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.ALL_UNDRESS) == false)
			{
				iAddCount ++;
			}
			iItemSetListCount += iAddCount;

			Utility.Game.sharedSB.Length = 0;

			// Table children are added or destroyed until their count matches the row count.
			// DestroyImmediate is used so childCount drops at once; with a deferred Destroy the
			// while loop would not end.
			if (iItemSetListCount > SetUITable.transform.childCount)
			{
				while (iItemSetListCount > SetUITable.transform.childCount)
				{
					GameObject obj = Instantiate(UIHeroMngMain.GetPrefab_UIEquipSet()) as GameObject;
					Transform tr = obj.transform;
					tr.parent = SetUITable.transform;
					tr.localPosition = Vector3.zero;
					tr.localRotation = Quaternion.identity;
					tr.localScale = Vector3.one;

					UIEquipSet items = obj.GetComponent<UIEquipSet>();
					items.eventDele = SelectSetDelegate;
				}
			}
			else if (iItemSetListCount < SetUITable.transform.childCount)
			{
				while (iItemSetListCount < SetUITable.transform.childCount)
				{
					DestroyImmediate(SetUITable.transform.GetChild(0).gameObject);
				}
			}
			SetUITable.repositionNow = true;
			Transform trSetTable = SetUITable.transform;

			ItemSets.Clear();
			// Row i shows set i + iTableIndex. For example, with 10 sets and a recent row, row 0
			// is index 0 (recent) and rows 1 to 10 are sets 1 to 10. With no recent row there are
			// 10 rows, and row 0 shows set 1.
			for(int i = 0; i < trSetTable.childCount; i++)
			{
				int iTableIndex = 0;
				if (iAddCount == 0)
					iTableIndex = 1;

				ResSetOption res = Singleton<ResourceManager>.instance.GetItemSet(i + iTableIndex);

						UIEquipSet item = trSetTable.GetChild(i).GetComponent<UIEquipSet>();
						item.SetData( res, SetItemCounts[i+iTableIndex], IsNewInSets[i+iTableIndex] );
						ItemSets.Add( item );
			}
		}

		// base세팅
		private void InitSetItems()
		{
				RefreshSetItems();

				if (!SetUITable.gameObject.activeSelf)
				{
						SetUITable.gameObject.SetActive(true);
				}
		}

		// 데이터 초기화
		private void ResetSetItemData()
		{
			// Counts are rebuilt from the account each refresh, and equipped items are never
			// counted.
			for(int i = 0; i < SetItemCounts.Length; i++)
			{
				SetItemCounts[i] = 0;
			}

			foreach(KeyValuePair<long, EquipmentInfo> info in Singleton<AccountInfo>.instance.GetEquipDatasCheckTutorial())
			{
				if (info.Value.isEquip == true)
				{
						continue;
				}

				int setNumber = info.Value.setNumber;

				if (SetItemCounts.Length > setNumber && setNumber >= 0)
				{
					SetItemCounts[setNumber]++;
				}

						// 최근에 탈착한 장비라면 다른 SetNumber에 대한 카운트까지 더해짐.
						// 셋넘버가 -1이거나 0등을 가진 장비라도 최근에 탈착하면 여기로 카운트된다.
				if(info.Value.isRecentUnEquip == true)
				{
					// A recently unequipped item is counted in its own set and also in slot 0. An
					// item of set 4 adds one to both [4] and [0].
					SetItemCounts[RecentUnequipSetIndex]++;
				}
			}
		}

		private void OnInitializeItemSet(GameObject go, int wrapIndex, int realIndex)
		{
			// Wrap content indices run negative (minIndex is set to a negative bound), so the
			// absolute value gives the set index.
			realIndex = Mathf.Abs(realIndex);

			ResSetOption res = Singleton<ResourceManager>.instance.GetItemSet(realIndex);

			// Both the row index and the set index are bounds-checked; a missing resource still
			// updates the row, with a null set.
			if(ItemSets.Count > wrapIndex && SetItemCounts.Length > realIndex)
			{
				if (res != null)
				{
					ItemSets[wrapIndex].SetData (res, SetItemCounts [realIndex], IsNewInSets [realIndex]);
				}
				else
				{
					ItemSets[wrapIndex].SetData (null, SetItemCounts [realIndex], IsNewInSets [realIndex]);
				}
			}
		}

		// 세트 리스트로 돌아오기
		public void ReturnToSet()
		{
			// Recounts the sets first so that counts changed inside the item grid, such as by
			// equip, sell or combine, appear on the set rows.
			RefreshSetItems();
			
			UIState = EState.SetItem;

			if(SelectedSetNumber >= 0)
			{
				// SelectedSetNumber is not reset here, so OnDisable later clears the new marks of
				// the last opened set again.
				IsNewInSets[SelectedSetNumber] = false;
			}

			if(OpenSet.activeSelf)
				OpenSet.SetActive(false);

			if(!CloseSet.activeSelf)
				CloseSet.SetActive(true);

			// 새로운 장비는 해당 장비를 열때 뜨게됨
			DeleteEquipmentsNewMark(SelectedSetNumber);
		}

		// 장비의 new를 여기서 down
		private void DeleteEquipmentsNewMark(int setNumber)
		{
			// The initial value of -1 means no set has been opened, so there is nothing to clear.
			if(setNumber == -1)
			{
				return;
			}

			// Only items whose setNumber equals the argument are cleared. For index 0 this touches
			// items with setNumber 0, not the recently unequipped items shown in that row.
			foreach(KeyValuePair<long, EquipmentInfo> info in Singleton<AccountInfo>.instance.GetEquipDatasCheckTutorial())
			{
				if(info.Value.setNumber == setNumber)
				{
					if(info.Value.isNew == true)
					{
						info.Value.isNew = false;
					}
				}
			}
		}
#endregion

#region EQUIPMENTS_TABLE

		private void InitItemAtSet()
		{
			Transform tr = EquipWrapContent.transform;
			UnityEngine.Object prefab = UIHeroMngMain.GetPrefab_UIEquipments_Grid();

			Utility.Game.sharedSB.Length = 0;
			// Row objects are named UIEquipments_000 to UIEquipments_004. Each wraps
			// CountAtOpenSlot cells that report clicks to OnSelectedItem.
			for (int i = 0; i < WrapItemMax_Equip; i++)
			{
				GameObject obj = Instantiate(prefab) as GameObject;

				Utility.Game.sharedSB.AppendFormat("UIEquipments_{0:D3}", EquipGrids.Count);
				obj.name = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;

				Transform objTr = obj.transform;
				objTr.parent = tr;
				objTr.localPosition = Vector3.zero;
				objTr.localRotation = Quaternion.identity;
				objTr.localScale = Vector3.one;
				
				SUIEquipments_Grid equipments = new SUIEquipments_Grid(obj, OnSelectedItem, CountAtOpenSlot);
				EquipGrids.Add(equipments);
			}
		}

		private void ResetItemsAtSet(bool bUpdateData)
		{
			// Rows needed = ceil(items / 4). For 10 items, remainder is 2 and viewCount is 3, so
			// minIndex is -2 and rows 0 to 2 are active. With 0 items, viewCount is 0 and every
			// row is hidden.
			int remainder = (ListItems.Count % CountAtOpenSlot);
			int viewCount = (ListItems.Count / CountAtOpenSlot) + ((remainder>0)?1:0);

			EquipWrapContent.minIndex = (-1) * (viewCount-1);

			// 보여주는 갯수만 재설정
			for (int i = 0; i < EquipGrids.Count; i++)
			{
				EquipGrids[i].cachedGameObject.SetActive(i < viewCount);
			}

			// 조각난 놈들 재설정
			if(remainder > 0 && viewCount < WrapItemMax_Equip)
			{
				for( int i=0; i<CountAtOpenSlot; ++i )
				{
					EquipGrids[viewCount-1].EquipItems[i].cachedGameObject.SetActive(i < remainder);
				}
			}

			if(!EquipWrapContent.cachedGameObject.activeSelf)
			{
				EquipWrapContent.cachedGameObject.SetActive(true);
			}

			// ResetChildPositions lays rows out again from the top; without it, recycled rows
			// could keep indices from the previous list.
			if (bUpdateData)
			{
				EquipWrapContent.ResetChildPositions();
			}
			EquipScrollView.ResetPosition();
		}

		private void OnInitializeEquipments(GameObject go, int wrapIndex, int realIndex)
		{
			// Row r shows items r*4 to r*4+3. For realIndex -2 (row 2) with 10 items, cells 0 and
			// 1 get items 8 and 9, and cells 2 and 3 are hidden.
			realIndex = Mathf.Abs(realIndex);

			for(int i = 0; i < CountAtOpenSlot; i++)
			{
				int indexInArray = (realIndex * CountAtOpenSlot) + i;
				if(indexInArray < ListItems.Count)
				{
						EquipGrids[wrapIndex].EquipItems[i].cachedGameObject.SetActive( true );
						EquipGrids[wrapIndex].EquipItems[i].SetData(ListItems[indexInArray]);
					// Matching is by uid, so the selection line follows the selected item onto
					// whichever recycled cell now shows it.
					if(SelectedItem != null)
					{
						if(ListItems[indexInArray].uid == SelectedItem.uid)
						{
							OldSelectedItem = EquipGrids[wrapIndex].EquipItems[i];
							OldSelectedItem.SetCheckMark(SelectedLine);
						}
					}
					
					// Cells of items already marked for sale get a sell mark again when rows
					// scroll back into view.
					if(DicIsSellItems.ContainsKey(ListItems[indexInArray]))
					{
						EquipGrids[wrapIndex].EquipItems[i].SetCheckMark(GetSellCheckMark(2));
					}
				}
				else
				{
						EquipGrids[wrapIndex].EquipItems[i].cachedGameObject.SetActive( false );
				}
			}
		}
#endregion

#region SHOW_EQUIPMENTS_TABLE
		// 세트 아이템 선택시 딜리게이트
		private void SelectSetDelegate(ResSetOption res, string SetName, string SetValue)
		{
			// The recent-unequip row passes a null set option, so it opens index 0.
			if(res != null)
			{
				SelectedSetNumber = res.Index;
			}
			else
			{
				// 널이면 최근탈착
				SelectedSetNumber = RecentUnequipSetIndex;
			}

			IsNewInSets[SelectedSetNumber] = false;

			UIState = EState.Equipments;

			LbSetName.text = SetName;
			LbSetValue.text = SetValue;

			if(!OpenSet.activeSelf)
				OpenSet.SetActive(true);

			if(CloseSet.activeSelf)
				CloseSet.SetActive(false);

			// 아이템 조합 튜토리얼 진행.
			if(TutorialManager.isTutorial == false 
				&& TutorialManager.CheckTutorialContents(TutorialManager.eTutorial.ItemCombine) == true
				&& BtItemCombine.cachedGameObject.activeSelf == true
				&& Singleton<ResourceManager>.instance.CheckContentsUnlock(ResLockContents.eContents.UI_ITEM_COMBINE) == true)
			{
				// 기존 있던, 혹시 모를 튜토리얼 오브젝트 제거.
				TutorialObject[] tutorialObject = BtItemCombine.GetComponentsInChildren<TutorialObject>(true);
				// Removes any tutorial markers already under the combine button before the combine
				// tutorial starts again.
				for(int i =0; i < tutorialObject.Length; ++i)
				{
					tutorialObject[i].PushObject();
				}
				
				// 튜토리얼 시작
				Singleton<TutorialManager>.instance.StartTutorial();
			}

			ResetItemList ();
		}

		private void ResetItemList(EFilterType eFilter = EFilterType.None )
		{
			// The list is rebuilt and sorted, then laid out. The scroll view is moved back to the
			// top and its spring stopped, so the new list starts at its first row.
			CreateItemList(SelectedSetNumber, eFilter);
			ResetItemsAtSet(true);

			EquipScrollView.ResetPosition();
			EquipScrollView.DisableSpring();
		}

	private void RefreshItemList ()
	{
		// Refreshes only the visible rows in place, without changing ListItems or the layout; this
		// is used after hold-state changes.
		for(int i = 0; i < EquipGrids.Count; i++)
		{
			if (EquipGrids[i].cachedGameObject.activeSelf)
			{
				EquipGrids[i].Refresh();
			}
		}
	}

		private void CreateItemList(int setNumber, EFilterType eFilter = EFilterType.None )
		{
			UpdateItemList(setNumber, eFilter);

			// Puts the sort slider on the stored sort type, or on EquipType when none has been
			// stored yet.
			btSortSlider.ForceClickButton ( PlayerPrefs.HasKey (Utility.PrefKeys.EquipSort) ? PlayerPrefs.GetInt (Utility.PrefKeys.EquipSort) : (int)ESortType.EquipType );
		}

		private void UpdateItemList(int setNumber, EFilterType eFilter = EFilterType.None )
		{
			ListItems.Clear();

		// The recent-unequip set lists every item flagged recently unequipped, whatever its
		// setNumber. Other sets list unequipped items with that exact setNumber.
		if(setNumber == RecentUnequipSetIndex)
		{
			foreach(KeyValuePair<long, EquipmentInfo> info in Singleton<AccountInfo>.instance.GetEquipDatasCheckTutorial())
			{
						if (info.Value.isRecentUnEquip)
						{
							if ( CanShowItem(info.Value, eFilter) == false )
								continue;

								ListItems.Add (info.Value);
						}
					}
				}
		else
		{
			foreach(KeyValuePair<long, EquipmentInfo> info in Singleton<AccountInfo>.instance.GetEquipDatasCheckTutorial())
			{
						if (!info.Value.isEquip && info.Value.setNumber == setNumber)
						{
							if ( CanShowItem(info.Value, eFilter) == false )
								continue;

								ListItems.Add (info.Value);
						}
					}
				}

		// The stored sort type is read again here, so RefreshEquipUI, which skips CreateItemList,
		// keeps the player's order.
		ESortType SelectedSortType = (ESortType)(PlayerPrefs.HasKey (Utility.PrefKeys.EquipSort) ? PlayerPrefs.GetInt (Utility.PrefKeys.EquipSort) : (int)ESortType.EquipType);
		SortEquipmentItems(SelectedSortType);
		}

		private bool CanShowItem(EquipmentInfo eInfo, EFilterType eFilter = EFilterType.None )
		{
			switch(eFilter)
			{
			case EFilterType.NotHold:	// 보호된 아이템 제외
				if(eInfo.isHold)
					return false;
				break;

			case EFilterType.OnlyHold:	// 보호된 아이템만
				if(eInfo.isHold == false)
					return false;
				break;
			}

			return true;
		}

	public void ResetEquipUI(bool bRefreshData = false)
		{
		// In the set list this rebuilds the rows. In the grid, bRefreshData only redraws the
		// visible rows, while false rebuilds the list, re-sorts it and scrolls to the top.
		if (UIState == EState.SetItem)
		{
			ReturnToSet ();
		}
			else
			{
			if ( bRefreshData )
			{
				RefreshItemList ();
			}
			else
			{
				ResetItemList ();
			}
		}
		}
	
		public void RefreshEquipUI() 
		{
		// 이전 아이템 체크값 체크
		int preItemCount = ListItems.Count;

		UpdateItemList (SelectedSetNumber);

		//방금 아이템에 장착하여 체크되어 있는데, 또 이걸 체크하면 켜졌다 꺼졌다하므로 ,방금 넘어온 장착 아이템 체크가 될 경우 몇번 건너 뛰어 준다.
		bool newEquipItemChk = false;
		// A shrink of two or more resets positions. A shrink of one, no change, or growth keeps
		// the scroll position through UpdateDatas. For example, 12 items down to 10 resets, and 12
		// down to 11 keeps the position.
		if( preItemCount - ListItems.Count > 1 )
		{
			newEquipItemChk = true;
		}

		// 인벤의 갯수가 1개라도 늘어났다면 그건 강화한 아이템이다.
		// 1개라도 같다거나 줄었을 경우 장착했거나 판매했거나 아이템이다.
		// 판매의 경우야 장착과 상관없이 계속해서 있어야하지만 장착의 경우 이전위치가 어차피 소멸되고 새로 현재 인벤 수만큼 생기기 때문에
		// UpdateDatas() 를 하면 오류가 있을 수 있다. (강화가 아닌 아이템을 착용한 경우)
		// 그래서 장착, 판매의 경우 ResetChildPosition을 해줌으로서
		// 이전 장착아이템 위치에 그대로 표시되는것을 막는다.
		int remainder = (ListItems.Count % CountAtOpenSlot);
		int viewCount = (ListItems.Count / CountAtOpenSlot) + ((remainder>0)?1:0);

		EquipWrapContent.minIndex = (-1) * (viewCount-1);

		// 보여주는 갯수만 재설정
		for (int i = 0; i < EquipGrids.Count; i++)
		{
			EquipGrids[i].cachedGameObject.SetActive(i < viewCount);
		}

		// 조각난 놈들 재설정
		if(remainder > 0 && viewCount < WrapItemMax_Equip)
		{
			for( int i=0; i<CountAtOpenSlot; ++i )
			{
				EquipGrids[viewCount-1].EquipItems[i].cachedGameObject.SetActive(i < remainder);
			}
		}

		if(newEquipItemChk == false)
		{
			EquipWrapContent.UpdateDatas();
		}
		else
		{
			EquipWrapContent.ResetChildPositions();
			EquipScrollView.ResetPosition();
		}

		// Set counts change when an item leaves or joins the bag, so the set rows are rebuilt even
		// while the grid is showing.
		RefreshSetItems();
		}

		// 보유 갯수 가져오기
		private void UpdateItemCount ()
		{
			// The localized format receives the bag's total equipment count and the account's item
			// limit.
			string format = Localization.Get(LocKeys.EquipCount);
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(format, Singleton<AccountInfo>.instance.GetEquipDatasCheckTutorial().Count, Singleton<AccountInfo>.instance.account.MaxItemNum);
			LbItemCount.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
		}

	private void OnSelectedItem(EquipmentInfo eInfo)
		{
		// -- typeEquip(장착하기)모드일때 --
		// 현재 셀의 아이템 인포가 그대로이면 리턴 (중복체크)
		if (!bCanSellSelect)
		{
			// Tapping the already selected item does nothing, so the info popup is not reopened.
			if (SelectedItem == eInfo)
				return;

			SelectedItem = eInfo;

			// 이전에 선택된 슬롯의 체크를 해제
			if (OldSelectedItem != null)
			{
				OldSelectedItem.ClearCheckMark();
			}

			// UIEquipments.current is the cell that raised this click; it receives the shared
			// selection line, and the slot of the same type is highlighted.
			UIEquipments.current.SetCheckMark(SelectedLine);

			OldSelectedItem = UIEquipments.current;

			Singleton_AssetUI<Popup_EquipmentsInfo>.instance.OpenPopup( Popup_EquipmentsInfo.eOpenType.EquipmentManage, SelectedItem, ResultEquipPopup);
			EquipSlots.OnSelectedItem_EquipBag(SelectedItem.slot);
		}
		// -- 판매하기 모드일때 --
		else
		{
			// In sell mode each tap shows the item's info and toggles its sale mark; the selection
			// state is left untouched.
			Singleton_AssetUI<Popup_EquipmentsInfo>.instance.OpenPopup( Popup_EquipmentsInfo.eOpenType.EquipmentManage_Sell, eInfo, null);
				AddSellItem(eInfo, UIEquipments.current);
		}
	}

	// 컨텐츠중 하나 콜시에
	private void ResultEquipPopup(int i)
		{
			// The popup reports its action as an int that is cast to its own enum.
			switch((Popup_EquipmentsInfo.EPopupEquip)i)
			{
				case Popup_EquipmentsInfo.EPopupEquip.Equip:					
					// A held item already in the target slot blocks equipping with a message. An
					// occupied slot that passes the seal check asks for confirmation first;
					// otherwise the item is equipped at once.
					if( SelectedHero.CheckHoldEquipment(SelectedItem.slot, UIHeroMngMain.iSelectedEquipSlotNum) )
					{
						Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_EquipExistHoldSlot), null, null, false);
					}
					else if ( !CheckEmptyEquipSlot(SelectedItem) && CheckSealItemEquipSlot(SelectedItem))
					{
						Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, 
							PopupCallbackEquip, null, Localization.Get(LocKeys.Msg_EquipExistSlot), null, null, false );
					}
					else
					{
						PopupCallbackEquip(true);
					}
				break;

				case Popup_EquipmentsInfo.EPopupEquip.Enchant:
					RefreshEquipUI();
					ResetEquipSlot();
				break;

				case Popup_EquipmentsInfo.EPopupEquip.Hold:

				// 보호 모드도 갱신
			if( Popup_EquipmentsInfo.IsOpen)
			{
				Singleton_AssetUI<Popup_EquipmentsInfo>.instance.RefreshHoldState();
			}
			if ( Popup_EquipmentsSlotInfo.IsOpen )
			{
				Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.RefreshHoldState();
			}

				// Hold changes only flags, so the grid is redrawn in place rather than rebuilt.
				ResetEquipUI(true);
				ResetEquipSlot();

				break;

				case Popup_EquipmentsInfo.EPopupEquip.Sell:
						RefreshEquipUI();
						ResetEquipSlot();
						UpdateItemCount();
				break;

				case Popup_EquipmentsInfo.EPopupEquip.Closed:
				{
					// Closing the info popup clears the selection, the slot highlight and the
					// cell's check mark, so the next tap on the same item counts as new.
					SelectedItem = null;
					EquipSlots.OnSelectedItem_EquipBag(eITEMSLOT.NONE);
					if(OldSelectedItem != null)
					{
						OldSelectedItem.ClearCheckMark();
						OldSelectedItem = null;
					}
				}
				break;
			}
		}

		private void PopupCallbackEquip(bool bResult)
		{
			if( bResult )
			{
					//  튜토리얼일때는 서버 없이 로컬 정보만 갱신
				if(!UIHeroMngMain.IsVisit && TutorialManager.isTutorial )
				{
					// In the tutorial (when not visiting) the equip is applied locally, and the
					// success callback runs synchronously with no server round trip.
					SelectedHero.AddEquipment(SelectedItem.slot, SelectedItem.uid, SelectedHero.SlotNum );
					SelectedItem.isEquip = true;
					NetItemEquipCallback(ErrorCode.SUCCESS);
					return;
				}

				NetWork_HeroItemEquip packet = (NetWork_HeroItemEquip)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_EQUIP, NetItemEquipCallback);
				// The server is sent the hero uid, the item uid and the hero slot number chosen in
				// the main hero UI.
				packet.Send(SelectedHero.uid, SelectedItem.uid, UIHeroMngMain.iSelectedEquipSlotNum);
			}
		}

		private void NetItemEquipCallback(ErrorCode Code)
		{
				if(Code == ErrorCode.SUCCESS)
				{
					// 장착중인 아이템 정보창 열려있을 경우
					if ( Popup_EquipmentsSlotInfo.IsOpen )
					{
						// An open info popup for an equipped item in the same slot is closed,
						// since that item is being replaced.
						if ( Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.SelectedItem.slot == SelectedItem.slot )
						{
							Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.OnClickClose();
						}
					}

					// Equip Sound
					Singleton<SoundManager>.instance.Active( null, SoundKeys.sound_lobby_item_equip, eSoundType.SoundsUI );
		
					// 유저안에 슬롯 추가
					AddEquipSlot(SelectedItem);

				// The equipped item leaves the bag list, and RefreshEquipUI rebuilds the list and
				// the set counts from the account data.
				RefreshEquipUI();

					// 팝업 해제
					if(Popup_EquipmentsInfo.IsOpen)
					{
						Singleton_AssetUI<Popup_EquipmentsInfo>.instance.OnClickClose();
					}
				}
		}

		bool CheckEmptyEquipSlot(EquipmentInfo eInfo)
		{
			return EquipSlots.CheckEmptySlot(eInfo.slot);
		}

		bool CheckSealItemEquipSlot(EquipmentInfo eInfo)
		{
			return EquipSlots.CheckSealItemEquiped(eInfo.slot);
		}

		bool AddEquipSlot(EquipmentInfo eInfo)
		{
			// The set-option change is checked before the slot view is updated.
			ChangedEquipSlot(eInfo);
			
			return EquipSlots.AddSlot(eInfo);
		}

		void ResetEquipSlot()
		{
			EquipSlots.ResetSlot();
		}

		// 세트 효과 적용 값 검사할 수 있도록 집어넣기
		public void UpdateItemSetOption()
		{
				// Records the set indices currently applied to the selected hero's equip slot, as
				// the baseline for the next comparison.
				List<ResSetOption> resEquip = SelectedHero.GetHeroEquipSetOption_Slot(UIHeroMngMain.iSelectedEquipSlotNum, true);
				AppliedSetNumber.Clear();
				for (int i = 0; i < resEquip.Count; i++)
				{
						AppliedSetNumber.Add(resEquip[i].Index);
				}
		}

		/// <summary>
		/// 아이템 착용에 따른 세트 효과 적용값이 바뀌는지 조사하고 알림 띄우기
		/// </summary>
		/// <param name="CallItem">착용한 아이템</param>
		public void ChangedEquipSlot(EquipmentInfo CallItem)
		{
				// The tutorial uses dummy set options. CopyRes keeps the full new list, because
				// resEquip is trimmed below and the baseline is rebuilt from the copy.
				List<ResSetOption> resEquip = TutorialManager.isTutorial ? Singleton<TutorialManager>.instance.GetDummySetOption() : SelectedHero.GetHeroEquipSetOption_Slot(UIHeroMngMain.iSelectedEquipSlotNum, true);
				List<ResSetOption> CopyRes = new List<ResSetOption>(resEquip.Count);
				for (int i = 0; i < resEquip.Count; i++)
				{
						CopyRes.Add(resEquip[i]);
				}

				// More sets are applied than before, so one was gained. With a baseline of {3} and
				// a new list of {3, 5}, removing 3 leaves 5, and 5's option values are joined with
				// ", " into the applied tooltip.
				if (AppliedSetNumber.Count < resEquip.Count)
				{
						//resEquip 에는 없고 아이템에는 있는 세트를 찾아내서 resEquip에서 Remove시킨다.
						for (int i = 0; i < AppliedSetNumber.Count; ++i)
						{
								for (int j = 0; j < resEquip.Count; j++)
								{
										if (resEquip[j].Index == AppliedSetNumber[i])
										{
												resEquip.RemoveAt(j);
												break;
										}
								}
						}
						//위의 루프가 끝나면 resEquip에는 새로 착용한 내용만 남음.
						if (resEquip.Count > 0)
						{
								Utility.Game.sharedSB.Length = 0;
								Utility.Game.sharedSB.Append(resEquip[0].GetDisplayOptionValue(0));
								for (int i = 1; i < resEquip[0].StatOptions.Length; i++)
								{
										Utility.Game.sharedSB.Append(Utility.Game.stringComma);
										Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
										Utility.Game.sharedSB.Append(resEquip[0].GetDisplayOptionValue(i));
								}
								string Option = Utility.Game.sharedSB.ToString();

								Utility.Game.sharedSB.Length = 0;
								Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_AppliedSetOption), CallItem.name, CopyRes[0].SetName, Option);
								Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Utility.Game.sharedSB.ToString());
								Utility.Game.sharedSB.Length = 0;
						}
				}
				else if (AppliedSetNumber.Count > resEquip.Count)
				{
						//새로 착용한 아이템을 포함해 resEquip와 AppliedSetNumber를 대조하여 
						//AppliedSetNumber에만 있는 착용 효과를 AppliedSetNumber에서 Remove 시킨다.
						for (int i = 0; i < resEquip.Count; i++)
						{
								for (int j = 0; j < AppliedSetNumber.Count; j++)
								{
										if (AppliedSetNumber[j] == resEquip[i].Index)
										{
												AppliedSetNumber.RemoveAt(j);
												break;
										}
								}
						}
						//위의 루프가 끝나면 AppliedSetNumber에는 해제한 Index만 남음.
						//장착 효과 적용을 표기하는 if문과는 달리 아이템이 하나라도 남아 있다면 무조건 알림이 띄워짐.
						//장착 효과 적용은 Option이 하나라도 적용되면 적용이지만, 해제는 Option이 모두 해제되기 때문에 해제 Option을 구할 수 있음
						if (AppliedSetNumber.Count > 0)
						{
								ResSetOption res = Singleton<ResourceManager>.instance.GetItemSet(AppliedSetNumber[0]);

								if (res != null)
								{
										Utility.Game.sharedSB.Length = 0;
										Utility.Game.sharedSB.Append(res.GetDisplayOptionValue(0));
										for (int i = 1; i < res.StatOptions.Length; i++)
										{
												Utility.Game.sharedSB.Append(Utility.Game.stringComma);
												Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
												Utility.Game.sharedSB.Append(res.GetDisplayOptionValue(i));
										}
										string Option = Utility.Game.sharedSB.ToString();

										Utility.Game.sharedSB.Length = 0;
										Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_ReleaseSetOption), CallItem.name, res.SetName, Option);
										Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Utility.Game.sharedSB.ToString());
										Utility.Game.sharedSB.Length = 0;
								}
						}
				}
				//다시 total을 구한 AppliedSetNumber를 만든다.
				AppliedSetNumber.Clear();
				for (int i = 0; i < CopyRes.Count; i++)
				{
						AppliedSetNumber.Add(CopyRes[i].Index);
				}

			UpdateItemCount();
		}
#endregion

#region ITEM_SELL

		public void OnClickSellItems()
		{
			// 판매버튼을 누르기 전 상태
			if (!bCanSellSelect)
			{
				// The first press enters sell mode: popups close, and the item panel is raised one
				// depth above the blocking panel so the items stay clickable over it. The list is
				// rebuilt without held items.
				CloseEquipPopups();
				iGoodSellItemCount = 0;

				bCanSellSelect = true;
				PnBlockBack.cachedGameObject.SetActive(true);
				EquipScrollView.panel.depth = (PnBlockBack.depth + 1);
				ResetItemList (EFilterType.NotHold);
			}
			// 판매했을때 팝업창 띄우기
			else
			{
				// The second press asks for confirmation only when something is marked, meaning
				// the total price is above zero.
				if(iSellCost > 0)
				{
					Utility.Game.sharedSB.Length = 0;
					Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_SellItems), iSellCost);
					Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, PopupCallbackSellItem, 
						string.Empty, Utility.Game.sharedSB.ToString(), null, null, false );
					Utility.Game.sharedSB.Length = 0;
				}
			}
		}

		public void OnClickCancelSell()
		{
			PnBlockBack.cachedGameObject.SetActive(false);
			bCanSellSelect = false;
			// Returns the item panel below the blocker, clears every mark through the cancel path,
			// and rebuilds the list without the hold filter.
			EquipScrollView.panel.depth = (PnBlockBack.depth - 1);

			PopupCallbackSellItem(false);
			ResetItemList ();
		}

		private void ResetSellItemDic()
		{
			iGoodSellItemCount = 0;
			DicIsSellItems.Clear();

			// Hiding every mark returns it to the pool, since GetSellCheckMark hands out only
			// inactive marks.
			for (int i = 0; i < SelectedLines.Count; i++)
			{
				if (SelectedLines[i].go.activeSelf)
				{
					SelectedLines[i].go.SetActive(false);
				}
			}
			iSellCost = 0;
			HighestGrade = 1;
		}

		private void AddSellItem(EquipmentInfo SellItem, UIEquipments uiEquip)
		{
			// 5등급 이상이거나 9강이상의 아이템인 경우
			bool bRare = (SellItem.grade >= 5 || SellItem.enchant >= 9);

			ResItemSellingPrice sp = Singleton<ResourceManager>.instance.GetItemSellingPrice(SellItem.grade, SellItem.GetBonusGrade() );

			// Marking is a toggle. A marked item is unmarked, and its price and rare count are
			// subtracted.
			if(DicIsSellItems.ContainsKey(SellItem))
			{
				DicIsSellItems.Remove(SellItem);
				uiEquip.ClearCheckMark();

				if(bRare)
					iGoodSellItemCount--;

				iSellCost -= sp.iSellingPrice;
			}
			else
			{
					
				if(uiEquip != null)
					{
						uiEquip.SetCheckMark(GetSellCheckMark(2));
					}
				if(!DicIsSellItems.ContainsKey(SellItem))
				{
					DicIsSellItems.Add(SellItem, true);
				}

				iSellCost += sp.iSellingPrice;

				if(bRare)
					iGoodSellItemCount++;

				// 높은 등급 아이템인지 체크
				if(HighestGrade < SellItem.grade)
				{
					HighestGrade = SellItem.grade;
				}
			}
		}

		private void PopupCallbackSellItem(bool bResult)
		{
			// Confirming shows a second prompt when a rare item is marked, then goes on to DoSell.
			// Declining clears all marks and closes the info popup.
			if( bResult )
			{
				// 좋은 아이템이 포함되어 있으면 한번 더 확인
				if(iGoodSellItemCount > 0)
				{
					Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, DoSell, null,
						Localization.Get(LocKeys.Msg_SellItemsAsk), null, null, false);
				}
				else
				{
					DoSell(true);
				}
			}
			else
			{
				ResetSellItemDic();

				if(Popup_EquipmentsInfo.IsOpen)
				{
					Singleton_AssetUI<Popup_EquipmentsInfo>.instance.OnClickClose();
				}
			}
		}

		private void DoSell(bool bResult)
		{
			if( bResult )
			{				
						Singleton_AssetUI<WaitingIndicator>.instance.ForceBlock();
						NetWork_HeroItemSale packet = (NetWork_HeroItemSale)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_SALE, NetItemSellCallback);
						List<EquipmentInfo> SellList = new List<EquipmentInfo>();
						// The marked items are copied into a list for the packet before the
						// dictionary is cleared. The screen is blocked until the reply arrives.
						foreach(KeyValuePair<EquipmentInfo, bool> info in DicIsSellItems)
						{
							SellList.Add(info.Key);
						}
						DicIsSellItems.Clear();

						packet.Send(SellList);
			}
			else
			{
				ResetSellItemDic();
			}

			if(Popup_EquipmentsInfo.IsOpen)
			{
				Singleton_AssetUI<Popup_EquipmentsInfo>.instance.OnClickClose();
			}
		}

		private void NetItemSellCallback(ErrorCode Code)
		{

			// On failure the screen stays in sell mode with the marks cleared by DoSell.
			if (Code != ErrorCode.SUCCESS)
			{
				return;
			}

			// Sound
			Singleton<SoundManager>.instance.Active( null, SoundKeys.sound_lobby_item_sell, eSoundType.SoundsUI );

			//유저안에 갯수 갱신
			UpdateItemCount();

			// Success leaves sell mode, which rebuilds the item list. ResetEquipUI then rebuilds
			// the set list or the grid for the current state.
			OnClickCancelSell();
			
			// 셋 아이템 갯수가 바뀌기 때문에 갱신 해줘야 한다.
			ResetEquipUI();
		}
#endregion

#region MECHANISM_SELLSELECT // 선택 모드시 메커니즘

	private CachedObject GetSellCheckMark(int Count = 2)
		{
			// A mark counts as free while its object is inactive. When none is free, Count new
			// inactive marks are created under this object, and the first of the new batch is
			// returned.
			for(int i = 0; i < SelectedLines.Count; i++)
			{
				if (!SelectedLines[i].go.activeSelf)
				{
					return SelectedLines[i];
				}
			}    
			
			Transform thisTr = transform;

			for (int i = 0; i < Count; i++)
			{
				Object prefab = UIHeroMngMain.GetPrefab_SelectedLine();
				CachedObject item = new CachedObject(Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject);
				item.tr.parent = thisTr;
				item.go.SetActive(false);
				SelectedLines.Add(item);
			}

			// SelectedLines.Count - Count is the index of the first mark created by the loop
			// above.
			return SelectedLines[SelectedLines.Count - Count];
		}
#endregion

#region ETC

		public void OnClickShowDropAreaInfo()
		{
			
		}
#endregion

#region EQUIPMENT_TABLE_SORT

		private void SortEquipmentItems(ESortType InType)
		{
			// Every sort, including one made while rebuilding a list, writes the type to
			// PlayerPrefs. A type not in the switch leaves the order unchanged.
			CurrentSortType = InType;

			PlayerPrefs.SetInt (Utility.PrefKeys.EquipSort, (int)CurrentSortType);

			switch(CurrentSortType)
			{
				case ESortType.GradeUpper:
					ListItems.Sort(EquipmentInfo.CompareGradeFuncUpper);
				break;

				case ESortType.GradeLower:
					ListItems.Sort(EquipmentInfo.CompareGradeFuncLower);
				break;

				case ESortType.EquipType:
					ListItems.Sort(EquipmentInfo.CompareEquipType);
				break;
			}
		}

		private void SelectedSortSlider(int i)
		{
			// A slider change re-sorts the current list and lays the grid out again from the top.
			SortEquipmentItems ((ESortType)i);

			ResetItemsAtSet (true);
		}
#endregion

#region ITEM_CONVERT

		public void OnClickItemCombine()
		{
			Popup_CombineEQ.instance.OpenPopup(CallbackCombineEQ);	
		}

		/// <summary>
		/// 아이템 조합 호출시 콜백
		/// 팝업이 켜진 상태일때 아이템이 사라진경우 강제로 닫는다.
		/// </summary>
		/// <param name="bResult">If set to <c>true</c> b result.</param>
		private void CallbackCombineEQ(bool bResult)
		{
			// Combining may consume the item shown in the info popup, so the popup is closed when
			// its uid is no longer in the account's items.
			if(Popup_EquipmentsInfo.IsOpen)
			{
				// 사라진 경우 팝업 창 닫기
				if(Singleton<AccountInfo>.instance.Items.ContainsKey(Singleton_AssetUI<Popup_EquipmentsInfo>.instance.SelectedItem.uid) == false)
				{
					Singleton_AssetUI<Popup_EquipmentsInfo>.instance.OnClickClose();
				}
			}

			// Combined results may be new, so the new flags are recomputed before the screen is
			// rebuilt.
			FindNewItems();

			// UI 리프레시 해준다.
			UpdateItemCount();
			ResetEquipUI(false);
		}
#endregion

#region ITEM_SLOT_EXPAND
		// 아이템 슬롯 확장버튼 클릭
		public void OnClick_ExpandItemSlot()
		{
			// Stops at the expansion limit from the resource data; otherwise the expansion popup
			// opens with a callback that receives the chosen currency.
			if(Singleton<AccountInfo>.instance.account.ItemExpandCount >= Singleton<ResourceManager>.instance.GetHeroInvenExpand().iMaxCount_SlotExpandItem)
			{
				Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.Msg_MaxItemInventory), null, null, false);
			}
			else
			{
				Popup_HeroInvenExpand.instance.OpenUI_Item(PopupResult_ItemInvenExpand);
			}
		}

		private void PopupResult_ItemInvenExpand(int iSelectConsume)
		{
			// A choice of None means the popup was cancelled. Otherwise the price is read from the
			// table at the current expansion count, using the gold table unless crystal was
			// chosen.
			eConsumeType consumeType = (eConsumeType)iSelectConsume;
			if(consumeType == eConsumeType.None)
				return;

			int iCurCount = Singleton<AccountInfo>.instance.account.ItemExpandCount;
			int iNeedPrice = Singleton<ResourceManager>.instance.GetHeroInvenExpand().iSlotExpandItem_Gold[iCurCount];
			if( consumeType == eConsumeType.Crystal)
				iNeedPrice = Singleton<ResourceManager>.instance.GetHeroInvenExpand().iSlotExpandItem_Crystal[iCurCount];
			
			// Nothing is sent if the account cannot pay the price in the chosen currency.
			if( Singleton<AccountInfo>.instance.CheckEnoughPrice(consumeType, iNeedPrice) == false)
				return;

			NetWork_Item_Inventory_Expand packet = (NetWork_Item_Inventory_Expand)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_ITEM_INVENTORY_EXPAND, NetAck_ItemSlotExpand);
			packet.Send(consumeType);
		}

		private void NetAck_ItemSlotExpand(ErrorCode Code)
		{
			if (Code != ErrorCode.SUCCESS)
				return;
			
			// Only the count label is refreshed after a successful expansion.
			UpdateItemCount();
		}
#endregion
}
