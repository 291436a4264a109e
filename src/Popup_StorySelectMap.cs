using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stage list of a story continent at the chosen difficulty; each UIMapItem row starts its stage.
/// </summary>
public class Popup_StorySelectMap : Singleton_AssetUI<Popup_StorySelectMap>
{
	public UIScrollView Scroll;
	public UITable Table;
	public UILabel LbContinent;
	public SimpleTabs DifficultyTabs;

	readonly List<UIMapItem> rows = new List<UIMapItem>();
	readonly List<UIMapItem> eventRows = new List<UIMapItem>();
	int continent;
	int difficulty;

	public override void Init()
	{
		base.Init();
		// UIMapItem finds its table as its parent and the scroll view as the table's parent.
		Table.transform.parent = Scroll.transform;
		DifficultyTabs.Init(false);
		DifficultyTabs.SelectedCallback = OnSelectDifficultyTab;
	}

	public void OpenWindow(int InContinent, ResultDelegate resultDele = null)
	{
		continent = InContinent;
		difficulty = Singleton<AccountInfo>.instance.stage.LoadLastDifficultyOfStoryContinent(continent);
		DifficultyTabs.ChangeTabImage(difficulty - 1);
		UpdateList();
		OpenWindow(resultDele);
		// The event maps on offer come from the server each time the stage list opens.
		Network_Load_Event_Map load = (Network_Load_Event_Map)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_EVENT_MAP, NetLoadEventMap);
		load.Send();
	}

	/// <summary>One event row per map of the running event on this continent (UIMapItem hides the row once the event ends).</summary>
	void NetLoadEventMap(ErrorCode code)
	{
		EventMap ev = Singleton<AccountInfo>.instance.stage.currentEventMap;
		List<ResMap> maps = ev == null || code != ErrorCode.SUCCESS ? new List<ResMap>() : Singleton<ResourceManager>.instance.GetEventMaps(ev.eventID).FindAll(m => m.Continent == continent);
		while (eventRows.Count < maps.Count)
			eventRows.Add(UIMapItem.CreateEventMapGameObject(Table.transform).GetComponent<UIMapItem>());
		for (int i = 0; i < eventRows.Count; ++i)
		{
			eventRows[i].gameObject.SetActive(i < maps.Count);
			if (i < maps.Count) eventRows[i].SetMapInfo(maps[i], 0f);
		}
		Table.Reposition();
	}

	/// <summary>The difficulty tabs run from easy (tab 0, difficulty 1) to hell.</summary>
	void OnSelectDifficultyTab(int index)
	{
		OnClickDifficulty(index + 1);
	}

	public void OnClickDifficulty(int InDifficulty)
	{
		difficulty = InDifficulty;
		UpdateList();
	}

	void UpdateList()
	{
		List<ResMap> maps = Singleton<ResourceManager>.instance.GetMapsInContinent(continent, difficulty);
		while (rows.Count < maps.Count)
			rows.Add(UIMapItem.CreateGameObject(Table.transform).GetComponent<UIMapItem>());
		for (int i = 0; i < rows.Count; ++i)
		{
			rows[i].gameObject.SetActive(i < maps.Count);
			if (i < maps.Count) rows[i].SetMapInfo(maps[i], 0f);
		}
		LbContinent.text = continent.ToString();
		Table.Reposition();
		Scroll.ResetPosition();
	}

	public void OnClickClose()
	{
		CloseWindow();
	}
}
