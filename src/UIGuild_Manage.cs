/*
 * Runs the guild management screen. It shows the guild's details from AccountInfo.instance.guild
 * and lists either members or pending join requests in one recycled scroll list. It also sends
 * mail, join, grade, reward and big-boss requests through NetWorkObject packets. A tab switch
 * swaps the WrapContent item callback and refills the same pooled UIGuildMember rows from
 * GuildManager.memberLists or WaitUserDatas. The chosen row's UID and the chosen reward category
 * are kept in fields between opening a popup and handling its answer or the server reply. Text is
 * built in the shared Utility.Game.sharedSB, which is emptied after each use.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class UIGuild_Manage : MonoBehaviour
{
	public enum EUIType
	{
		Manage,
		WaitUser,
	}

	/// <summary>
	/// Number of pooled rows created once in InitUIMemberData; WrapContent recycles these for any
	/// list length, and both tabs share them.
	/// </summary>
	private const int WrapItemMax = 7;

	/// <summary>
	/// Set from the tab index in OnSelectTab and checked by the reset methods, so a late server
	/// reply only redraws the list while its own tab is showing.
	/// </summary>
	private EUIType uiType = EUIType.Manage;

	private GameObject mGo = null;
	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if (null == mGo)
			{
				mGo = this.gameObject;
			}
			return mGo;
		}
	}

	public UIGuildMng GuildManager;
	public UIScrollView GuildScollView;
	public UIWrapContent WrapContent;

	public UIGuildMark GuildMark;
	public UILabel LbGuildName;
	public UILabel LbMasterName;
	public UILabel LbGuildDate;
	public UILabel LbGuildMemberCount;
	public UILabel LbGuildDesc;

	public GameObject AutoJoin;

	public SimpleTabs ManageTabs;

	public UILabel LbGuildHeart;
	public UILabel[] LbRewardPrice;
	public UILabel LbBigBossCool;

	public GameObject HasWaitUser;			// tab ? 표시하는데 이용.

	// for member data
	private List<UIGuildMember> ListMembers = new List<UIGuildMember>();
	/// <summary>
	/// Set in SelectedMember and read later by the popup callbacks and server replies, so it must
	/// stay unchanged between opening a popup and handling its reply.
	/// </summary>
	private long SelectedMemeberUID = 0;

	// for wait joins member data
	private List<SGuildWaitUser> WaitUserDatas = new List<SGuildWaitUser>();

	// Event BigBoss
	public UISprite SpEventBigBoss;

	#region Monobehaviour
	/// <summary>
	/// Hooks up the member-list item callback and the tab callback before any list is shown. Reward
	/// prices are filled only here, so they stay as they were at Awake.
	/// </summary>
	private void Awake()
	{
		WrapContent.onInitializeItem = this.OnInitializeMemberList;

		ManageTabs.Init(false);
		ManageTabs.SelectedCallback = this.OnSelectTab;

		// 시작 하자 마자 가격 셋팅.
		UpdateRewardPrice();
	}
	#endregion


	#region Manage Methods
	/// <summary>
	/// The pooled rows are created first so the tab switch from ForceClickTab(0) has rows to fill;
	/// index 0 maps to EUIType.Manage. The countdown starts last, after SetActive(true), because
	/// StartCoroutine needs an active GameObject.
	/// </summary>
	public void OpenUI()
	{
		InitUIMemberData();
		UpdateGuildInfo();
		this.cachedGameObject.SetActive(true);

		// 중간에 선택후 다시 들어왔을 경우 대비.
		ManageTabs.ForceClickTab(0);
		UpdateBigBossCool();
	}
	/// <summary>
	/// Clearing the handle stops OnClick_RewardBigBoss from treating a stale countdown as a running
	/// cooldown. The wait list is reloaded from the server on the next visit to that tab.
	/// </summary>
	private void OnDisable()
	{
		CoBigBossCool = null;
		WaitUserDatas.Clear();
	}

	public void CloseUI()
	{
		this.cachedGameObject.SetActive(false);
	}

	public void ClearObject()
	{
	}
	#endregion


	#region Guild Information =============================================
	/// <summary>
	/// The master name is empty when MasterSeq is not a key of members. The member count formats
	/// with two digits, e.g. 7 of 30 gives "(07/30)".
	/// </summary>
	private void UpdateGuildInfo()
	{
		GuildMark.SetData(
			AccountInfo.instance.guild.markPattern,
			AccountInfo.instance.guild.markBG,
			AccountInfo.instance.guild.markOutline,
			AccountInfo.instance.guild.markColor
		);
		LbGuildName.text = AccountInfo.instance.guild.name;
		LbMasterName.text = AccountInfo.instance.guild.members.ContainsKey(AccountInfo.instance.guild.MasterSeq) ? AccountInfo.instance.guild.members[AccountInfo.instance.guild.MasterSeq].nickName : string.Empty;
		LbGuildDate.text = AccountInfo.instance.guild.makeTime;

		Utility.Game.sharedSB.AppendFormat("({0:D2}/{1})", AccountInfo.instance.guild.memberCount, ResourceManager.instance.GetResGuildInfo().MaxGuildMemeber);
		LbGuildMemberCount.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		LbGuildDesc.text = AccountInfo.instance.guild.notice;

		AutoJoin.SetActive(AccountInfo.instance.guild.isAuto);

		LbGuildHeart.text = Utility.Game.GetMoneyFormatString(AccountInfo.instance.guild.heartCount);

		HasWaitUser.SetActive(AccountInfo.instance.guild.hasWaitMemeber);
	}

	public void OnClick_ModifyGuildInfo()
	{
		// Plain members get a low-grade notice. Higher grades open the popup in MANAGE mode, and
		// the labels refresh only when it reports success.
		if (AccountInfo.instance.guild.GetMyGrade() == GuildInfo.eMemberGrade.MEMBER)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_LowGuildGrade), null, null, false);
		}
		else
		{
			Popup_GuildMake.instance.OpenPopup(Popup_GuildMake.EUIState.MANAGE, Callback_ModifyGuild);
		}
	}
	private void Callback_ModifyGuild(bool bResult)
	{
		if (bResult)
		{
			UpdateGuildInfo();
		}
	}

	public void OnClick_GuildMail()
	{
		if (AccountInfo.instance.guild.GetMyGrade() == GuildInfo.eMemberGrade.MEMBER)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_LowGuildGrade), null, null, false);
		}
		else
		{
			Singleton_AssetUI<Popup_SimpleInput>.instance.OpenPopup(UIInput.KeyboardType.Default, UIInput.Validation.None, 150, Callback_GuildMail, Localization.Get(LocKeys.GuildMail), null);
		}
	}
	private void Callback_GuildMail(string strInput)
	{
		// The limit is 4 UTF-8 bytes, not 4 characters. "abc" (3 bytes) or one Hangul syllable (3
		// bytes) is rejected, while two Hangul syllables (6 bytes) pass.
		if (string.IsNullOrEmpty(strInput) || Encoding.UTF8.GetBytes(strInput).Length < 4)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_WrongInput), null, null, false);
			return;
		}

		NetWork_GuildMessage packet = (NetWork_GuildMessage)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_MESSAGE, NetSendMail);
		packet.Send(strInput);
	}
	private void NetSendMail(ErrorCode Code)
	{
		if (ErrorCode.NONE == Code)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_SendGuildMail), null, null, false);
		}
	}
	#endregion


	#region Tabs Methods
	/// <summary>
	/// The tab index is cast straight to EUIType, so tab order must match the enum. Swapping
	/// onInitializeItem first makes the recycled rows draw from the chosen tab's list. The wait
	/// list is redrawn only when its server reply arrives.
	/// </summary>
	public void OnSelectTab(int index)
	{
		uiType = (EUIType)index;

		if (EUIType.Manage == uiType)
		{
			WrapContent.onInitializeItem = this.OnInitializeMemberList;
			ResetMemberData(true);
		}
		else
		{
			WrapContent.onInitializeItem = this.OnInitializeWaitUserList;
			ShowWaitMember();
		}
	}
	#endregion


	#region Member Data for EUIType.Manage ================================
	private void InitUIMemberData()
	{
		// Rows are built only on the first open and reused afterwards. ListMembers[i] is the i-th
		// child created under WrapContent, and both init callbacks index it by wrapIndex.
		if (ListMembers.Count == 0)
		{
			Utility.Game.sharedSB.Length = 0;
			Transform parent = WrapContent.transform;
			UnityEngine.Object prefab = UIGuildMember.GetPrefab_UIGuildMember();
			for (int i = 0; i < WrapItemMax; i++)
			{
				GameObject item = Instantiate(prefab) as GameObject;
				Utility.Game.sharedSB.AppendFormat("member_{0:D3}", i);
				item.name = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;

				Transform t = item.transform;
				t.parent = parent;
				t.localPosition = Vector3.zero;
				t.localRotation = Quaternion.identity;
				t.localScale = Vector3.one;
				UIGuildMember member = item.GetComponent<UIGuildMember>();
				ListMembers.Add(member);
			}
		}
	}
	private void ResetMemberData(bool bUpdateData)
	{
		if (EUIType.Manage != uiType)
		{
			return;
		}

		// WrapContent counts item indices downward from 0, so minIndex is the negated last index:
		// 10 members give -9. An empty list gives 1, and the loop below hides every row.
		WrapContent.minIndex = -(GuildManager.memberLists.Count - 1);

		for (int i = 0; i < ListMembers.Count; i++)
		{
			ListMembers[i].cachedGameObject.SetActive(i < GuildManager.memberLists.Count);
		}

		if (!WrapContent.cachedGameObject.activeSelf)
		{
			WrapContent.cachedGameObject.SetActive(true);
		}

		// True lays the rows out again from the top; the scroll view is reset to its start either
		// way.
		if (bUpdateData)
		{
			WrapContent.ResetChildPositions();
		}
		GuildScollView.ResetPosition();
		GuildScollView.DisableSpring();
	}
	private void OnInitializeMemberList(GameObject go, int wrapIndex, int realIndex)
	{
		// realIndex arrives as 0, -1, -2 and so on because minIndex is negative, and Abs turns -3
		// into list index 3. Rows past the end of the list are hidden instead of filled.
		realIndex = Mathf.Abs(realIndex);
		if (GuildManager.memberLists.Count > realIndex)
		{
			if (!ListMembers[wrapIndex].cachedGameObject.activeSelf)
			{
				ListMembers[wrapIndex].cachedGameObject.SetActive(true);
			}
			ListMembers[wrapIndex].SetData(UIGuildMember.EUIType.Manage, GuildManager.memberLists[realIndex]);
		}
		else
		{
			if (ListMembers[wrapIndex].cachedGameObject.activeSelf)
			{
				ListMembers[wrapIndex].cachedGameObject.SetActive(false);
			}
		}
	}
	#endregion


	#region Member data for EUIType.WaitUser ===============================
	private void ShowWaitMember()
	{
		// The emptied list is handed to the request, and NetLoadWaitUsers redraws from it whatever
		// the returned code.
		WaitUserDatas.Clear();
		NetWork_LoadGuildWaitUser packet = (NetWork_LoadGuildWaitUser)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LADDGUILD_WAITUSER, NetLoadWaitUsers);
		packet.Send(WaitUserDatas);
	}
	private void NetLoadWaitUsers(ErrorCode Code)
	{
		ResetWaitUserData(true);
	}

	private void ResetWaitUserData(bool bResetScroll)	// EUIType.WaitUser
	{
		// The guild's wait flag is updated before the tab check, so it stays current even if the
		// reply lands while the member tab is showing. The two badges are changed only on the wait
		// tab.
		AccountInfo.instance.guild.hasWaitMemeber = (WaitUserDatas.Count > 0);

		if (EUIType.WaitUser != uiType)
		{
			return;
		}

		GuildManager.HasWaitUser.SetActive(AccountInfo.instance.guild.hasWaitMemeber);
		HasWaitUser.SetActive(AccountInfo.instance.guild.hasWaitMemeber);

		WrapContent.minIndex = -(WaitUserDatas.Count - 1);

		for (int i = 0; i < ListMembers.Count; i++)
		{
			ListMembers[i].cachedGameObject.SetActive(i < WaitUserDatas.Count);
		}

		if (!WrapContent.cachedGameObject.activeSelf)
		{
			WrapContent.cachedGameObject.SetActive(true);
		}

		// True jumps back to the top after a fresh load. False keeps the scroll place after one
		// entry is removed, refreshing row data and clamping the view to the new bounds.
		if (bResetScroll)
		{
			WrapContent.ResetChildPositions();
			GuildScollView.ResetPosition();
			GuildScollView.DisableSpring();
		}
		else
		{
			WrapContent.UpdateDatas();
			GuildScollView.InvalidateBounds();
			GuildScollView.RestrictWithinBounds(false, false, true);
		}
	}

	private void OnInitializeWaitUserList(GameObject go, int wrapIndex, int realIndex)
	{
		// Uses the same index mapping as OnInitializeMemberList, but fills rows from WaitUserDatas
		// through the wait-user overload of SetData.
		realIndex = Mathf.Abs(realIndex);
		if (WaitUserDatas.Count > realIndex)
		{
			if (!ListMembers[wrapIndex].cachedGameObject.activeSelf)
			{
				ListMembers[wrapIndex].cachedGameObject.SetActive(true);
			}
			ListMembers[wrapIndex].SetData(WaitUserDatas[realIndex]);
		}
		else
		{
			if (ListMembers[wrapIndex].cachedGameObject.activeSelf)
			{
				ListMembers[wrapIndex].cachedGameObject.SetActive(false);
			}
		}
	}
	#endregion


	#region Selected Member responder =====================================
	/// <summary>
	/// Records the UID, then acts by tab. On the member tab, non-masters are refused under
	/// AllOutDays and plain members under MasterOutDays. Otherwise the config popup gets the
	/// member's entry and the guild's elder count; an unknown UID leaves curIndex at 0, so the
	/// first entry is passed. On the wait tab, non-members get an accept/deny prompt naming the
	/// user, and an unknown UID leaves the message empty.
	/// </summary>
	private void SelectedMember(long uid)
	{
		SelectedMemeberUID = uid;

		if (EUIType.Manage == uiType)
		{
			if (AccountInfo.instance.guild.ConnectionState == GuildInfo.eConnectionState.AllOutDays && AccountInfo.instance.guild.GetMyGrade() != GuildInfo.eMemberGrade.MASTER)
			{
				Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_LowGuildGrade), null, null, false);
			}
			else if (AccountInfo.instance.guild.ConnectionState == GuildInfo.eConnectionState.MasterOutDays && AccountInfo.instance.guild.GetMyGrade() == GuildInfo.eMemberGrade.MEMBER)
			{
				Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_LowGuildGrade), null, null, false);
			}
			else
			{
				int curIndex = 0;
				int elderCount = 0;
				for (int i = 0; i < GuildManager.memberLists.Count; i++)
				{
					if (GuildManager.memberLists[i].uid == SelectedMemeberUID)
					{
						curIndex = i;
					}

					if (GuildManager.memberLists[i].GuildGrade == GuildInfo.eMemberGrade.ELDER)
					{
						elderCount++;
					}
				}
				Popup_GuildMemberConfig.instance.OpenPopup(GuildManager.memberLists[curIndex], elderCount, Callback_ChangeGrade);
			}
		}
		else
		{
			if (AccountInfo.instance.guild.GetMyGrade() == GuildInfo.eMemberGrade.MEMBER)
			{
				Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_LowGuildGrade), null, null, false);
			}
			else
			{
				Utility.Game.sharedSB.Length = 0;
				for (int i = 0; i < WaitUserDatas.Count; i++)
				{
					if (WaitUserDatas[i].uid == SelectedMemeberUID)
					{
						// "[{0}]님의 가입을 승인하시겠습니까?"
						Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_GuildJoinConfirm), WaitUserDatas[i].nickName);
						break;
					}
				}

				Singleton_AssetUI<PopupMessagebox_Close>.instance.OpenPopup(MessageBoxType.MBT_Both, Callback_AcceptJoin, null, Utility.Game.sharedSB.ToString(), Localization.Get(LocKeys.Accept), Localization.Get(LocKeys.Deny));
				Utility.Game.sharedSB.Length = 0;
			}
		}
	}
	#endregion


	#region Callback EUIType.WaitUser Category of SelectedMember responder =
	/// <summary>
	/// The answer for SelectedMemeberUID is sent as 1 or 0, so a request goes out for either
	/// choice.
	/// </summary>
	private void Callback_AcceptJoin(bool bResult)
	{
		NetWork_GuildJoinAck packet = (NetWork_GuildJoinAck)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_JOIN_ACK, NetGuildJoinAccept);
		packet.Send(SelectedMemeberUID, bResult ? 1 : 0);
	}

	/// <summary>
	/// On success the user leaves the local wait list at once and the rows redraw without moving
	/// the scroll. The full member list is reloaded alongside, so the accepted user appears on the
	/// member tab.
	/// </summary>
	private void NetGuildJoinAccept(ErrorCode Code)
	{
		if (ErrorCode.NONE == Code)
		{
			for (int i = 0; i < WaitUserDatas.Count; i++)
			{
				if (WaitUserDatas[i].uid == SelectedMemeberUID)
				{
					WaitUserDatas.RemoveAt(i);
					break;
				}
			}

			NetWork_LoadGuildMember packet = (NetWork_LoadGuildMember)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOADGUILD_MEMBER, NetReloadGuildMember);
			packet.Send(AccountInfo.instance.guild.uid, null);
			ResetWaitUserData(false);
		}
	}
	/// <summary>
	/// Rebuilds memberLists from the members dictionary and sorts it with
	/// GuildInfo.CompareGuildMember, because dictionary order is not a display order.
	/// ResetMemberData does nothing while the wait tab is showing.
	/// </summary>
	private void NetReloadGuildMember(ErrorCode Code)
	{
		if (ErrorCode.NONE == Code)
		{
			GuildManager.memberLists.Clear();
			foreach (var item in AccountInfo.instance.guild.members)
			{
				GuildManager.memberLists.Add(item.Value);
			}

			GuildManager.memberLists.Sort(GuildInfo.CompareGuildMember);
			ResetMemberData(true);
		}
	}
	#endregion


	#region Callback EUIType.Manage Category of SelectedMember reponder
	/// <summary>
	/// The new grade is applied locally and the packet's reply goes to NetReloadGuildMember. On a
	/// master handover, MasterSeq moves to the selected UID, and both the old master in memberLists
	/// and this user's entry in members become MEMBER. The selected entry then gets ChangedGrade.
	/// Each entry is read, changed and written back into its collection.
	/// </summary>
	private void Callback_ChangeGrade(bool bResult)
	{
		if (!bResult)
		{
			return;
		}

		NetWork_GuildMemberGradeChange packet = (NetWork_GuildMemberGradeChange)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_MEMBERGRADE_CHANGE, NetReloadGuildMember);

		// 마스터 변경.
		if (packet.ChangedGrade == GuildInfo.eMemberGrade.MASTER)
		{
			AccountInfo.instance.guild.MasterSeq = SelectedMemeberUID;

			// 기존 Master의 등급 수정.
			for (int i = 0; i < GuildManager.memberLists.Count; i++)
			{
				if (GuildManager.memberLists[i].GuildGrade == GuildInfo.eMemberGrade.MASTER)
				{
					SGuildMember data1 = GuildManager.memberLists[i];
					data1.GuildGrade = GuildInfo.eMemberGrade.MEMBER;
					GuildManager.memberLists[i] = data1;
					break;
				}
			}

			// 내 등급 수정.
			SGuildMember data2 = AccountInfo.instance.guild.members[Singleton<NetWorkObject>.instance.m_UserSeq];
			data2.GuildGrade = GuildInfo.eMemberGrade.MEMBER;
			AccountInfo.instance.guild.members[Singleton<NetWorkObject>.instance.m_UserSeq] = data2;
		}

		// 대상 보직 수정. (길드 다시 열여서 소환 하는것과 처리가 동일 하지만 부하가 있으므로, 미리 데이터를 수정한다.)
		for (int i = 0; i < GuildManager.memberLists.Count; i++)
		{
			if (GuildManager.memberLists[i].uid == SelectedMemeberUID)
			{
				SGuildMember data = GuildManager.memberLists[i];
				data.GuildGrade = packet.ChangedGrade;
				GuildManager.memberLists[i] = data;
				break;
			}
		}

		// 보직 변경한 경우, 길드를 다시 소환하기 위함.
		if (AccountInfo.instance.guild.GetMyGrade() == GuildInfo.eMemberGrade.MEMBER && AccountInfo.instance.guild.ConnectionState != GuildInfo.eConnectionState.AllOutDays)
		{
			GuildManager.OpenUI();
		}
		else
		{
			ResetMemberData(true);
		}
	}

	/// <summary>
	/// Removes the UID from both the display list and the members dictionary, keeping the two in
	/// step, then redraws. An unknown UID removes nothing, but the list is still redrawn.
	/// </summary>
	private void KickMember(long uid)
	{
		for (int i = 0; i < GuildManager.memberLists.Count; i++)
		{
			if (GuildManager.memberLists[i].uid == uid)
			{
				GuildManager.memberLists.RemoveAt(i);
				AccountInfo.instance.guild.members.Remove(uid);
				break;
			}
		}

		ResetMemberData(true);
	}
	#endregion
	


	#region Reward Methods ================================================
	/// <summary>
	/// Label i shows the cost of reward i; labels past the table, or all labels when the table is
	/// null, are hidden. During Event_possible, the Giganticboss entry shows the event cost and
	/// turns on the event sprite.
	/// </summary>
	private void UpdateRewardPrice()
	{
		ResGuildReward[] RewardDatas = ResourceManager.instance.GetResGuildInfo().HeartReward;
		for (int i = 0; i < LbRewardPrice.Length; i++)
		{
			if (null != RewardDatas && RewardDatas.Length > i)
			{
				LbRewardPrice[i].text = Utility.Game.GetMoneyFormatString(RewardDatas[i].Cost);

				// BigBoss의 경우 이벤트 가격 감안하여 Text 표시한다.
				if (ResGuildReward.eRewardType.Giganticboss == RewardDatas[i].Category && AccountInfo.instance.guild.BigBossSummonEventState == GuildInfo.eBigBossSummonState.Event_possible)
				{
					SpEventBigBoss.cachedGameObject.SetActive(true);
					LbRewardPrice[i].text = Utility.Game.GetMoneyFormatString(AccountInfo.instance.guild.BigBossSummonCostOnEvent);
				}
			}
			else
			{
				LbRewardPrice[i].cachedGameObject.SetActive(false);
			}
		}
	}
	public void OnClick_Reward00()
	{
		RequestNormalHeartReward(0);
	}
	public void OnClick_Reward01()
	{
		RequestNormalHeartReward(1);
	}
	public void OnClick_Reward02()
	{
		RequestNormalHeartReward(2);
	}
	/// <summary>
	/// Uses the first Giganticboss entry in the table. The checks run in this order: a boss already
	/// present (iBossIndex not 0), then a running cooldown (CoBigBossCool non-null), then hearts
	/// against the event or table cost. Only after all three does the summon confirmation appear
	/// with that cost.
	/// </summary>
	public void OnClick_RewardBigBoss()
	{
		int BigBossIndex = -1;
		ResGuildReward[] RewardDatas = ResourceManager.instance.GetResGuildInfo().HeartReward;
		for (int i = 0; i < RewardDatas.Length; i++)
		{
			if (ResGuildReward.eRewardType.Giganticboss == RewardDatas[i].Category)
			{
				BigBossIndex = i;
				break;
			}
		}
		// default reward data에 빅보스가 없으므로 치명적 결과! 이런 경우는 테이블 문제이다.
		if (BigBossIndex < 0)
		{
			return;
		}

		if (AccountInfo.instance.guild.BigBossInfo.iBossIndex != 0L)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_AlreadyHaveBigBoss), null, null, false);
		}
		else
		{
			if (null != CoBigBossCool)
			{
				Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_NotYet_BigBoss_Summon_tCoolTime), null, null, false);
			}
			else
			{
				// 이벤트 중이면 이벤트 가격을, 아니면 기존 값을 사용 한다.
				int lbBigBossCost = AccountInfo.instance.guild.BigBossSummonEventState == GuildInfo.eBigBossSummonState.Event_possible ?
										AccountInfo.instance.guild.BigBossSummonCostOnEvent :
										RewardDatas[BigBossIndex].Cost;

				if (lbBigBossCost > AccountInfo.instance.guild.heartCount)
				{
					Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_GuildRewardLowHeart), null, null, false);
				}
				else
				{
					Utility.Game.sharedSB.Length = 0;
					Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.BigBossSummonMsg01), lbBigBossCost);
					Utility.Game.sharedSB.Append(Localization.Get(LocKeys.BigBossSummonMsg02));
					Singleton_AssetUI<PopupMessagebox_Image>.instance.OpenPopup(PopupMessagebox_Image.BigbossImageName, Localization.Get(LocKeys.BigBossSummon), Utility.Game.sharedSB.ToString(), Callback_BossRecall);
					Utility.Game.sharedSB.Length = 0;
				}
			}
		}
	}
	private void Callback_BossRecall(bool bResult)
	{
		if (bResult)
		{
			NetWork_GuildBigBoss_Recall packet = (NetWork_GuildBigBoss_Recall)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDBIGBOSS_RECALL, NetAck_BigBossRecall);
			packet.Send(AccountInfo.instance.guild.uid);
		}
	}
	private void NetAck_BigBossRecall(ErrorCode Code)
	{
		if (ErrorCode.NONE != Code)
		{
			return;
		}

		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_BigBossRecallSuccess), null, null, false);

		// 빅보스는 무료일때도 있으므로, 업데이트, 밑의 내용은 마지막에 추가.
		UpdateBigBossCool(); LbGuildHeart.text = Utility.Game.GetMoneyFormatString(AccountInfo.instance.guild.heartCount);
	}
	#endregion


	/// <summary>
	/// Category of the reward waiting for confirmation; 0 means none is pending, and
	/// Callback_UseReward resets it to 0 after either answer.
	/// </summary>
	private int iCategory = 0;	// 요청한 보상값을 백업해 놓는다.
	/// <summary>
	/// Plain members are refused, and an index past the table's end is ignored. The icon name uses
	/// the two-digit category, e.g. category 3 gives ui_icon_guildreward_03. The message lists the
	/// display items in green markup separated by commas, skipping indices that have no ResItem.
	/// </summary>
	private void RequestNormalHeartReward(int index)
	{
		if (AccountInfo.instance.guild.GetMyGrade() == GuildInfo.eMemberGrade.MEMBER)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_LowGuildGrade), null, null, false);
			return;
		}

		ResGuildReward[] RewardDatas = ResourceManager.instance.GetResGuildInfo().HeartReward;

		// 데이터가 부족하거나 초기화 되지 않은 경우.
		if (RewardDatas.Length <= index)
		{
			return;
		}
		
		if (RewardDatas[index].Cost > AccountInfo.instance.guild.heartCount)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_GuildRewardLowHeart), null, null, false);
		}
		else
		{
			iCategory = (int)RewardDatas[index].Category;
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat("ui_icon_guildreward_{0:D2}", iCategory);
			string texture = Utility.Game.sharedSB.ToString();
			string title = Localization.Get(RewardDatas[index].Category.ToString());
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.GuildRewardMsg01), RewardDatas[index].Cost, title);
			Utility.Game.sharedSB.Append("\n");
			Utility.Game.sharedSB.Append(Localization.Get(LocKeys.GuildRewardMsg02));

			for (int j = 0; j < RewardDatas[index].DisplayItemIndexs.Length; j++)
			{
				ResItem item = ResourceManager.instance.GetResItem(RewardDatas[index].DisplayItemIndexs[j]);
				if (null == item)
				{
					continue;
				}
				Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
				Utility.Game.sharedSB.Append("[00FF00]");
				Utility.Game.sharedSB.Append(item.Name);
				Utility.Game.sharedSB.Append(Utility.Game.endColor);

				if (RewardDatas[index].DisplayItemIndexs.Length - 1 != j)
				{
					Utility.Game.sharedSB.Append(Utility.Game.stringComma);
				}
			}
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.GuildRewardMsg03), title);
			Singleton_AssetUI<PopupMessagebox_Image>.instance.OpenPopup(texture, Localization.Get(LocKeys.GuildReward), Utility.Game.sharedSB.ToString(), Callback_UseReward);
			Utility.Game.sharedSB.Length = 0;
		}
	}

	private void Callback_UseReward(bool bResult)
	{
		if (iCategory == 0)
		{
			return;
		}

		if (bResult)
		{
			NetWork_GuildReward packet = (NetWork_GuildReward)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_REWARD, NetUseReward);
			packet.Send(iCategory);
		}

		iCategory = 0;
	}
	private void NetUseReward(ErrorCode Code)
	{
		if (ErrorCode.NONE == Code)
		{
			LbGuildHeart.text = Utility.Game.GetMoneyFormatString(AccountInfo.instance.guild.heartCount);
		}
	}


	/// <summary>
	/// Non-null while a summon cooldown is counting down; the coroutine clears it when it ends, and
	/// OnClick_RewardBigBoss checks it.
	/// </summary>
	private IEnumerator CoBigBossCool = null;
	/// <summary>
	/// Any earlier countdown is stopped before a new one starts, so only one coroutine writes the
	/// label.
	/// </summary>
	private void UpdateBigBossCool()
	{
		if (null != this.CoBigBossCool)
		{
			StopCoroutine(CoBigBossCool);
		}
		CoBigBossCool = UpdateBigBossSummonCool();
		StartCoroutine(CoBigBossCool);
	}
	/// <summary>
	/// Ends at once during Event_possible, hiding the countdown and showing the event sprite.
	/// Otherwise it shows BigBossSummonTime minus ServerTime, refreshed after each WaitSeconds_0_2
	/// yield. It ends and clears its handle once the remainder is zero or negative.
	/// </summary>
	private IEnumerator UpdateBigBossSummonCool()
	{
		while (true)
		{
			if (AccountInfo.instance.guild.BigBossSummonEventState == GuildInfo.eBigBossSummonState.Event_possible)
			{
				CoBigBossCool = null;
				LbBigBossCool.cachedGameObject.SetActive(false);
				if (!SpEventBigBoss.cachedGameObject.activeSelf)
				{
					SpEventBigBoss.cachedGameObject.SetActive(true);
				}
				yield break;
			}

			TimeSpan span = AccountInfo.instance.guild.BigBossSummonTime.Subtract(AccountInfo.ServerTime);
			if (TimeSpan.Zero >= span)
			{
				CoBigBossCool = null;
				LbBigBossCool.cachedGameObject.SetActive(false);
				yield break;
			}

			if (!LbBigBossCool.cachedGameObject.activeSelf)
			{
				LbBigBossCool.cachedGameObject.SetActive(true);
			}

			LbBigBossCool.text = Utility.Game.GetTimeFormatEx(span, true, Localization.Get(LocKeys.Previous));
			yield return Utility.Game.WaitSeconds_0_2;
		}
	}
}
