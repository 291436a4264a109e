/*
 * Plays the arena, arena cup and event map from the lobby against the in-process test server. The
 * tests mix taps on layout paths, direct handler calls, and event map replies written into the
 * packet's Recv. One test runs the whole path from the league tab through the party screen to the
 * battle scene's versus intro. The others check the guards that refuse an action: no defence
 * party, a closed event window, and a cup defence party that is not full. The cup bot test also
 * checks that backing out of the party screen keeps the bot's slot.
 */
using System;
using System.Linq;
using PD.Common;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>
/// Arena, arena cup and event map, played from the lobby's menu against the game server stand-in
/// (started in-process, its reply files as the server's answers).
/// </summary>
public class ArenaTests
{
	/// <summary>
	/// Goes through OnClickTabs with the tab sprite's object, the same handler a tap reaches,
	/// followed by 60 frames for the tab to settle.
	/// </summary>
	static void ClickTab(SimpleTabs tabs, int index)
	{
		tabs.OnClickTabs(tabs.TabSprites[index].gameObject);
		Frames(60);
	}

	[Fact]
	public void Arena_LeagueOpponentsTappedPartyAndStart_TheBattleOpensWithTheVersusIntro()
	{
		MainLobbyController mc = Lobby();
		Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_DEFENCE_PARTY_LOAD));
		// eLastTab is static and decides the tab the arena opens on, so it is set before the menu
		// opens.
		UIArenaMng.eLastTab = UIArenaMng.eArenaTab.MyLeage;
		mc.OpenMenu(eUI.UI_ARENA);
		Frames(60);
		UIArenaMng arena = (UIArenaMng)mc.GetUI(eUI.UI_ARENA);
		Assert.Equal("Bronze 3", arena.MyLeagueTab.LbLeague.text);
		Assert.Equal("3", arena.MyLeagueTab.LbMyRank.text);
		// The league tab shows Bronze 3 and rank 3, out of the three rows the defence party load
		// put into the league ranking.
		Assert.Equal(3, Singleton<AccountInfo>.instance.Arena.ListLeagueRanking.Count);

		// The battle tab and the opponent's battle button, tapped where the layout puts them.
		arena.transform.Find("Tabs/TabBattle").gameObject.SendMessage("OnClick");
		Frames(60);
		Assert.Equal((int)UIArenaMng.eArenaTab.Battle, arena.Tabs.CurrentTab);
		UIArenaList_NormalBattle row = Shown<UIArenaList_NormalBattle>();
		Assert.Equal("Lv.5 Rival", row.LbName.text);

		// The first opponent's battle button opens the party screen in ARENA mode against user
		// 2001.
		row.transform.Find("GoBattle").gameObject.SendMessage("OnClick");
		Frames(60);
		Assert.Equal(eUI.UI_PARTY, MainLobbyController.GetCurrentUI());
		Assert.Equal(eBattleMode.ARENA, SceneController.Mode);
		Assert.Equal(2001, Singleton<AccountInfo>.instance.EnemyParty.UserSeq);

		// Back to the opponents; the second, Friend, is the one fought: his own party loads and the start names him.
		mc.PopUIStack();
		Frames(60);
		Tap(mc.GetUI(eUI.UI_ARENA), "BattleTab/WrapList/UIArenaList_NormalBattle1/GoBattle", 60);

		AccountInfo account = Singleton<AccountInfo>.instance;
		// Ten stones are set before the start, so the start reply's count of 9 shows that one was
		// spent.
		account.account.BattleStone = 10;
		foreach (long uid in account.Heroes.Keys.ToArray()) account.PartyManager.party.AddPartySlot(uid);
		string log = Logged(() =>
		{
			((UIPartyMng_Normal)mc.GetUI(eUI.UI_PARTY)).OnClick_BattleStart();
			Frames(5);
			Singleton_AssetUI<PopupMessagebox>.instance.OnClick_Confirm();   // the party is not full: start anyway
			Frames(60, () => LoadingController.LoadMapInfo != null && LoadingController.LoadMapInfo.Index == 9001);
		});
		// The start request names the second opponent (2002), the one opened last, not the first.
		Assert.Equal(2002, (long)Sent(log, PacketCode.COMM_PROTOCOL_ARENA_START)["target_seq"]);
		Assert.Equal(9, account.account.BattleStone);
		Assert.Equal(9001, LoadingController.LoadMapInfo.Index);

		// Waits up to 600 frames for the versus intro to become active: the player is on the left,
		// and the opponent and the opponent leader's model are on the right.
		Frames(600, () => UnityEngine.Object.FindObjectOfType<UIArenaVS>() is UIArenaVS v && v.gameObject.activeSelf);
		UIArenaVS vs = UnityEngine.Object.FindObjectOfType<UIArenaVS>();
		Assert.Equal("Lv.1 Guest", vs.LbLeftName.text);
		Assert.Equal("Lv.4 Friend", vs.LbRightName.text);
		Assert.Equal(1, vs.TrRightPos.childCount);   // the opponent leader's model
	}

	[Fact]
	public void Arena_WithoutDefenceParty_BattleAndRankTabsStayShut()
	{
		MainLobbyController mc = Lobby();
		// Without a defence party the battle and rank tab taps are ignored: eLastTab stays on the
		// league tab and the battle tab stays hidden.
		Singleton<AccountInfo>.instance.Arena.bSetDefParty = false;
		UIArenaMng.eLastTab = UIArenaMng.eArenaTab.MyLeage;
		mc.OpenMenu(eUI.UI_ARENA);
		Frames(60);
		UIArenaMng arena = (UIArenaMng)mc.GetUI(eUI.UI_ARENA);
		ClickTab(arena.Tabs, (int)UIArenaMng.eArenaTab.Battle);
		ClickTab(arena.Tabs, (int)UIArenaMng.eArenaTab.Rank);
		Assert.Equal(UIArenaMng.eArenaTab.MyLeage, UIArenaMng.eLastTab);
		Assert.True(arena.MyLeagueTab.gameObject.activeSelf);
		Assert.False(arena.BattleTab.gameObject.activeSelf);
	}

	static void LoadEventMaps(string start, string end)
	{
		Network_Load_Event_Map load = (Network_Load_Event_Map)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_EVENT_MAP, null);
		// Builds a reply with a single event whose window runs from start to end, in the reply's
		// date string format.
		load.Recv("{\"result\":0,\"event_info\":[{\"event_id\":1,\"start_time\":\"" + start + "\",\"end_time\":\"" + end + "\"}]}");
	}

	[Fact]
	public void EventMap_OpenWindowOffersTheTablesMap_ClosedWindowRefusesTheStart()
	{
		Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_LOAD_EVENT_MAP));
		StageInfo stage = Singleton<AccountInfo>.instance.stage;
		Assert.NotNull(stage.currentEventMap);
		Assert.True(Singleton<ResourceManager>.instance.IsContainEventMap(stage.currentEventMap.eventID, 8001));

		DateTime now = AccountInfo.ServerTime;
		// The window opened a day ago and closes one second after server time.
		LoadEventMaps(now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"), now.AddSeconds(1).ToString("yyyy-MM-dd HH:mm:ss"));
		Assert.Null(stage.currentEventMap);   // two seconds or less left: too late to enter

		GameObject go = UIMapItem.CreateEventMapGameObject();
		UIMapItem item = go.GetComponent<UIMapItem>();
		item.resMap = Singleton<ResourceManager>.instance.GetResMap(8001);
		// The stack is cleared so that a count of 0 after the refused start shows no screen was
		// opened.
		MainLobbyController.StackOpenUI.Clear();
		item.OnStart();
		Frames(5);
		Assert.Equal(Localization.Get(LocKeys.NotEnterEventMapDesc), Singleton_AssetUI<PopupMessagebox>.instance.LbDesc.text);
		Assert.Equal(0, MainLobbyController.StackOpenUI.Count);
	}

	[Fact]
	public void ArenaCup_DefencePartyNotFull_SaveIsRefused()
	{
		MainLobbyController mc = Lobby();
		mc.OpenMenu(eUI.UI_ARENA_CUP);
		Frames(60);
		((UIArenaCupMng)mc.GetUI(eUI.UI_ARENA_CUP)).OnClick_DefParty();
		Frames(10);
		Assert.Equal(eBattleMode.ARENACUP_DEFENSEPARTY, SceneController.Mode);
		// Only one hero is placed in the cup defence party, so the save is refused with the low
		// party message and the cup's defence flag stays false.
		Singleton<AccountInfo>.instance.PartyManager.party.AddPartySlot(Singleton<AccountInfo>.instance.Heroes.Keys.First());
		((UIPartyMng_ArenaCup)mc.GetUI(eUI.UI_ARENA_CUP_PARTY)).OnClickAddDefParty();
		Frames(10);
		Assert.Equal(Localization.Get(LocKeys.ArenaCupLowDefParty), Singleton_AssetUI<PopupMessagebox>.instance.LbDesc.text);
		Assert.False(Singleton<AccountInfo>.instance.ArenaCup.bSetDefParty);
	}

	// A saved cup defence party with a bot (by hero index): the back tap closes its screen and the bot goes back in under its dummy uid.
	[Fact]
	public void ArenaCup_DefencePartySavedWithABot_BackClosesTheScreenAndKeepsTheBot()
	{
		using (new Replies("cupbot"))
		{
			MainLobbyController mc = Lobby();
			Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_WINNERSCUP_DEFENCEPARTY_LOAD));
			mc.OpenMenu(eUI.UI_ARENA_CUP);
			Frames(60);
			((UIArenaCupMng)mc.GetUI(eUI.UI_ARENA_CUP)).OnClick_DefParty();
			Frames(10);
			Assert.Equal(eUI.UI_ARENA_CUP_PARTY, MainLobbyController.GetCurrentUI());
			// The back button is clicked by its scene path, and the log is checked for exceptions
			// raised while the screen closes.
			string log = Logged(() => { Click("MainLobby/TopInfo/ReturnButton"); Frames(10); });

			Assert.DoesNotContain("[Exception]", log);
			Assert.Equal(eUI.UI_ARENA_CUP, MainLobbyController.GetCurrentUI());
			SGuildWarBot bot = Singleton<ResourceManager>.instance.FindGuildWarBot(130001004);
			// Slot 3 still holds the bot's dummy uid, which maps back to hero index 130001004.
			Assert.Equal(bot.dummy_uid, Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(3, false));
			Assert.Equal(130001004, Singleton<AccountInfo>.instance.PartyManager.party.GetFriendHeroIndex(bot.dummy_uid));
		}
	}

	[Fact]
	public void EventMap_StageListLoadsTheEventAndAddsItsRow()
	{
		Lobby();
		Assert.Equal(1, Singleton<ResourceManager>.instance.GetResMap(8001).Continent);
		Reply(PacketCode.COMM_PROTOCOL_SELECT_WORLD);   // the story stars the continent's rows show
		Popup_StorySelectMap.instance.OpenWindow(1);
		// Waits for the event map list to load and for map 8001's row to exist; the extra frames
		// let that row become active.
		Frames(120, () => Singleton<AccountInfo>.instance.stage.ListEventMapInfo.Count > 0 && Shown<UIMapItem>() != null && UnityEngine.Object.FindObjectsOfType<UIMapItem>().Any(m => m.resMap != null && m.resMap.Index == 8001));
		Frames(5);
		UIMapItem row = UnityEngine.Object.FindObjectsOfType<UIMapItem>().Single(m => m.resMap != null && m.resMap.Index == 8001);
		Assert.True(row.gameObject.activeInHierarchy);
		Assert.Equal(eBattleMode.EVENTMAP, row.resMap.Mode);
	}
}
