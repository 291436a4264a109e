/*
 * Shows a guild's history list, two ranking panels and trophy counts. OpenUI builds nine pooled
 * rows once, then requests page 1 through the shared load-history packet. NetLoadHistory lays out
 * the rows and draws both rankings from arrays held on that same packet. As rows scroll,
 * UIWrapContent calls OnInitializeHistoryList, which binds entries by absolute index and requests
 * the next page when the last entry of a full page is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using Utility;

public class UIGuild_History : MonoBehaviour
{
    /// <summary>
    /// Rows are recycled while scrolling, so nine objects serve any number of entries.
    /// </summary>
    const int WrapItemMax = 9;
        [HideInInspector]
    public GameObject cachedGameObject { get { if (mGo == null) { mGo = gameObject; } return mGo; } }
    GameObject mGo;

    /// <summary>
    /// Holds the one-based number of the last page requested. OpenUI resets it to 1, and the paging
    /// check in OnInitializeHistoryList raises it.
    /// </summary>
    private int PageCount;
    private bool IsHeartRankOpen;
    private bool IsGuildRankOpen;
    /// <summary>
    /// Holds DragBG's designed height, captured in Awake. ResetHistoryData never shrinks the drag
    /// area below it.
    /// </summary>
    private int StartBGHeigh;

    public UIScrollView HistoryScroll;
    public UIWrapContent WrapContent;
    public UILabel LbHeartRanking;
    public UILabel LbGuildRanking;
    public UILabel []LbTrophies;
    public UISprite DragBG;

    List<UIGuildHistoryItem> ListHistorys = new List<UIGuildHistoryItem>();
    /// <summary>
    /// Passed to the packet's Send on every page request and cleared by CloseUI. The capacity only
    /// presizes the list.
    /// </summary>
    List<SGuildHistory> HistoryDatas = new List<SGuildHistory>(WrapItemMax);

    void Awake()
    {
        WrapContent.onInitializeItem = OnInitializeHistoryList;
        StartBGHeigh = (int)DragBG.height;
    }

    public void OpenUI()
    {
        InitUIHistoryData();

        // 전당
        for (int i = 0; i < Singleton<AccountInfo>.instance.guild.medals.Length; i++)
        {
            LbTrophies[i].text = Singleton<AccountInfo>.instance.guild.medals[i].ToString();
        }

        // Kept hidden until the first page arrives; ResetHistoryData turns it back on.
        WrapContent.gameObject.SetActive(false);

        cachedGameObject.SetActive(true);
        PageCount = 1;
        GetHistoryData(NetLoadHistory);
    }

    public void CloseUI()
    {
        // The rank arrays live on the shared packet object. After they are nulled, a ranking
        // refresh prints only blank lines until the next load.
        NetWork_LoadGuildHistory loadGuildRank = (NetWork_LoadGuildHistory)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_GUILDHISTORY);
        loadGuildRank.HeartRanks = null;
        loadGuildRank.GuildRanks = null;
        HistoryDatas.Clear();
        cachedGameObject.SetActive(false);
    }

    public void ClearObject()
    {
    }

    // 하트 기부 순위
    public void OnClick_OpenHeartRank()
    {
        // Each click toggles between 4 rows and 10 rows.
        IsHeartRankOpen = !IsHeartRankOpen;
        UpdateHeartRanking(IsHeartRankOpen ? 10 : 4);
    }

    /// <summary>
    /// Writes exactly ShowCount lines: a rank and a name where the packet has an entry, and a blank
    /// line otherwise. For example, ShowCount 4 with two names gives "1   A", "2   B" and two empty
    /// lines.
    /// </summary>
    void UpdateHeartRanking(int ShowCount = 4)
    {
        Game.sharedSB.Length = 0;

        NetWork_LoadGuildHistory loadGuildRank = (NetWork_LoadGuildHistory)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_GUILDHISTORY);
        if (loadGuildRank.HeartRanks != null)
        {
            for (int i = 0; i < ShowCount; i++)
            {
                if (loadGuildRank.HeartRanks.Length > i)
                {
                    if (loadGuildRank.HeartRanks[i].Length > 10)
                    {
                        // Names longer than 10 characters are cut to 10, and the cut value is
                        // written back into the packet array.
                        loadGuildRank.HeartRanks[i] = loadGuildRank.HeartRanks[i].Substring(0, 10);
                    }
                    Game.sharedSB.AppendFormat("{0}   {1}\n", i + 1, loadGuildRank.HeartRanks[i]);
                }
                else
                {
                    Game.sharedSB.Append("\n");
                }
            }
        }
        else
        {
            for (int i = 0; i < ShowCount; i++)
            {
                Game.sharedSB.Append("\n");
            }
        }

        // Drops the final newline so no trailing blank line is left. ShowCount is 4 or 10 at every
        // call here, so the builder is never empty at this point.
        Game.sharedSB.Remove(Game.sharedSB.Length - 1, 1);
        LbHeartRanking.text = Game.sharedSB.ToString();
        Game.sharedSB.Length = 0;
    }

    // 레이드 순위
    public void OnClick_OpenGuildRank()
    {
        IsGuildRankOpen = !IsGuildRankOpen;
        UpdateRaidRanking(IsGuildRankOpen ? 10 : 4);
    }

    /// <summary>
    /// Uses the same layout as UpdateHeartRanking, drawn from GuildRanks into LbGuildRanking.
    /// </summary>
    void UpdateRaidRanking(int ShowCount = 4)
    {
        Game.sharedSB.Length = 0;
        NetWork_LoadGuildHistory loadGuildRank = (NetWork_LoadGuildHistory)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_GUILDHISTORY);
        if (loadGuildRank.GuildRanks != null)
        {
            for (int i = 0; i < ShowCount; i++)
            {
                if (loadGuildRank.GuildRanks.Length > i)
                {
                    if (loadGuildRank.GuildRanks[i].Length > 10)
                    {
                        loadGuildRank.GuildRanks[i] = loadGuildRank.GuildRanks[i].Substring(0, 10);
                    }
                    Game.sharedSB.AppendFormat("{0}   {1}\n", i + 1, loadGuildRank.GuildRanks[i]);
                }
                else
                {
                    Game.sharedSB.Append("\n");
                }
            }
        }
        else
        {
            for (int i = 0; i < ShowCount; i++)
            {
                Game.sharedSB.Append("\n");
            }
        }

        Game.sharedSB.Remove(Game.sharedSB.Length - 1, 1);
        LbGuildRanking.text = Game.sharedSB.ToString();
        Game.sharedSB.Length = 0;
    }

    void GetHistoryData(NetworkDelegate callback)
    {
        // The callback chosen here decides whether the response goes to NetLoadHistory or
        // NetLoadHistory_NextPage.
        NetWork_LoadGuildHistory loadGuildHistory = (NetWork_LoadGuildHistory)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_GUILDHISTORY, callback);
        loadGuildHistory.Send(PageCount, HistoryDatas);
    }

    void NetLoadHistory(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            ResetHistoryData(true);
            HistoryScroll.ResetPosition();
            HistoryScroll.DisableSpring();

            UpdateHeartRanking();
            UpdateRaidRanking();
        }
    }

    void NetLoadHistory_NextPage(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            // Only the scroll range grows here. A page is requested only when the count is a
            // multiple of 10, so all nine rows are already active.
            WrapContent.minIndex = -(HistoryDatas.Count -1);
        }
    }

    void InitUIHistoryData()
    {
        if (ListHistorys.Count == 0)
        {
            Game.sharedSB.Length = 0;
            Transform ScrollTrans = WrapContent.transform;
            
            Object GuildHistory = UIGuildHistoryItem.GetPrefab_UIGuildHistoryItem();

            for (int i = 0; i < WrapItemMax; i++)
            {
                GameObject go = Instantiate(GuildHistory) as GameObject;
                Game.sharedSB.AppendFormat("history_{0:D3}", i);
                go.name = Game.sharedSB.ToString();
                Game.sharedSB.Length = 0;

                Transform tranf = go.transform;
                tranf.parent = ScrollTrans;
                tranf.localPosition = Vector3.zero;
                tranf.localRotation = Quaternion.identity;
                tranf.localScale = Vector3.one;

                UIGuildHistoryItem HistoryItem = go.GetComponent<UIGuildHistoryItem>();
                ListHistorys.Add(HistoryItem);
            }
        }
    }

    void ResetHistoryData(bool bUpdateData)
    {
        // UIWrapContent counts downward, so real indices run from 0 to -(Count - 1). With 23
        // entries, minIndex is -22.
        WrapContent.minIndex = -(HistoryDatas.Count - 1);
        // For example, 23 entries at an itemSize of 100 give a height of 2305, unless StartBGHeigh
        // is larger.
        DragBG.height = Mathf.Max(StartBGHeigh, (HistoryDatas.Count * WrapContent.itemSize) + 5);

        for (int i = 0; i < ListHistorys.Count; i++)
        {
            // Only the first Count rows stay visible; with 5 entries, rows 5 to 8 are hidden.
            ListHistorys[i].cachedGameObject.SetActive(i < HistoryDatas.Count ? true : false);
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

    void OnInitializeHistoryList(GameObject go, int wrapIndex, int realIndex)
    {
        // Real indices are zero or negative, so the absolute value is the position in
        // HistoryDatas.
        realIndex = Mathf.Abs(realIndex);

        if (HistoryDatas.Count > realIndex)
        {
            // 멤버 활성화
            if (ListHistorys[wrapIndex].cachedGameObject.activeSelf == false)
            {
                ListHistorys[wrapIndex].cachedGameObject.SetActive(true);
            }

            ListHistorys[wrapIndex].SetData(HistoryDatas[realIndex]);
        }
        else
        {
            // 멤버 비활성화
            if (ListHistorys[wrapIndex].cachedGameObject.activeSelf == true)
            {
                ListHistorys[wrapIndex].cachedGameObject.SetActive(false);
            }
        }

        // 페이지 증가
        if (HistoryDatas.Count >= 10 * PageCount && HistoryDatas.Count % 10 == 0 && ((HistoryDatas.Count - 1) <= realIndex))
        {
            // This runs when the list holds at least PageCount full pages of 10, the count is an
            // exact multiple of 10 and the last entry is being bound. For example, PageCount 1
            // with 10 entries at index 9 requests page 2. If that page returns 5 entries, 15 is
            // not a multiple of 10 and paging stops.
            PageCount = PageCount + 1;
            GetHistoryData(NetLoadHistory_NextPage);
            HistoryScroll.DisableSpring();
            if (UICamera.current != null)
            {
                // Treats the current touch as released, which ends the drag while the next page
                // loads.
                UICamera.current.ProcessTouch(false, true);
            }
        }
    }
}
