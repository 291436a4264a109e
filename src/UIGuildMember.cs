/*
 * Shows one guild member or join applicant as a row, in Info, Manage or WaitUser mode. Each
 * SetData overload copies profile fields into private state, which OnClick_UserVisit later passes
 * to the visit popup, and sets which widgets are visible. The action button opens a visit popup,
 * starts a kick after grade checks, or starts leaving the guild on the player's own row. Each
 * action runs as a confirmation popup, then a server request, then a reply handler. Successful
 * kicks and row selections are reported to parent objects through SendMessageUpwards.
 */
using UnityEngine;

public class UIGuildMember : MonoBehaviour
{
	public enum EUIType
	{
		Info,
		Manage,
		WaitUser
	}

	/// <summary>
	/// Method names looked up on ancestor objects by SendMessageUpwards. DontRequireReceiver is
	/// used, so a renamed receiver goes unreported.
	/// </summary>
	public static readonly string FuncSelectedMember = "SelectedMember";

	public static readonly string FuncKickMember = "KickMember";

	public static readonly string prefab_GuildMember = "UIGuildMember";

	[HideInInspector]
	public GameObject cachedGameObject;

	[HideInInspector]
	public long uid;

	/// <summary>
	/// Profile fields cached for Popup_VisitUser. The applicant overload does not assign
	/// heroDeathKnightLevel.
	/// </summary>
	private int db_index;

	private string nickName;

	private int accountLevel;

	private int heroIndex;

	private int heroGrade;

	private int heroLevel;

	private int heroDeathKnightLevel;

	private byte ArenaRank;

	private byte RaidRank;

	public UISprite SpArenaRank;

	public UISprite SpRaidIcon;

	public UILabel LbRaidRank;

	public UILabel LbConnectTime;

	public UILabel LbNickname;

	public UISprite SpGuildGrade;

	public UILabel LbAccountLevel;

	public UILabel LbDonateHeart;

	public UILabel LbRaidScore;

	public GameObject VisitIcon;

	public GameObject UserVist;

	public UILabel LbUserOut;

	private EUIType uiType;

	private void Awake()
	{
		cachedGameObject = base.gameObject;
	}

	public void SetData(EUIType type, SGuildMember data)
	{
		uiType = type;
		uid = data.uid;
		db_index = data.DbIndex;
		nickName = data.nickName;
		accountLevel = data.AccountLevel;
		heroIndex = data.heroIndex;
		heroGrade = data.heroGrade;
		heroLevel = data.heroLevel;
		ArenaRank = data.ArenaRank;
		RaidRank = data.RaidRank;
		heroDeathKnightLevel = data.heroDeathKnightLevel;
		// Manage hides VisitIcon, shows UserVist only for other members, and labels LbUserOut as
		// kick. Info shows VisitIcon for other members, always shows UserVist, and labels
		// LbUserOut as leave only on the player's own row.
		LbUserOut.cachedGameObject.SetActive(true);
		bool isSelf = uid == Singleton<NetWorkObject>.instance.m_UserSeq;
		if (uiType == EUIType.Manage)
		{
			VisitIcon.SetActive(false);
			UserVist.SetActive(!isSelf);
			LbUserOut.text = Localization.Get(LocKeys.GuildKick);
		}
		else
		{
			VisitIcon.SetActive(!isSelf);
			UserVist.SetActive(true);
			LbUserOut.text = ((!isSelf) ? string.Empty : Localization.Get(LocKeys.GuildOut));
		}
		SpArenaRank.spriteName = Utility.Game.GetArenaLeagueMarkSprite((ResArenaLeague.eLeague)data.ArenaRank);
		// RaidRank is a byte, so only 0 hides the raid icon and its number.
		if (data.RaidRank <= 0)
		{
			SpRaidIcon.cachedGameObject.SetActive(false);
		}
		else
		{
			SpRaidIcon.cachedGameObject.SetActive(true);
			SpRaidIcon.spriteName = Utility.Game.GetRaidRankOfSprite(data.RaidRank);
			LbRaidRank.text = data.RaidRank.ToString();
		}
		LbConnectTime.text = data.ConnectTime;
		LbNickname.text = data.nickName;
		SpGuildGrade.cachedGameObject.SetActive(true);
		SpGuildGrade.spriteName = GuildInfo.GetMemberGradeIconName(data.GuildGrade);
		// The builder is not cleared first, so this relies on earlier users having left sharedSB
		// empty.
		Utility.Game.sharedSB.AppendFormat("Lv {0}", data.AccountLevel);
		LbAccountLevel.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		LbDonateHeart.cachedGameObject.SetActive(true);
		LbDonateHeart.text = data.DonateHeart.ToString();
		LbRaidScore.cachedGameObject.SetActive(true);
		// "n0" groups digits and drops decimals using the current culture, for example 1234567
		// becomes "1,234,567".
		Utility.Game.sharedSB.Append(data.RaidScore.ToString("n0"));
		LbRaidScore.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
	}

