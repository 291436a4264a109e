/*
 * Shows the special attendance reward list. `Init` loads the attendance days for the account's
 * attendance type. Opening the popup builds a pool of six slots, limits the wrap list to every day
 * except the last, and shows the last day separately in `LastReward`. It then sets the title from
 * the attendance type and springs the scroll view toward today's slot. The wrap list calls
 * `UpdateListIndex` to fill each slot as it comes into view.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Popup_SpecialAttendance : SingletonUiInterface
{
	public const int MaxShowCount = 6;

	protected static Popup_SpecialAttendance s_Instance;

	public UIScrollView ScrollView;
	public UIWrapContent WrapList;
	public UILabel LbTitle;
	
	UISpecialAttendanceSlot[] slots;

	public UISpecialAttendanceSlot LastReward;

	List<ResAttendanceData> attendanceList;
	
	public static Popup_SpecialAttendance instance
	{
		get
		{
			if(s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(Popup_SpecialAttendance)) as Popup_SpecialAttendance;	
			}
	
			if(s_Instance == null)
			{
				GameObject go = (GameObject)Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UICommon, (typeof(Popup_SpecialAttendance)).Name, ResourceManager.StringKeys.ext));
				s_Instance = (go.GetComponent(typeof(Popup_SpecialAttendance))) as Popup_SpecialAttendance;				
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
		if(s_Instance == null)
		{
			s_Instance = cachedGameObject.GetComponent<Popup_SpecialAttendance>();
		}
		else if(s_Instance != this)
		{
			Destroy(this);
		}
	}
	/// <summary>
	/// This is the index of the final attendance day. An empty list gives -1.
	/// </summary>
	int LastDay { get { return attendanceList.Count - 1; } }

	public override void Init()
	{
		base.Init();
		
		attendanceList = Singleton<ResourceManager>.instance.GetResAttendanceList(Singleton<AccountInfo>.instance.attendance.attendanceType);
		
		WrapList.onInitializeItem = UpdateListIndex;
	}

	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		// The slots must exist before `UpdateList` walks through them and before the wrap list
		// asks for data.
		PrecacheAttendanceListItem();
		UpdateList(true);
		
		ScrollView.ResetPosition();
		LastReward.SetData(attendanceList[LastDay]);
		
		base.OpenWindow(resultDele);
		
		LbTitle.text = (Singleton<AccountInfo>.instance.attendance.attendanceType == ResAttendanceData.eAttendanceType.New ? Localization.Get(LocKeys.NewAttendanceTitle) : Localization.Get(LocKeys.ReturnAttendanceTitle));

		// With an item size of 100 and today at day 3, the target is 330. With 10 days, `LastDay`
		// is 9, so the maximum is 100 × 7 + 10 = 710, and day 8 (830) is clamped to 710. The
		// offset is negated because the panel moves left.
		float xPosTarget = Singleton<AccountInfo>.instance.attendance.attendanceToday * WrapList.itemSize + 30f;
		float xPosMax = WrapList.itemSize * (LastDay - 2) + 10f;
		xPosTarget = xPosTarget > xPosMax ? xPosMax : xPosTarget;
		SpringPanel.Begin(ScrollView.cachedGameObject, new Vector3(-xPosTarget, 0f, 0f), 8f);
	}

	public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		// The attended flag is reset on every close, whether or not the close is confirmed.
		Singleton<AccountInfo>.instance.attendance.isAttended = false;
		base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
	}

	void UpdateList(bool bInitScroll)
	{
		// Setting `maxIndex` one below `LastDay` keeps the final day out of the scrolled list,
		// since `LastReward` shows it.
		WrapList.maxIndex = LastDay - 1;

		for(int i = 0; i < slots.Length; ++i)
		{
			slots[i].cachedGameObject.SetActive(false);
		}

		// All slots start hidden. Only slots the wrap list fills through `UpdateListIndex` are
		// shown again.
		if(bInitScroll)
		{
			WrapList.ResetChildPositions();
			ScrollView.ResetPosition();
		}
		else
		{
			WrapList.UpdateDatas();
		}
	}

	void UpdateListIndex(GameObject go, int wrapIndex, int realIndex)
	{
		// Indices outside 0 to `LastDay - 1` leave their slot hidden.
		if(realIndex < 0 || realIndex >= LastDay)
		{
			return;
		}

		if(!slots[wrapIndex].cachedGameObject.activeSelf)
		{
			slots[wrapIndex].cachedGameObject.SetActive(true);
		}
		
		slots[wrapIndex].SetData(attendanceList[realIndex]);
	}

	void PrecacheAttendanceListItem()
	{
		slots = new UISpecialAttendanceSlot[MaxShowCount];
		
		Transform parent = WrapList.transform;
		UnityEngine.Object prefab = GetPrefab_ListItem();
		
		for(int i = 0; i < slots.Length; ++i)
		{
			GameObject ret = Instantiate(prefab) as GameObject;
			Utility.Game.sharedSB.Length = 0;
			// Slot names are the type name plus a single digit, 0 to 5, so `SortAlphabetically`
			// keeps them in creation order.
			Utility.Game.sharedSB.Append((typeof(UISpecialAttendanceSlot)).Name);
			Utility.Game.sharedSB.Append(i.ToString());
			ret.name = Utility.Game.sharedSB.ToString();

			Transform trans = ret.transform;
			trans.parent = parent;
			trans.localPosition = Vector3.zero;
			trans.localRotation = Quaternion.identity;
			trans.localScale = Vector3.one;

			slots[i] = ret.GetComponent<UISpecialAttendanceSlot>();
		}
		
		Utility.Game.sharedSB.Length = 0;
		
		WrapList.SortAlphabetically();
	}
	
	UnityEngine.Object GetPrefab_ListItem()
	{
		return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UICommon, (typeof(UISpecialAttendanceSlot)).Name, ResourceManager.StringKeys.ext);
	}	
}
