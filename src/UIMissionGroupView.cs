/*
 * Shows the account's mission groups in an NGUI wrap-content scroll list and reports the chosen
 * group through callbacks. Awake builds the pooled row objects, so it must run before Initialize,
 * which wires row clicks and the two callbacks and then builds the list. _UpdateView reloads the
 * groups from AccountInfo and either resets scrolling and reselects the first row or refreshes
 * rows in place and fires the update callback. Rows are filled on demand by _OnInitializeItem,
 * which turns the wrap content's non-positive real index into a data index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMissionGroupView : MonoBehaviour
{
	public UIScrollView scrollView;

	public UIWrapContent wrapContent;

	private UIMissionGroup[] _items;

	private int _selectedGroupIndex;

	private int _selectedGroupSetIndex;

	private List<MissionInfo.MissionGroup> _missionGroups;

	private Action<MissionInfo.MissionGroup> _onInitializeMissionView;

	private Action _onUpdateMissionView;

	public void Initialize(Action<MissionInfo.MissionGroup> onInitializeMissionView, Action onUpdateMissionView)
	{
		this._onInitializeMissionView = onInitializeMissionView;
		this._onUpdateMissionView = onUpdateMissionView;
		for (int i = 0; i < this._items.Length; i++)
		{
			this._items[i].onClick = new Action<int>(this._OnClickItem);
		}
		this._UpdateView(true);
	}

	public void OnReward(int index)
	{
		// A reset is needed when the rewarded group is not the selected one or the mission info no
		// longer has a group at that index; otherwise the selection stays and rows refresh in
		// place.
		bool reposition = this._selectedGroupIndex != index || !Singleton<AccountInfo>.instance.missionInfo.HasMissionGroup(index);
		this._UpdateView(reposition);
	}

	private void _UpdateView(bool reposition)
	{
		this._missionGroups = Singleton<AccountInfo>.instance.missionInfo.GetMissionGroups();
		// Real indices run downward from 0, so with 5 groups minIndex is -4 and the list spans
		// real indices 0 to -4.
		this.wrapContent.minIndex = -(this._missionGroups.Count - 1);
		for (int i = 0; i < this._items.Length; i++)
		{
			// Pooled rows beyond the group count are hidden, and _OnInitializeItem skips hidden
			// rows.
			this._items[i].gameObject.SetActive(this._missionGroups.Count > i);
		}
		if (reposition)
		{
			this.wrapContent.ResetChildPositions();
			this.scrollView.ResetPosition();
			// Clicking the first row reselects a group after a reset when any group remains, so the
			// mission view never keeps showing a removed group.
			if (this._missionGroups.Count > 0)
			{
				this._items[0].OnClick();
			}
		}
		else
		{
			this.wrapContent.UpdateDatas();
			if (this._onUpdateMissionView != null)
			{
				this._onUpdateMissionView();
			}
		}
	}

	public void OnRemoveExpired(List<int> expired)
	{
		// Only expiry of the currently selected group forces a reset and reselection.
		bool reposition = expired.Contains(this._selectedGroupIndex);
		this._UpdateView(reposition);
	}

	private void _OnClickItem(int dataIndex)
	{
		// dataIndex comes from the row, and _missionGroups was filled by _UpdateView before any
		// row could be clicked.
		MissionInfo.MissionGroup missionGroup = this._missionGroups[dataIndex];
		this._selectedGroupIndex = missionGroup.index;
		this._selectedGroupSetIndex = missionGroup.resMissionGroup.group_set_index;
		this.wrapContent.UpdateDatas();
		if (this._onInitializeMissionView != null)
		{
			this._onInitializeMissionView(missionGroup);
		}
	}

	private void _OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
	{
		if (!go.activeSelf || this._missionGroups == null)
		{
			return;
		}
		// Mathf.Abs maps real index -3 to data index 3, and indices past the end are ignored.
		int dataIndex = Mathf.Abs(realIndex);
		if (dataIndex >= this._missionGroups.Count)
		{
			return;
		}
		UIMissionGroup uimissionGroup = this._items[wrapIndex];
		uimissionGroup.dataIndex = dataIndex;
		uimissionGroup.Set(this._missionGroups[dataIndex]);
		// Highlights only the row whose group index matches the stored selection.
		uimissionGroup.IsSelected = ((this._selectedGroupIndex != uimissionGroup.missionGroup.index) ? false : true);
	}

	private void _CreateScrollViewItems()
	{
		this._items = Popup_Mission.CreateScrollViewItems<UIMissionGroup>(this.wrapContent, this.scrollView, new UIWrapContent.OnInitializeItem(this._OnInitializeItem));
	}

	/// <summary>
	/// The pooled rows are created here, so _items exists before Initialize loops over it.
	/// </summary>
	private void Awake()
	{
		this._CreateScrollViewItems();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
