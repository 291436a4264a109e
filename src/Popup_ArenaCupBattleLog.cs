/*
 * Popup listing arena cup battle results by round, with group sub-tabs for the round of 16 and the
 * quarter-finals. OpenUI wires the tab callbacks, builds three recycled rows, locks round tabs not
 * yet reached, picks the starting tab from the battle-log packet, and renders through
 * NetAck_BattleLog. Choosing a round or group tab calls LoadServerData, which sends a request
 * whose reply arrives in NetAck_BattleLog. That method refreshes the tabs and rebuilds the rows
 * from ArenaCupDatas.ListBattleLogItem, and the rows read eCurRoundState and SelectedGroupIndex as
 * they are filled.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_ArenaCupBattleLog : SingletonUiInterface
{
    #region Variables
    protected static Popup_ArenaCupBattleLog s_Instance;

    public UIScrollView ScrollView;

    public UIWrapContent WrapContent;
    /// <summary>
    /// Pool of row widgets built once by InitUIBattleItemList; the wrap content moves these three
    /// rows around to show any number of log entries.
    /// </summary>
    List<UIArenaCupBattleResultItem> uiBattleLogItem = new List<UIArenaCupBattleResultItem>(WrapItemMax);
    const int WrapItemMax = 3;

    /// <summary>
    /// Order of tabs in RoundTabs; each value is used directly as a tab index.
    /// </summary>
    enum ETabMenu
    {
        RoundOf16 = 0,
        QuarterFinals = 1,
        SemiFinals = 2,
        Final = 3,
    }

    public SimpleTabs RoundTabs;

    public SimpleTabs RoundOf16Tabs;
    public SimpleTabs QuarterFinalsTabs;

    public GameObject RoundOf16Group;
    public GameObject QuarterFinalsGroup;

    /// <summary>
    /// SelectedGroupIndex is zero-based, while the group numbers sent to the server and passed to
    /// rows are one-based.
    /// </summary>
    ETabMenu SelectRoundTab;
    int SelectedGroupIndex;

    /// <summary>
    /// Round whose logs are on screen; every row receives it in SetData.
    /// </summary>
    ArenaCupInfo.ERoundState eCurRoundState;
    #endregion

    #region [SINGLETON]

    public static Popup_ArenaCupBattleLog instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(Popup_ArenaCupBattleLog)) as Popup_ArenaCupBattleLog;
            }
            if (s_Instance == null)
            {
                GameObject go = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIArenaCup, typeof(Popup_ArenaCupBattleLog).Name, ResourceManager.StringKeys.ext)) as GameObject;
                s_Instance = go.GetComponent(typeof(Popup_ArenaCupBattleLog)) as Popup_ArenaCupBattleLog;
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
        if (s_Instance == null)
        {
            s_Instance = this.cachedGameObject.GetComponent<Popup_ArenaCupBattleLog>();
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }
    #endregion

    #region [OVERRIDE METHOD]
    public override void Init()
    {
        base.Init();
    }
    #endregion

    #region [PUBLIC METHOD]
    public void OpenUI(ResultDelegate result = null)
    {
        OpenWindow(result);

        RoundTabs.Init(false);
        RoundTabs.SelectedCallback = OnSelectRoundTab;

        RoundOf16Tabs.Init(false);
        RoundOf16Tabs.SelectedCallback = OnSelectGroupTab;

        QuarterFinalsTabs.Init(false);
        QuarterFinalsTabs.SelectedCallback = OnSelectGroupTab;

        // 대진표 결과 WrapContent 초기 설정
        InitUIBattleItemList();

        WrapContent.onInitializeItem = OnInitializeUIBattleItemList;
        ResetUIBattleItemList(true);

        // 현재 리그에 따른 라운드 탭 잠금
        EnableRoundTabs();
        // NetAck_BattleLog is passed as the reply callback; here only the packet's iCurRound and
        // iGroupNum are read to choose the opening tab.
        NetWork_WinnersCup_Battle_Log Packet = (NetWork_WinnersCup_Battle_Log)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_WINNERSCUP_BATTLE_LOG, NetAck_BattleLog);
        eCurRoundState = (ArenaCupInfo.ERoundState)Packet.iCurRound;

        if (eCurRoundState == ArenaCupInfo.ERoundState.RoundOf16)
        {
            SelectRoundTab = ETabMenu.RoundOf16;
            // Round-of-16 groups 1 to 4 map to group tab indexes 0 to 3.
            SelectedGroupIndex = Packet.iGroupNum - 1;
        }
        else if (eCurRoundState == ArenaCupInfo.ERoundState.QuarterFinals)
        {
            SelectRoundTab = ETabMenu.QuarterFinals;
            // Group 1 opens the first quarter-final tab and any other group opens the second.
            if (Packet.iGroupNum == 1)
            {
                SelectedGroupIndex = 0;
            }
            else
            {
                SelectedGroupIndex = 1;
            }
        }
        else if (eCurRoundState == ArenaCupInfo.ERoundState.SemiFinals)
        {
            SelectRoundTab = ETabMenu.SemiFinals;
        }
        else
        {
            // Final and every other round, None included, open the last tab.
            SelectRoundTab = ETabMenu.Final;
        }

        // Called directly rather than after a send, so the popup draws at once from the data
        // ArenaCupDatas already holds.
        NetAck_BattleLog(ErrorCode.SUCCESS);
    }

    public void OnClickClose()
    {
        CloseWindow();
    }
    #endregion

    #region [PRIVATE METHOD]
    void InitUIBattleItemList()
    {
        // Rows are created only on the first open; later opens reuse them.
        if (uiBattleLogItem.Count == 0)
        {
            // 백터 아이템 생성
            Utility.Game.sharedSB.Length = 0;
            Transform trItems = WrapContent.transform;
            Object prefab = UIArenaCupBattleResultItem.GetPrefab_UIArenaCupBattleResultItem();
            for (int i = 0; i < WrapItemMax; ++i, Utility.Game.sharedSB.Length = 0)
            {
                GameObject go = Instantiate(prefab) as GameObject;
                // Zero-padded names such as BattleLogItem_000 keep creation order when
                // SortAlphabetically runs below.
                Utility.Game.sharedSB.AppendFormat("BattleLogItem_{0:D3}", i);
                go.name = Utility.Game.sharedSB.ToString();

                Utility.Game.sharedSB.Length = 0;
                Transform trItem = go.transform;
                // After parenting, local position, rotation and scale are reset so the prefab's
                // own transform does not offset the row.
                trItem.parent = trItems;
                trItem.localPosition = Vector3.zero;
                trItem.localRotation = Quaternion.identity;
                trItem.localScale = Vector3.one;

                UIArenaCupBattleResultItem script = go.GetComponent<UIArenaCupBattleResultItem>();
                uiBattleLogItem.Add(script);
            }
        }
        WrapContent.SortAlphabetically();
    }

    void OnInitializeUIBattleItemList(GameObject go, int wrapIndex, int realIndex)
    {
        // ResetUIBattleItemList sets minIndex negative, so real indexes run 0, -1, -2 and
        // downward; Abs turns -4 into log entry 4.
        realIndex = Mathf.Abs(realIndex);
        // A real index past the end of the log list hides the row instead of filling it.
        if (Singleton<ArenaCupDatas>.instance.ListBattleLogItem.Count > realIndex)
        {
            if (uiBattleLogItem[wrapIndex].cachedGameObject.activeSelf == false)
            {
                uiBattleLogItem[wrapIndex].cachedGameObject.SetActive(true);
            }
            // The group passed to the row is SelectedGroupIndex plus one, the one-based group of
            // the selected tab.
            uiBattleLogItem[wrapIndex].SetData(eCurRoundState, (SelectedGroupIndex + 1), Singleton<ArenaCupDatas>.instance.ListBattleLogItem[realIndex]);
        }
        else
        {
            if (uiBattleLogItem[wrapIndex].cachedGameObject.activeSelf == true)
            {
                uiBattleLogItem[wrapIndex].cachedGameObject.SetActive(false);
            }
        }
    }

    void ResetUIBattleItemList(bool bUpdateData = false)
    {
        // Lets the list scroll over exactly the loaded entries: 10 logs give minIndex -9, so real
        // indexes 0 to -9; an empty list gives 1.
        WrapContent.minIndex = 0 - (Singleton<ArenaCupDatas>.instance.ListBattleLogItem.Count - 1);
        for (int i = 0; i < uiBattleLogItem.Count; ++i)
        {
            // Pooled rows beyond the number of logs are hidden; for example, 2 logs leave row 2
            // inactive.
            if (i >= Singleton<ArenaCupDatas>.instance.ListBattleLogItem.Count)
            {
                uiBattleLogItem[i].cachedGameObject.SetActive(false);
            }
            else
            {
                uiBattleLogItem[i].cachedGameObject.SetActive(true);
            }
        }

        if (WrapContent.cachedGameObject.activeSelf == false)
        {
            WrapContent.cachedGameObject.SetActive(true);
        }

        if (bUpdateData == true)
        {
            // Puts the rows back at their starting slots so a newly loaded list begins at its
            // first entry.
            WrapContent.ResetChildPositions();
        }
    }

    void LoadServerData()
    {
        // None and group 0 remain only if SelectRoundTab is outside the four tabs.
        ArenaCupInfo.ERoundState tempRound = ArenaCupInfo.ERoundState.None;
        int tempGroupNum = 0;
        switch (SelectRoundTab)
        {
            case ETabMenu.RoundOf16:
                {
                    tempRound = ArenaCupInfo.ERoundState.RoundOf16;
                    tempGroupNum = SelectedGroupIndex + 1;
                }
                break;
            case ETabMenu.QuarterFinals:
                {
                    tempRound = ArenaCupInfo.ERoundState.QuarterFinals;

                    if (SelectedGroupIndex == 0)
                    {
                        tempGroupNum = 1;
                    }
                    else
                    {
                        // The second quarter-final tab requests group 3, not 2; the first requests
                        // group 1.
                        tempGroupNum = 3;
                    }
                }
                break;
            case ETabMenu.SemiFinals:
                {
                    tempRound = ArenaCupInfo.ERoundState.SemiFinals;
                }
                break;
            case ETabMenu.Final:
                {
                    tempRound = ArenaCupInfo.ERoundState.Final;
                }
                break;
        }

        // Set before sending so rows filled from the reply are labelled with the requested round.
        eCurRoundState = tempRound;
        NetWork_WinnersCup_Battle_Log Packet = (NetWork_WinnersCup_Battle_Log)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_WINNERSCUP_BATTLE_LOG, NetAck_BattleLog);
        // Only the grouped rounds send a group number; the semi-final and final send 0, and rank
        // and grade come from ArenaCupDatas.
        if (tempRound == ArenaCupInfo.ERoundState.RoundOf16 || tempRound == ArenaCupInfo.ERoundState.QuarterFinals)
        {
            Packet.Send((int)Singleton<ArenaCupDatas>.instance.eLeagueRank, Singleton<ArenaCupDatas>.instance.iLeagueGrade, tempGroupNum, (int)tempRound);
        }
        else
        {
            Packet.Send((int)Singleton<ArenaCupDatas>.instance.eLeagueRank, Singleton<ArenaCupDatas>.instance.iLeagueGrade, 0, (int)tempRound);
        }
    }

    void NetAck_BattleLog(ErrorCode Code)
    {
        // Any other code leaves the tabs and rows as they were.
        if (Code == ErrorCode.SUCCESS)
        {
            UpdateGroupTab();
            UpdateRoundTabs();
            ResetUIBattleItemList(true);
            // Returns the scroll to its start and stops any spring motion so the new list does not
            // glide into place.
            ScrollView.ResetPosition();
            ScrollView.DisableSpring();
        }
    }

    void UpdateGroupTab()
    {
        // Only the group strip of the selected round is shown; the semi-final and final have no
        // group tabs.
        if (SelectRoundTab == ETabMenu.RoundOf16)
        {
            RoundOf16Group.SetActive(true);
            QuarterFinalsGroup.SetActive(false);
            RoundOf16Tabs.ChangeTabImage(SelectedGroupIndex);
        }
        else if (SelectRoundTab == ETabMenu.QuarterFinals)
        {
            RoundOf16Group.SetActive(false);
            QuarterFinalsGroup.SetActive(true);
            QuarterFinalsTabs.ChangeTabImage(SelectedGroupIndex);
        }
        else
        {
            RoundOf16Group.SetActive(false);
            QuarterFinalsGroup.SetActive(false);
        }
    }

    void OnSelectGroupTab(int selectIndex)
    {
        SelectedGroupIndex = selectIndex;
        LoadServerData();
    }

    void UpdateRoundTabs()
    {
        RoundTabs.ChangeTabImage((int)SelectRoundTab);
    }

    void EnableRoundTabs()
    {
        // Tabs after the last round reached are blocked: a last round of QuarterFinals leaves tabs
        // 0 and 1 usable and blocks 2 and 3. Any other last round, None and Final included, opens
        // every tab.
        switch (Singleton<ArenaCupDatas>.instance.eLastRoundState)
        {
            case ArenaCupInfo.ERoundState.RoundOf16:
                {
                    for (int i = 0; i < RoundTabs.Length; i++)
                    {
                        if (i > 0)
                        {
                            RoundTabs.BlockTab(i, true);
                        }
                        else
                        {
                            RoundTabs.BlockTab(i, false);
                        }
                    }
                }
                break;
            case ArenaCupInfo.ERoundState.QuarterFinals:
                {
                    for (int i = 0; i < RoundTabs.Length; i++)
                    {
                        if (i > 1)
                        {
                            RoundTabs.BlockTab(i, true);
                        }
                        else
                        {
                            RoundTabs.BlockTab(i, false);
                        }
                    }
                }
                break;
            case ArenaCupInfo.ERoundState.SemiFinals:
                {
                    for (int i = 0; i < RoundTabs.Length; i++)
                    {
                        if (i > 2)
                        {
                            RoundTabs.BlockTab(i, true);
                        }
                        else
                        {
                            RoundTabs.BlockTab(i, false);
                        }
                    }
                }
                break;
            default:
                {
                    for (int i = 0; i < RoundTabs.Length; i++)
                    {
                        RoundTabs.BlockTab(i, false);
                    }
                }
                break;
        }
    }

    void OnSelectRoundTab(int selectIndex)
    {
        SelectRoundTab = (ETabMenu)selectIndex;
        // A newly chosen round always starts at its first group.
        SelectedGroupIndex = 0;
        LoadServerData();
    }
    #endregion
}
