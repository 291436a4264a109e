/*
 * Friend management panel with two lists, requests waiting for acceptance and recommended players,
 * plus a search by name. OpenUI starts a chain of calls. The wait list request fills
 * WaitFriendList, and its handler draws those rows and then requests recommendations. The
 * recommendation handler filters them and draws them, so on open they are checked against a
 * freshly loaded wait list. Each list has its own pool of row widgets, which grows when the data
 * outgrows it and hides unused rows. Rows ask the panel to drop an entry through index callbacks.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class UIFriend_Manage : MonoBehaviour
{
    private GameObject mGo;
    [HideInInspector]
    public GameObject cachedGameObject { get { if (mGo == null) { mGo = gameObject; } return mGo; } }

    //받기대기 스크롤뷰
    public UIScrollView ScrollWaitList;
    //하단의 그리드
    public UIGrid WaitGrid;
    //숫자
    public UILabel LbWaitCount;

    //추천리스트 스크롤뷰
    public UIScrollView ScrollRecList;
    //하단의 그리드
    public UIGrid RecGrid;

    //입력창
    public UIInput InputName;

    List<UIFriendMember_Other> uiWaitList = new List<UIFriendMember_Other>();


    List<UIFriendMember_Other> uiRecList = new List<UIFriendMember_Other>();

    /// <summary>
    /// The network packets fill these data lists, and row i of uiWaitList or uiRecList shows entry
    /// i.
    /// </summary>
    RecycleList<FriendInfo_Other> WaitFriendList = new RecycleList<FriendInfo_Other>(10);
    RecycleList<FriendInfo_Other> RecFriendList = new RecycleList<FriendInfo_Other>(10);

    #region Window
    public void OpenUI()
    {
        RequestAllList();
        cachedGameObject.SetActive(true);
    }

    public void CloseUI()
    {
        cachedGameObject.SetActive(false);
    }    

    public void ClearData()
    {
        RecFriendList.Clear();
        WaitFriendList.Clear();
    }
    #endregion

    void RequestAllList()
    {
        NetWork_FriendWait_List WaitPacket = (NetWork_FriendWait_List)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_FRIEND_WAIT_LIST, NetLoadWaitFriend);
        // The packet is handed the list to fill; NetLoadWaitFriend reads it after the reply
        // arrives.
        WaitPacket.Send(WaitFriendList);        
    }

    void NetLoadWaitFriend(ErrorCode Code)
    {
        if (Code == ErrorCode.OK)
        {
            // Only the shortfall is instantiated. With 7 entries and 5 rows, 2 rows are added;
            // with 3 entries and 5 rows, none are added and rows 3 and 4 are hidden below.
            int AddCount = Mathf.Max(0, WaitFriendList.Count - uiWaitList.Count);
            if (AddCount > 0)
            {
                Transform mTransform = WaitGrid.transform;

                Object prefab_Member = UIFriendMember_Other.GetPrefab_UIFriendMember_Other();
                for (int i = 0; i < AddCount; i++)
                {
                    //Member
                    GameObject MemberNew = Object.Instantiate(prefab_Member) as GameObject;
                    Transform mem_Transform = MemberNew.transform;
                    mem_Transform.parent = mTransform;
                    mem_Transform.localPosition = Vector3.zero;
                    mem_Transform.localRotation = Quaternion.identity;
                    mem_Transform.localScale = Vector3.one;

                    UIFriendMember_Other NewMenu = MemberNew.GetComponent<UIFriendMember_Other>();
                    // Each row is given its position in uiWaitList, which is the index later
                    // passed to Callback_RemoveWait.
                    NewMenu.InitUI(UIFriendMember_Other.eType.Wait, uiWaitList.Count);
                    NewMenu.Callback_AcceptDeny = Callback_RemoveWait;

                    uiWaitList.Add(NewMenu);
                }
            }

            for (int i = 0; i < uiWaitList.Count; i++) 
            {
                if (WaitFriendList.Count <= i)
                    uiWaitList[i].cachedGameObject.SetActive(false);
                else
                {
                    uiWaitList[i].SetDate(WaitFriendList[i]);
                    if (!uiWaitList[i].cachedGameObject.activeSelf)
                        uiWaitList[i].cachedGameObject.SetActive(true);
                }
            }

            ScrollWaitList.ResetPosition();
            ScrollWaitList.DisableSpring();
            // repositionNow makes the grid lay out again for the changed set of visible rows.
            WaitGrid.repositionNow = true;

            LbWaitCount.text = Utility.Game.GetCountFormat(WaitFriendList.Count, ResFriendInfo.MaxAcceptFriend);
            
            // Requested only after the wait list loads successfully, because the recommendation
            // filter compares against WaitFriendList.
            RequestRecList();
        }
    }

    void RequestRecList()
    {
        NetWork_FriendRecommend_List RecPacket = (NetWork_FriendRecommend_List)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_FRIEND_RECOMMEND_LIST, NetLoadRecFriend);
        RecPacket.Send(RecFriendList);
    }

    void NetLoadRecFriend(ErrorCode Code)
    {
        int recIdx = 0;
        // Removes recommendations that are already friends or already waiting. After RemoveAt the
        // index is not advanced, because the next entry has shifted into that slot: with [A, B, C]
        // and A already a friend, B is checked next at index 0.
        while(recIdx < RecFriendList.Count)
        {
            //현재의 친구 리스트에 이미 포함되어 있는지 검사
            if (Singleton<AccountInfo>.instance.DicFriends.ContainsKey(RecFriendList[recIdx].uid))
            {
                RecFriendList.RemoveAt(recIdx);
                continue;
            }

            //수락 대기에 있는지 검사
            int j;
            for (j = 0; j < WaitFriendList.Count; j++)
            {
                if (RecFriendList[recIdx].uid == WaitFriendList[j].uid)
                    break;
            }
            if (j < WaitFriendList.Count)
            {
                RecFriendList.RemoveAt(recIdx);
                continue;
            }

            recIdx++;
        }

        // Grows the recommendation row pool by the shortfall, the same way as the wait list.
        int AddCount = Mathf.Max(0, RecFriendList.Count - uiRecList.Count);
        if (AddCount > 0)
        {
            Transform mTransform = RecGrid.transform;

            Object prefab_Member = UIFriendMember_Other.GetPrefab_UIFriendMember_Other();
            for (int i = 0; i < AddCount; i++)
            {
                //Member
                GameObject MemberNew = Object.Instantiate(prefab_Member) as GameObject;
                Transform mem_Transform = MemberNew.transform;
                mem_Transform.parent = mTransform;
                mem_Transform.localPosition = Vector3.zero;
                mem_Transform.localRotation = Quaternion.identity;
                mem_Transform.localScale = Vector3.one;

                UIFriendMember_Other NewMenu = MemberNew.GetComponent<UIFriendMember_Other>();
                NewMenu.InitUI(UIFriendMember_Other.eType.Recommend, uiRecList.Count);
                NewMenu.Callback_AcceptDeny = Callback_RemoveRec;

                uiRecList.Add(NewMenu);
            }
        }

        for (int i = 0; i < uiRecList.Count; i++)
        {
            if (RecFriendList.Count <= i)
                uiRecList[i].cachedGameObject.SetActive(false);
            else
            {
                uiRecList[i].SetDate(RecFriendList[i]);
                if (!uiRecList[i].cachedGameObject.activeSelf)
                    uiRecList[i].cachedGameObject.SetActive(true);
            }
        }

        ScrollRecList.ResetPosition();
        ScrollRecList.DisableSpring();
        RecGrid.repositionNow = true;
    }

    void Callback_RemoveWait(int index)
    {
        // Ignores an index past the end of the row pool.
        if (uiWaitList.Count <= index)
            return;

        for (int i = 0; i < WaitFriendList.Count; i++)
        {
            // Removes the first data entry equal to the row's OtherFriend, then refreshes the
            // count before hiding the row.
            if (uiWaitList[index].OtherFriend == WaitFriendList[i])
            {
                WaitFriendList.RemoveAt(i);
                break;
            }
        }
        
        LbWaitCount.text = Utility.Game.GetCountFormat(WaitFriendList.Count, ResFriendInfo.MaxAcceptFriend);
        

        uiWaitList[index].cachedGameObject.SetActive(false);
        // Lays out the remaining visible rows again, recomputes the scroll bounds, and pulls the
        // view back inside them in case the list got shorter.
        WaitGrid.Reposition();
        ScrollWaitList.InvalidateBounds();
        ScrollWaitList.RestrictWithinBounds(false, false, true);
    }

    /// <summary>
    /// 친구 찾기 버튼을 누르면 동작한다.
    /// </summary>
    public void OnClick_FindFriend()
    {
        // Rejects an empty field, the placeholder text, or a name shorter than four UTF-8 bytes.
        // "abc" is 3 bytes and is refused, while two Hangul syllables take 6 bytes and pass.
        if (string.IsNullOrEmpty(InputName.value) || InputName.value == InputName.defaultText || Encoding.UTF8.GetBytes(InputName.value).Length < 4)
        {
            return;
        }
        // The name must pass both the general text filter for the label's font and the nickname
        // filter.
        if (!Utility.FilterManager.Check_Filter(InputName.value, InputName.label.bitmapFont) || !Utility.FilterManager.Check_FilterNick(InputName.value))
        {
            return;
        }

        // Search results are written into RecFriendList and handled by NetLoadRecFriend, so they
        // appear in the recommended list after the same friend and wait filters.
        NetWork_Friend_Search SearchPacket = (NetWork_Friend_Search)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_FRIEND_SEARCH, NetLoadRecFriend);
        SearchPacket.Send(InputName.value, RecFriendList);
    }

    public void OnClick_RefreshRec()
    {
        RequestRecList();
    }

    void Callback_RemoveRec(int index)
    {
        if (uiRecList.Count <= index)
            return;

        for (int i = 0; i < RecFriendList.Count; i++)
        {
            if (uiRecList[index].OtherFriend == RecFriendList[i])
            {
                RecFriendList.RemoveAt(i);
                break;
            }
        }

        // Hides the row and refits the grid and scroll view as for wait rows; this list has no
        // count label to update.
        uiRecList[index].cachedGameObject.SetActive(false);
        RecGrid.Reposition();
        ScrollRecList.InvalidateBounds();
        ScrollRecList.RestrictWithinBounds(false, false, true);        
    }
}
