/*
 * Shows the arena battle panel with three sub-tabs: normal rivals, instructors and defence
 * history. All three are drawn in one wrapping scroll list. Opening the panel requests the
 * instructor data, and only after that reply does it update the red mark, possibly announce a
 * newly unlocked instructor and reselect the last sub-tab. The normal and history tabs request
 * their lists from the server, while the instructor tab reuses data already loaded; each path ends
 * in NetAck_List, which rebuilds the list from eight pooled rows per tab.
 */
using UnityEngine;

public class UIArena_Battle : MonoBehaviour
{
    public enum eArenaBattleTab
    {
        Normal,
        Instructor,
        History,
    }

    protected GameObject mGo;
    [HideInInspector]
    public new GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
    
    public UIScrollView ScrollList;
    public UIWrapContent WrapList;

    public SimpleTabs Tabs;

    public UIButton BtRefresh;
    public UISprite SpRedMark;

    private UIArenaList_NormalBattle[] ListNormal;
    private UIArenaList_InstructorBattle[] ListInstructor;
    private UIArenaList_History[] ListHistory;


    /// <summary>
    /// Static so the last sub-tab survives reopening. UpdateWindow reads it before overwriting it,
    /// to tell a real tab switch from a reselect.
    /// </summary>
    public static eArenaBattleTab eArenaBattleLastTab;
    /// <summary>
    /// True only when the tab just changed. The scroll position therefore resets on tab switches
    /// but is kept when the same tab's list is reloaded or refreshed.
    /// </summary>
    private bool NeedRepositioning = true;

    /// <summary>
    /// Clear level captured when the panel opens. It is compared after the instructor reply to
    /// detect a newly cleared level.
    /// </summary>
    private int iOldInstructorClearLevel;


    void Awake()
    {
        PrecacheListItem();

        // The wrap container calls UpdateListItem whenever a pooled row needs data for a scroll
        // position.
        WrapList.onInitializeItem = UpdateListItem;

        Tabs.Init(false);
        Tabs.SelectedCallback = OnSelectTab;
    }

