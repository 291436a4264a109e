/*
 * Shows a guild's profile, trophies and member list for either the player's own guild or a visited
 * one. With no info, OpenUI copies the account's guild members into GuildManager.memberLists and
 * lays them out at once. With an info, it targets GuildManager.visitMemberLists and loads them
 * through a coroutine that polls until the load callback clears bUpdateVisitMember. For the own
 * guild, the top-right area shows the player's grade, dense ranks and a heart-donation cooldown;
 * for other guilds it shows a join button. UIWrapContent rebinds eight pooled rows through
 * OnInitializeMemberList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utility;

public class UIGuild_Info : MonoBehaviour
{
    const int WrapItemMax = 8;
    [HideInInspector]
    public GameObject cachedGameObject { get { if (mGo == null) { mGo = gameObject; } return mGo; } }
    GameObject mGo;

    /// <summary>
    /// Points at one of GuildManager's lists rather than a copy, so clearing or sorting this list
    /// changes that list.
    /// </summary>
    List<SGuildMember> memberLists;
    GuildInfo gInfo;
    int StartBGHeigh;
    public UIGuildMng GuildManager;
    public UIScrollView MemberScroll;
    public UIWrapContent WrapContent;

    public GameObject MyInfoParent;
    public UILabel LbMyGrade;
    public UILabel LbNickname;
    public UILabel LbGuildRaidRank;
    public UILabel LbHeartDonateRank;
    public UILabel LbHeartRemain;
    public UIButton BtHeartDonate;
    public GameObject BtGuildJoin;

    public UIGuildMark GuildIcon;
    public UILabel LbGuildRankScore;
    public UILabel LbGuildName;
    public UILabel LbUserCount;
    public GameObject AutoJoin;
    public UILabel LbDonateHeartCount;
    public UILabel LbGuildHeart;
    public UILabel LbNotice;
    public UILabel[] LbTrophies;

    public UISprite DragBG;
    /// <summary>
    /// Stays true while a visited guild's member load is pending; GetVisitMemberData polls it and
    /// NetLoadVisitMember clears it.
    /// </summary>
    bool bUpdateVisitMember;

    List<UIGuildMember> ListMembers = new List<UIGuildMember>(WrapItemMax);

    void Awake()
    {
        WrapContent.onInitializeItem = OnInitializeMemberList;
        // The donation amount comes from resource data, so this label is set once.
        LbDonateHeartCount.text = Singleton<ResourceManager>.instance.GetResGuildInfo().HeartDonation.ToString();
        StartBGHeigh = (int)DragBG.height;

        // Building the pool in Awake means the rows exist before any OpenUI call.
        InitUIMemberData();
    }

    public void OpenUI(GuildInfo info)
    {
        cachedGameObject.SetActive(true);

        if (info == null)
        {
            gInfo = Singleton<AccountInfo>.instance.guild;
            memberLists = GuildManager.memberLists;
            // Hidden until ResetMemberData re-enables it, so no stale rows show.
            WrapContent.cachedGameObject.SetActive(false);
            LoadMember();
        }
        else
        {
            gInfo = info;
            memberLists = GuildManager.visitMemberLists;
            // A visited guild's members arrive asynchronously and are laid out in
            // NetLoadVisitMember.
            StartCoroutine(UpdateVisitMembers());
        }

        // Runs before a visited guild's members arrive. For another guild it only shows the join
        // button, so it does not need the member list.
        UpdateTopRightInfo();
        UpdateGuildInfo();
    }

    public void CloseUI()
    {
        // Deactivating the object also halts the cooldown and visit-load coroutines, as Unity
        // stops coroutines on inactive objects.
        gInfo = null;
        GuildManager.visitMemberLists.Clear();
        cachedGameObject.SetActive(false);
    }

    void UpdateGuildInfo()
    {
        GuildIcon.SetData(gInfo.markPattern, gInfo.markBG, gInfo.markOutline, gInfo.markColor);

        Game.sharedSB.Length = 0;
        // Builds "rank / score" from last week's raid results using two localized formats.
        Game.sharedSB.AppendFormat(Localization.Get(LocKeys.GradeFormat), gInfo.lastWeekRaidRank);
        Game.sharedSB.Append(" / ");
        Game.sharedSB.AppendFormat(Localization.Get(LocKeys.ScoreFormat), gInfo.lastWeekRaidScore);
        LbGuildRankScore.text = Game.sharedSB.ToString();
        Game.sharedSB.Length = 0;

        LbGuildName.text = gInfo.name;
        // Pads the member count to two digits: 7 members out of a maximum of 30 reads "(07/30)".
        Game.sharedSB.AppendFormat("({0:D2}/{1})", gInfo.memberCount, Singleton<ResourceManager>.instance.GetResGuildInfo().MaxGuildMemeber);
        LbUserCount.text = Game.sharedSB.ToString();
        Game.sharedSB.Length = 0;

        AutoJoin.SetActive(gInfo.isAuto);

        LbGuildHeart.text = Game.GetMoneyFormatString(gInfo.heartCount);
        LbNotice.text = gInfo.notice;

        // 전당
        for (int i = 0; i < gInfo.medals.Length; i++)
        {
            // LbTrophies needs at least as many labels as medals has entries.
            LbTrophies[i].text = gInfo.medals[i].ToString();
        }
    }

    void UpdateTopRightInfo()
    {
        // 내 길드일 경우
        if (Singleton<AccountInfo>.instance.guild.uid == gInfo.uid)
        {
            // A matching guild uid marks the viewed guild as the player's own.
            UpdateMyInfo();
        }
        // 다른 유저 길드일 경우
        else
        {
            UpdateJoinButton();
        }
    }

    void UpdateMyInfo()
    {
        MyInfoParent.SetActive(true);
        BtGuildJoin.SetActive(false);

        Game.sharedSB.Length = 0;

        LbMyGrade.text = GuildInfo.GetMemberGradeString(Singleton<AccountInfo>.instance.guild.GetMyGrade());
        LbNickname.text = Singleton<AccountInfo>.instance.account.Nickname;

        int nHeartRank = 0;
        int nRaidScoreRank = 0;
        // Both ranks are derived from memberLists, which LoadMember has already filled for the own
        // guild.
        CalcMyRanking(ref nHeartRank, ref nRaidScoreRank);

        Game.sharedSB.AppendFormat(Localization.Get(LocKeys.GuildRaidRank), nRaidScoreRank);
        LbGuildRaidRank.text = Game.sharedSB.ToString();
        Game.sharedSB.Length = 0;
        Game.sharedSB.AppendFormat(Localization.Get(LocKeys.GuildHeartRank), nHeartRank);
        LbHeartDonateRank.text = Game.sharedSB.ToString();
        Game.sharedSB.Length = 0;

        StartCoroutine(UpdateHeartCool());
    }

    void UpdateJoinButton()
    {
        MyInfoParent.SetActive(false);
        BtGuildJoin.SetActive(true);
    }

    /// <summary>
    /// Computes dense ranks: each distinct score counts once, and the rank is 1 plus the number of
    /// distinct scores above the player's. With raid scores 500, 300, 300 and 100 and the player at
    /// 100, the distinct set is 500, 300 and 100, so the rank is 3. Tied members share a rank. If
    /// the player's uid is missing from the list, their score stays 0.
    /// </summary>
    void CalcMyRanking(ref int HeartRank, ref int RaidScoreRank)
    {
        // 레이드 순위
        RaidScoreRank = 1;
        long MyRaidScore = 0;
        List<SGuildMember> CalcRank = new List<SGuildMember>();
        for (int iBegin = 0; iBegin < memberLists.Count; iBegin++)
        {
            int iInner = 0;
            for (; iInner < CalcRank.Count; iInner++)
            {
                if (memberLists[iBegin].RaidScore == CalcRank[iInner].RaidScore)
                {
                    break;
                }
            }

            if (iInner >= CalcRank.Count)
            {
                CalcRank.Add(memberLists[iBegin]);
            }

            if (memberLists[iBegin].uid == Singleton<NetWorkObject>.instance.m_UserSeq)
            {
                MyRaidScore = memberLists[iBegin].RaidScore;
            }
        }

        for (int i = 0; i < CalcRank.Count; i++)
        {
            if (CalcRank[i].RaidScore > MyRaidScore)
            {
                RaidScoreRank = RaidScoreRank + 1;
            }
        }

        // 하트 순위
        HeartRank = 1;
        // Applies the same dense ranking to donated hearts.
        long MyDonateHeart = 0;
        CalcRank.Clear();
        for (int iBegin = 0; iBegin < memberLists.Count; iBegin++)
        {
            int iInner = 0;
            for (; iInner < CalcRank.Count; iInner++)
            {
                if (memberLists[iBegin].DonateHeart == CalcRank[iInner].DonateHeart)
                {
                    break;
                }
            }

            if (iInner >= CalcRank.Count)
            {
                CalcRank.Add(memberLists[iBegin]);
            }

            if (memberLists[iBegin].uid == Singleton<NetWorkObject>.instance.m_UserSeq)
            {
                MyDonateHeart = memberLists[iBegin].DonateHeart;
            }
        }

        for (int i = 0; i < CalcRank.Count; i++)
        {
            if (CalcRank[i].DonateHeart > MyDonateHeart)
            {
                HeartRank = HeartRank + 1;
            }
        }
    }

    public void OnClick_DonateHeart()
    {
        // The cooldown coroutine keeps the button disabled, so clicks during the cooldown do
        // nothing.
        if (BtHeartDonate.isEnabled == false)
        {
            return;
        }

        // 하트 부족
        if (Singleton<AccountInfo>.instance.account.Heart < Singleton<ResourceManager>.instance.GetResGuildInfo().HeartDonation)
        {
            // Shown when the account holds fewer hearts than one donation costs; no request is
            // sent.
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_GuildLowHeart));
            return;
        }

        NetWork_GuildHeartDonate heartDonation = (NetWork_GuildHeartDonate)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_HEART_DONATE, NetHeartDonate);
        heartDonation.Send();
    }

    void NetHeartDonate(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            // Stays 0 if the player is not found in memberLists.
            int value = 0;

            // 내가 기부한 하트 증가
            for (int i = 0; i < memberLists.Count; i++)
            {
                if (memberLists[i].uid == Singleton<NetWorkObject>.instance.m_UserSeq)
                {
                    // The new total is the old donated count plus one donation, for example 40 +
                    // 10 = 50.
                    value = (int)memberLists[i].DonateHeart + Singleton<ResourceManager>.instance.GetResGuildInfo().HeartDonation;

                    // The entry is read into a local, changed and stored back so the updated value
                    // lands in the list.
                    SGuildMember Temp = memberLists[i];
                    Temp.DonateHeart = value;
                    memberLists[i] = Temp;

                    break;
                }
            }

            for (int i = 0; i < ListMembers.Count; i++)
            {
                // Only a pooled row currently bound to the player is updated. A row out of view
                // picks up the new value when it is rebound from memberLists.
                if (ListMembers[i].uid == Singleton<NetWorkObject>.instance.m_UserSeq)
                {
                    ListMembers[i].UpdateDonateHeart(value);
                    break;
                }
            }

            // The guild total is read from gInfo.heartCount, which this method does not change.
            LbGuildHeart.text = Game.GetMoneyFormatString(gInfo.heartCount);
            StartCoroutine(UpdateHeartCool());           
        }
    }

    IEnumerator UpdateHeartCool()
    {
        // The next donation is allowed HeartCool minutes after the last one. A donation at 10:00
        // with a 60-minute cooldown unlocks at 11:00.
        System.DateTime CanDonateTime = gInfo.MyHeartDonateTime.AddMinutes(Singleton<ResourceManager>.instance.GetResGuildInfo().HeartCool);
        System.TimeSpan cool = System.TimeSpan.Zero;

        LbHeartRemain.cachedGameObject.SetActive(true);
        BtHeartDonate.isEnabled = false;

        while (true)
        {
            // Measured against server time, so at 10:15:30 the remaining span is 44 minutes 30
            // seconds.
            cool = CanDonateTime.Subtract(AccountInfo.ServerTime);

            if (cool <= System.TimeSpan.Zero)
            {
                // Once the time has passed, the button is re-enabled, the label is hidden and the
                // coroutine ends.
                BtHeartDonate.isEnabled = true;
                LbHeartRemain.cachedGameObject.SetActive(false);
                yield break;
            }

            // Only the hours, minutes and seconds parts of the span are shown; whole days are left
            // out.
            LbHeartRemain.text = Utility.Game.GetTimeFormat(cool.Hours, cool.Minutes, cool.Seconds);
            yield return new WaitForSeconds(0.1f);
        }
    }

    IEnumerator UpdateVisitMembers()
    {
        WrapContent.cachedGameObject.SetActive(false);
        // Waits for the whole member load, including its polling loop.
        yield return StartCoroutine(GetVisitMemberData());
    }

    IEnumerator GetVisitMemberData()
    {
        bUpdateVisitMember = true;

        NetWork_LoadGuildMember loadMemeber = (NetWork_LoadGuildMember)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOADGUILD_MEMBER, NetLoadVisitMember);
        // The packet gets the visited guild's uid and memberLists, which here is the visit list.
        loadMemeber.Send(gInfo.uid, memberLists);

        while (bUpdateVisitMember)
        {
            // Checks the flag every 0.03 seconds until the callback clears it.
            yield return new WaitForSeconds(0.03f);
        }
    }

    void NetLoadVisitMember(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            if (memberLists != null)
            {
                // Uses the same comparison as LoadMember, so both views order members the same
                // way.
                memberLists.Sort(GuildInfo.CompareGuildMember);
            }
            ResetMemberData(true);
            MemberScroll.ResetPosition();
            MemberScroll.DisableSpring();
        }

        // The flag is cleared on failure too, so the waiting coroutine always ends. On failure the
        // list stays hidden.
        bUpdateVisitMember = false;
        StartCoroutine(UpdateHeartCool());
    }

    // 맴버 데이터 로딩
    void LoadMember()
    {
        // Clearing first keeps repeated opens from duplicating members.
        memberLists.Clear();

        foreach (SGuildMember gm in Singleton<AccountInfo>.instance.guild.members.Values)
        {
            memberLists.Add(gm);
        }

        memberLists.Sort(GuildInfo.CompareGuildMember);

        ResetMemberData(true);
        MemberScroll.ResetPosition();
        MemberScroll.DisableSpring();

        StartCoroutine(UpdateHeartCool());
    }

    void InitUIMemberData()
    {
        if (ListMembers.Count == 0)
        {
            Game.sharedSB.Length = 0;
            Transform ScrollTrans = WrapContent.transform;

            Object GuildMemeber = UIGuildMember.GetPrefab_UIGuildMember();

            for (int i = 0; i < WrapItemMax; i++)
            {
                GameObject go = Instantiate(GuildMemeber) as GameObject;
                Game.sharedSB.AppendFormat("member_{0:D3}", i);
                go.name = Game.sharedSB.ToString();
                Game.sharedSB.Length = 0;

                Transform tranf = go.transform;
                tranf.parent = ScrollTrans;
                tranf.localPosition = Vector3.zero;
                tranf.localRotation = Quaternion.identity;
                tranf.localScale = Vector3.one;

                UIGuildMember member = go.GetComponent<UIGuildMember>();
                ListMembers.Add(member);
            }
        }
    }

    void ResetMemberData(bool bUpdateData)
    {
        // Real indices run from 0 down to -(Count - 1); 25 members give -24.
        WrapContent.minIndex = -(memberLists.Count - 1);
        // For example, 25 members at an itemSize of 100 give a height of 2505, never less than
        // StartBGHeigh.
        DragBG.height = Mathf.Max(StartBGHeigh, (memberLists.Count * WrapContent.itemSize) + 5);

        for (int i = 0; i < ListMembers.Count; i++)
        {
            // Rows beyond the member count are hidden; with 3 members, rows 3 to 7 are off.
            ListMembers[i].cachedGameObject.SetActive(i < memberLists.Count ? true : false);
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

    void OnInitializeMemberList(GameObject go, int wrapIndex, int realIndex)
    {
        // Real indices arrive as zero or negative, so the absolute value indexes memberLists.
        // Unlike the history list, this list has no paging.
        realIndex = Mathf.Abs(realIndex);

        if (memberLists.Count > realIndex)
        {
            // 멤버 활성화
            if (ListMembers[wrapIndex].cachedGameObject.activeSelf == false)
            {
                ListMembers[wrapIndex].cachedGameObject.SetActive(true);
            }

            ListMembers[wrapIndex].SetData(UIGuildMember.EUIType.Info, memberLists[realIndex]);
        }
        else
        {
            // 멤버 비활성화
            if (ListMembers[wrapIndex].cachedGameObject.activeSelf == true)
            {
                ListMembers[wrapIndex].cachedGameObject.SetActive(false);
            }
        }
    }

    public void OnClick_JoinGuild()
    {
        if (Singleton<AccountInfo>.instance.guild.uid > 0L)
        {
            // A guild uid above 0 means the player already belongs to a guild.
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_ExistGuild));
            return;
        }
        var gSetting = Singleton<ResourceManager>.instance.GetResGuildInfo();
        // Capacity is checked against the loaded member list of the guild being viewed.
        if (memberLists.Count >= gSetting.MaxGuildMemeber)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_max_guild_member));
            return;
        }

        Game.sharedSB.Length = 0;
        Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_GuildJoin), gInfo.name);
        if (gInfo.isAuto)
        {
            // Auto-join guilds get an extra line in the confirmation text.
            Game.sharedSB.Append("\n");
            Game.sharedSB.Append(Localization.Get(LocKeys.Msg_AutoJoin));
        }
        // The two-button box passes the choice to Callback_JoinGuild, which sends the request only
        // on true.
        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, Callback_JoinGuild, null, Game.sharedSB.ToString());
        Game.sharedSB.Length = 0;
    }

    void Callback_JoinGuild(bool bResult)
    {
        if (bResult)
        {
            NetWork_GuildJoinReq JoinReq = (NetWork_GuildJoinReq)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_JOIN_REQ, NetGuildJoinReq);
            JoinReq.Send(gInfo.uid);
        }
    }

    void NetGuildJoinReq(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            // The same shared packet is fetched again to read whether the join was automatic.
            NetWork_GuildJoinReq JoinReq = (NetWork_GuildJoinReq)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_JOIN_REQ, NetGuildJoinReq);
            if (JoinReq.IsAuto)
            {
                // An automatic join refreshes the account's guild data, and NetLoadGuild then
                // reopens the guild UI. Otherwise a confirmation popup is shown.
                Singleton<AccountInfo>.instance.RefreshGuildData(true, NetLoadGuild);
            }
            else
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_GuildJoinOK));
            }
        }
    }
    
    void NetLoadGuild(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            GuildManager.OpenUI();
        }
    }
}
