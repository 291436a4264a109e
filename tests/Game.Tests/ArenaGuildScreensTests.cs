/*
 * Drives the arena, arena cup, guild, guild raid and guild war screens through the buttons and
 * handlers a player uses. It then checks the result on the current UI, on whether popups are
 * active, or on the text Screen returns, where each checked string has the form "path/to/label:
 * text". Each test starts from Lobby or GuildLobby, opens its screen and follows each action with
 * a Frames call before asserting anything. Cup and Arena are the shared openers. Frames with a
 * predicate is used where a close or a list waits on a server reply.
 */
using System.Linq;
using PD.Common;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>
/// The arena, arena cup, guild and guild raid screens and popups opened from where a player opens
/// them, against the server stand-in (started in-process, its reply files as the server's answers).
/// </summary>
public class ArenaGuildScreensTests
{
	// The lobby's cup button, shown while the log-in reply carries the cup's round times, tapped.
	static UIArenaCupMng Cup(MainLobbyController mc)
	{
		Tap(mc.lobby, "BtArenaCup", 60);
		// Asserting the current UI first makes a button that did not open the cup fail here rather
		// than later, through the cast.
		Assert.Equal(eUI.UI_ARENA_CUP, MainLobbyController.GetCurrentUI());
		return (UIArenaCupMng)mc.GetUI(eUI.UI_ARENA_CUP);
	}

