/*
 * Runs the quest popup, with one tab per quest category. `OpenPopup` clears the server quest
 * states and asks the load-quest packet to fill them. On success it builds a fixed pool of eight
 * quest items once, sets the per-category reward marks and selects the first tab. Selecting a tab
 * filters the quest table by category and map access, sorts the result by server state and then by
 * index, and resets the wrap content. The wrap content then calls `OnInitializeQuestList` to bind
 * each pooled item to a quest. `Init` must run before any of this, because it wires the tab and
 * wrap callbacks.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Popup_Quest : SingletonUiInterface
{
	/// <summary>
	/// This is the size of the reusable item pool. The wrap content recycles these items whatever
	/// the number of quests.
	/// </summary>
	const int WrapItemMax = 8;
	
	public UIScrollView QuestScroll;
	public UIWrapContent WrapContent;

	public SimpleTabs Tabs;
	
	public GameObject DailyMark;
	public GameObject WeeklyMark;
	public GameObject AchievementMark;

	protected static Popup_Quest s_Instance;
	
	private List<ResQuest> ShowQuestList = new List<ResQuest>();
	private List<UIQuest> uiQuestList = new List<UIQuest>();
	
	/// <summary>
	/// Server state for each quest, keyed by quest index. The load-quest packet fills it in place.
	/// </summary>
	[HideInInspector] public Dictionary<int, NetWork_LoadQuest.NetQuestInfo> DicNetQuestInfos = new Dictionary<int, NetWork_LoadQuest.NetQuestInfo>();

	public static bool IsInstantiate()
	{
		return s_Instance != null;
	}
	
	public static Popup_Quest instance
	{
		get
		{
			if(s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(Popup_Quest)) as Popup_Quest;	
			}
	
			if(s_Instance == null)
			{
				GameObject go = (GameObject)Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UILobby, (typeof(Popup_Quest)).Name, ResourceManager.StringKeys.ext));
				s_Instance = (go.GetComponent(typeof(Popup_Quest))) as Popup_Quest;				
				s_Instance.Init();
			}
			return s_Instance;
		}		
	}
	
	public override void Init()
	{
		base.Init();
		
		Tabs.SelectedCallback = new IntDelegate(OnSelectTab);
		WrapContent.onInitializeItem = OnInitializeQuestList;
	}

	public void OpenPopup(ResultDelegate resultDele = null)
	{
		OpenWindow(resultDele);
		// The dictionary is cleared before the send, so no states from an earlier opening remain.
		DicNetQuestInfos.Clear();
		
		NetWork_LoadQuest packet = (NetWork_LoadQuest)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_QUEST, NetLoadQuest);
		packet.Send(DicNetQuestInfos);
	}

	public override void OnDisable()
	{
		base.OnDisable();
		// The filtered list is dropped on disable and rebuilt when a tab is next selected.
		ShowQuestList.Clear();
	}

	void NetLoadQuest(ErrorCode Code)
	{
		if(Code != ErrorCode.None)
		{
			return;
		}
		
		InitQuestData();
		CheckCanReward();
		
		Tabs.ForceClickTab(0);
	}
	
	/// <summary>
	/// Hides every category mark, then turns a mark on for each category that has a completed quest
	/// on an accessible map.
	/// </summary>
	void CheckCanReward()
	{
		DailyMark.SetActive(false);
		WeeklyMark.SetActive(false);
		AchievementMark.SetActive(false);
		
		for(int i = 0; i < Singleton<AccountInfo>.instance.Quest.CompleteQuests.Count; ++i)
		{
			ResQuest resQuest = Singleton<ResourceManager>.instance.GetResQuest(Singleton<AccountInfo>.instance.Quest.CompleteQuests[i].index);

			// An `OpenMapIndex` of 0 means the quest has no map requirement. Otherwise the quest
			// counts only if map `OpenMapIndex + 1` can be entered, so 3 checks map 4.
			if(resQuest.OpenMapIndex != 0 && !Singleton<AccountInfo>.instance.stage.CanEnterMap(resQuest.OpenMapIndex + 1))
			{
				continue;
			}
			
			if(DailyMark.activeSelf == false && resQuest.Category == ResQuest.eCategory.Daily)
			{
				DailyMark.SetActive(true);
			}
			else if(WeeklyMark.activeSelf == false && resQuest.Category == ResQuest.eCategory.Weekly)
			{
				WeeklyMark.SetActive(true);
			}
			else if(AchievementMark.activeSelf == false && resQuest.Category == ResQuest.eCategory.Achievement)
			{
				AchievementMark.SetActive(true);
			}
		}
	}

	public void OnSelectTab(int index)
	{
		// The tab index is cast straight to the category enum, so the tab order must match the
		// enum values.
		MakeQuestList((ResQuest.eCategory)index);

		SortQuestDatas();
		ResetQuestData();
	}

	public void MakeQuestList(ResQuest.eCategory category)
	{
		ShowQuestList.Clear();

		Dictionary<int, ResQuest>.Enumerator iter = Singleton<ResourceManager>.instance.GetQuestEnumerator();
		while(iter.MoveNext())
		{
			if(iter.Current.Value.Category != category)
			{
				continue;
			}

			// This uses the same map-access rule as `CheckCanReward`, so the list and the marks
			// agree.
			if(iter.Current.Value.OpenMapIndex != 0 && !Singleton<AccountInfo>.instance.stage.CanEnterMap(iter.Current.Value.OpenMapIndex + 1))
			{
				continue;
			}

			ShowQuestList.Add(iter.Current.Value);
		}
	}

	void SortQuestDatas()
	{
		// Higher state values sort first, and a quest with no server entry counts as `InProgress`.
		// Equal states fall back to ascending quest index. For example, states 2 and 1 put the
		// state-2 quest first, and two equal states put index 5 before index 9.
		ShowQuestList.Sort((first, second) =>
		{
			NetWork_LoadQuest.NetQuestInfo.eQuestState firstState = DicNetQuestInfos.ContainsKey(first.Index) ? DicNetQuestInfos[first.Index].quest_state : NetWork_LoadQuest.NetQuestInfo.eQuestState.InProgress;
			NetWork_LoadQuest.NetQuestInfo.eQuestState secondState = DicNetQuestInfos.ContainsKey(second.Index) ? DicNetQuestInfos[second.Index].quest_state : NetWork_LoadQuest.NetQuestInfo.eQuestState.InProgress;

			if(firstState > secondState)	return -1;
			else if(firstState < secondState)	return 1;

			if(first.Index < second.Index)	return -1;
			else if(first.Index > second.Index)	return 1;
			return 0;
		});
	}

	void InitQuestData()
	{
		// The pool is built only the first time, and later loads reuse it.
		if(uiQuestList.Count == 0)
		{
			Utility.Game.sharedSB.Length = 0;
			Transform parent = WrapContent.transform;
			UnityEngine.Object prefab = UIQuest.GetPrefab_UIQuest();
			
			for(int i = 0; i < WrapItemMax; ++i)
			{
				GameObject ret = Instantiate(prefab) as GameObject;

				// The shared builder gives names `quest_000` to `quest_007`. It is reset after
				// each use because other code shares it.
				Utility.Game.sharedSB.AppendFormat("quest_{0:D3}", i);
				ret.name = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;

				Transform trans = ret.transform;
				trans.parent = parent;
				trans.localPosition = Vector3.zero;
				trans.localRotation = Quaternion.identity;
				trans.localScale = Vector3.one;

				uiQuestList.Add(ret.GetComponent<UIQuest>());
			}
		}
	}

	public void UpdateQuestData()
	{
		// Re-sorts the list and rebinds the visible items after quest states change, then
		// refreshes the category marks and the lobby quest mark.
		SortQuestDatas();
		WrapContent.UpdateDatas();
		
		CheckCanReward();

		if(MainLobbyController.mc.lobby != null)
		{
			MainLobbyController.mc.lobby.MarkQuest.SetActive(Singleton<AccountInfo>.instance.Quest.HasCompleteQuest());
		}
	}

	void ResetQuestData()
	{
		if(!QuestScroll.cachedGameObject.activeSelf)
		{
			QuestScroll.cachedGameObject.SetActive(true);
		}

		// The wrap indices run from 0 down to a negative bound. With 10 quests, `minIndex` is -9,
		// and `OnInitializeQuestList` turns each index positive with `Abs`.
		WrapContent.minIndex = -1 * (ShowQuestList.Count - 1);
		
		for(int i = 0; i < uiQuestList.Count; ++i)
		{
			// Pool items past the end of the list are hidden. With 3 quests, items 3 to 7 are
			// turned off.
			uiQuestList[i].cachedGameObject.SetActive(i < ShowQuestList.Count);
		}

		if(!WrapContent.cachedGameObject.activeSelf)
		{
			WrapContent.cachedGameObject.SetActive(true);
		}

		WrapContent.ResetChildPositions();
		QuestScroll.ResetPosition();
		QuestScroll.DisableSpring();
	}

	void OnInitializeQuestList(GameObject go, int wrapIndex, int realIndex)
	{
		// The wrap content supplies 0 or negative indices, as `ResetQuestData` sets up, so the
		// absolute value is the position in `ShowQuestList`.
		realIndex = Mathf.Abs(realIndex);
		
		if(ShowQuestList.Count > realIndex)
		{
			if(!uiQuestList[wrapIndex].cachedGameObject.activeSelf)
			{
				uiQuestList[wrapIndex].cachedGameObject.SetActive(true);
			}

			if(DicNetQuestInfos.ContainsKey(ShowQuestList[realIndex].Index))
			{
				uiQuestList[wrapIndex].SetData(ShowQuestList[realIndex], DicNetQuestInfos[ShowQuestList[realIndex].Index]);
			}
			else
			{
				// A quest with no server entry is bound with null state.
				uiQuestList[wrapIndex].SetData(ShowQuestList[realIndex], null);
			}
		}
		else
		{
			if(uiQuestList[wrapIndex].cachedGameObject.activeSelf)
			{
				uiQuestList[wrapIndex].cachedGameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Clearing the static reference lets `instance` find or create a new popup after this one is
	/// destroyed.
	/// </summary>
	public void OnDestroy()
	{
		s_Instance = null;
	}
	
	protected virtual void Awake()
	{
		if(s_Instance == null)
		{
			s_Instance = cachedGameObject.GetComponent<Popup_Quest>();
		}
		else if(s_Instance != this)
		{
			Destroy(this);
		}
	}

}
