/*
 * Lists the missions of one mission group in a pooled wrap-content scroll view, with a group
 * header, an optional mission-type marker and, for time-limited groups, a countdown label.
 * Initialize stores the group, hands the reward callback to every row and to the header, restarts
 * the countdown coroutine and builds the list with the scroll position reset. UpdateView rebuilds
 * from the same group but keeps the scroll position, and _OnInitializeItem fills each visible row
 * as the wrap content asks for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIMissionView : MonoBehaviour
{
	public UILabel lbLimitTime;

	public UIGroupMission groupMission;

	public UIScrollView scrollView;

	public UIWrapContent wrapContent;

	public UIToggle toggleHideCompleted;

	public GameObject missionType;

	private UIMission[] _items;

	private MissionInfo.MissionGroup _missionGroup;

	private List<MissionInfo.Mission> _missions;

	private ResMissionGroup _resMissionGroup;

	private bool _activateLimitTime;

	public void Initialize(MissionInfo.MissionGroup missionGroup, Action<int, int> onReward)
	{
		this._missionGroup = missionGroup;
		for (int i = 0; i < this._items.Length; i++)
		{
			this._items[i].onReward = onReward;
		}
		// Stops a countdown still running for a previously shown group before deciding whether to
		// start a new one.
		base.StopAllCoroutines();
		this._activateLimitTime = this._missionGroup.IsTimeLimited();
		this.lbLimitTime.cachedGameObject.SetActive(this._activateLimitTime);
		if (this._activateLimitTime)
		{
			base.StartCoroutine(this._UpdateTime());
		}
		this.groupMission.onReward = onReward;
		this.missionType.SetActive(this._missionGroup.resMissionGroup.group_mission_type > 0);
		// The hide-completed toggle is always hidden here.
		this.toggleHideCompleted.gameObject.SetActive(false);
		this._UpdateView(true);
	}

	private IEnumerator _UpdateTime()
	{
		// The wait time is chosen once at start: with 30 hours left the label updates every 60
		// seconds, and it keeps that interval even after less than a day remains.
		float waitTime = 1f;
		TimeSpan timeSpan = this._missionGroup.expiredTime - AccountInfo.ServerTime;
		if (timeSpan.TotalHours > 24.0)
		{
			waitTime = 60f;
		}
		while (this._activateLimitTime)
		{
			timeSpan = this._missionGroup.expiredTime - AccountInfo.ServerTime;
			// Once the expiry time passes, the label is hidden and the loop ends.
			// _activateLimitTime is cleared so that the while check also fails.
			if (timeSpan.TotalSeconds <= 0.0)
			{
				this._activateLimitTime = false;
				this.lbLimitTime.cachedGameObject.SetActive(false);
				yield break;
			}
			// The shared StringBuilder is emptied before and after use because other code writes
			// to the same instance.
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.MissionLimitTimeFormat), Utility.Game.GetTimeFormatEx(timeSpan, true, string.Empty));
			this.lbLimitTime.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
			yield return new WaitForSeconds(waitTime);
		}
		yield break;
	}

	public void UpdateView()
	{
		this._UpdateView(false);
	}

	private void _UpdateView(bool reposition)
	{
		this.groupMission.gameObject.SetActive(true);
		this.groupMission.Set(this._missionGroup);
		this._missions = this._missionGroup.GetMissions();
		// With 8 missions minIndex is -7, so real indices 0 to -7 map to missions 0 to 7 through
		// Mathf.Abs in _OnInitializeItem.
		this.wrapContent.minIndex = -(this._missions.Count - 1);
		for (int i = 0; i < this._items.Length; i++)
		{
			this._items[i].gameObject.SetActive(this._missions.Count > i);
		}
		if (reposition)
		{
			// Resetting both child positions and the scroll view returns the list to its first
			// row.
			this.wrapContent.ResetChildPositions();
			this.scrollView.ResetPosition();
		}
		else
		{
			this.wrapContent.UpdateDatas();
		}
	}

	private void _OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
	{
		// Skips hidden rows and any call made before Initialize and _UpdateView have set the group
		// and mission list.
		if (!go.activeSelf || this._missionGroup == null || this._missions == null)
		{
			return;
		}
		int dataIndex = Mathf.Abs(realIndex);
		if (dataIndex >= this._missions.Count)
		{
			return;
		}
		UIMission uimission = this._items[wrapIndex];
		uimission.Set(this._missionGroup, this._missions[dataIndex]);
	}

	private void _CreateScrollViewItems()
	{
		this._items = Popup_Mission.CreateScrollViewItems<UIMission>(this.wrapContent, this.scrollView, new UIWrapContent.OnInitializeItem(this._OnInitializeItem));
	}

	public void OnButtonHideCompleted()
	{
		this._UpdateView(true);
	}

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
