/*
 * Shows guild war rankings in two tabs. Tab 0 holds this week's data from Rank, Point and
 * CurrentRewards, and tab 1 holds last week's data from TotalRank, TotalPoint and the TotalRanks
 * rows in a recycling wrap list. Each tab click sends a request packet, and on success the
 * callback force-clicks the tab. OnSelectTab then rebuilds the labels and records OldTabIndex, so
 * clicking the tab already shown does nothing. The public data fields are not assigned in this
 * class. Last week's data is requested only once per instance, and isRequestedRank reuses it
 * afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 길드 - 랭킹(현재 랭킹, 지난 주 랭킹)
/// </summary>
public class Popup_GuildWarRank : SingletonUiInterface
{
    #region MonoBehaviour Functions
    static protected Popup_GuildWarRank s_Instance;
    #endregion

    #region Variables
    /// <summary>
    /// Initial capacity of TotalRanks.
    /// </summary>
    public const int TotalRankCount = 100;

    [HideInInspector]
    public int Rank;
    [HideInInspector]
    public int Point;
    [HideInInspector]
    public int[] CurrentRewards = new int[5];
    [HideInInspector]
    public int TotalRank;
    [HideInInspector]
    public int TotalPoint;
    [HideInInspector]
    public List<UIGW_RankItem.SGW_Rank> TotalRanks = new List<UIGW_RankItem.SGW_Rank>(TotalRankCount);

    /// <summary>
    /// Number of recycled row items that back RankWrap.
    /// </summary>
    const int WrapCount = 7;
    #endregion

    #region UI Variables
    [SerializeField]
    SimpleTabs Tabs;
    [SerializeField]
    UILabel LbRankDesc;
    [SerializeField]
    UILabel LbRankTitle;
    [SerializeField]
    UILabel LbRank;
    [SerializeField]
    UILabel LbRankScoreTitle;
    [SerializeField]
    UILabel LbRankScore;
	[SerializeField]
	GameObject SpRaidPointIcon;

	[SerializeField]
    GameObject TotalRankParent;
    [SerializeField]
    UIWrapContent RankWrap;
    [SerializeField]
    UILabel[] LbRewards = new UILabel[5];
    [SerializeField]
    GameObject CurrentRankParent;
    
	[SerializeField]
	UIGW_RankItem[] RankItems = new UIGW_RankItem[WrapCount];

    bool isRequestedRank = false;
    #endregion

    #region Functions
    /// <summary>
    /// Wires the tab and wrap callbacks. The rank list and the popup start hidden until the first
    /// load succeeds.
    /// </summary>
    public override void Init()
    {
        base.Init();

        Tabs.Init(false);
        Tabs.SelectedCallback = OnSelectTab;

        RankWrap.onInitializeItem = OnInitializeTotalRank;

        RankWrap.cachedGameObject.SetActive(false);
        cachedGameObject.SetActive(false);
    }

    public void OpenPopup()
    {
        OnClickCurrentRank();
    }

    #region 길드 - 이번 주 랭킹 정보 보기
    public void OnClickCurrentRank()
    {
        // OldTabIndex starts at -1, so the first call after Init always sends the request.
        if (OldTabIndex == 0)
            return;

        NetWork_GuildWar_ThisWeekRank pkt = (NetWork_GuildWar_ThisWeekRank)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_THISWEEK_RANK, NetLoadCurrentRank);
        pkt.Send(Singleton<AccountInfo>.instance.guild.uid);
    }

    void NetLoadCurrentRank(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
            return;
        
        // The window opens only after a successful load, so a failed first request leaves the
        // popup closed.
        if (!cachedGameObject.activeSelf)
            OpenWindow();

        // Forcing tab 0 goes through OnSelectTab, which fills the labels from this week's fields.
        Tabs.ForceClickTab(0);
    }
    #endregion

    #region 길드 - 저번 주 랭킹 정보 보기
    public void OnClickTotalRank()
    {
        if (OldTabIndex == 1)
            return;

        // Once last week's data has loaded, later tab switches redraw it without a new request.
        if(isRequestedRank)
        {
            NetLoadTotalRank(ErrorCode.SUCCESS);
            return;
        }

        NetWork_GuildWar_LastWeekRank pkt = (NetWork_GuildWar_LastWeekRank)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_LASTWEEK_RANK, NetLoadTotalRank);
        pkt.Send(Singleton<AccountInfo>.instance.guild.uid);
    }

    void NetLoadTotalRank(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
            return;

        // The flag is set only on success, so a failed request is sent again on the next click.
        isRequestedRank = true;
        Tabs.ForceClickTab(1);
    }
    #endregion
    
    /// <summary>
    /// -1 means no tab has been shown yet, so neither early return fires on the first click.
    /// </summary>
    int OldTabIndex = -1;
    void OnSelectTab(int index)
    {
        if (index == 0)
            ChangeUI_CurrentRank();
        else
            ChangeUI_TotalRank();

        OldTabIndex = index;
    }

    void ChangeUI_CurrentRank()
    {
        LbRankDesc.text = Localization.Get("GW_CurrentRankDesc");
        LbRankTitle.text = Localization.Get("CurrentRank");
        LbRankScoreTitle.text = Localization.Get("StackedPoint");
		SpRaidPointIcon.SetActive(true);

        // sharedSB is a shared StringBuilder. It is cleared before and after each use so that text
        // never carries over into the next label.
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.RankFormat), Rank);
        LbRank.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.ScoreFormat), Point); 
        LbRankScore.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;

        TotalRankParent.SetActive(false);
        CurrentRankParent.SetActive(true);

        // The loop runs over LbRewards, so CurrentRewards needs at least as many entries. For i =
        // 0 the line is formatted with place 1 and CurrentRewards[0].
        for (int i = 0; i < LbRewards.Length; ++i)
        {
            Utility.Game.sharedSB.AppendFormat(Localization.Get("GW_CurrentReward"), i + 1, CurrentRewards[i]);
            LbRewards[i].text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;
        }
    }

    void ChangeUI_TotalRank()
    {
        LbRankDesc.text = Localization.Get("GW_RankDesc");
        LbRankTitle.text = Localization.Get("GuildRank");
        LbRankScoreTitle.text = Localization.Get("GuildScore");
		SpRaidPointIcon.SetActive(false);

		Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.RankFormat), TotalRank);
        LbRank.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.ScoreFormat), TotalPoint);
        LbRankScore.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;

        CurrentRankParent.SetActive(false);
        TotalRankParent.SetActive(true);

        // Wrap indices run from 0 downward, so a minimum of -(Count-1) allows Count rows. For
        // example, 100 ranks give a minIndex of -99.
        RankWrap.minIndex = -1 * (TotalRanks.Count - 1);
        RankWrap.cachedGameObject.SetActive(true);
    }
    
    void OnInitializeTotalRank(GameObject go, int wrapIndex, int realIndex)
    {
        // realIndex arrives as 0 or negative, and its absolute value is the list position: -5 maps
        // to TotalRanks[5].
        realIndex = Mathf.Abs(realIndex);

        // Recycled rows that fall past the end of the list are hidden instead of showing stale
        // data.
        if (TotalRanks.Count > realIndex)
        {
            if (!RankItems[wrapIndex].cachedGameObject.activeSelf)
                RankItems[wrapIndex].cachedGameObject.SetActive(true);
            RankItems[wrapIndex].SetData(TotalRanks[realIndex]);
        }
        else
        {
            if (RankItems[wrapIndex].cachedGameObject.activeSelf)
                RankItems[wrapIndex].cachedGameObject.SetActive(false);
        }
    }
    #endregion

    #region MonoBehaviour Functions
    static public Popup_GuildWarRank instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = FindObjectOfType(typeof(Popup_GuildWarRank)) as Popup_GuildWarRank;

            if (s_Instance == null)
            {
                GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UIGuildWar, typeof(Popup_GuildWarRank).Name);
                GameObject goInstance = Instantiate(prefab) as GameObject;
                s_Instance = goInstance.GetComponent(typeof(Popup_GuildWarRank)) as Popup_GuildWarRank;
                s_Instance.Init();
            }
            return s_Instance;
        }
    }

    public void OnDestroy()
    {
        s_Instance = null;
    }

    virtual protected void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = cachedGameObject.GetComponent<Popup_GuildWarRank>();
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }
    #endregion
}