    public void OpenUI()
    {
        cachedGameObject.SetActive(true);

        // Snapshot taken before the request so CheckInstructor can compare it with the account's
        // level after the reply.
        iOldInstructorClearLevel = Singleton<AccountInfo>.instance.Arena.iClearLevel;

        NetWork_Instructor_Load packet = (NetWork_Instructor_Load)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_INSTRUCTOR_LOAD, NetAck_InstructorLoad);
        packet.Send();
    }

    /// <summary>
    /// A failed reply stops here, leaving the red mark, the popup and the tab selection untouched.
    /// </summary>
    private void NetAck_InstructorLoad(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
            return;

        CheckInstructor();

        Tabs.ForceClickTab((int)eArenaBattleLastTab);
    }

    void CheckInstructor()
    {
        // Becomes true once an instructor's cooldown has expired. An instructor with no stored
        // cooldown counts as ready, because MinValue is never after the server time.
        bool bTrue = false;

        for (int i = 0; i < Singleton<AccountInfo>.instance.Arena.ListInstructorBattle.Count - 1; ++i)
        {
            int iInstructorLevel = Singleton<AccountInfo>.instance.Arena.ListInstructorBattle[i];
            System.DateTime CoolTime = System.DateTime.MinValue;
            if (Singleton<AccountInfo>.instance.Arena.DicBattleCoolTime.ContainsKey(iInstructorLevel))
            {
                CoolTime = Singleton<AccountInfo>.instance.Arena.DicBattleCoolTime[iInstructorLevel];
            }

            if (CoolTime <= AccountInfo.ServerTime)
            {
                bTrue = true;
                break;
            }
        }

        if (SpRedMark.cachedGameObject.activeSelf != bTrue) SpRedMark.cachedGameObject.SetActive(bTrue);

        // Only an increase in clear level leads here. Example: with 3 at open and 4 now, the popup
        // names the instructor for level 5 and shows its shared hero slot's portrait.
        if (iOldInstructorClearLevel < Singleton<AccountInfo>.instance.Arena.iClearLevel)
        {
            // 동기화 전에는 체크하지 않는다
            if (iOldInstructorClearLevel == -1)
                return;
            // 클리어단계가 최고면 메세지를 보여주지 않는다
            if (Singleton<ResourceManager>.instance.GetMaxArenaInstructorLevel() <= Singleton<AccountInfo>.instance.Arena.iClearLevel)
                return;

            ResArenaInstructor ri = Singleton<ResourceManager>.instance.GetArenaInstructor(Singleton<AccountInfo>.instance.Arena.iClearLevel + 1);

            // The shared StringBuilder is cleared before formatting and again after use, since
            // other code reuses the same buffer.
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_NewArenaInstructorSpawn), ri.iLevel, ri.strName);

            Singleton_AssetUI<Popup_MessageImage>.instance.OpenPopup_CustomHero(Localization.Get(LocKeys.LOC_Notice), Utility.Game.sharedSB.ToString(),
                ri.GetHeroIndex(ri.iSharedHeroSlot), ri.GetHeroLevel(ri.iSharedHeroSlot), ri.GetHeroGrade(ri.iSharedHeroSlot));

            Utility.Game.sharedSB.Length = 0;
        }
    }

    public void CloseUI()
    {
        cachedGameObject.SetActive(false);
    }

    public void OnClick_Refresh()
    {
        // Opens the refresh confirmation popup, and its answer arrives in PopupResult_Refresh.
        Popup_ArenaNormalRefresh.instance.OpenWindow(PopupResult_Refresh);
    }

    private void PopupResult_Refresh(bool bResult)
    {
        // Declining the refresh popup does nothing. Confirming reloads the normal list with the
        // refresh flag set.
        if (bResult == false)
            return;

        NetReq_NormalList(true);
    }


    public void OnSelectTab(int index)
    {
        UpdateWindow((eArenaBattleTab)index);
    }

    private void UpdateWindow(eArenaBattleTab CurrentTab)
    {
        if (eArenaBattleLastTab != CurrentTab)
            NeedRepositioning = true;
        else
            NeedRepositioning = false;

        eArenaBattleLastTab = CurrentTab;

        const bool bOWNER = true;
        // The refresh button is shown only on the Normal tab.
        bool Refresh = (CurrentTab == eArenaBattleTab.Normal) ? bOWNER : !bOWNER;
        if (BtRefresh.cachedGameObject.activeSelf != Refresh) BtRefresh.cachedGameObject.SetActive(Refresh);

        switch (CurrentTab)
        {
            case eArenaBattleTab.Normal:
                NetReq_NormalList();
                break;
            case eArenaBattleTab.Instructor:
                // The instructor list was already loaded by OpenUI, so this calls the list handler
                // directly instead of sending a request.
                NetAck_List(ErrorCode.SUCCESS);
                break;
            case eArenaBattleTab.History:
                NetReq_History();
                break;
        }
    }

    private void NetReq_NormalList(bool bRefresh = false)
    {
        NetWork_MatchUser_Load packet = (NetWork_MatchUser_Load)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_MATCHUSER_LOAD, NetAck_List);
        packet.Send(bRefresh);
    }

    private void NetReq_History()
    {
        NetWork_Defence_Record_Load packet = (NetWork_Defence_Record_Load)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_DEFENCE_RECORD_LOAD, NetAck_List);
        packet.Send();
    }

    private void NetAck_List(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
            return;

        switch (eArenaBattleLastTab)
        {
            case eArenaBattleTab.Normal:
                // A positive all-clear bonus shows a confirm message with the count of normal
                // rivals and the bonus points.
                if (Singleton<AccountInfo>.instance.Arena.iNomalAllClearBonusArenaPt > 0)
                {
                    Utility.Game.sharedSB.Length = 0;
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_ArenaNormalAllClear), Singleton<AccountInfo>.instance.Arena.ListNormalBattle.Count, Singleton<AccountInfo>.instance.Arena.iNomalAllClearBonusArenaPt);

                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, PopupResult_NormalAllClear, string.Empty, Utility.Game.sharedSB.ToString());
                    Utility.Game.sharedSB.Length = 0;
                }
                break;
            case eArenaBattleTab.Instructor:
                break;
            case eArenaBattleTab.History:
                break;
        }
        
        { // 리스트   		 
            const bool bINIT_SCROLL = true;
            // Always passes true, so every successful load re-sorts the list, and the scroll
            // resets when the tab changed.
            UpdateList(eArenaBattleLastTab, bINIT_SCROLL);        			
        }
    }

    private void PopupResult_NormalAllClear(bool bResult)
    {
        // Runs whatever the popup result, so the normal list is requested again once the all-clear
        // message is dismissed.
        NetReq_NormalList();
    }

    private void UpdateList(eArenaBattleTab CurrentTab, bool bInitScroll)
    {
        // Moves every row under the wrap container back under this panel, inactive, so no other
        // tab's rows remain in the list.
        Transform precache = this.transform;

        while (WrapList.transform.childCount > 0)
        {
            Transform child = WrapList.transform.GetChild(0);
            child.parent = precache;
            if (child.gameObject.activeSelf) child.gameObject.SetActive(false);
        }

        precache = WrapList.transform;

        switch (CurrentTab)
        {
            case eArenaBattleTab.Normal:
                {
                    for (int i = 0; i < ListNormal.Length; ++i)
                    {
                        ListNormal[i].transform.parent = precache;
                        ListNormal[i].cachedGameObject.SetActive(false);
                    }

                    // The wrap container counts downward: for 5 rivals minIndex becomes -4,
                    // covering real indexes 0 to -4.
                    WrapList.minIndex = -(Singleton<AccountInfo>.instance.Arena.ListNormalBattle.Count - 1);
                }
                break;
            case eArenaBattleTab.Instructor:
                {
                    for (int i = 0; i < ListInstructor.Length; ++i)
                    {
                        ListInstructor[i].transform.parent = precache;
                        ListInstructor[i].cachedGameObject.SetActive(false);
                    }

                    WrapList.minIndex = -(Singleton<AccountInfo>.instance.Arena.ListInstructorBattle.Count - 1);
                }
                break;
            case eArenaBattleTab.History:
                {
                    for (int i = 0; i < ListHistory.Length; ++i)
                    {
                        ListHistory[i].transform.parent = precache;
                        ListHistory[i].cachedGameObject.SetActive(false);
                    }
                                        
                    WrapList.minIndex = -(Singleton<AccountInfo>.instance.Arena.ListHistory.Count - 1);
                }
                break;
        }
        
        // Moves the view by a tiny amount before the rows are laid out again.
        ScrollList.Scroll(0.001f);

        if (bInitScroll)
        {
            WrapList.SortAlphabetically();

            if (NeedRepositioning) ScrollList.ResetPosition();
        }
        else
        {
            WrapList.UpdateDatas();
        }
    }

    void UpdateListItem(GameObject go, int wrapIndex, int realIndex)
    {
        // Negates the wrap container's downward index into a list index, so -3 becomes 3. A
        // positive raw index gives a negative value and is skipped, as is any index past the tab's
        // list.
        realIndex = -realIndex;

        if (realIndex < 0)  
            return;
                
        switch (eArenaBattleLastTab)
        {
            case eArenaBattleTab.Normal:
                if ( realIndex >= Singleton<AccountInfo>.instance.Arena.ListNormalBattle.Count )
                    return;
                    
                // wrapIndex picks one of the eight pooled rows for the current tab. That row is
                // activated on first use and refilled with the entry at realIndex.
                if (ListNormal[wrapIndex].cachedGameObject.activeSelf == false)
                    ListNormal[wrapIndex].cachedGameObject.SetActive(true);

                ListNormal[wrapIndex].SetData(Singleton<AccountInfo>.instance.Arena.ListNormalBattle[realIndex]);
                break;
            case eArenaBattleTab.Instructor:

                if (realIndex >= Singleton<AccountInfo>.instance.Arena.ListInstructorBattle.Count)
                    return;

                if (ListInstructor[wrapIndex].cachedGameObject.activeSelf == false)
                    ListInstructor[wrapIndex].cachedGameObject.SetActive(true);

                ListInstructor[wrapIndex].SetData(Singleton<AccountInfo>.instance.Arena.ListInstructorBattle[realIndex]);
                break;
            case eArenaBattleTab.History:
                if (realIndex >= Singleton<AccountInfo>.instance.Arena.ListHistory.Count)
                    return;
                
                if (ListHistory[wrapIndex].cachedGameObject.activeSelf == false)
                    ListHistory[wrapIndex].cachedGameObject.SetActive(true);

                ListHistory[wrapIndex].SetData(Singleton<AccountInfo>.instance.Arena.ListHistory[realIndex]);                
                break;
        }        
    }


    /// <summary>
    /// Builds eight rows per tab from their prefabs up front and names each after its type plus
    /// index, for example UIArenaList_History3. The rows are parked inactive under this panel at
    /// identity local position, rotation and scale. UpdateList later moves the needed set under the
    /// wrap container.
    /// </summary>
    private void PrecacheListItem()
    {
        // 일반전투
        {
            ListNormal = new UIArenaList_NormalBattle[8];

            Transform parent = this.transform;

            Object TPrefab = GetPrefab_ListItemNormal();

            for (int i = 0; i < ListNormal.Length; ++i)
            {                
                GameObject obj = GameObject.Instantiate(TPrefab) as GameObject;
                Utility.Game.sharedSB.Length = 0;
                Utility.Game.sharedSB.Append( typeof(UIArenaList_NormalBattle).Name );
                Utility.Game.sharedSB.Append( i.ToString() );        
                obj.name = Utility.Game.sharedSB.ToString();
                
                Transform t = obj.transform;
                t.parent = parent;
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;
                t.localScale = Vector3.one;

                ListNormal[i] = obj.GetComponent<UIArenaList_NormalBattle>();

                ListNormal[i].cachedGameObject.SetActive(false);
            }
        }
        
        // 강사전투
        {
            ListInstructor = new UIArenaList_InstructorBattle[8];

            Transform parent = this.transform;

            Object TPrefab = GetPrefab_ListItemInstructor();

            for (int i = 0; i < ListInstructor.Length; ++i)
            {
                GameObject obj = GameObject.Instantiate(TPrefab) as GameObject;
                Utility.Game.sharedSB.Length = 0;
                Utility.Game.sharedSB.Append( typeof(UIArenaList_InstructorBattle).Name );
                Utility.Game.sharedSB.Append( i.ToString() );        
                obj.name = Utility.Game.sharedSB.ToString();
                Transform t = obj.transform;
                t.parent = parent;
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;
                t.localScale = Vector3.one;

                ListInstructor[i] = obj.GetComponent<UIArenaList_InstructorBattle>();

                ListInstructor[i].cachedGameObject.SetActive(false);
            }
        }

        // 전투기록
        {
            ListHistory = new UIArenaList_History[8];

            Transform parent = this.transform;

            Object TPrefab = GetPrefab_ListItemHistory();

            for (int i = 0; i < ListHistory.Length; ++i)
            {
                GameObject obj = GameObject.Instantiate(TPrefab) as GameObject;
                Utility.Game.sharedSB.Length = 0;
                Utility.Game.sharedSB.Append( typeof(UIArenaList_History).Name );
                Utility.Game.sharedSB.Append( i.ToString() );        
                obj.name = Utility.Game.sharedSB.ToString();
                Transform t = obj.transform;
                t.parent = parent;
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;
                t.localScale = Vector3.one;

                ListHistory[i] = obj.GetComponent<UIArenaList_History>();

                ListHistory[i].cachedGameObject.SetActive(false);
            }
        }

        // Leaves the shared StringBuilder empty for its next user.
        Utility.Game.sharedSB.Length = 0;
    }
    
    
    /// <summary>
    /// Each prefab is loaded from the arena asset bundle by the row component's type name.
    /// </summary>
    private Object GetPrefab_ListItemNormal()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIArena, typeof(UIArenaList_NormalBattle).Name);
    }

    private Object GetPrefab_ListItemInstructor()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIArena, typeof(UIArenaList_InstructorBattle).Name);
    }

    private Object GetPrefab_ListItemHistory()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIArena, typeof(UIArenaList_History).Name);
    }
}