	/// <summary>
	/// The applicant row hides the guild grade, raid score, donated hearts and the kick/leave
	/// label, and always shows both visit widgets.
	/// </summary>
	public void SetData(SGuildWaitUser data)
	{
		uiType = EUIType.WaitUser;
		uid = data.uid;
		db_index = data.db_index;
		nickName = data.nickName;
		accountLevel = data.accountLevel;
		heroIndex = data.heroIndex;
		heroGrade = data.heroGrade;
		heroLevel = data.heroLevel;
		ArenaRank = data.ArenaRank;
		RaidRank = data.RaidRank;
		UserVist.SetActive(true);
		LbUserOut.cachedGameObject.SetActive(false);
		VisitIcon.SetActive(true);
		LbConnectTime.text = data.ConnectTime;
		LbNickname.text = data.nickName;
		Utility.Game.sharedSB.AppendFormat("Lv {0}", data.accountLevel);
		LbAccountLevel.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		SpArenaRank.spriteName = Utility.Game.GetArenaLeagueMarkSprite((ResArenaLeague.eLeague)ArenaRank);
		if (RaidRank <= 0)
		{
			SpRaidIcon.cachedGameObject.SetActive(false);
		}
		else
		{
			SpRaidIcon.cachedGameObject.SetActive(true);
			SpRaidIcon.spriteName = Utility.Game.GetRaidRankOfSprite(RaidRank);
			LbRaidRank.text = RaidRank.ToString();
		}
		SpGuildGrade.cachedGameObject.SetActive(false);
		LbRaidScore.cachedGameObject.SetActive(false);
		LbDonateHeart.cachedGameObject.SetActive(false);
	}

	public void UpdateDonateHeart(int heart)
	{
		LbDonateHeart.text = heart.ToString();
	}

	/// <summary>
	/// Info mode starts leaving the guild on the player's own row and opens the visit popup for
	/// other members. Manage mode starts a kick. WaitUser mode opens the visit popup.
	/// </summary>
	public void OnClick_UserVisit()
	{
		switch (uiType)
		{
		case EUIType.Info:
			if (uid == Singleton<NetWorkObject>.instance.m_UserSeq)
			{
				DoGuildOut();
				break;
			}
			Popup_VisitUser.instance.OpenPopup(uid, db_index, nickName, accountLevel, heroIndex, heroGrade, heroLevel, heroDeathKnightLevel, ArenaRank, RaidRank, 0, 0, 0, null);
			break;
		case EUIType.Manage:
			DoGuildKick();
			break;
		case EUIType.WaitUser:
			Popup_VisitUser.instance.OpenPopup(uid, db_index, nickName, accountLevel, heroIndex, heroGrade, heroLevel, heroDeathKnightLevel, ArenaRank, RaidRank, 0, 0, 0, null);
			break;
		}
	}

