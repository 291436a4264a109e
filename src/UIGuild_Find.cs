/*
 * Lists guilds fetched by filter or by name into guildDatas and draws them through six recycled
 * slots. A slider tab maps to a search filter and sends a request with no name. A search sends
 * filter 0 with the typed name, and refresh resends the current filter. Each successful reply
 * rebuilds the slots and resets the scroll position; there is no paging.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UIGuild_Find : MonoBehaviour
{
	const int WrapItemMax = 6;
	
	GameObject mGo;
	[HideInInspector]
	public GameObject cachedGameObject { get { if (mGo == null) mGo = this.gameObject; return mGo; } }
		
	public UIScrollView GuildScollView;
	public UIWrapContent WrapContent;
	
	public ButtonSlider Slider;
	public UIInput Input_Find;
	
	RecycleList<SGuildListInfo> guildDatas = new RecycleList<SGuildListInfo>();
	List<UIGuildList> ListGuilds = new List<UIGuildList>(WrapItemMax);
	
	/// <summary>
	/// Filter code sent with each request; only SelectedGuildFilter sets it.
	/// </summary>
	int SearchFilter;

	void Awake()
	{
		WrapContent.onInitializeItem = this.OnInitializeGuildList;
		Slider.eventDele = this.SelectedGuildFilter;
	}

	public void OpenUI()
	{
		cachedGameObject.SetActive(true);
		InitUIGuildData();
		
		// Opening starts on the first slider tab.
		Slider.ForceClickButton(0);
	}
	
	public void CloseUI()
	{
		guildDatas.Clear();
		cachedGameObject.SetActive(false);
	}

	public void ClearObject()
	{
	}

	void SelectedGuildFilter(int i)
	{
		// Tab index and filter code differ: tab 0 sends 2, tab 1 sends 0 and tab 2 sends 1. Any
		// other index keeps the previous filter.
		switch (i)
		{
			case 0:
				SearchFilter = 2;
				break;
			case 1:
				SearchFilter = 0;
				break;
			case 2:
				SearchFilter = 1;
				break;
		}
		
		UpdateGuildDatas();
	}

    void UpdateGuildDatas()
	{
        NetWork_LoadGuildFind kNetWork = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOADGUILD_FIND, NetLoadFindGuild) as NetWork_LoadGuildFind;
        // No name is sent for filter searches, and unlike OnClick_FindGuild, the list is not
        // cleared here first.
        kNetWork.Send(SearchFilter, string.Empty, guildDatas);
	}
	
    void NetLoadFindGuild(ErrorCode Code)
	{
		if (Code == ErrorCode.Success)
		{
			ResetGuildData(true);
			GuildScollView.ResetPosition();
			GuildScollView.DisableSpring();
		}
	}
	
	void InitUIGuildData()
	{
		if (ListGuilds.Count == 0)
		{
			Utility.Game.sharedSB.Length = 0;
			Transform tr = WrapContent.transform;
            UnityEngine.Object objPrefab = UIGuildList.GetPrefab_UIGuildList();
			for (int i = 0; i < WrapItemMax; ++i)
			{
				GameObject goClone = Instantiate(objPrefab) as GameObject;
				Utility.Game.sharedSB.AppendFormat("guild_{0:D3}", i);
				goClone.name = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
				Transform cloneTr = goClone.transform;
				cloneTr.parent = tr;
				cloneTr.localPosition = Vector3.zero;
				cloneTr.localRotation = Quaternion.identity;
				cloneTr.localScale = Vector3.one;
                UIGuildList uiSlot = goClone.GetComponent<UIGuildList>();
				ListGuilds.Add(uiSlot);
			}
		}
	}
		
	void ResetGuildData(bool bUpdateData)
	{
		// realIndex runs from 0 to -(Count-1), e.g. 12 guilds give minIndex -11.
		WrapContent.minIndex = -1 * (guildDatas.Count - 1);
		for (int i = 0; i < ListGuilds.Count; ++i)
		{
			ListGuilds[i].cachedGameObject.SetActive(i < guildDatas.Count);
		}

		if (!WrapContent.cachedGameObject.activeSelf)
		{
			WrapContent.cachedGameObject.SetActive(true);
		}

		if (bUpdateData)
		{
			WrapContent.ResetChildPositions();
		}
	}

	void OnInitializeGuildList(GameObject go, int wrapIndex, int realIndex)
	{	
		realIndex = Mathf.Abs(realIndex);
		if (guildDatas.Count > realIndex)
		{
			if (!ListGuilds[wrapIndex].cachedGameObject.activeSelf)
			{
				ListGuilds[wrapIndex].cachedGameObject.SetActive(true);
			}
			
			// Rows are shown with no rank type and rank 0.
			ListGuilds[wrapIndex].SetData(guildDatas[realIndex], UIGuildRaidMng_NowRank.eRankType.None, 0 );
		}
		else
		{
			if (ListGuilds[wrapIndex].cachedGameObject.activeSelf)
			{
				ListGuilds[wrapIndex].cachedGameObject.SetActive(false);
			}
		}
	}

	public void OnClick_FindGuild()
	{
		// Searches with empty text or with text equal to the input's defaultText are skipped.
		if (string.IsNullOrEmpty(Input_Find.value) || Input_Find.value == Input_Find.defaultText)
		{
			return;
		}

		guildDatas.Clear();
        NetWork_LoadGuildFind kNetWork = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOADGUILD_FIND, NetLoadFindGuild) as NetWork_LoadGuildFind;
        // Name searches always use filter 0, whatever tab is selected, and SearchFilter is left
        // unchanged.
        kNetWork.Send(0, Input_Find.value, guildDatas);
	}
	
	public void OnClick_Refresh()
	{
		UpdateGuildDatas();
	}
}
