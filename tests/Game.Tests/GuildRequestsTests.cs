/*
 * Drives the guild and guild war screens through the GameHost helpers and then checks both the
 * account's guild state and the rendered labels. Each test clicks a screen, confirms or reads the
 * popup, and then asserts. The Manage, War and VisitNightWatch helpers each build a starting
 * screen from a freshly made guild or from the find tab. Recv skips the screens and parses a
 * hand-written reply, so the tests can check how a packet handles a reply on its own. After most
 * clicks a test waits a fixed number of frames so the UI and the replies can settle before its
 * asserts run.
 */
using System;
using System.Linq;
using PD.Common;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>
/// The guild's and the guild war's requests that change the guild (kick, accept, join, leave, summon, rewards, board,
/// mail, greeting; cancel, apply, defence party), sent from their screens against the server stand-in.
/// </summary>
public class GuildRequestsTests
{
	/// <summary>
	/// The player's uid. It is the key into Guild.members and the value expected as the big boss's
	/// finder.
	/// </summary>
	const long Me = 1001;

	/// <summary>
	/// Being a property, it reads the account's guild again on every use instead of keeping the
	/// object from the start of the test.
	/// </summary>
	static GuildInfo Guild => Singleton<AccountInfo>.instance.guild;

	// A reply of the server's form for the code, read by the request's own packet.
	static ErrorCode Recv(PacketCode code, string fields, int result = 0)
	{
		// Starts as Network_Fail, so if the callback never fires the caller gets a failure result
		// rather than SUCCESS.
		ErrorCode got = ErrorCode.Network_Fail;
		// The callback is registered before parsing; registered afterwards, it would miss the
		// result that this parse reports.
		Singleton<NetWorkObject>.instance.GetPacket(code, c => got = c);
		// Builds the JSON as {"result":R,"protocol":P,...}. For example, Recv(GUILD_JOIN_REQ,
		// "\"is_auto\":0") gives {"result":0,"protocol":<code>,"is_auto":0}. When fields is empty
		// no trailing comma is added, so the JSON stays valid.
		Singleton<NetWorkObject>.instance.RecvParser(NetWorkObject.EncodePacket("{\"result\":" + result + ",\"protocol\":" + (int)code + (fields.Length > 0 ? "," + fields : "") + "}"), false);
		return got;
	}

	// A guild made from the guild building's create tab; the player is its master, its screen stays open on tab `tab`.
	static UIGuildMng Guild_(MainLobbyController mc, int tab)
	{
		UIGuildMng guild = MakeGuild(mc);
		// The 30 frames let the chosen tab's page build its rows before the caller reads them.
		guild.Tabs.ForceClickTab(tab);
		Frames(30);
		return guild;
	}

	/// <summary>
	/// The page returned is the one that tab 5 shows.
	/// </summary>
	static UIGuild_Manage Manage() => Guild_(Lobby(), 5).GuildManage;
	/// <summary>
	/// Transform.Find returns null for a missing row, so a wrong name fails here with a
	/// NullReferenceException.
	/// </summary>
	static GameObject Row(Component page, string name) => page.transform.Find("WrapContent/" + name).gameObject;

	// The guild war lobby of a guild's master.
	static UIGuildWar War()
	{
		MainLobbyController mc = Lobby();
		Guild_(mc, 0);
		// Closes the guild screen made by Guild_ so that the lobby's guild war button can be
		// reached.
		mc.PopUIStack();
		Frames(30);
		mc.lobby.OnClick_GuildWar();
		Frames(60);
		// The cast throws if the UI registered under UI_GUILDWAR is of another type.
		return (UIGuildWar)mc.GetUI(eUI.UI_GUILDWAR);
	}

