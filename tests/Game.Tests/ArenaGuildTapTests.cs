using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PD.Common;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>
/// The arena's, arena cup's, guild's, guild war's and hero wiki's controls tapped where their layouts put them: each tap
/// reaches the handler the control is wired to (tabs, row buttons, popup confirm and close buttons).
/// </summary>
public class ArenaGuildTapTests
{
	/// <summary>The server stand-in answers from stubs/GameServer/replies-&lt;name&gt; until disposed.</summary>
	sealed class Account : IDisposable
	{
		static readonly FieldInfo replies = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "GameServer").GetType("Program").GetField("replies", BindingFlags.Static | BindingFlags.NonPublic);
		readonly object old = replies.GetValue(null);
		public Account(string name)
		{
			replies.SetValue(null, Path.Combine(AppContext.BaseDirectory, "replies-" + name));
		}
		public void Dispose()
		{
			replies.SetValue(null, old);
		}
	}

	// A finger's tap on the control at `path` under `c`: the OnClick message a touch sends.
	static void Tap(Component c, string path, int frames = 30)
	{
		GameObject go = c.transform.Find(path).gameObject;
		Assert.True(go.activeInHierarchy, path);
		go.SendMessage("OnClick");
		Frames(frames);
	}

	[Fact]
	public void Arena_TheBattleTabThenAnOpponentsBattleButton_OpenThePartyAgainstHim()
	{
		MainLobbyController mc = Lobby();
		Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_DEFENCE_PARTY_LOAD));
		UIArenaMng.eLastTab = UIArenaMng.eArenaTab.MyLeage;
		mc.OpenMenu(eUI.UI_ARENA);
		Frames(60);
		UIArenaMng arena = (UIArenaMng)mc.GetUI(eUI.UI_ARENA);

		Tap(arena, "Tabs/TabBattle", 60);
		Assert.Equal((int)UIArenaMng.eArenaTab.Battle, arena.Tabs.CurrentTab);
		Tap(arena, "BattleTab/WrapList/UIArenaList_NormalBattle0/GoBattle", 60);
		Assert.Equal(eUI.UI_PARTY, MainLobbyController.GetCurrentUI());
		Assert.Equal(eBattleMode.ARENA, SceneController.Mode);
		Assert.Equal(2001, Singleton<AccountInfo>.instance.EnemyParty.UserSeq);
	}

	[Fact]
	public void Guild_TheCreateTabAndTheMakePopupsConfirmButton_MakeTheGuild()
	{
		MainLobbyController mc = Lobby();
		mc.MapController2D.OnClickGuildMng();
		Frames(30);
		UIGuildMng guild = (UIGuildMng)mc.GetUI(eUI.UI_GUILD);

		Tap(guild, "Tabs/TabManage", 10);
		Popup_GuildMake make = Popup_GuildMake.instance;
		Assert.True(make.gameObject.activeSelf);
		make.Input_GuildName.value = "DawnRiders";
		make.Input_GuildNotice.value = "Everyone welcome";
		Tap(make, "ConfirmCreate", 120);
		Assert.True(Singleton<AccountInfo>.instance.guild.uid > 0);
		Assert.True(guild.GuildInfo.gameObject.activeSelf);
		Assert.Equal((int)UIGuildMng.eGuildTab.GUILD_INFO, guild.Tabs.CurrentTab);
	}

	[Fact]
	public void GuildWar_TheRegisterButtonARowsSelectButtonAndTheApplyButton_ReachTheRequestPopup()
	{
		// The guild requests' account: the war lobby in its registration time, a guild of twenty.
		using (new Account("guildrequests"))
		{
			MainLobbyController mc = Lobby();
			MakeGuild(mc);
			mc.PopUIStack();
			Frames(30);
			mc.lobby.OnClick_GuildWar();
			Frames(60);
			UIGuildWar war = (UIGuildWar)mc.GetUI(eUI.UI_GUILDWAR);
			war.is_Applied = false;

			Tap(war, "BtRegisterWar");
			Popup_GuildWarRequest popup = Popup_GuildWarRequest.instance;
			Assert.True(popup.gameObject.activeSelf);
			Tap(popup, "MemberScroll/Wrap/member_0/BtSelect", 5);
			Assert.Equal("De select", popup.transform.Find("MemberScroll/Wrap/member_0/LbSelect").GetComponent<UILabel>().text);
			Tap(popup, "BtRequest", 10);
			Assert.Equal("Gw low guard", Message());   // one guard of the twenty picked
		}
	}

	[Fact]
	public void GuildWar_TheStatusTableButtonTheSecondGuildsTabAndClose_ShowItsRecords()
	{
		MainLobbyController mc = Lobby();
		MakeGuild(mc);
		mc.PopUIStack();
		Frames(30);
		mc.lobby.OnClick_GuildWar();
		Frames(60);
		UIGuildWar war = (UIGuildWar)mc.GetUI(eUI.UI_GUILDWAR);

		Tap(war, "BtStatusTable", 10);
		Popup_GuildWarStatusTable table = Popup_GuildWarStatusTable.instance;
		Assert.True(table.gameObject.activeSelf);
		Assert.Contains("Popup_GuildWarStatusTable(Clone)/Row0/uiCrest/LbName: Night Watch", Screen());
		Tap(table, "simpleTabs/Tab1", 5);
		Assert.Equal(1, table.simpleTabs.CurrentTab);
		Assert.Contains("Popup_GuildWarStatusTable(Clone)/Row0/uiCrest/LbName: Local Guild", Screen());
		Assert.Contains("Popup_GuildWarStatusTable(Clone)/uiTotal/LbDefenceStar: 1", Screen());
		Tap(table, "BtClose", 5);
		Assert.False(table.gameObject.activeSelf);
	}

	[Fact]
	public void GuildWar_TheRewardButtonThenTheLastWeekTab_ShowBothRankings()
	{
		MainLobbyController mc = Lobby();
		MakeGuild(mc);
		mc.PopUIStack();
		Frames(30);
		mc.lobby.OnClick_GuildWar();
		Frames(60);
		UIGuildWar war = (UIGuildWar)mc.GetUI(eUI.UI_GUILDWAR);

		Tap(war, "BtReward");
		Popup_GuildWarRank rank = Popup_GuildWarRank.instance;
		Assert.True(rank.gameObject.activeSelf);
		Assert.Contains("Popup_GuildWarRank(Clone)/LbRankScore: Score 120", Screen());
		Tap(rank, "Tabs/TabTotal");
		string screen = Screen();
		Assert.Contains("Popup_GuildWarRank(Clone)/LbRankScore: Score 300", screen);
		Assert.Contains("RankWrap/Item0/LbGuildName: Night Watch", screen);
	}

	[Fact]
	public void GuildRaid_TheMemberRankListsChoice_LoadsTheAllTimeScores()
	{
		using (new Account("guildrequests"))
		{
			MainLobbyController mc = Lobby();
			MakeGuild(mc);
			mc.PopUIStack();
			Frames(30);
			mc.lobby.OnClick_GuildRaid();
			Frames(60);
			UIGuildRaidMng raid = (UIGuildRaidMng)mc.GetUI(eUI.UI_GUILDRAID);
			Tap(raid, "Tabs/TabUserRank");

			string log = Logged(() =>
			{
				Tap(raid, "UserRankPage/multyButton/MainButton", 10);
				Tap(raid, "UserRankPage/multyButton/Buttons0");
			});
			Assert.Contains("http " + PacketCode.COMM_PROTOCOL_LOADGUILDRAID_CUMULATIVE + " ", log);
			Assert.Contains("UserRankPage/WrapContent/user_000/LbRaidScore: Stack guild raid score: 800", Screen());
		}
	}

	[Fact]
	public void ArenaCup_TheLobbysCupButtonShowsWhileTheLogInReplyCarriesTheCupsRounds_AndOpensTheCup()
	{
		MainLobbyController mc = Lobby();   // the log-in reply carries the cup's round times
		Tap(mc.lobby, "BtArenaCup", 60);
		Assert.Equal(eUI.UI_ARENA_CUP, MainLobbyController.GetCurrentUI());
		Assert.Equal(ArenaCupInfo.ERoundState.RoundOf16, Singleton<ArenaCupDatas>.instance.eCurRoundState);
	}

	[Fact]
	public void ArenaCup_TheBanPopupsCloseButtonClosesIt()
	{
		MainLobbyController mc = Lobby();
		mc.lobby.OnClick_ArenaCup();
		Frames(60);
		UIArenaCupMng cup = (UIArenaCupMng)mc.GetUI(eUI.UI_ARENA_CUP);

		Tap(cup, "BtBanHero", 10);
		Popup_ArenaCupBanHero ban = Popup_ArenaCupBanHero.instance;
		Assert.True(ban.gameObject.activeSelf);
		Tap(ban, "BtClose", 10);
		Assert.False(ban.gameObject.activeSelf);
	}

	[Fact]
	public void HeroWiki_TheAnalysisButtonTheBoardTabAndAPostsReportButton_ReportThePost()
	{
		MainLobbyController mc = Lobby();
		mc.OpenMenu(eUI.UI_HERO);
		Frames(30);

		UIHeroMngMain heroes = (UIHeroMngMain)mc.GetUI(eUI.UI_HERO);
		Tap(heroes, "CommunityGroup/BtAnalysis");
		Popup_HeroAnalysis analysis = Popup_HeroAnalysis.instance;
		Assert.True(analysis.gameObject.activeSelf);
		Tap(analysis, "tabs/TabBoard");
		Frames(300, () => analysis.UIWikiList.GetComponentInChildren<UIWikiItem>() != null);
		UIWikiItem post = analysis.UIWikiList.GetComponentInChildren<UIWikiItem>();
		int sent = Singleton<NetWorkObject>.instance.PacketNum;
		Tap(post, "BtReport", 5);
		Popup_WikiReport report = Popup_WikiReport.instance;
		Assert.True(report.gameObject.activeSelf);
		report.ToogleList[1].SendMessage("OnClick");
		Tap(report, "BtConfirm", 0);
		Frames(60, () => PopupMessagebox.IsInstantiate() && PopupMessagebox.instance.gameObject.activeSelf);
		Assert.Equal(Localization.Get(LocKeys.Wiki_ReportComplete), Message());
		Assert.Equal(sent + 1, Singleton<NetWorkObject>.instance.PacketNum);
	}

	[Fact]
	public void HeroWiki_TheBoardsNextPageButton_LoadsThePlayersOwnPost()
	{
		// The wiki pages' account: eleven posts, the player's own alone on page 2.
		using (new Account("wikipages"))
		{
			MainLobbyController mc = Lobby();
			mc.OpenMenu(eUI.UI_HERO);
			Frames(30);
			UIHeroMngMain heroes = (UIHeroMngMain)mc.GetUI(eUI.UI_HERO);
			Tap(heroes, "CommunityGroup/BtAnalysis");
			Popup_HeroAnalysis analysis = Popup_HeroAnalysis.instance;
			Tap(analysis, "tabs/TabBoard");
			Frames(300, () => analysis.UIWikiList.GetComponentInChildren<UIWikiItem>() != null);

			Tap(analysis, "UIWikiList/NextButton");
			Frames(300, () => !analysis.transform.Find("UIWikiList/WikiItemParents/UIWikiItem1").gameObject.activeSelf);
			Assert.Equal(2, Singleton<WikiInfo>.instance.currentPage);
			Assert.Contains("UIWikiList/WikiItemParents/UIWikiItem0/LbContents: Keep him in the middle.", Screen());
			Assert.False(analysis.transform.Find("UIWikiList/NextButton").gameObject.activeSelf);
		}
	}
}
