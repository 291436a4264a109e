/*
 * Lists the spell stones in a scrolling grid of rows of three, filtered by option and grade
 * bitmasks kept in PlayerPrefs and, optionally, to those the player owns. UpdateSpellFilter reads
 * the masks and skips the rebuild when they match the Old* snapshot. Otherwise it rebuilds and
 * sorts ListSpellData and resets the wrap. UIWrapContent then calls OnInitialize_Spells to fill
 * the seven recycled row objects. Selecting an owned spell opens a sell check popup, and a
 * confirmed sell sends a packet. Closing reports through the confirm flag whether any sell
 * succeeded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Popup_SpellBox : SingletonUiInterface {
	protected static Popup_SpellBox s_Instance;

	/// <summary>
	/// Spells per row; every row and slot index calculation below depends on it.
	/// </summary>
	private const int CountSpellInGrid = 3;
	/// <summary>
	/// Number of row objects that exist; the wrap content recycles them for lists that need more
	/// rows.
	/// </summary>
	private const int WrapItemMax_SpellSet = 7;

	private List<SUISpellItem_Grid> SpellGrids = new List<SUISpellItem_Grid>(WrapItemMax_SpellSet);

	[SerializeField]
	private UISpellFilter SpellFilter;
	[SerializeField]
	private GameObject Body;
	[SerializeField]
	private UIScrollView SpellScroll;
	[SerializeField]
	private UIWrapContent SpellWraper;

	[SerializeField]
	private SimpleCheckToggle ToggleHasSpell;

	private bool isChangedSpellInfo = false;						// 스펠을 판매한 적이 있는지
	/// <summary>
	/// 0 means nothing is selected; CallbackMultySell resets it to 0.
	/// </summary>
	private int SelectSpellIndex = 0;								// 판매할 스펠 중복 셀렉트 방지 임시 변수
	
	private int SpellOption_Filter = 0;
	private int SpellGrade_Filter = 0;

	/// <summary>
	/// The masks seen when the list was last built; OpenPopup sets them to -1 so the first
	/// UpdateSpellFilter always rebuilds.
	/// </summary>
	private int OldSpellOption_Filter = 0;
	private int OldSpellGrade_Filter = 0;

	private List<ResSpellOption> ListSpellData = new List<ResSpellOption>();

	public override void Init()
	{
		base.Init ();

		InitSpellGrids();
		
		SpellWraper.onInitializeItem = OnInitialize_Spells;
		ToggleHasSpell.ChangedCallback = OnToggleHasSpell;
		OldSpellOption_Filter = 0;
	}

	public void OpenPopup(ResultDelegate resultDele = null)
	{
		OpenWindow(resultDele);

		OldSpellOption_Filter = -1;
		OldSpellGrade_Filter = -1;

		// A missing key reads as 0, so the toggle starts off; the isToggle setter does not fire
		// ChangedCallback, so the list is built by the call below.
		ToggleHasSpell.isToggle = (PlayerPrefs.HasKey(Utility.PrefKeys.HasSpellFlag)?PlayerPrefs.GetInt(Utility.PrefKeys.HasSpellFlag):0) > 0;
		UpdateSpellFilter(false);
	}

	public override void CloseWindow (bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		DisableNewMark ();
		// isChangedSpellInfo replaces the bConfirm argument, so the close result tells whether any
		// sell succeeded.
		base.CloseWindow (isChangedSpellInfo, bMuteCloseSound, bLive);
	}

	/// <summary>
	/// Clears the new flag on every spell stone the account holds.
	/// </summary>
	private void DisableNewMark()
	{
		foreach (var iter in Singleton<AccountInfo>.instance.DicSpellStones) {
			iter.Value.isNew = false;
		}
	}

	/// <summary>
	/// Creates the seven row objects under the wrapper, named Spells_00 to Spells_06 from the
	/// running count; the shared StringBuilder is emptied before and after each use.
	/// </summary>
	private void InitSpellGrids()
	{
		Transform parent = SpellWraper.transform;
		UnityEngine.Object prefab = SUISpellItem_Grid.GetPrefab_UISpellItem_Grid();

		Utility.Game.sharedSB.Length = 0;

		for(int i = 0; i < (int)WrapItemMax_SpellSet; ++i) {
			GameObject prefabInstance = Instantiate(prefab) as GameObject;
			
			Utility.Game.sharedSB.AppendFormat("Spells_{0:D2}", SpellGrids.Count);
			prefabInstance.name = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
			
			Transform instanceTransform = prefabInstance.transform;
			instanceTransform.parent = parent;
			instanceTransform.localPosition = Vector3.zero;
			instanceTransform.localRotation = Quaternion.identity;
			instanceTransform.localScale = Vector3.one;
			
			SUISpellItem_Grid grid = new SUISpellItem_Grid(prefabInstance, OnSelect_Spell, CountSpellInGrid);
			
			SpellGrids.Add(grid);
		}
		
		SpellWraper.cachedGameObject.SetActive(true);
	}
	
	/// <summary>
	/// 보여줄 스펠들의 Wrap을 리셋해주자.
	/// </summary>
	/// <param name="bResetScroll">Reset scroll.</param>
	private void ResetSpells(bool bResetScroll)
	{
		// The row count rounds up: 8 spells give remainder 2 and 3 rows, so minIndex becomes -2
		// and rows beyond the third are hidden.
		int remainder = (ListSpellData.Count % CountSpellInGrid);
		int maxSpellCount = (ListSpellData.Count / CountSpellInGrid) + (remainder > 0 ? 1 : 0);
		
		SpellWraper.minIndex = -1 * (maxSpellCount -1);
		
		for(int i = 0; i < SpellGrids.Count; ++i) {
			SpellGrids[i].cachedGameObject.SetActive((i < maxSpellCount));
		}
		
		// When the last row is partial and every row object is in use without recycling, its
		// unused slots are hidden here; with 8 spells, slots 0 and 1 of row 2 stay visible.
		if(remainder > 0) {
			if(maxSpellCount < WrapItemMax_SpellSet) {
				for(int i = 0; i < CountSpellInGrid; ++i) {
					SpellGrids[maxSpellCount -1].Spells[i].cachedGameObject.SetActive((i < remainder));
				}
			}
		}
		
		// true scrolls back to the top; false keeps the current position and only refreshes the
		// rows and bounds.
		if(bResetScroll) {
			SpellWraper.ResetChildPositions();
			SpellScroll.ResetPosition();
			SpellScroll.DisableSpring();
		} else {
			SpellWraper.UpdateDatas();
			SpellScroll.InvalidateBounds();
			SpellScroll.RestrictWithinBounds(false, true, false);
		}
	}
	
	/// <summary>
	/// Wrap indexes run negative from 0, so the absolute value is the row number; row -2 shows
	/// items 6 to 8, and any slot past the list end is hidden.
	/// </summary>
	private void OnInitialize_Spells(GameObject go, int wrapIndex, int realIndex)
	{
		realIndex = Mathf.Abs(realIndex);
		
		for(int i = 0; i < CountSpellInGrid; ++i) {
			int index = (realIndex * CountSpellInGrid) + i;
			if(index < ListSpellData.Count) {
				SpellGrids[wrapIndex].Spells[i].cachedGameObject.SetActive(true);
				SpellGrids[wrapIndex].Spells[i].SetData(ListSpellData[index], Singleton<AccountInfo>.instance.GetSpellStoneCount(ListSpellData[index].Index));
			} else
				SpellGrids[wrapIndex].Spells[i].cachedGameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A repeated click on the same spell is ignored until the selection is cleared; an unowned
	/// spell is still recorded as selected but opens nothing.
	/// </summary>
	private void OnSelect_Spell(ResSpellOption resSpell)
	{
		if(SelectSpellIndex == resSpell.Index)
			return;

		SelectSpellIndex = resSpell.Index;
		
		if(Singleton<AccountInfo>.instance.GetSpellStoneCount(resSpell.Index) <= 0)
			return;

		Singleton_AssetUI<Popup_GroupSellCheck>.instance.OpenPopup_Spell(resSpell, CallbackMultySell);
	}

	/// <summary>
	/// Only a confirmed result sends the sell packet, with IsCheck sent as 1 or 0; the selection is
	/// cleared in both cases.
	/// </summary>
	private void CallbackMultySell(bool bResult, bool IsCheck ,List<EquipmentInfo> items)
	{
		if(bResult)
		{
			NetWork_SpellSell net = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_SPELL_SELL, NetSellSpell) as NetWork_SpellSell;
			net.Send(SelectSpellIndex, IsCheck?1:0);
		}

		SelectSpellIndex = 0;
	}

	/// <summary>
	/// On success the visible rows are redrawn with fresh stone counts, but ListSpellData is not
	/// rebuilt, and the flag makes the close report a change.
	/// </summary>
	private void NetSellSpell(ErrorCode Code)
	{
		if(Code == ErrorCode.Success) {
			isChangedSpellInfo = true;
			SpellWraper.UpdateDatas();
		}
	}

	/// <summary>
	/// Snapshots the current masks so that the UpdateSpellFilter call made when the filter closes
	/// rebuilds only if the filter UI changed them.
	/// </summary>
	public void OnClick_SpellFilter()
	{
		Body.gameObject.SetActive(false);
		OldSpellOption_Filter = PlayerPrefs.HasKey(Utility.PrefKeys.SpellOptionFlag)?PlayerPrefs.GetInt(Utility.PrefKeys.SpellOptionFlag):int.MaxValue;
		OldSpellGrade_Filter = PlayerPrefs.HasKey(Utility.PrefKeys.SpellGradeFlag)?PlayerPrefs.GetInt(Utility.PrefKeys.SpellGradeFlag):int.MaxValue;

		SpellFilter.OpenUI(Callback_FilterClose);
	}

	private void Callback_FilterClose()
	{
		Body.gameObject.SetActive(true);
		UpdateSpellFilter(false);
	}
	
	public void UpdateSpellFilter(bool isForceUpdate = false)
	{
		// A missing key gives int.MaxValue, which has every bit set, so all options and grades
		// pass.
		SpellOption_Filter = PlayerPrefs.HasKey(Utility.PrefKeys.SpellOptionFlag)?PlayerPrefs.GetInt(Utility.PrefKeys.SpellOptionFlag):int.MaxValue;
		SpellGrade_Filter = PlayerPrefs.HasKey(Utility.PrefKeys.SpellGradeFlag)?PlayerPrefs.GetInt(Utility.PrefKeys.SpellGradeFlag):int.MaxValue;

		if(!isForceUpdate && OldSpellOption_Filter == SpellOption_Filter && OldSpellGrade_Filter == SpellGrade_Filter)
			return;

		// One dictionary holds both masks: option bit i becomes key i, and grade bit g becomes key
		// 100 + g to keep grades apart from options, so grade bit 2 gives key 102.
		Dictionary<int, int> OptionFilter = new Dictionary<int, int>();

		for(int i = (int)SpellOptionType.AttackStartNear; i < Utility.Game.MaxItemOptionCount; ++i)
		{
			if((SpellOption_Filter & (1 << i)) > 0)
				OptionFilter.Add(i, i);
		}

		for(int i = (int)SpellGrade.E; i < (int)SpellGrade.MAX; ++i)
		{
			if((SpellGrade_Filter & (1 << i)) > 0)
				OptionFilter.Add(100 + i, i);
		}

		ListSpellData.Clear();

		var iter = Singleton<ResourceManager>.instance.GetSpellDicEnumerator();
		while(iter.MoveNext())
		{
			ResSpellOption SpellData = (ResSpellOption)iter.Current.Value;
			// A spell is kept only when both its option key and its grade key are present; with
			// the owned-only toggle on, its stone count must also be above 0.
			if(OptionFilter.ContainsKey((int)SpellData.Option) && OptionFilter.ContainsKey((int)SpellData.Grade + 100)){


				if(!ToggleHasSpell.isToggle || Singleton<AccountInfo>.instance.GetSpellStoneCount(SpellData.Index) > 0) {
					ListSpellData.Add(SpellData);
				}

			}
		}

		ListSpellData.Sort(ResSpellOption.Comparer);
		ResetSpells(true);
	}

	/// <summary>
	/// The masks are unchanged, so the rebuild is forced.
	/// </summary>
	private void OnToggleHasSpell(GameObject go, bool b)
	{
		PlayerPrefs.SetInt(Utility.PrefKeys.HasSpellFlag, b ? 1 : 0);
		UpdateSpellFilter(true);
	}

	#region SINGLETON
	/// <summary>
	/// The spell box uses the same find-or-load lookup as the enchant popup; Init runs only for an
	/// instance loaded from the prefab.
	/// </summary>
	public static Popup_SpellBox instance
	{
		get
		{
			if (s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(Popup_SpellBox)) as Popup_SpellBox;
			}
			
			if (s_Instance == null) {
				GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UISpell, typeof(Popup_SpellBox).Name);
				
				GameObject go = Instantiate(prefab) as GameObject;
				
				s_Instance = go.GetComponent(typeof(Popup_SpellBox)) as Popup_SpellBox;
				
				s_Instance.Init();
			}
			
			return s_Instance;
		}
	}
	
	public void OnDestroy()
	{
		s_Instance = null;
	}
	
	/// <summary>
	/// The first instance registers itself; a later duplicate removes only this component.
	/// </summary>
	protected virtual void Awake()
	{
		if (s_Instance == null) {
			s_Instance = this.gameObject.GetComponent<Popup_SpellBox>();
		} else {
			if (this != s_Instance) {
				Destroy(this);
			}
		}
	}
	#endregion
}