	[Fact]
	public void GuildExile_TheKickedMemberLeavesTheGuildAndTheList()
	{
		UIGuild_Manage manage = Manage();
		Row(manage, "member_001").SendMessage("OnClick_UserVisit");   // Friend, a plain member
		// As master, clicking a plain member's row asks to kick. Confirm accepts, which leaves the
		// guild with two members.
		Confirm();
		Assert.False(Guild.members.ContainsKey(2002));
		Assert.Equal(2, Guild.memberCount);
		Assert.DoesNotContain("LbNickname: Friend", Screen());
	}

	[Fact]
	public void GuildKick_AnElderIsNotKicked()
	{
		UIGuild_Manage manage = Manage();
		Row(manage, "member_000").SendMessage("OnClick_UserVisit");   // Rival, an elder
		// No confirm box is expected. The refusal only shows a message, and the elder stays in the
		// member list.
		Frames(10);
		Assert.Equal("Guild cant kick", Message());
		Assert.True(Guild.members.ContainsKey(2001));
	}

	[Fact]
	public void GuildJoinAck_TheAcceptedApplicantLeavesTheWaitingList()
	{
		UIGuild_Manage manage = Manage();
		// Manage tab 1 lists the applicants waiting to join.
		manage.ManageTabs.ForceClickTab(1);
		Frames(30);
		Assert.Contains("GuildManage/WrapContent/member_000/LbNickname: Stranger", Screen());
		Row(manage, "member_000").SendMessage("OnClick");
		Frames(10);
		// This confirm names the close-button variant of the message box.
		Confirm("PopupMessagebox_Close(Clone)");
		Assert.False(Guild.hasWaitMemeber);
		Assert.False(Row(manage, "member_000").activeSelf);
	}

	// The guild menu from the lobby's map, with Night Watch visited from its find tab.
	static UIGuildMng VisitNightWatch(out MainLobbyController mc)
	{
		mc = Lobby();
		mc.MapController2D.OnClickGuildMng();
		Frames(30);
		var guild = (UIGuildMng)mc.GetUI(eUI.UI_GUILD);
		guild.GuildFind.transform.Find("WrapContent/guild_001").GetComponent<UIGuildList>().OnClick_Visit();
		Frames(60);
		return guild;
	}

	[Fact]
	public void GuildJoinReq_AGuildThatTakesMembersAutomatically_TakesThePlayerAtOnce()
	{
		// Only the guild screen is needed, so the lobby controller is discarded.
		var guild = VisitNightWatch(out _);
		guild.GuildInfo.OnClick_JoinGuild();
		Frames(10);
		Confirm();
		Frames(60);
		// 502 is the visited guild's uid. The player is in it without any master's approval.
		Assert.Equal(502, Guild.uid);
		Assert.True(Guild.joinedPast);
		Assert.Contains("GuildInfo/MyInfoParent/LbMyGrade:", Screen());
	}

	[Fact]
	public void GuildVisit_TheMenuKeptOnClose_OpensAgainOnThePlayersOwnFindTab()
	{
		var guild = VisitNightWatch(out MainLobbyController mc);
		// The screen is closed but kept. When reopened it must show the find tab again, not the
		// visited guild's info.
		guild.CloseUI(true);
		mc.OpenMenu(eUI.UI_GUILD);
		Frames(30);
		Assert.True(guild.GuildFind.gameObject.activeSelf);
		Assert.False(guild.GuildInfo.gameObject.activeSelf);
	}