	static UIArenaMng Arena(MainLobbyController mc)
	{
		Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_DEFENCE_PARTY_LOAD));
		// eLastTab is static, so it keeps its value across tests; setting it before OpenMenu gives
		// every caller the same starting tab.
		UIArenaMng.eLastTab = UIArenaMng.eArenaTab.MyLeage;
		mc.OpenMenu(eUI.UI_ARENA);
		Frames(60);
		return (UIArenaMng)mc.GetUI(eUI.UI_ARENA);
	}

	[Fact]
	public void ArenaCup_ABracketItemOpensItsRoundWithItsPlayers()
	{
		UIArenaCupMng cup = Cup(Lobby());
		string screen = Screen();
		Assert.Contains("ListOfMatches/Round16_1/Slot1/LbName: Rival", screen);   // the most trophies first
		Assert.Contains("ListOfMatches/Round16_1/Slot2/LbName: Guest", screen);
		// The round view stays hidden until a bracket item is tapped.
		Assert.False(cup.Battle.gameObject.activeSelf);

		Tap(cup, "ListOfMatches/Round16_1/BtRound");
		Assert.True(cup.Battle.gameObject.activeSelf);
		UIArenaCupUserItem[] rows = cup.Battle.UserGrid.GetComponentsInChildren<UIArenaCupUserItem>();
		// The round view lists Guest before Rival, the reverse of the bracket's slot order checked
		// above.
		Assert.Equal(new[] { "Guest", "Rival" }, rows.Select(r => r.GetComponentsInChildren<UILabel>().First(l => l.name == "LbUserName").text));
		Assert.Equal(ArenaCupInfo.ERoundState.RoundOf16, Singleton<ArenaCupDatas>.instance.eCurRoundState);

		cup.Battle.OnClickClose();
		Assert.False(cup.Battle.gameObject.activeSelf);
	}

	[Fact]
	public void ArenaCup_TheBanPopupsCloseButtonClosesIt_RewardAndLeaguePopupsShowTheRepliedTiersAndLoadTheChosenLeague()
	{
		UIArenaCupMng cup = Cup(Lobby());
		Tap(cup, "BtBanHero");
		Popup_ArenaCupBanHero ban = Popup_ArenaCupBanHero.instance;
		Assert.True(ban.gameObject.activeSelf);
		Tap(ban, "BtClose");
		Assert.False(ban.gameObject.activeSelf);

		cup.OnClick_Reward();
		Frames(10);
		// Index 0 and index 3 pick two tiers of the reward reply: the arena points of the first
		// and the soul stones of the fourth.
		Assert.Equal("500", Popup_ArenaCupReward.instance.LbAreanPoint[0].text);
		Assert.Equal("5", Popup_ArenaCupReward.instance.LbSoulStone[3].text);

		cup.OnClick_LeagueOfGod();
		Frames(10);
		Popup_ArenaCupLeagueSelect select = Popup_ArenaCupLeagueSelect.instance;
		Assert.True(select.uiLeagueMover[2].gameObject.activeSelf);
		select.uiLeagueMover[1].OnClickLeagueMove();
		// Waits up to 60 frames but stops as soon as the popup is inactive; the assert after it
		// then fails only if the wait ran out.
		Frames(60, () => !select.gameObject.activeSelf);
		Assert.False(select.gameObject.activeSelf);   // the league's round info came back: the popup closed
	}

	[Fact]
	public void Arena_DayRewardPopup_ListsTheLeaguesRewards()
	{
		UIArenaMng arena = Arena(Lobby());
		arena.MyLeagueTab.OnClick_DayReward();
		Frames(10);
		string screen = Screen();
		Assert.Contains("ArenaDayRewardItem0/LeftGroup/LbLeagueName: Beginner", screen);
		Assert.Contains("ArenaDayRewardItem0/RightGroup/LbLeagueName: Bronze 3", screen);
		Assert.Contains("Popup_ArenaDayReward(Clone)/LbRewardTime:", screen);
	}

	[Fact]
	public void Arena_PaidRefresh_NeedsItsCrystals()
	{
		UIArenaMng arena = Arena(Lobby());
		// The tab is chosen by passing its sprite's GameObject, indexed by the Battle value of the
		// tab enum.
		arena.Tabs.OnClickTabs(arena.Tabs.TabSprites[(int)UIArenaMng.eArenaTab.Battle].gameObject);
		Frames(60);
		arena.BattleTab.OnClick_Refresh();
		Frames(10);
		Popup_ArenaNormalRefresh refresh = Popup_ArenaNormalRefresh.instance;
		AccountInfo account = Singleton<AccountInfo>.instance;
		int crystals = account.account.Crystal_Total;
		// The shared account is set to 0 crystals, so the first paid tap must leave the popup
		// open. The real total is restored before the second tap, which closes it.
		account.account.Crystal_Total = 0;
		refresh.OnClick_Paid();
		Frames(10);
		Assert.True(refresh.gameObject.activeSelf);
		account.account.Crystal_Total = crystals;
		refresh.OnClick_Paid();
		Frames(30);
		Assert.False(refresh.gameObject.activeSelf);
	}

	[Fact]
	public void GuildMemberConfig_DemotionIsSent_PromotingAnAbsentMemberIsRefused()
	{
		MainLobbyController mc = GuildLobby();
		mc.MapController2D.OnClickGuildMng();
		Frames(60);
		var guild = (UIGuildMng)mc.GetUI(eUI.UI_GUILD);
		guild.Tabs.ForceClickTab(5);
		// The guild member list fills in after a reply, so this waits until the manage page is
		// visible and member_001 shows Friend.
		Frames(120, () => guild.transform.Find("GuildManage").gameObject.activeInHierarchy && Screen().Contains("GuildManage/WrapContent/member_001/LbNickname: Friend"));
		Transform list = guild.transform.Find("GuildManage/WrapContent");
		list.Find("member_001").gameObject.SendMessage("OnClick");   // Friend, a member last seen long ago
		Frames(10);
		Popup_GuildMemberConfig config = Popup_GuildMemberConfig.instance;
		Assert.Contains("Popup_GuildMemberConfig(Clone)/LbDesc:", Screen());
		// Friend is offered the elder grade; the server's seven-days-unconnected error must show,
		// and the config popup must stay open.
		config.OnClick_GuildElder();
		Assert.True(config.ElderCheck.activeSelf);
		config.OnConfirm();
		Frames(10);
		Assert.Equal(NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_seven_days_or_more_unconnected_state), Singleton_AssetUI<PopupMessagebox>.instance.LbDesc.text);
		Assert.True(config.gameObject.activeSelf);

		// The error box is confirmed before the next member is clicked.
		Singleton_AssetUI<PopupMessagebox>.instance.OnClick_Confirm();
		list.Find("member_000").gameObject.SendMessage("OnClick");   // Rival, an elder
		Frames(10);
		// Rival, an elder, is set back to member. The popup closes only once the grade change
		// reply arrives.
		config.OnClick_Member();
		config.OnConfirm();
		Frames(30, () => !config.gameObject.activeSelf);
		Assert.False(config.gameObject.activeSelf);   // the grade change reply came back
	}

	[Fact]
	public void GuildRaid_BossPagePopups_KillsRewardsAndGradeTable()
	{
		MainLobbyController mc = GuildLobby();
		mc.lobby.OnClick_GuildRaid();
		Frames(60);
		var raid = (UIGuildRaidMng)mc.GetUI(eUI.UI_GUILDRAID);
		Assert.Contains("MainPage/LbBossDiedCount: x2", Screen());
		Assert.Contains("MainPage/uiMembers/MemberScroll/WrapContent/member_0/LbName: Rival", Screen());

		raid.MainPage.OnClick_ShowBossKillInfo();
		Frames(10);
		string screen = Screen();
		Assert.Contains("UIBossKillMember(Clone)/LbName: Rival", screen);
		Assert.Contains("UIBossKillMember(Clone)/LbName: Friend", screen);

		raid.MainPage.OnClick_ShowReward();
		Frames(10);
		UIRaidReward[] rows = Popup_RaidRewards.instance.RewardGrid.GetComponentsInChildren<UIRaidReward>();
		// Ten rows with ten distinct rank texts and desc texts mean every grade got its own row.
		Assert.Equal(10, rows.Select(r => r.LbRank.text).Distinct().Count());   // each grade its own rank and desc text
		Assert.Equal(10, rows.Select(r => r.LbDesc.text).Distinct().Count());
		// The last row, index 9, carries the lowest ranks, 28 to 30.
		Assert.Equal("Raid ranks 28~30", rows[9].LbRank.text);
		Assert.Equal("1 Grade", rows[0].LbGrade.text);

		raid.MainPage.uiMembers.OnClick_RaidGradeInfo();
		Frames(10);
		screen = Screen();
		Assert.Contains("Grades/Grade1/LbRankRange: 1~3", screen);
		Assert.Contains("Grades/Grade10/LbScoreRange: 130000~", screen);
	}

	[Fact]
	public void GuildRaidRank_VisitingAnotherGuildShowsItsRaidPage_OwnGuildIsNotVisited()
	{
		MainLobbyController mc = GuildLobby();
		mc.lobby.OnClick_GuildRaid();
		Frames(60);
		var raid = (UIGuildRaidMng)mc.GetUI(eUI.UI_GUILDRAID);
		raid.Tabs.ForceClickTab(1);
		Frames(30);
		Transform rows = raid.RankPage.transform.Find("WrapContent");
		rows.Find("guild_000").GetComponent<UIGuildList>().OnClick_Visit();   // the player's own guild
		Frames(30);
		// With UnityEngine imported and System not, Object here means UnityEngine.Object. A null
		// means no guild info popup opened for the player's own guild.
		Assert.Null(Object.FindObjectOfType<Popup_GuildInfo>());

		// Visiting another guild, unlike the player's own, opens its info popup with its members.
		rows.Find("guild_001").GetComponent<UIGuildList>().OnClick_Visit();
		Frames(30);
		string screen = Screen();
		Assert.Contains("Popup_GuildInfo(Clone)/LbGuildName: Night Watch", screen);
		Assert.Contains("Popup_GuildInfo(Clone)/MemberScroll/Wrap/member_0/LbName: Watcher", screen);
	}

	[Fact]
	public void GuildWar_BoardButtonOpensTheGuildBoardPopup()
	{
		MainLobbyController mc = GuildLobby();
		mc.lobby.OnClick_GuildWar();
		Frames(60);
		((UIGuildWar)mc.GetUI(eUI.UI_GUILDWAR)).OnClick_GuildBoard();
		Frames(30);
		Assert.Contains("Popup_GuildBoard(Clone)/Board/WrapContent/post_000/LbName: Lv.5 Rival", Screen());
	}
}
