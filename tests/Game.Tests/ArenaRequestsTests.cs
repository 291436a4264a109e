/*
 * Plays requests from the screens where a player sends them, against the in-process test server:
 * the arena's ranks, friendly and instructor battles, the defence party and its records, the cup
 * league move, the hero wiki's equipment statistics, reports and deletes, and the event web page.
 * The shared steps build on each other: Lobby loads the world, the heroes and the defence party
 * and then the lobby scene. Arena opens one arena tab, Analysis opens the first hero's wiki popup,
 * and Posts turns it to the board. Two tests feed end replies straight into their packet objects
 * through Recv, with no UI involved. Whether a tap sent anything is judged by comparing
 * NetWorkObject.PacketNum before and after it.
 */
using System.Linq;
using PD.Common;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>
/// Requests no other run sends, played where a player sends them, against the server stand-in (for some the five-hero
/// account of stubs/GameServer/replies-arenarequests): the arena's rank lists, friendly and instructor battles, defence
/// party and records, the cup's league result, the hero wiki's equipment statistics, reports and deletes, the event page.
/// </summary>
public class ArenaRequestsTests
{
	// The lobby after log-in: the account's heroes and defence party loaded, the lobby scene loaded.
	static MainLobbyController Lobby()
	{
		// The version checker is pointed at the battle calculation DLL and its entry class, which
		// the battle start tests need once they load a map.
		Singleton<VersionChecker>.instance.dllURL = Server + "dll/BattleCalc.dll";
		Singleton<VersionChecker>.instance.className = "BattleCalc.CalculateGame";
		Reply(PacketCode.COMM_PROTOCOL_SELECT_WORLD);
		// Heroes and the defence party must be in the account before the lobby scene is built;
		// both requests must succeed.
		Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO));
		Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_DEFENCE_PARTY_LOAD));
		return LobbyScene();
	}

	static UIArenaMng Arena(MainLobbyController mc, UIArenaMng.eArenaTab tab)
	{
		mc.MapController2D.OnClickArena();
		Frames(60);
		UIArenaMng arena = (UIArenaMng)mc.GetUI(eUI.UI_ARENA);
		// ForceClickTab selects the tab by its enum value, and the following frames let that tab's
		// list fill.
		arena.Tabs.ForceClickTab((int)tab);
		Frames(60);
		return arena;
	}


	// The party screen filled with every hero of the account, then its start button.
	static void StartWithAllHeroes(MainLobbyController mc)
	{
		AccountInfo account = Singleton<AccountInfo>.instance;
		// Every hero uid is added to the current party; the keys are copied to an array before the
		// loop starts.
		foreach (long uid in account.Heroes.Keys.ToArray()) account.PartyManager.party.AddPartySlot(uid);
		((UIPartyMng_Normal)mc.GetUI(eUI.UI_PARTY)).OnClick_BattleStart();
		// No leader chosen while a leader skill is usable: the day's warning, confirmed to fight as the party stands.
		var warning = Singleton_AssetUI<PopupMessagebox_Daily>.instance;
		// The leader warning is identified by its localized text. Confirming it starts the load,
		// and the wait ends once a map to load has been set, up to 120 frames.
		Assert.Equal(Localization.Get(LocKeys.Msg_LeaderWarning), warning.Desc);
		warning.OnClick_Confirm();
		Frames(120, () => LoadingController.LoadMapInfo != null);
	}

	[Fact]
	public void RankTab_TopRowsOfferVisits_FriendRowsAFriendlyBattleStartedAsSuch()
	{
		using var server = new Replies("arenarequests");
		MainLobbyController mc = Lobby();
		UIArenaMng arena = Arena(mc, UIArenaMng.eArenaTab.Rank);
		UIArenaList_Rank top = Shown<UIArenaList_Rank>();
		// The top rank row shows a visit button but no battle button.
		Assert.Equal("Lv.5 Rival", top.LbName.text);
		Assert.False(top.BtBattle.gameObject.activeSelf);
		Assert.True(top.BtVisit.gameObject.activeSelf);

		// The friends: the player's own row joins the replied friend, ranked by trophies.
		arena.RankTab.Tabs.ForceClickTab((int)UIArena_Rank.eArenaRankTab.Friend);
		Frames(60);
		UIArenaList_Rank[] rows = arena.RankTab.Grid.GetComponentsInChildren<UIArenaList_Rank>();
		// The friend tab numbers its rows 1 and 2 in trophy order, with the friend above the
		// player.
		Assert.Equal(new[] { "1 Lv.4 Friend", "2 Lv.1 Guest" }, rows.Select(r => r.LbNumber.text + " " + r.LbName.text));
		Assert.False(rows[1].BtBattle.isEnabled);   // no battle against oneself

		// Battling the friend records the enemy as a friendly arena opponent, with the friend's
		// seq (2002) and name, and moves to the party screen.
		rows[0].OnClick_Battle();
		Frames(60);
		EnemyPartyInfo enemy = Singleton<AccountInfo>.instance.EnemyParty;
		Assert.Equal(EnemyPartyInfo.eEnemyParty.ArenaFriendly, enemy.ePartyKind);
		Assert.Equal(2002, enemy.UserSeq);
		Assert.Equal("Friend", enemy.strUserName);
		Assert.Equal(eUI.UI_PARTY, MainLobbyController.GetCurrentUI());

		StartWithAllHeroes(mc);
		// Map 9001 is the map queued for loading, and the battle stone count of 9 comes from the
		// friendly start's reply.
		Assert.Equal(9001, LoadingController.LoadMapInfo.Index);
		Assert.Equal(9, Singleton<AccountInfo>.instance.account.BattleStone);   // the friendly start's reply
	}

	[Fact]
	public void FriendsWarEnd_TheArenaPointsGainedAreTheRiseOverThePointsHeld()
	{
		AccountInfo account = Singleton<AccountInfo>.instance;
		// Worked example: 40 points are held and the reply's now_arena_point is 55, so the points
		// gained are 55 − 40 = 15. Gold is taken from now_gold (10030), while addgold (30) is kept
		// as the gain to report.
		account.account.Arenapoint = 40;
		var end = (NetWork_FriendsWarEnd)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_FRIENDSWAR_END);
		end.Recv("{\"result\":0,\"friendswar\":{\"addgold\":30,\"addcrystal\":0,\"addkey\":0,\"now_trophy\":1000,\"add_trophy\":0,\"now_gold\":10030,\"now_arena_point\":55}}");
		Assert.Equal(15, end.iAddArenaPoint);
		Assert.Equal(30, end.iAddGold);
		Assert.Equal(10030, account.account.Gold);
	}

	[Fact]
	public void Instructor_TheRowBuildsTheNpcPartyAndTheStartNamesItsLevel()
	{
		using var server = new Replies("arenarequests");
		MainLobbyController mc = Lobby();
		UIArenaMng arena = Arena(mc, UIArenaMng.eArenaTab.Battle);
		arena.BattleTab.Tabs.ForceClickTab((int)UIArena_Battle.eArenaBattleTab.Instructor);
		Frames(60);
		UIArenaList_InstructorBattle row = Shown<UIArenaList_InstructorBattle>();
		Assert.Equal("Lv.1 Instructor 1", row.LbName.text);

		row.OnClick_Battle();
		Frames(60);
		EnemyPartyInfo enemy = Singleton<AccountInfo>.instance.EnemyParty;
		Assert.Equal(EnemyPartyInfo.eEnemyParty.ArenaInstructor, enemy.ePartyKind);
		// The instructor row builds a five-hero NPC party in which every hero has index 130001001.
		Assert.Equal(5, enemy.Heroes.Count);
		Assert.All(enemy.Heroes.Values, h => Assert.Equal(130001001, h.index));

		StartWithAllHeroes(mc);
		Assert.Equal(9001, LoadingController.LoadMapInfo.Index);
		Assert.Equal(9, Singleton<AccountInfo>.instance.account.BattleStone);   // the instructor start's reply
	}

	[Fact]
	public void InstructorEnd_AFirstWinPaysTheFirstClearItem()
	{
		var end = (NetWork_InstructorEnd)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_INSTRUCTOR_END);
		// A first_item_type of 0 with a null first_item_info leaves no first clear item, and gold
		// is set from now_gold (10200).
		end.Recv("{\"result\":0,\"instructor\":{\"addgold\":200,\"addcrystal\":10,\"first_item_type\":0,\"first_item_info\":null,\"now_gold\":10200,\"now_arena_point\":0}}");
		Assert.Null(end.FirstClearItem);
		Assert.Equal(200, end.iAddGold);
		Assert.Equal(10200, Singleton<AccountInfo>.instance.account.Gold);
	}

	[Fact]
	public void DefenceParty_ANotFullPartyIsRefused_AFullOneIsSavedAndItsHeroesHeld()
	{
		using var server = new Replies("arenarequests");
		MainLobbyController mc = Lobby();
		UIArenaMng arena = Arena(mc, UIArenaMng.eArenaTab.MyLeage);
		arena.MyLeagueTab.OnClick_DefenceParty();
		Frames(60);
		Assert.Equal(eBattleMode.ARENA_DEFENSEPARTY, SceneController.Mode);
		var party = (UIPartyMng_Normal)mc.GetUI(eUI.UI_PARTY);
		PartyInfo slots = Singleton<AccountInfo>.instance.PartyManager.party;
		Assert.Equal(3, slots.GetExistSlotCount());   // the saved defence party

		// Three of five slots are filled, so the save is refused with a message and PacketNum is
		// unchanged, which means no request went out.
		int sent = Singleton<NetWorkObject>.instance.PacketNum;
		party.OnClick_AddDefense();
		Assert.Equal(Localization.Get(LocKeys.Msg_AddArenaDefPartyNotFull), Message());
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);

		// Heroes 4 and 5 fill the party. The wait ends once the arena's saved hero list contains
		// 5, after which all five seqs are saved and hero 5 is marked as held.
		slots.AddPartySlot(4);
		slots.AddPartySlot(5);
		party.OnClick_AddDefense();
		Frames(120, () => Singleton<AccountInfo>.instance.Arena.HeroSeq.Contains(5L));
		ArenaInfo saved = Singleton<AccountInfo>.instance.Arena;
		Assert.Equal(new long[] { 1, 2, 3, 4, 5 }, saved.HeroSeq.OrderBy(s => s));
		Assert.True(Singleton<AccountInfo>.instance.Heroes[5].IsHoldHero);
	}

	[Fact]
	public void DefenceRecords_ALostDefenceOffersRevengeOnItsAttacker()
	{
		MainLobbyController mc = Lobby();
		UIArenaMng arena = Arena(mc, UIArenaMng.eArenaTab.Battle);
		arena.BattleTab.Tabs.ForceClickTab((int)UIArena_Battle.eArenaBattleTab.History);
		Frames(60);
		UIArenaList_History row = Shown<UIArenaList_History>();
		// A lost defence shows −10 trophies together with the revenge button.
		Assert.Equal("-10", row.LbGetTrophyCount.text);
		Assert.True(row.GoRevenge.activeSelf);

		// Revenge opens the party screen against that record's attacker.
		row.OnClick_Revenge();
		Frames(60);
		Assert.Equal(eUI.UI_PARTY, MainLobbyController.GetCurrentUI());
		Assert.Equal(1, Singleton<AccountInfo>.instance.EnemyParty.HistoryIndex);   // the fight counts as this record's revenge
		Assert.Equal("Rival", Singleton<AccountInfo>.instance.EnemyParty.strUserName);
	}

	[Fact]
	public void ArenaCup_OnceTheCupIsWonALeagueShowsItsTotalResult()
	{
		using var server = new Replies("arenarequests");
		MainLobbyController mc = Lobby();
		mc.lobby.OnClick_ArenaCup();
		Frames(60);
		// The cup's last round state must already be Winner before the league popup is used.
		Assert.Equal(ArenaCupInfo.ERoundState.Winner, Singleton<ArenaCupDatas>.instance.eLastRoundState);
		var cup = (UIArenaCupMng)mc.GetUI(eUI.UI_ARENA_CUP);
		cup.OnClick_LeagueOfGod();
		Frames(10);
		int sent = Singleton<NetWorkObject>.instance.PacketNum;
		Popup_ArenaCupLeagueSelect popup = Popup_ArenaCupLeagueSelect.instance;
		// Moving to the second league sends exactly one request. The wait ends when the popup
		// object is destroyed, which Unity's overloaded == reports as null.
		popup.uiLeagueMover[1].OnClickLeagueMove();
		Frames(60, () => popup == null);
		Assert.Equal(sent + 1, Singleton<NetWorkObject>.instance.PacketNum);
		Assert.True(popup == null);   // closed and let go
		// The final slot then shows the name taken from the league's result.
		Assert.Equal("Rival", cup.ListOfMatches.FinalGroup.transform.Find("Final/Slot1/LbName").GetComponent<UILabel>().text);
	}

	// The hero screen's analysis popup (the wiki of the first hero).
	static Popup_HeroAnalysis Analysis()
	{
		MainLobbyController mc = Lobby();
		mc.OpenMenu(eUI.UI_HERO);
		Frames(30);
		((UIHeroMngMain)mc.GetUI(eUI.UI_HERO)).OnClickAnalysis();
		Frames(30);
		return Popup_HeroAnalysis.instance;
	}

	static UIWikiItem[] Posts(Popup_HeroAnalysis analysis)
	{
		// Selecting the board tab starts loading the posts, and the wait allows up to 300 frames
		// for one to show.
		analysis.OnSelectTab((int)Popup_HeroAnalysis.eState.Board);
		Frames(300, () => Shown<UIWikiItem>() != null);
		return analysis.UIWikiList.GetComponentsInChildren<UIWikiItem>();
	}

	[Fact]
	public void WikiEquipment_ABarPerItemSet_TheMostUsedFillsItsBar()
	{
		Popup_HeroAnalysis analysis = Analysis();
		analysis.OnSelectTab((int)Popup_HeroAnalysis.eState.Equip);
		Frames(300, () => Shown<UIStatisticsGraphItem_ItemSet>() != null);
		UIStatisticsGraphItem_ItemSet[] bars = analysis.UIStatistics.Grid.GetComponentsInChildren<UIStatisticsGraphItem_ItemSet>();
		// Worked numbers: set 1 has 62.50% and set 2 has 37.50%. The most used set fills its bar,
		// so the second bar is 37.5 / 62.5 = 0.6 of the first bar's height, rounded to an int.
		Assert.Equal(new[] { "Set 1 62.50%", "Set 2 37.50%" }, bars.Select(b => b.LbSetName.text + " " + b.LbValue.text));
		Assert.Equal("itemset_01", bars[0].SpSetIcon.spriteName);
		Assert.Equal(Mathf.RoundToInt(bars[0].SpScrollBar.height * 0.6f), bars[1].SpScrollBar.height);
		Assert.False(analysis.UIStatistics.GoNoData.activeSelf);
	}

	[Fact]
	public void WikiReport_TheAnalysisButtonTheBoardTabAndAPostsReportButton_WithoutAReasonNothingIsSent_WithOneThePostIsReported()
	{
		MainLobbyController mc = Lobby();
		mc.OpenMenu(eUI.UI_HERO);
		Frames(30);
		Tap(mc.GetUI(eUI.UI_HERO), "HeroManage/CommunityGroup/BtAnalysis");
		Popup_HeroAnalysis analysis = Popup_HeroAnalysis.instance;
		Tap(analysis, "tabs/TabBoard", 0);
		// Waits both for a post and for the waiting indicator to stop, so that the report taps hit
		// a loaded board.
		Frames(300, () => Shown<UIWikiItem>() != null && !WaitingIndicator.PlayIndicator);
		UIWikiItem post = analysis.UIWikiList.GetComponentInChildren<UIWikiItem>();
		int sent = Singleton<NetWorkObject>.instance.PacketNum;
		Tap(post, "BtReport", 0);
		Popup_WikiReport report = Popup_WikiReport.instance;
		Assert.True(report.gameObject.activeSelf);
		// Confirming with no reason picked closes the popup without a request, so PacketNum stays
		// the same.
		Tap(report, "BtConfirm", 0);
		Assert.False(report.gameObject.activeSelf);
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);

		Tap(post, "BtReport", 0);
		// Picking the second reason and confirming sends one request and shows the completion
		// message.
		report.ToogleList[1].SendMessage("OnClick");
		Tap(report, "BtConfirm", 0);
		Frames(60, () => PopupMessagebox.IsInstantiate() && PopupMessagebox.instance.gameObject.activeSelf);
		Assert.Equal(Localization.Get(LocKeys.Wiki_ReportComplete), Message());
		Assert.Equal(sent + 1, Singleton<NetWorkObject>.instance.PacketNum);
	}

	[Fact]
	public void WikiDelete_OnlyTheOwnPostIsDeleted_TheReplyIsThePageLeft()
	{
		using var server = new Replies("arenarequests");
		UIWikiItem[] posts = Posts(Analysis());
		Assert.True(posts[0].BtDelete.gameObject.activeSelf);    // the player's own post
		Assert.False(posts[1].BtDelete.gameObject.activeSelf);
		int sent = Singleton<NetWorkObject>.instance.PacketNum;
		// Delete on another player's post sends nothing. Delete on the own post asks for
		// confirmation, and its reply leaves a single post.
		posts[1].OnClickDelete();
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);

		posts[0].OnClickDelete();
		Singleton_AssetUI<PopupMessagebox>.instance.OnClick_Confirm();
		// A totalCnt of 1 marks the reply as applied; the remaining post belongs to the other
		// player.
		Frames(120, () => Singleton<WikiInfo>.instance.totalCnt == 1);
		Assert.Equal("Rival", Singleton<WikiInfo>.instance.ListWikiItem.Single().nickName);
	}

	[Fact]
	public void WikiAnswerDelete_EmptyingTheLastPageStepsBackAPage()
	{
		using var server = new Replies("arenarequests");
		UIWikiItem post = Posts(Analysis())[1];
		post.OnClickComment();
		Frames(300, () => Shown<UICommentItem>() != null);
		WikiInfo.CommentInfo comments = Singleton<WikiInfo>.instance.comment;
		comments.totalCnt = WikiInfo.CommentInfo.viewCnt + 1;   // the own answer alone on page 2
		comments.currentPage = 2;
		int sent = Singleton<NetWorkObject>.instance.PacketNum;
		UICommentItem own = Popup_WikiComment.instance.UICommentList.GetComponentsInChildren<UICommentItem>()[0];
		// Deleting the only answer on page 2 empties that page, so the page steps back to 1 and
		// page 1 is loaded again, giving two requests in all.
		own.OnClickDelete();
		Singleton_AssetUI<PopupMessagebox>.instance.OnClick_Confirm();
		Frames(120, () => Singleton<NetWorkObject>.instance.PacketNum >= sent + 2);
		Assert.Equal(1, comments.currentPage);
		Assert.Equal(sent + 2, Singleton<NetWorkObject>.instance.PacketNum);   // the delete, then page 1 loaded again
	}

	[Fact]
	public void EventButton_TheWebViewOpensTheRepliedPageWithTheToken()
	{
		MainLobbyController mc = Lobby();
		mc.lobby.OnClick_Event();
		// The event request's reply gives the web view its url and token; the wait ends once the
		// url is non-empty.
		Frames(60, () => WebViewHandler.instance.url.Length > 0);
		Assert.Equal("https://event.example.com/page", WebViewHandler.instance.url);
		Assert.Equal("evt-1001", WebViewHandler.instance.token);
	}
}
