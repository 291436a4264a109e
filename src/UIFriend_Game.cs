/*
 * Shows the player's friends in a recycled scroll list, with a count label and a button that sends
 * hearts to all. Awake builds a fixed pool of ten row widgets under the wrap content. Each OpenUI
 * reloads friends from AccountInfo, rewrites the count and resets the wrap, and
 * OnInitializeMemberList binds the rows. Rows report removals and sent hearts back through
 * callbacks, and a successful send to all plays the heart effect on visible rows.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIFriend_Game : MonoBehaviour {
    private GameObject mGo;
    [HideInInspector]
    public GameObject cachedGameObject { get { if (mGo == null) { mGo = gameObject; } return mGo; } }

    //Member List
    public UIScrollView MemberScroll;
    public UIWrapContent WrapContent;
    /// <summary>
    /// Only ten rows exist however many friends there are; the wrap content reuses them as the list
    /// scrolls.
    /// </summary>
    private const int WrapItemMax = 10;
    private List<UIFriendMember> ListMembers = new List<UIFriendMember>(WrapItemMax);

    //친구 목록
    List<FriendInfo> memberLists = new List<FriendInfo>();

    //친구 수
    public UILabel LbFriendCount;

    void Awake()
    {
        WrapContent.onInitializeItem = OnInitializeMemberList;

        InitUIMemberData();
    }

    #region Window
    public void OpenUI()
    {
        cachedGameObject.SetActive(true);

        LoadFriends();
    }

    public void CloseUI()
    {
        cachedGameObject.SetActive(false);
    }

    public void ClearData()
    {        
        memberLists.Clear();        
    }
    #endregion

    #region Member
    void LoadFriends()
    {
        memberLists.Clear();
        Singleton<AccountInfo>.instance.MakeFriendsList(ref memberLists);

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(Localization.Get(LocKeys.Friend));
        Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
        // Both numbers are padded to two digits, so a count of 3 prints as 03.
        Utility.Game.sharedSB.AppendFormat("({0:D2}/{1:D2})", memberLists.Count, ResFriendInfo.MaxFriendMember);
        LbFriendCount.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;

        ResetMemberData(true);
        MemberScroll.ResetPosition();
        MemberScroll.DisableSpring();
    }

    void InitUIMemberData()
    {
        // Keeps the pool from being built twice.
        if (ListMembers.Count > 0)
            return;


        Transform mTransform = WrapContent.transform;
        Object prefab_Member = UIFriendMember.GetPrefab_UIFriendMember();
        for (int i = 0; i < WrapItemMax; i++)
        {
            //Member
            GameObject MemberNew = Object.Instantiate(prefab_Member) as GameObject;
            MemberNew.name = "member_" + i.ToString("D3");
            Transform mem_Transform = MemberNew.transform;
            mem_Transform.parent = mTransform;
            mem_Transform.localPosition = Vector3.zero;
            mem_Transform.localRotation = Quaternion.identity;
            mem_Transform.localScale = Vector3.one;
            UIFriendMember FriendUI = MemberNew.GetComponent<UIFriendMember>();
            
            // Each pooled row reports removals and sent hearts back to this panel.
            FriendUI.Callback_Remove += Callback_RemoveFriend; 
            FriendUI.Callback_SendHeart += UpdateMyHeart;

            ListMembers.Add(FriendUI);
        }
    }

    void ResetMemberData(bool bUpdateData)
    {
        // Uses the downward row indexing the wrap content expects, so 4 friends give minIndex -3.
        WrapContent.minIndex = -1 * (memberLists.Count - 1);

        for (int i = 0; i < ListMembers.Count; ++i)
        {
            // Rows past the friend count are hidden, so with 3 friends only pool rows 0 to 2 stay
            // visible.
            ListMembers[i].cachedGameObject.SetActive(i < memberLists.Count);
        }

        if (!WrapContent.cachedGameObject.activeSelf)
            WrapContent.cachedGameObject.SetActive(true);
        if (bUpdateData)
            WrapContent.ResetChildPositions();
    }

    void OnInitializeMemberList(GameObject go, int wrapIndex, int realIndex)
    {
        // realIndex arrives as zero or negative and is made positive to index memberLists.
        realIndex = Mathf.Abs(realIndex);

        if (memberLists.Count > realIndex)
        {
            if (!ListMembers[wrapIndex].cachedGameObject.activeSelf)
                ListMembers[wrapIndex].cachedGameObject.SetActive(true);
            // The row is given its pool slot, wrapIndex, rather than the friend's position in
            // memberLists.
            ListMembers[wrapIndex].SetData(wrapIndex, memberLists[realIndex]);
        }
        else
        {
            if (ListMembers[wrapIndex].cachedGameObject.activeSelf)
                ListMembers[wrapIndex].cachedGameObject.SetActive(false);
        }
    }
    #endregion

    //하트버튼을 클릭한 시점에서 쿨타임이 끝났다면 동작한다.
    public void OnClick_SendHeartAll()
    {
        int i;
        // Stops at the first friend whose send cooldown is zero or less. i equals the count when
        // nobody qualifies, and then no packet is sent.
        for (i = 0; i < memberLists.Count; ++i)
        {
            if (memberLists[i].GetSendHeartCool() <= System.TimeSpan.Zero)
                break;
        }

        //한명이라도..........
        if (memberLists.Count > 0 && i < memberLists.Count)
        {
            NetWork_Friend_Send_Heart heartPacket = (NetWork_Friend_Send_Heart)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_SEND_HEART_FRIEND, NetSendHeartAll);
            heartPacket.Send(0);
        }
    }

    void NetSendHeartAll(ErrorCode Code)
    {
        if (Code == ErrorCode.OK)
        {
            UpdateMyHeart();

            for (int i = 0; i < ListMembers.Count; ++i)
            {
                if (ListMembers[i].cachedGameObject.activeSelf)
                {
                    //효과를 실행시켜준다.
                    if (!ListMembers[i].LbCool.cachedGameObject.activeSelf)
                        ListMembers[i].SendHeartEffect();
                }
            }
        }
    }

    void UpdateMyHeart()
    {
    }

    //친구 리스트에서 친구를 삭제했다는 신호를 받는다.
    void Callback_RemoveFriend(int ListIndex)
    {
        // Uses ListIndex as a pool row and removes the first friend equal to that row's fInfo. If
        // nothing matches, the list stays as it was, but the wrap and the label still refresh.
        for (int i = 0; i < memberLists.Count; i++)
        {
            if (ListMembers[ListIndex].fInfo == memberLists[i])
            {
                memberLists.RemoveAt(i);
                break;
            }
        }

        // minIndex is recomputed from the shortened list before UpdateDatas redraws the rows.
        WrapContent.minIndex = -1 * (memberLists.Count - 1);
        WrapContent.UpdateDatas();

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(Localization.Get(LocKeys.Friend));
        Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
        Utility.Game.sharedSB.AppendFormat("({0:D2}/{1:D2})", memberLists.Count, ResFriendInfo.MaxFriendMember);
        LbFriendCount.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
    }
}