	private void DoGuildKick()
	{
		// The low-grade message is shown when the player's grade is MEMBER or when the target is
		// no longer in the local member table.
		if (Singleton<AccountInfo>.instance.guild.GetMyGrade() == GuildInfo.eMemberGrade.MEMBER || !Singleton<AccountInfo>.instance.guild.members.ContainsKey(uid))
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_LowGuildGrade), null, null, false);
			return;
		}
		GuildInfo.eMemberGrade guildGrade = Singleton<AccountInfo>.instance.guild.members[uid].GuildGrade;
		// Only a target whose grade is MEMBER can be kicked; any other grade gets the cannot-kick
		// message.
		if (guildGrade != GuildInfo.eMemberGrade.MEMBER)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_GuildCantKick), null, null, false);
			return;
		}
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_GuildKick), LbNickname.text);
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, Callback_GuildKick, null, Utility.Game.sharedSB.ToString(), null, null, false);
		Utility.Game.sharedSB.Length = 0;
	}

	private void Callback_GuildKick(bool bResult)
	{
		if (bResult)
		{
			NetWork_GuildExile netWork_GuildExile = (NetWork_GuildExile)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_EXILE, NetGuildKick, 0f);
			netWork_GuildExile.Send(uid);
		}
	}

	private void NetGuildKick(ErrorCode Code)
	{
		if (Code == ErrorCode.ERR_NO)
		{
			SendMessageUpwards(FuncKickMember, uid, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void DoGuildOut()
	{
		if (!Singleton<AccountInfo>.instance.guild.members.ContainsKey(uid))
		{
			return;
		}
		// A MASTER whose guild still has other members gets a warning instead. A master who is the
		// last member continues to the leave confirmation.
		if (Singleton<AccountInfo>.instance.guild.members[uid].GuildGrade == GuildInfo.eMemberGrade.MASTER && Singleton<AccountInfo>.instance.guild.members.Count > 1)
		{
			Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.Warning), Localization.Get(LocKeys.Msg_ErrorMasterOut), 0, 4f);
		}
		else if (uid == Singleton<NetWorkObject>.instance.m_UserSeq)
		{
			// Once the reset time has passed, the local leave count restarts at 0 before the
			// message is built. The message then shows that count and GuildOutMax as its two
			// arguments.
			if (Singleton<AccountInfo>.instance.account.GuildOutResetTime < AccountInfo.ServerTime)
			{
				Singleton<AccountInfo>.instance.account.GuildOutCount = 0;
			}
			ResGuildInfo resGuildInfo = Singleton<ResourceManager>.instance.GetResGuildInfo();
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_GuildOut), Singleton<AccountInfo>.instance.account.GuildOutCount, resGuildInfo.GuildOutMax);
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, Callback_GuildOut, null, Utility.Game.sharedSB.ToString(), null, null, false);
			Utility.Game.sharedSB.Length = 0;
		}
	}

	private void Callback_GuildOut(bool bResult)
	{
		if (bResult)
		{
			NetWork_GuildLeave netWork_GuildLeave = (NetWork_GuildLeave)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_LEAVE, NetGuildOut, 0f);
			netWork_GuildLeave.Send();
		}
	}

	private void NetGuildOut(ErrorCode Code)
	{
		if (Code == ErrorCode.ERR_NO && uid == Singleton<NetWorkObject>.instance.m_UserSeq)
		{
			// On success, the UI stack is popped first and then the local guild data is cleared.
			MainLobbyController.mc.PopUIStack(0.2f, 0.05f, null);
			Singleton<AccountInfo>.instance.guild.Clear();
		}
	}

	private void OnClick()
	{
		// Clicks in Info mode do nothing. In other modes they report the selected uid, except on
		// the player's own row when the player is MASTER.
		if (uiType != EUIType.Info && (Singleton<AccountInfo>.instance.guild.GetMyGrade() != GuildInfo.eMemberGrade.MASTER || uid != Singleton<NetWorkObject>.instance.m_UserSeq))
		{
			SendMessageUpwards(FuncSelectedMember, uid, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static Object GetPrefab_UIGuildMember()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UIGuild, prefab_GuildMember, ResourceManager.StringKeys.ext, false);
	}
}
