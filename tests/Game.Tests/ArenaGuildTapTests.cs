/*
 * Drives the guild war, guild raid, guild rank and hero wiki screens by tapping controls at their
 * layout paths, then checks the screen's text dump, the singleton popups, the account and the
 * request log. Each test starts from a fresh lobby (GuildLobby or Lobby). It waits frames for the
 * screen to build and then fetches the screen through GetUI, since it exists only after opening.
 * Several tests run inside a Replies block, whose named reply set answers the requests sent within
 * it. Request checks search the log captured by Logged for "http " followed by a packet code, or
 * read a sent body back through Sent.
 */
using PD.Common;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>
/// The guild's, guild war's and hero wiki's controls tapped where their layouts put them: each tap
/// reaches the handler the control is wired to (tabs, row buttons, popup confirm and close buttons).
/// </summary>
public class ArenaGuildTapTests
{
	[Fact]
	public void GuildWar_TheStatusTableButtonTheSecondGuildsTabAndClose_ShowItsRecords()
	{
		// The war screen is fetched through GetUI only after the frames have let the lobby open
		// it.
		MainLobbyController mc = GuildLobby();
		mc.lobby.OnClick_GuildWar();
		Frames(60);
		UIGuildWar war = (UIGuildWar)mc.GetUI(eUI.UI_GUILDWAR);

		// The status table popup is a singleton, so its instance is read after the tap. Its first
		// row names a different guild on each tab, which shows that switching tabs reloads the
		// rows rather than keeping them.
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
	public void GuildWar_TheOwnAndTheOpponentsMapsListTheirOwnMembers_AGuardAttackedKeepsThePlayersOwnWarState()
	{
		MainLobbyController mc = GuildLobby();
		mc.lobby.OnClick_GuildWar();
		Frames(60);
		UIGuildWar war = (UIGuildWar)mc.GetUI(eUI.UI_GUILDWAR);
		// Prefix of the guard grid's items: appending an index and "/LbName" gives that guard's
		// name label. A null label means that slot shows no name.
		const string guard = "MainLobby/ScreenRoot/UIGuildWar(Clone)/UIGuildWarMap/GuardGrid/UIGW_GuildGuard";

		Tap(war, "Guild0");   // the own guild's reply (501): its members
		Assert.Equal("Guest", Label(guard + "0/LbName"));
		Assert.Equal("Rival", Label(guard + "1/LbName"));
		Tap(war, "UIGuildWarMap/BtClose");
		Tap(war, "Guild1");   // guild 502's reply: its guards, and its own phase, role and attacks (none left)
		Assert.Equal("Nightshade", Label(guard + "1/LbName"));
		// Viewing another guild's map must not overwrite the player's own data: the member list
		// stays the own guild's and the war state stays WAR_ING, even though guild 502's reply
		// carries its own phase and role.
		Assert.Equal(new[] { "Guest", "Rival" }, war.ListMembers.ConvertAll(m => m.name));
		Assert.Equal(UIGuildWar.EGuildWarState.WAR_ING, war.GuildWarState);
		Tap(war, "UIGuildWarMap/BtClose");
		// Reopening the own map shows its own guard in slot 1 again, and slot 2 is empty, so
		// nothing from the other guild's map remains.
		Tap(war, "Guild0");
		Assert.Equal("Rival", Label(guard + "1/LbName"));
		Assert.Null(Label(guard + "2/LbName"));
		Tap(war, "UIGuildWarMap/BtClose");
		Tap(war, "Guild1");
		// Tapping an enemy guard opens the guard's party screen. The remaining attacks (3) and the
		// role (None) must still be the player's own values, not those of the other guild's reply,
		// where no attacks were left.
		Tap(war, "UIGuildWarMap/GuardGrid/UIGW_GuildGuard1", 60);
		Assert.Equal(eUI.UI_GUILDWAR_PARTY, MainLobbyController.GetCurrentUI());
		Assert.Contains("EnemySlots/LbDeckPower: 1,500", Screen());   // Nightshade's own party
		Assert.Equal(3, AccountInfo.instance.account.GuildWarRemainCount);
		Assert.Equal(eGuildWarRoll.None, AccountInfo.instance.account.GuildWarRoll);
	}

	[Fact]
	public void GuildWar_NoAttackLeft_TheGuardsPartyScreenRefusesTheStart()
	{
		using (new Replies("gwnoattack"))   // the lobby: all three attacks used
		{
			MonoBehaviour party = GuildWarParty();
			// With no attacks left, the refusal happens on the client: the message shows and no
			// guild war start request appears in the log.
			string log = Logged(() => Tap(party, "BtStart", 10));
			Assert.Equal("Gw low attack count", Message());
			Assert.DoesNotContain("http " + PacketCode.COMM_PROTOCOL_GUILDWAR_START + " ", log);
		}
	}

	[Fact]
	public void GuildWar_TheBattlesStartRefusedInTheBattleScene_ReturnsToTheLobbyWithoutAnEndRequest()
	{
		using (new Replies("gwrefused"))
		{
			MonoBehaviour party = GuildWarParty();
			// Auto party fills the slots, and Confirm answers the popup that follows before the
			// battle start is tapped.
			party.SendMessage("OnClick_AutoParty");
			Confirm();
			string log = Logged(() =>
			{
				party.SendMessage("OnClick_BattleStart");
				Frames(10);
				Confirm();
				// Waits up to 1800 frames for the lobby scene to be active again with its
				// controller fully refreshed, because a refused battle start sends the player back
				// there.
				Frames(30 * 60, () => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainLobby" && MainLobbyController.mc != null && MainLobbyController.mc.bCompleteRefresh);
			});
			Assert.Contains("http " + PacketCode.COMM_PROTOCOL_GUILDWAR_BATTLE_START + " ", log);
			Assert.Equal("MainLobby", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			// The battle start was sent, but since it was refused, no end request may follow it.
			Assert.DoesNotContain("http " + PacketCode.COMM_PROTOCOL_GUILDWAR_END + " ", log);
		}
	}

	[Fact]
	public void GuildWar_TheRewardButtonThenTheLastWeekTab_ShowBothRankings()
	{
		MainLobbyController mc = GuildLobby();
		mc.lobby.OnClick_GuildWar();
		Frames(60);
		UIGuildWar war = (UIGuildWar)mc.GetUI(eUI.UI_GUILDWAR);

		// The reward popup opens on a score of 120. Its total tab switches to a score of 300 and
		// fills the ranking rows.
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
		using (new Replies("guildrequests"))
		{
			MainLobbyController mc = GuildLobby();
			mc.lobby.OnClick_GuildRaid();
			Frames(60);
			UIGuildRaidMng raid = (UIGuildRaidMng)mc.GetUI(eUI.UI_GUILDRAID);
			Tap(raid, "Tabs/TabUserRank");

			string log = Logged(() =>
			{
				// The main button unfolds the choices, and the first choice loads the cumulative
				// raid scores. That choice's label then reads "Current rank", offering the way
				// back.
				Tap(raid, "UserRankPage/multyButton/MainButton", 10);
				Tap(raid, "UserRankPage/multyButton/Buttons0");
			});
			Assert.Contains("http " + PacketCode.COMM_PROTOCOL_LOADGUILDRAID_CUMULATIVE + " ", log);
			Assert.Contains("UserRankPage/WrapContent/user_000/LbRaidScore: Stack guild raid score: 800", Screen());
			Assert.Contains("UserRankPage/multyButton/Buttons0: Current rank", Screen());
		}
	}

	[Fact]
	public void Guild_TheRankTabsAllTimeChoiceThenTheLastRaids_EachShowsItsOwnRows()
	{
		MainLobbyController mc = Lobby();
		mc.MapController2D.OnClickGuildMng();
		Frames(30);
		UIGuildMng guild = (UIGuildMng)mc.GetUI(eUI.UI_GUILD);
		Tap(guild, "Tabs/TabRank");

		// The first choice shows the trophy ranking, with trophy counts on each row.
		Tap(guild, "RankPage/multyButton/MainButton", 10);
		Tap(guild, "RankPage/multyButton/Buttons0");
		string screen = Screen();
		Assert.Contains("RankPage/WrapContent/guild_002/LbGuildScore: Guild trophy score: 10", screen);
		Assert.Contains("RankPage/WrapContent/guild_002/Trophies/LbIron: 1", screen);

		// Choosing the first entry again switches to the raid ranking: its rows carry no trophy
		// labels and include no guild_002 row.
		Tap(guild, "RankPage/multyButton/MainButton", 10);
		Tap(guild, "RankPage/multyButton/Buttons0");
		screen = Screen();
		Assert.Contains("RankPage/WrapContent/guild_000/LbGuildScore: Guild raid score: 1,200", screen);
		Assert.DoesNotContain("LbIron", screen);
		Assert.DoesNotContain("guild_002", screen);
	}

	[Fact]
	public void HeroWiki_TheBoardsNextPageButton_LoadsThePlayersOwnPost_BestAndHotAskForTheirPostsFromPageOne()
	{
		// The wiki pages' account: eleven posts, the player's own alone on page 2.
		using (new Replies("wikipages"))
		{
			MainLobbyController mc = Lobby();
			mc.OpenMenu(eUI.UI_HERO);
			Frames(30);
			UIHeroMngMain heroes = (UIHeroMngMain)mc.GetUI(eUI.UI_HERO);
			Tap(heroes, "HeroManage/CommunityGroup/BtAnalysis");
			Popup_HeroAnalysis analysis = Popup_HeroAnalysis.instance;
			Tap(analysis, "tabs/TabBoard");
			// The board loads asynchronously, so the wait ends as soon as a first post item
			// exists, up to 300 frames.
			Frames(300, () => analysis.UIWikiList.GetComponentInChildren<UIWikiItem>() != null);

			Tap(analysis, "UIWikiList/NextButton");
			// Page 2 holds a single post, so the wait ends when the second item slot hides. The
			// next button hides as well, because there is no page 3.
			Frames(300, () => !analysis.transform.Find("UIWikiList/WikiItemParents/UIWikiItem1").gameObject.activeSelf);
			Assert.Equal(2, Singleton<WikiInfo>.instance.currentPage);
			Assert.Contains("UIWikiList/WikiItemParents/UIWikiItem0/LbContents: Keep him in the middle.", Screen());
			Assert.False(analysis.transform.Find("UIWikiList/NextButton").gameObject.activeSelf);

			// The Best filter asks for the best posts from page 1; Hot then asks for the hot ones and turns Best off.
			System.Text.Json.Nodes.JsonObject sent = Sent(Logged(() => Tap(analysis, "UIWikiList/BtBest")), PacketCode.COMM_PROTOCOL_HERO_WIKI_LOAD);
			Assert.Equal((int)WikiInfo.eWikiType.Best, (int)sent["sort_type"]);
			Assert.Equal(1, (int)sent["page"]);
			sent = Sent(Logged(() => Tap(analysis, "UIWikiList/BtHot")), PacketCode.COMM_PROTOCOL_HERO_WIKI_LOAD);
			Assert.Equal((int)WikiInfo.eWikiType.Hot, (int)sent["sort_type"]);
			// Choosing Hot also hides the best-only view.
			Assert.False(analysis.UIWikiList.OnlyBestView.activeSelf);
		}
	}
}
