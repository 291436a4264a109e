/*
 * Builds a guild war application. OpenPopup passes ListMembers to the load packet, and the success
 * callback lists those members in a recycling scroll, redraws the two guard grids and shows the
 * window. AddGuardMember fills the 5 elite slots first and then the 15 normal slots.
 * RemoveGuardMember, which also runs when a guard slot is clicked, takes a guard out and redraws.
 * SelectedMemebers mirrors the chosen uids for isSelected. Applying checks the applied state, full
 * guard counts and invalid decks, possibly after a confirmation, before sending the uids, and a
 * successful apply closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 길드전 - 참가 요청
/// </summary>
public class Popup_GuildWarRequest : SingletonUiInterface
{
    #region MonoBehaviour Functions
    static protected Popup_GuildWarRequest s_Instance;
    #endregion

    /// <summary>
    /// Number of recycled row items that back MemberWrap.
    /// </summary>
    const int MemberItemNum = 7;
    UIGuildWar GuildWarMain;

    #region List Variables
    List<GuildWarRequestMember> ListMembers = new List<GuildWarRequestMember>();
    /// <summary>
    /// uids of the guards chosen in both lists, used by isSelected.
    /// </summary>
    HashSet<long> SelectedMemebers = new HashSet<long>();
    List<GuildWarRequestMember> EliteGuards = new List<GuildWarRequestMember>();
    List<GuildWarRequestMember> NormalGuards = new List<GuildWarRequestMember>();
    #endregion

    #region UI Variables
    [SerializeField]
    UIGWRequest_Member[] MemberItems = new UIGWRequest_Member[MemberItemNum];
    [SerializeField]
    UIWrapContent MemberWrap;

    [SerializeField]
    UIHeroInfo_Simple[] EliteItems = new UIHeroInfo_Simple[5];
    [SerializeField]
    UIHeroInfo_Simple[] NormalItems = new UIHeroInfo_Simple[15];
    #endregion

    #region Functions
    public override void Init()
    {
        base.Init();

        // Clicking any elite or normal guard slot reports its uid to SelectGuards, which removes
        // that guard.
        MemberWrap.onInitializeItem = OnInitializeMembers;

        for (int i = 0; i < EliteItems.Length; ++i)
        {
            EliteItems[i].SelectCallback = SelectGuards;
		}

		for (int i = 0; i < NormalItems.Length; ++i)
        {
            NormalItems[i].SelectCallback = SelectGuards;
		}


		cachedGameObject.SetActive(false);
    }

    public void OpenPopup(UIGuildWar InGuildWarMain, ResultDelegate dele)
    {
        GuildWarMain = InGuildWarMain;
        // The delegate is stored here because the overridden OpenWindow ignores its argument.
        resultDelegate = dele;

        NetWork_GuildWar_LoadApplyMember pkt = (NetWork_GuildWar_LoadApplyMember)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_LOADAPPLY_MEMBER, NetLoadMembers);
        // The window stays hidden until this load succeeds.
        pkt.Send(Singleton<AccountInfo>.instance.guild.uid, ListMembers);
    }

    void NetLoadMembers(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
        {
            // A failed load closes the popup with the sound muted, and that close also sets
            // ListMembers to null.
            CloseWindow(false, true);
            return;
        }

        // With true, the wrap children are repositioned rather than only refreshed.
        ResetMemberLists(true);
        UpdateGuardLists_Elete();
        UpdateGuardLists_Normal();
        OpenWindow();
    }

    /// <summary>
    /// This override only activates the GameObject. It does not call the base OpenWindow, and it
    /// ignores resultDele.
    /// </summary>
    public override void OpenWindow(ResultDelegate resultDele = null)
    {
		if (!cachedGameObject.activeSelf)
			cachedGameObject.SetActive(true);
	}

    public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
    {
        // ListMembers becomes null here; the closed popup is destroyed and its next open makes a new list.
        ListMembers = null;

        base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
    }

    /// <summary>
    /// The elite list takes members until it holds 5, then the normal list takes them until it
    /// holds 15. When both are full, nothing is added and the method returns false.
    /// </summary>
    public bool AddGuardMember(GuildWarRequestMember Member)
    {
        if (EliteGuards.Count < 5)
        {
            EliteGuards.Add(Member);
            SelectedMemebers.Add(Member.uid);
            // Only the grid that changed is redrawn. The member rows are not refreshed on add.
            UpdateGuardLists_Elete();
            return true;
        }
        else if (NormalGuards.Count < 15)
        {
            NormalGuards.Add(Member);
            SelectedMemebers.Add(Member.uid);
            UpdateGuardLists_Normal();
            return true;
        }
        return false;
    }

    public void RemoveGuardMember(long uid)
    {
        for (int i = 0; i < EliteGuards.Count; ++i)
        {
            if (EliteGuards[i].uid == uid)
            {
                EliteGuards.RemoveAt(i);
                SelectedMemebers.Remove(uid);
                // The visible member rows are refreshed in place through UpdateDatas, without
                // resetting their positions.
                ResetMemberLists(false);
                UpdateGuardLists_Elete();
                return;
            }
        }

        for (int i = 0; i < NormalGuards.Count; ++i)
        {
            if (NormalGuards[i].uid == uid)
            {
                NormalGuards.RemoveAt(i);
                SelectedMemebers.Remove(uid);
                ResetMemberLists(false);
                UpdateGuardLists_Normal();
                return;
            }
        }
    }

    public bool isSelected(GuildWarRequestMember Member)
    {
        return SelectedMemebers.Contains(Member.uid);
    }

    void ResetMemberLists(bool reset_scroll)
    {
        // Same downward index rule as the wrap list: 30 members give a minIndex of -29.
        MemberWrap.minIndex = -1 * (ListMembers.Count - 1);

        for (int i = 0; i < MemberItems.Length; ++i)
        {
            // Rows beyond the member count are turned off. With 4 members, rows 4–6 stay hidden.
            MemberItems[i].cachedGameObject.SetActive((i < ListMembers.Count));
        }

        if (!MemberWrap.cachedGameObject.activeSelf)
            MemberWrap.cachedGameObject.SetActive(true);

        if (reset_scroll)
            MemberWrap.ResetChildPositions();
        else
            MemberWrap.UpdateDatas();
    }

    void OnInitializeMembers(GameObject go, int wrapIndex, int realIndex)
    {
        // Negative wrap indices map to list positions by absolute value.
        realIndex = Mathf.Abs(realIndex);

        if(ListMembers.Count > realIndex)
        {
            if (!MemberItems[wrapIndex].cachedGameObject.activeSelf)
                MemberItems[wrapIndex].cachedGameObject.SetActive(true);
            MemberItems[wrapIndex].SetData(ListMembers[realIndex]);
        }
        else
        {
            if (MemberItems[wrapIndex].cachedGameObject.activeSelf)
                MemberItems[wrapIndex].cachedGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Guards fill the slots from 0 up. The last argument is 1 for a DeathKnight creature type and
    /// 0 otherwise. Guards beyond the slot count are not drawn.
    /// </summary>
    void UpdateGuardLists_Elete()
    {
        int i = 0;

        for (; i < EliteGuards.Count; ++i)
        {
            if (EliteItems.Length <= i)
                break;

            ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(EliteGuards[i].hero_index);

            if (res.Type == ResCreature.eType.DeathKnight)
            {
                EliteItems[i].SetData(EliteGuards[i].uid, EliteGuards[i].hero_index, EliteGuards[i].name, 0, 0, 0, 1);
            }
            else
            {
                EliteItems[i].SetData(EliteGuards[i].uid, EliteGuards[i].hero_index, EliteGuards[i].name, 0, 0, 0, 0);
            }
        }

        // i carries over from the first loop, so clearing starts right after the last filled slot.
        // With 3 guards, slots 3 and 4 are cleared.
        for (; i < EliteItems.Length; ++i)
            EliteItems[i].SetData(0, 0, null, 0,0,0, 0);
    }

    void UpdateGuardLists_Normal()
    {
        int i = 0;

        for (; i < NormalGuards.Count; ++i)
        {
            if (NormalItems.Length <= i)
                break;

            ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(NormalGuards[i].hero_index);

            if (res.Type == ResCreature.eType.DeathKnight)
            {
                NormalItems[i].SetData(NormalGuards[i].uid, NormalGuards[i].hero_index, NormalGuards[i].name, 0, 0, 0, 1);
            }
            else
            {
                NormalItems[i].SetData(NormalGuards[i].uid, NormalGuards[i].hero_index, NormalGuards[i].name, 0, 0, 0, 0);
            }
        }
        
        // With 15 guards this loop does nothing, and with 10 guards it clears slots 10–14.
        for (; i < NormalItems.Length; ++i)
            NormalItems[i].SetData(0, 0, null, 0, 0, 0, 0);
    }

    void SelectGuards(long uid)
    {
        RemoveGuardMember(uid);
    }

    public void OnClick_ReqeustGuildWar()
    {
        // The checks run in order: already applied, then guard counts, then invalid decks.
        if (GuildWarMain.is_Applied)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, "LOC: is_Applied");
            return;
        }
        
        // Both lists must be completely full. AddGuardMember caps them at 5 and 15, so this means
        // exactly full.
        if (EliteGuards.Count < 5 || NormalGuards.Count < 15)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get("GW_LowGuard"));
            return;
        }

        if (CheckInvalidDeck())
        {
            // The two-button box calls ReqeustGuildWar with the user's choice, and a false result
            // returns without sending.
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, ReqeustGuildWar, null, Localization.Get("GW_InvalidDeck"));
            return;
        }

        ReqeustGuildWar(true);
    }

    void ReqeustGuildWar(bool bResult)
    {
        if (!bResult)
            return;

        // uids are copied in list order, so the slot order is kept in the packet.
        long[] Elites = new long[EliteGuards.Count];
        for (int i = 0; i < EliteGuards.Count; ++i)
            Elites[i] = EliteGuards[i].uid;

        long[] Normals = new long[NormalGuards.Count];
        for (int i = 0; i < NormalGuards.Count; ++i)
            Normals[i] = NormalGuards[i].uid;

        NetWork_GuildWar_Apply pkt = (NetWork_GuildWar_Apply)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_APPLY_WAR, NetApplyGuildWar);
        pkt.Send(Singleton<AccountInfo>.instance.guild.uid, Elites, Normals);
    }

    void NetApplyGuildWar(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
            return;

        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get("GW_ApplySuccess"));

        // Closing with confirm set after success also sets ListMembers to null.
        CloseWindow(true);
    }

    bool CheckInvalidDeck()
    {
        // The check covers every loaded member, not only the chosen guards.
        for (int i = 0; i < ListMembers.Count; ++i)
        {
            if (ListMembers[i].is_invalide_party)
                return true;
        }
        return false;
    }
    #endregion
    
    #region MonoBehaviour Functions
    static public Popup_GuildWarRequest instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = FindObjectOfType(typeof(Popup_GuildWarRequest)) as Popup_GuildWarRequest;

            if (s_Instance == null)
            {
                GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UIGuildWar, typeof(Popup_GuildWarRequest).Name);
                GameObject goInstance = Instantiate(prefab) as GameObject;
                s_Instance = goInstance.GetComponent(typeof(Popup_GuildWarRequest)) as Popup_GuildWarRequest;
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
            s_Instance = cachedGameObject.GetComponent<Popup_GuildWarRequest>();
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }
    #endregion
}
