/*
 * Ranking popup for the treasure hell mode. It keeps a single instance, found in the scene or
 * spawned from the UITreasure bundle, shows the player's cleared floor and time, and fills a
 * recycled scroll list from NetDataManager.TreasureHellRankList. Init copies the shared list
 * reference and hooks UpdateListIndex to the wrap content, so it has to run before OpenPopup.
 * OpenPopup builds the row objects and resets the scroll, and the wrap content then calls
 * UpdateListIndex for each row that comes into view. Closing with a true result clears the shared
 * list and sets it to null, so a later opening needs new data from NetDataManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreasureHellRankInfo
{
    public int iRank = 0;
    public long UserSeq = 0L;
    public int DbIndex = 0;
    public int iHeroIndex = 0;
    public int iHeroGrade = 0;
    public int iHeroLevel = 0;
    public int iHeroDeathKnightLevel = 0;
    public int iLevel = 0;      //미사용
    public string strNickName = "";
    public string strGuildName = "";

    //추가된 랭킹 인포
    public int iFloor;          //최고 클리어 층
    public long lTime;          //소숫점 버림된 초단위

    /// <summary>
    /// Comparison for List.Sort that orders by ascending iRank. Equal ranks return 0, so their
    /// relative order after sorting is not fixed.
    /// </summary>
    public static int SortRank(TreasureHellRankInfo Rank1, TreasureHellRankInfo Rank2)
    {
        if (Rank1.iRank < Rank2.iRank) return -1;
        if (Rank1.iRank > Rank2.iRank) return 1;
        return 0;
    }
}



public class Popup_TreasureHellRank : SingletonUiInterface
{
    public static readonly string prefab_TreasureHellRankListItem = "TreasureHellRankListItem";

    protected static Popup_TreasureHellRank s_Instance;

    public UIScrollView scrollView;
    public UIWrapContent wrapContent;
    /// <summary>
    /// Number of row objects built per opening; the wrap content reuses these seven rows for any
    /// number of ranks.
    /// </summary>
    private readonly int listMax = 7;

    public UILabel LbMyStage;               //트레저 헬 현재 클리어 스테이지
    public UILabel LbMyClearedTime;         //트레저 헬 현재 클리어 시간

    private UITreasureHellRankListItem[] listItems;
    private List<TreasureHellRankInfo> rankList;

    /// <summary>
    /// Returns the cached instance, else searches the scene, else instantiates the prefab named
    /// after this class and calls Init on it. A scene-found instance is returned without that Init
    /// call.
    /// </summary>
    public static Popup_TreasureHellRank instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(Popup_TreasureHellRank)) as Popup_TreasureHellRank;
            }

            // Object not found, let's create it
            if (s_Instance == null)
            {
                GameObject go = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UITreasure, typeof(Popup_TreasureHellRank).Name, ResourceManager.StringKeys.ext)) as GameObject;

                s_Instance = go.GetComponent(typeof(Popup_TreasureHellRank)) as Popup_TreasureHellRank;
                s_Instance.Init();
            }

            return s_Instance;
        }
    }

    public void OnDestroy()
    {
        s_Instance = null;
    }

    /// <summary>
    /// The first instance to wake registers itself. A later one destroys only its own component,
    /// not its GameObject, so s_Instance keeps pointing at the first.
    /// </summary>
    protected virtual void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = cachedGameObject.GetComponent<Popup_TreasureHellRank>();
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }

    public static bool IsInstantiate()
    {
        return (s_Instance != null);
    }

    public override void Init()
    {
        base.Init();

        // When the shared list is null, rankList keeps whatever it held before, and UpdateList
        // later reads rankList.Count.
        if (NetDataManager.TreasureHellRankList != null)
        {
            rankList = NetDataManager.TreasureHellRankList;
        }

        wrapContent.onInitializeItem = UpdateListIndex;
    }

    public void OpenPopup()
    {
        // A cleared stage of 0 or less leaves the label with its previous text.
        if( Singleton<AccountInfo>.instance.stage.treasureHellClearedStage > 0)
        {
            LbMyStage.text = Utility.Game.AppendForamtString(Localization.Get(LocKeys.FloorNumber), Singleton<AccountInfo>.instance.stage.treasureHellClearedStage);
        }

        // The time label is left untouched at or above the marker value, so it keeps the text it
        // had.
        if(Singleton<AccountInfo>.instance.stage.treasureHellClearedTime < 10000000000L)     //10000000000 : 레벨도달 안했을때 값
        {
            LbMyClearedTime.text = GetSecondsTimeFormat(Singleton<AccountInfo>.instance.stage.treasureHellClearedTime);
        }

        // Runs on every opening and creates seven new rows under the wrap content each time.
        PrecachedListItem();

        OpenWindow();
        UpdateList(true);
    }

    /// <summary>
    /// Treats the input as milliseconds and drops the fraction of a second. For example, 125400
    /// gives sec 125, which is passed as 2 minutes and 5 seconds.
    /// </summary>
    string GetSecondsTimeFormat(long second)
    {
        int sec = (int)(second / 1000);
        string time = Utility.Game.GetTimeFormat(sec / 60, sec % 60);

        return time;
    }

    /// <summary>
    /// A false result does nothing at all, and the window stays open.
    /// </summary>
    public void ClosePopup(bool bResult)
    {
        if (bResult == true)
        {
            if (NetDataManager.TreasureHellRankList != null)
            {
                NetDataManager.TreasureHellRankList.Clear();
                NetDataManager.TreasureHellRankList = null;
            }

            CloseWindow(bResult);
        }
    }

    public void OnClickClose()
    {
        ClosePopup(true);
    }

    /// <summary>
    /// Passed to each row in SetData as its callback; a true result hides this window without
    /// closing it or clearing the rank data.
    /// </summary>
    public void DeActivePopup(bool bResult)
    {
        if (bResult == true)
        {
            cachedGameObject.SetActive(false);
        }
    }

    public void ActivePopup()
    {
        cachedGameObject.SetActive(true);
    }

    void PrecachedListItem()
    {
        listItems = new UITreasureHellRankListItem[listMax];

        Transform parent = this.wrapContent.transform;

        for (int i = 0; i < listMax; i++)
        {
            GameObject go = Instantiate(GetPrefab_TreasureHellRankListItem()) as GameObject;
            // The shared StringBuilder is emptied before each name and again after the loop, so no
            // text leaks into other users of it.
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(typeof(UITreasureHellRankListItem).Name);
            Utility.Game.sharedSB.Append(i.ToString());
            go.name = Utility.Game.sharedSB.ToString();

            Transform t = go.transform;
            t.parent = parent;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;

            listItems[i] = go.GetComponent<UITreasureHellRankListItem>();
        }

        Utility.Game.sharedSB.Length = 0;

        // Orders the children by name, UITreasureHellRankListItem0 through 6, which matches
        // creation order for these seven rows.
        wrapContent.SortAlphabetically();
    }

    void UpdateList(bool bInitScroll = false)
    {
        // The wrap content counts real indexes down from 0, so 20 ranks give a minIndex of -19,
        // and UpdateListIndex negates it back. An empty list gives a minIndex of 1.
        this.wrapContent.minIndex = -(rankList.Count - 1);

        // All rows start hidden; UpdateListIndex reactivates only rows mapped to an existing rank,
        // so spare rows stay hidden.
        for (int i = 0; i < listItems.Length; i++)
            listItems[i].cachedGameObject.SetActive(false);

        if (bInitScroll)
        {
            wrapContent.ResetChildPositions();

            scrollView.ResetPosition();
        }
        else
        {
            wrapContent.UpdateDatas();
        }
    }

    void UpdateListIndex(GameObject go, int wrapIndex, int realIndex)
    {
        // Turns the wrap content's non-positive index into a list position; for example, -3
        // becomes rank entry 3. Out-of-range positions leave the row hidden.
        realIndex = -realIndex;

        if (realIndex < 0 || realIndex >= rankList.Count)
            return;

        if (!listItems[wrapIndex].cachedGameObject.activeSelf)
            listItems[wrapIndex].cachedGameObject.SetActive(true);

        listItems[wrapIndex].SetData(rankList[realIndex], DeActivePopup );
    }

    public static UnityEngine.Object GetPrefab_TreasureHellRankListItem()
    {
        return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UITreasure, prefab_TreasureHellRankListItem, ResourceManager.StringKeys.ext);
    }
}
