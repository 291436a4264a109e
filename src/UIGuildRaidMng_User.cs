/*
 * Shows a guild raid ranking of individual players in one of two tabs, using a pool of eight
 * recycled row slots over a list filled by a network request. The selected tab is kept in
 * selectrank_type_tab, and OpenUI presses that tab again through the button. Its callback sets the
 * type and title and sends the request. The reply rebuilds the rows and resets the scroll
 * position; there is no paging.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One player's row in a raid ranking, with player, guild, hero and raid score fields.
/// </summary>
public class GuildUserRank
{
    public int		    iRank;
    
    public long         uid;
    public int          DbIndex;
    public string       nickName;
	public string       guildName;
    public int          userLevel;
    public int          heroIndex;
    public int          heroGrade;
    public int          heroLevel;
    public int          heroTranscendLevel;
    public int          heroDeathKnightLevel;
    public byte         RaidRank;   
    public long         RaidScore;

    /// <summary>
    /// Orders by RaidScore from high to low: a score of 500 against 300 returns -1, so 500 comes
    /// first; equal scores return 0.
    /// </summary>
    public static int ComparePointFunc(GuildUserRank u1, GuildUserRank u2)
    {
        if (u1.RaidScore > u2.RaidScore)
            return -1;
        
        if (u1.RaidScore < u2.RaidScore)
            return 1;
        
        return 0;
    }
}

public class UIGuildRaidMng_UserRank : MonoBehaviour 
{
	const int WrapItemMax = 8;
	
	public enum eRankType
	{
		None = 0,
		CurrentRaidRank = 1,
		StackedRank = 2,
	}
	
	eRankType CurrentUIType;
	
	protected GameObject mGo;
	[HideInInspector]
	public GameObject cachedGameObject { get { if (mGo == null) mGo = this.gameObject; return mGo; } }
	
	public UIScrollView RankScollView;
	public UIWrapContent WrapContent;
	
	public ButtonMulty multyButton;
	public UILabel LbTitle;

	/// <summary>
	/// Not reset on close, so reopening returns to the last tab chosen.
	/// </summary>
	int selectrank_type_tab;
	
	RecycleList<GuildUserRank> UserDatas = new RecycleList<GuildUserRank>(100);
	List<UIRaidUserRank> ListUsers = new List<UIRaidUserRank>(WrapItemMax);
	
    void Awake()
	{		
		// Tab presses on the button call SelectedRankType with the tab index.
		multyButton.eventDele = this.SelectedRankType;
		selectrank_type_tab = 0;
	}

	public void OpenUI()
	{
		cachedGameObject.SetActive(true);
		InitUIRankData();
		
		multyButton.ForceClickButton(selectrank_type_tab);
	}
	
    void OnDisable()
	{
		// The rows are dropped whenever the object is disabled, so they are not kept between
		// opens.
		UserDatas.Clear();
	}

    public void CloseUI()
	{
		WrapContent.cachedGameObject.SetActive(false);
        cachedGameObject.SetActive(false);
    }

	void GetUserRankDatas()
	{
		// Both requests use the same reply callback and the same list; only the packet type
		// differs.
		if (CurrentUIType == eRankType.CurrentRaidRank)
		{
			NetWork_LoadGuildRaidIndividual kNetWork = Singleton<NetWorkObject>.instance.GetPacket(
				PacketCode.COMM_PROTOCOL_LOADGUILDRAID_INDIVIDUAL, NetLoadRankUser) as NetWork_LoadGuildRaidIndividual;
			kNetWork.Send(UserDatas);
		}
		else if (CurrentUIType == eRankType.StackedRank)
		{
			NetWork_LoadGuildRaidCumulative kNetWork = Singleton<NetWorkObject>.instance.GetPacket(
				PacketCode.COMM_PROTOCOL_LOADGUILDRAID_CUMULATIVE, NetLoadRankUser) as NetWork_LoadGuildRaidCumulative;
			kNetWork.Send( UserDatas);
		}
	}
	
	void NetLoadRankUser(ErrorCode Code)
	{	
		if (Code == ErrorCode.Success)
		{
			ResetUserData(true);

			RankScollView.ResetPosition();
			RankScollView.DisableSpring();
		}
	}
	
	void InitUIRankData()
	{
		if (WrapContent.onInitializeItem == null)
		{
			WrapContent.onInitializeItem = this.OnInitializeUserList;
		}

		// Slots are cloned only on the first open and reused afterwards.
		if ( ListUsers.Count == 0)
		{
			Utility.Game.sharedSB.Length = 0;
			Transform tr = WrapContent.transform;
			UnityEngine.Object objPrefab = UIRaidUserRank.GetPrefab_UIRaidUserRank();
			for (int i = 0; i < WrapItemMax; ++i)
			{
				GameObject goClone = Instantiate(objPrefab) as GameObject;
				Utility.Game.sharedSB.AppendFormat("user_{0:D3}", i);
				goClone.name = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
				Transform cloneTr = goClone.transform;
				cloneTr.parent = tr;
				cloneTr.localPosition = Vector3.zero;
				cloneTr.localRotation = Quaternion.identity;
				cloneTr.localScale = Vector3.one;
				UIRaidUserRank uiSlot = goClone.GetComponent<UIRaidUserRank>();
				ListUsers.Add(uiSlot);
			}
		}
	}
		
	void ResetUserData(bool bUpdateData)
	{
		// realIndex runs from 0 down to -(Count-1), e.g. 30 players give minIndex -29.
		WrapContent.minIndex = -1 * (UserDatas.Count - 1);
		for (int i = 0; i < ListUsers.Count; ++i)
		{
			ListUsers[i].cachedGameObject.SetActive(i < UserDatas.Count);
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

	void OnInitializeUserList(GameObject go, int wrapIndex, int realIndex)
	{	
		// The wrap content gives zero or negative indices. The absolute value is the row in
		// UserDatas, and an index past the end hides the slot.
		realIndex = Mathf.Abs(realIndex);
		if (UserDatas.Count > realIndex)
		{
			if (!ListUsers[wrapIndex].cachedGameObject.activeSelf)
			{
				ListUsers[wrapIndex].cachedGameObject.SetActive(true);
			}
			
			ListUsers[wrapIndex].SetData(UserDatas[realIndex], CurrentUIType);
		}
		else
		{
			if (ListUsers[wrapIndex].cachedGameObject.activeSelf)
			{
				ListUsers[wrapIndex].cachedGameObject.SetActive(false);
			}
		}
	}
	
	void SelectedRankType(int i)
	{
		selectrank_type_tab = i;
		LbTitle.text = Localization.Get(multyButton.LocalizationKeys[i]);

		// Tab 0 is the current raid ranking; any other index is the stacked ranking.
		if ( i == 0)
		{
			CurrentUIType = eRankType.CurrentRaidRank;
		}
		else
		{
			CurrentUIType = eRankType.StackedRank;
		}
		
		GetUserRankDatas();	
	}
	
}
