/*
 * Shows a paged guild ranking list for one of three rank types, fetched over the network into
 * guildDatas and drawn through a recycled pool of seven row slots. OpenUI or a tab press picks the
 * type, resets paging and sends a request, and the reply callback rebuilds or extends the wrap
 * content. While a request is in flight, bGetData makes the row callback ignore scroll updates.
 * Reaching the last loaded row requests the next page, up to MaxPageCount pages, except for the
 * stacked ranking, which is loaded in one request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UIGuildRaidMng_NowRank : MonoBehaviour
{
	/// <summary>
	/// Number of row slots cloned once and reused by the wrap content as the list scrolls.
	/// </summary>
	const int WrapItemMax = 7;
	const int MaxPageCount = 10;

	public enum eRankType
	{
		None = 0,
		CurrentRaidRank = 1,
		LastRaidRank = 2,
		StackedRank = 3,		
	}
	
	eRankType CurrentUIType;

	protected GameObject mGo;
	[HideInInspector]
	public GameObject cachedGameObject { get { if (mGo == null) mGo = this.gameObject; return mGo; } }
	
	public UIScrollView GuildScollView;
	public UIWrapContent WrapContent;
	
	public ButtonMulty multyButton;
	public UILabel LbTitle;

	int PageCount;
	/// <summary>
	/// Row count after the last handled reply; a reply that leaves the count unchanged does not
	/// rebuild the rows.
	/// </summary>
	int OldDataCount;
	bool bGetData;
	
	RecycleList<SGuildListInfo> guildDatas = new RecycleList<SGuildListInfo>(100);
	List<UIGuildList> ListGuilds = new List<UIGuildList>(WrapItemMax);
	
	void Awake()
	{		
		if (multyButton != null)
		{
			multyButton.eventDele = this.SelectedRankType;
		}
	}
		
	public void OpenUI(eRankType InType)
	{
		CurrentUIType = InType;

		if (multyButton != null)
		{
			// The title is set here only for the two tab-driven types; for the current raid the
			// tab button is hidden and the title is left as it is.
			switch (CurrentUIType)
			{
			case eRankType.CurrentRaidRank:	
				break;
			case eRankType.LastRaidRank: 
				LbTitle.text = Localization.Get(multyButton.LocalizationKeys[0]);
				break;
			case eRankType.StackedRank: 
				LbTitle.text = Localization.Get(multyButton.LocalizationKeys[1]);
				break;
			}

			multyButton.cachedGameObject.SetActive(CurrentUIType != eRankType.CurrentRaidRank );
		}

		cachedGameObject.SetActive(true);
		InitUIGuildData();
		
		PageCount = 1;
		GetGuildDatas(NetLoadRankGuild);		
	}
	
    void OnDisable()
	{
		OldDataCount = 0;
		guildDatas.Clear();
	}

    public void CloseUI()
	{
		WrapContent.cachedGameObject.SetActive(false);
        cachedGameObject.SetActive(false);
    }
	
	public void ClearDatas()
	{
	}
	
	void GetGuildDatas(NetworkDelegate callback)
	{
		// Set before the send and cleared in both reply callbacks, whether or not the request
		// succeeded.
		bGetData = true;

		if (CurrentUIType == eRankType.CurrentRaidRank)
		{
			NetWork_GuildRaidRank kNetWork = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_GUILDRAID_RANK, callback) as NetWork_GuildRaidRank;
			kNetWork.Send(PageCount, guildDatas);		
		}
		else if (CurrentUIType == eRankType.LastRaidRank)
		{
			NetWork_LoadGuildRank kNetWork = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDRANK, callback) as NetWork_LoadGuildRank;
			kNetWork.Send(PageCount, guildDatas);
		}
		else if (CurrentUIType == eRankType.StackedRank)
		{
			// The stacked ranking request carries no page number.
			NetWork_LoadGuildCumulative kNetWork = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOADGUILD_CUMULATIVE, callback) as NetWork_LoadGuildCumulative;
			kNetWork.Send(guildDatas);			
		}
	}
	
	void NetLoadRankGuild(ErrorCode Code)
	{	
		bGetData = false;

		if (Code == ErrorCode.Success)
		{
			// Rows are rebuilt only when the reply changed the row count, but the scroll position
			// is reset on any success.
			if (OldDataCount != guildDatas.Count)
			{
				OldDataCount = guildDatas.Count;
				ResetGuildData(true);
			}
			
			GuildScollView.ResetPosition();
			GuildScollView.DisableSpring();
		}
	}
	
	void NetLoadRankGuild_NextPage(ErrorCode Code)
	{	
		bGetData = false;

		if (Code == ErrorCode.Success && OldDataCount != guildDatas.Count)
		{
			OldDataCount = guildDatas.Count;
			// Rows use realIndex 0 down to -(Count-1), so 25 rows give minIndex -24.
			WrapContent.minIndex = -1 * (guildDatas.Count - 1);
			WrapContent.UpdateDatas();
		}
	}
	
	void InitUIGuildData()
	{
		if (WrapContent.onInitializeItem == null)
		{
			WrapContent.onInitializeItem = this.OnInitializeGuildList;
		}
		
		// Slots are cloned only on the first open and kept for later opens.
		if (ListGuilds.Count == 0)
		{
			Utility.Game.sharedSB.Length = 0;
			Transform tr = WrapContent.transform;
			UnityEngine.Object objPrefab = UIGuildList.GetPrefab_UIGuildList_Rank();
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
		WrapContent.minIndex = -1 * (guildDatas.Count - 1);
		for (int i = 0; i < ListGuilds.Count; ++i)
		{
			// Only the first Count slots are shown when there are fewer rows than slots, e.g. 4
			// rows leave slots 4 to 6 hidden.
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
		if (bGetData)
		{
			return;
		}

		// The wrap content reports rows as zero or negative indices; the absolute value is the
		// position in guildDatas.
		realIndex = Mathf.Abs(realIndex);
		if (guildDatas.Count > realIndex)
		{
			if (!ListGuilds[wrapIndex].cachedGameObject.activeSelf)
			{
				ListGuilds[wrapIndex].cachedGameObject.SetActive(true);
			}
			
			ListGuilds[wrapIndex].SetData(guildDatas[realIndex], CurrentUIType, guildDatas[realIndex].iRank );
		}
		else
		{
			if (ListGuilds[wrapIndex].cachedGameObject.activeSelf)
			{
				ListGuilds[wrapIndex].cachedGameObject.SetActive(false);
			}
		}
		
		// The next page is requested when the last loaded row is shown, e.g. PageCount 1 with 10
		// rows at realIndex 9 moves to page 2. PageCount stops rising at 10, and
		// GetNetworkDataCount returns 0 for the stacked type.
		if (CurrentUIType != eRankType.StackedRank && MaxPageCount > PageCount && guildDatas.Count >= GetNetworkDataCount() && guildDatas.Count - 1 == realIndex)
		{
			PageCount++;
			GetGuildDatas(NetLoadRankGuild_NextPage);
			GuildScollView.DisableSpring();
			// Processes the current touch as a release, ending the drag that reached the end of
			// the list.
			if (UICamera.current != null)
				UICamera.current.ProcessTouch(false, true);
		}
	}
	
	void SelectedRankType(int i)
	{
		LbTitle.text = Localization.Get(multyButton.LocalizationKeys[i]);

		// Tab 0 is the previous raid ranking; any other index is the stacked ranking.
		if ( i == 0)
		{
			CurrentUIType = eRankType.LastRaidRank;
		}
		else
		{
			CurrentUIType = eRankType.StackedRank;
		}
		
		PageCount = 1;
		// Zeroing OldDataCount makes the first reply for the new tab rebuild the rows even if it
		// has the same count.
		OldDataCount = 0;
		GetGuildDatas(NetLoadRankGuild);		
	}
	
	int GetNetworkDataCount()
	{
		// The current and previous raid rankings need at least MaxPageCount rows before paging;
		// any other type returns 0.
		if (CurrentUIType == eRankType.CurrentRaidRank)
		{
			return MaxPageCount;
		}
		else if (CurrentUIType == eRankType.LastRaidRank)
		{
			return MaxPageCount;
		}

		return 0;
	}
}