	[Fact]
	public void GuildJoinReq_AGuildThatAsks_LeavesThePlayerOutUntilAccepted()
	{
		Lobby();
		// The packet object is fetched first so its parsed IsAuto can be read after the reply.
		var packet = (NetWork_GuildJoinReq)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_JOIN_REQ);
		Assert.Equal(ErrorCode.SUCCESS, Recv(PacketCode.COMM_PROTOCOL_GUILD_JOIN_REQ, "\"is_auto\":0"));
		Assert.False(packet.IsAuto);
		// A successful reply with is_auto 0 still leaves the player outside any guild (uid 0).
		Assert.Equal(0, Guild.uid);
	}

	[Fact]
	public void GuildLeave_AMemberLeaves_TheGuildClosesAndTheLeaveCountIsKept()
	{
		MainLobbyController mc = Lobby();
		UIGuildMng guild = Guild_(mc, 0);
		SGuildMember me = Guild.members[Me];
		// The player is demoted to a plain member, because a master with other members may not
		// leave (see the next test).
		me.GuildGrade = GuildInfo.eMemberGrade.MEMBER;
		// The changed value is stored back, so the dictionary holds the new grade even if
		// SGuildMember is a value type.
		Guild.members[Me] = me;
		UIGuildMember row = guild.GuildInfo.GetComponentsInChildren<UIGuildMember>().First(m => m.uid == Me);
		// Clicking the player's own row is the leave action.
		row.OnClick_UserVisit();
		Frames(10);
		Confirm();
		Frames(30);
		Assert.Equal(0, Guild.uid);
		Assert.Equal(1, Singleton<AccountInfo>.instance.account.GuildOutCount);
		// The leave count and its reset time are both taken from the reply.
		Assert.Equal(new DateTime(2030, 1, 1), Singleton<AccountInfo>.instance.account.GuildOutResetTime);
		Assert.Equal(eUI.UI_LOBBY, MainLobbyController.GetCurrentUI());
	}

	[Fact]
	public void GuildLeave_TheMasterOfOtherMembersCannotLeave()
	{
		UIGuildMng guild = Guild_(Lobby(), 0);
		// The master's own row is refused at once with a message. No confirm box opens, and the
		// guild uid stays 501.
		guild.GuildInfo.GetComponentsInChildren<UIGuildMember>().First(m => m.uid == Me).OnClick_UserVisit();
		Frames(10);
		Assert.Contains("Error master out", Screen());
		Assert.Null(GameObject.Find("PopupMessagebox(Clone)"));
		Assert.Equal(501, Guild.uid);
	}

	[Fact]
	public void GuildLeave_TheLeaveLimitReply_SaysWhenLeavingIsPossibleAgain()
	{
		Lobby();
		// With the reset five hours ahead, the refusal message gets a second line about when
		// leaving is possible again, so the split gives two lines.
		Singleton<AccountInfo>.instance.account.GuildOutResetTime = AccountInfo.ServerTime.AddHours(5);
		Recv(PacketCode.COMM_PROTOCOL_GUILD_LEAVE, "", (int)ErrorCode.ERROR_MAX_GUILD_LEAVE);
		Frames(5);
		string[] lines = Message().Split('\n');
		Assert.Equal("Guild out can not", lines[0]);
		Assert.Equal(2, lines.Length);
	}

	[Fact]
	public void GuildBigBossRecall_RefusedWhileABossIsOut_ThenSummonedForTheHearts()
	{
		UIGuild_Manage manage = Manage();
		manage.OnClick_RewardBigBoss();
		Frames(10);
		Assert.Equal("Already have big boss", Message());
		Confirm();

		// Clearing the boss index lets the recall pass the check that refused it just above.
		Guild.BigBossInfo.iBossIndex = 0;
		manage.OnClick_RewardBigBoss();
		Frames(10);
		Confirm("PopupMessagebox_Image(Clone)");
		// After the summon the boss, its finder and the 40 hearts left all come from the reply.
		Assert.Equal(5001, Guild.BigBossInfo.iBossIndex);
		Assert.Equal(Me, Guild.BigBossInfo.FinderSeq);
		Assert.Equal(40, Guild.heartCount);
		Assert.Equal("Big boss recall success", Message());
		Assert.Contains("GuildManage/LbGuildHeart: 40", Screen());
	}

	[Fact]
	public void GuildReward_PaysTheHearts_TooFewHeartsAreRefused()
	{
		UIGuild_Manage manage = Manage();
		manage.OnClick_Reward00();
		Frames(10);
		Confirm("PopupMessagebox_Image(Clone)");
		Assert.Equal(40, Guild.heartCount);
		Assert.Contains("GuildManage/LbGuildHeart: 40", Screen());

		// Five hearts are below the reward's price, so it is refused before the confirm popup with
		// an image appears.
		Guild.heartCount = 5;
		manage.OnClick_Reward00();
		Frames(10);
		Assert.Equal("Guild reward low heart", Message());
		Assert.Null(GameObject.Find("PopupMessagebox_Image(Clone)"));
	}

	[Fact]
	public void GuildForumDelete_TheBoardLoadsItsPageAgain()
	{
		UIGuildMng guild = Guild_(Lobby(), 1);
		Row(guild.GuildBorad, "post_000").GetComponent<UIGuildBoardPost>().OnClick_Delete();
		Frames(10);
		Confirm();
		// Once the delete is confirmed, the board reloads its page, so that load is the last
		// packet sent.
		NetWork_Base last = Singleton<NetWorkObject>.instance.LastSendPacket;
		Assert.Equal(PacketCode.COMM_PROTOCOL_GUILD_FORUMLOAD, last.packet_code);
		Assert.Contains("GuildBorad/WrapContent/post_000/LbName: Lv.5 Rival", Screen());
	}

	[Fact]
	public void GuildMail_TooShortIsRefused_ElseSent()
	{
		UIGuild_Manage manage = Manage();
		manage.OnClick_GuildMail();
		Frames(10);
		// "Hi" is refused before sending, while "Raid tonight" passes the length check and the
		// mail is sent.
		Popup_SimpleInput.instance.input.value = "Hi";
		Popup_SimpleInput.instance.OnClick_Confirm();
		Frames(10);
		Assert.Equal("Wrong input", Message());
		Confirm();

		manage.OnClick_GuildMail();
		Frames(10);
		Popup_SimpleInput.instance.input.value = "Raid tonight";
		Popup_SimpleInput.instance.OnClick_Confirm();
		Frames(30);
		Assert.Equal("Send guild mail", Message());
	}

	[Fact]
	public void GuildOptionChange_TheNewGreetingIsKeptOnlyWhenTheServerTakesIt()
	{
		UIGuild_Manage manage = Manage();
		manage.OnClick_ModifyGuildInfo();
		Frames(10);
		Popup_GuildMake.instance.Input_GuildNotice.value = "Raid every Sunday";
		Popup_GuildMake.instance.OnClick_Confirm();
		Frames(30);
		Assert.Equal("Raid every Sunday", Guild.notice);
		Assert.Contains("GuildManage/LbGuildDesc: Raid every Sunday", Screen());

		manage.OnClick_ModifyGuildInfo();
		Frames(10);
		Popup_GuildMake.instance.Input_GuildNotice.value = "Nobody welcome";
		Popup_GuildMake.instance.OnClick_Confirm();
		// An error reply to the second change arrives straight after the click. The notice keeps
		// the earlier accepted text, which shows that a greeting is stored only on success.
		Assert.Equal(ErrorCode.ERROR_not_guild_member, Recv(PacketCode.COMM_PROTOCOL_GUILD_OPTION_CHANGE, "", (int)ErrorCode.ERROR_not_guild_member));
		Assert.Equal("Raid every Sunday", Guild.notice);
	}

	[Fact]
	public void GuildWarCancel_TheRegisteredGuildIsTakenOut()
	{
		UIGuildWar war = War();
		// With the guild marked as applied, the register button acts as the cancel.
		war.is_Applied = true;
		war.OnClick_RegisterWar();
		Frames(10);
		Confirm();
		Assert.False(war.is_Applied);
		Assert.Equal("Gw cancel success", Message());
	}

	[Fact]
	public void GuildWarApply_TheRegisterButtonNeedsTwentyMembers_ARowsSelectButtonAndTheApplyButtonTwentyGuards_ThenRegisters()
	{
		// The guild requests' account: the war lobby in its registration time, the guild's twenty members to pick guards from.
		using var server = new Replies("guildrequests");
		UIGuildWar war = War();
		war.is_Applied = false;
		// 19 members are refused and 20 are accepted, which is the twenty-member check on the
		// register button.
		Guild.memberCount = 19;
		Tap(war, "BtRegisterWar", 10);
		Assert.Equal("Gw low member", Message());
		Confirm();

		Guild.memberCount = 20;
		Tap(war, "BtRegisterWar");
		var popup = Popup_GuildWarRequest.instance;
		Tap(popup, "MemberScroll/Wrap/member_0/BtSelect", 5);   // Guest, the strongest
		Assert.Equal("De select", popup.transform.Find("MemberScroll/Wrap/member_0/LbSelect").GetComponent<UILabel>().text);
		Tap(popup, "BtRequest", 10);
		Assert.Equal("Gw low guard", Message());   // one guard of the twenty picked
		Confirm();

		// Nineteen guards are added directly, so together with the row picked above there are
		// twenty.
		for (int i = 1; i < 20; i++) popup.AddGuardMember(new GuildWarRequestMember { uid = 3000 + i, name = "Guard" + i, hero_index = 130001001 });
		popup.OnClick_ReqeustGuildWar();
		Frames(10);
		// The deck warning appears first. Once it is confirmed, the test expects the war
		// registered, the popup closed and the success message.
		Assert.Equal("Gw invalid deck", Message());   // the guards' defence parties are short of ten heroes
		Confirm();
		Assert.True(war.is_Applied);
		Assert.False(popup.gameObject.activeSelf);
		Assert.Equal("Gw apply success", Message());
	}

	[Fact]
	public void GuildWarRequest_AMembersRowShowsHisDefencePartyInItsPopup()
	{
		UIGuildWar war = War();
		war.is_Applied = false;
		Guild.memberCount = 20;
		war.OnClick_RegisterWar();
		Frames(30);
		// The first member row's button opens that member's defence party popup.
		Popup_GuildWarRequest.instance.transform.Find("MemberScroll/Wrap/member_0").GetComponent<UIGWRequest_Member>().OnClick_ShowDefenceParty();
		Frames(10);
		string screen = Screen();
		Assert.Contains("Popup_DefenceParty(Clone)/MemberItem/LbPower: Deck power: 1,500", screen);
		Assert.Contains("Popup_DefenceParty(Clone)/Deck1/LbLevel: Lv5", screen);
		// Only one deck is shown for this member.
		Assert.DoesNotContain("Popup_DefenceParty(Clone)/Deck2/", screen);
	}

	[Fact]
	public void GuildWarDefenceParty_LoadsTheSavedParty_SavingNeedsAllTenSlots()
	{
		UIGuildWar war = War();
		war.OnClick_DefenceParty();
		Frames(60);
		// The defence party screen runs as a battle mode of its own.
		Assert.Equal(eBattleMode.GUILDWAR_DEFENSEPARTY, SceneController.Mode);
		PartyInfo party = Singleton<AccountInfo>.instance.PartyManager.party;
		// Three filled slots, with hero 1 as leader, come from the saved party. That is fewer than
		// the ten needed, so the save below is refused and its packet is not the last one sent.
		Assert.Equal(3, party.GetExistSlotCount());
		Assert.Equal(1, party.GetLeaderHeroUID());

		MainLobbyController.mc.GetUI(eUI.UI_GUILDWAR_PARTY).SendMessage("OnClick_AddDefense");
		Frames(10);
		Assert.Equal("Gw low defence", Message());
		Assert.NotEqual(PacketCode.COMM_PROTOCOL_GUILDWAR_DEFENCEPARTY_SAVE, Singleton<NetWorkObject>.instance.LastSendPacket.packet_code);
	}
}
