using System;
using System.Linq;
using System.Text;
using UnityEngine;
using PD.Common;
using Xunit;
using static GameHost;

/// <summary>
/// Star dungeon, treasure house and shop, laboratory, destiny temple and kabbalah, death knight:
/// each opened through MainLobbyController.OpenMenu against the game server stand-in (in-process).
/// </summary>
public class DungeonTests
{
	// The lobby scene's root, then the menu opened as a lobby button opens it.
	static T Open<T>(eUI ui) where T : MonoBehaviour
	{
		MainLobbyController mc = LobbyScene();
		mc.OpenMenu(ui);
		return (T)mc.GetUI(ui);
	}

	static string Screen(Component root)
	{
		var sb = new StringBuilder();
		foreach (var l in root.GetComponentsInChildren<UILabel>())
			if (l.gameObject.activeInHierarchy && !string.IsNullOrEmpty(l.text)) sb.AppendLine(l.name + ": " + l.text);
		return sb.ToString();
	}

	static void ClickWith(UIButton button, Action handler)
	{
		UIButton.current = button;   // as the button's onClick runs its handler
		try { handler(); } finally { UIButton.current = null; }
	}

	[Fact]
	public void StarDungeon_ListsTheChosenDaysDungeonsAndStartsItsParty_WhoseStartNeedsAHeroDungeonTicket()
	{
		UIConstellationDungeon ui = Open<UIConstellationDungeon>(eUI.UI_STAR_DUNGEON);
		Frames(200, () => ui.IsEnableStarDungeon(0) && ui.Tabs.CurrentTab == 0);
		Assert.True(ui.IsEnableStarDungeon(6));

		ClickWith(ui.BtConstellation[2], ui.OnClick_Constellation);
		Frames(5);
		UIAwakeDGItem awaken = ui.Table.GetComponentInChildren<UIAwakeDGItem>();
		Assert.Equal(ResourceManager.instance.GetResMap(4001).Name, awaken.LbName.text);

		ui.Tabs.OnClickTabs(ui.Tabs.TabSprites[1].gameObject);
		Frames(100, () => ui.Table.GetComponentInChildren<UIHeroDGItem>() != null);
		UIHeroDGItem hero = ui.Table.GetComponentInChildren<UIHeroDGItem>();
		Assert.Equal(ResourceManager.instance.GetResCreature(130001001).Name, hero.LbName.text);
		hero.OnClick_Start();
		Assert.Equal(eUI.UI_PARTY, MainLobbyController.GetCurrentUI());
		Assert.Equal(eBattleMode.STAR_HERO_DUNGEON, SceneController.Mode);

		Frames(5);
		UIPartyMng_Normal party = (UIPartyMng_Normal)MainLobbyController.mc.GetUI(eUI.UI_PARTY);
		Assert.Equal(3001, SceneController.MapInfo.Index);
		AccountInfo.instance.account.HeroDungeonTicket = 0;   // the map asks one ticket
		int before = Singleton<NetWorkObject>.instance.PacketNum;
		party.OnClick_BattleStart();
		Assert.Equal(Localization.Get(LocKeys.Msg_LowHeroDungeonTicket), Singleton_AssetUI<PopupMessagebox>.instance.Desc);
		Assert.Equal(before, Singleton<NetWorkObject>.instance.PacketNum);
	}

	// A dungeon row opened, another day picked and the first day again: the row is shown opened as it was left.
	[Fact]
	public void StarDungeon_AnOpenedAwakenRowStaysOpenWhenItsDayIsShownAgain()
	{
		UIConstellationDungeon ui = Open<UIConstellationDungeon>(eUI.UI_STAR_DUNGEON);
		Frames(200, () => ui.IsEnableStarDungeon(0) && ui.Tabs.CurrentTab == 0);
		ClickWith(ui.BtConstellation[2], ui.OnClick_Constellation);
		Frames(5);
		UIAwakeDGItem row = ui.Table.GetComponentInChildren<UIAwakeDGItem>();
		row.OnClick();
		Assert.True(row.Expand.activeSelf);

		ClickWith(ui.BtConstellation[3], ui.OnClick_Constellation);
		ClickWith(ui.BtConstellation[2], ui.OnClick_Constellation);
		Frames(5);

		Assert.True(row.Expand.activeSelf);
	}

	[Fact]
	public void StarDungeon_FailedAwakenLoadAsksNoHeroList()
	{
		UIConstellationDungeon ui = Open<UIConstellationDungeon>(eUI.UI_STAR_DUNGEON);
		NetWork_Base awaken = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_AWAKENDG_LIST);
		int before = Singleton<NetWorkObject>.instance.PacketNum;
		awaken.ErrorResult(ErrorCode.ERROR_Not_Enough_Crystal);   // the reply's error, before the server answers
		Frames(60);
		Assert.Equal(before, Singleton<NetWorkObject>.instance.PacketNum);   // no hero list asked
		Assert.Equal(99, ui.Tabs.CurrentTab);   // no list shown
	}

	// The account's heroes as the log-in loads them (the server stand-in's reply).
	static void LoadHeroes() { Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO)); }

	[Fact]
	public void DeathKnight_ShowsTheLinesDeathKnightAndEnchantsTheOwnedHero_ThenTheNextStepShowsItsPrice()
	{
		LoadHeroes();
		// Plus a grade-3 hero of the birth-grade-3 group that the growth price consumes (index 3xxxxxxx).
		JSONObject reply = JSONObject.Create("{\"result\":0,\"HeroInfo\":[{\"hero_seq\":9,\"hero_index\":130011002,\"grade\":3,\"level\":1}]}");
		foreach (HeroInfo h in AccountInfo.instance.Heroes.Values) reply.GetField("HeroInfo").Add(JSONObject.Create("{\"hero_seq\":" + h.uid + ",\"hero_index\":" + h.heroIndex + ",\"grade\":" + h.grade + ",\"level\":1}"));
		AccountInfo.instance.Heroes.Clear();   // as the request's Send does
		new NetWork_LoadHeroInfo().Recv(reply.ToString());
		AccountInfo.instance.account.Gold = 10000;
		UIDeathKnightMain ui = Open<UIDeathKnightMain>(eUI.UI_DEATH_KNIGHT);
		Frames(3);
		// The knight's line: its death knight (233001001) listed, the owned knight the target.
		UIHeroInfo row = ui.transform.Find("GmMainUI/uiOwnHeroList/WrapContent/UIHeroInfo_000").GetComponent<UIHeroInfo>();
		Assert.Equal(ResourceManager.instance.GetResCreature(233001001).IconName, row.transform.Find("SpUnitIcon").GetComponent<UISprite>().spriteName);

		ui.OnClickDeathKnightControl();
		string prices = Screen(ui.transform.Find("GmMainUI/uiDeathKnightControl/uiEnchant"));
		Assert.Contains("5,000", prices);
		Assert.Contains(ResourceManager.instance.GetResCreature(130011002).Name, prices);
		ui.OnClickDeathKnightEnchant();
		PopupMessagebox box = Singleton_AssetUI<PopupMessagebox>.instance;
		Assert.Equal(Localization.Get(LocKeys.DK_EnchantConfirm), box.Desc);
		Assert.Equal(ErrorCode.SUCCESS, Tap(box.OnClick_Confirm, PacketCode.COMM_PROTOCOL_ENCHANT_DEATHKNIGHT));
		Assert.Equal(2, AccountInfo.instance.Heroes[1].DeathKnightLevel);   // the reply's floor
		Assert.Equal(5000, AccountInfo.instance.account.Gold);

		Frames(70);   // the 2 s effect, then the next step
		Assert.Contains("LbCurDeathKnightLevel: +2", Screen(ui.transform.Find("GmMainUI/uiDeathKnightControl/uiEnchant")));
		Assert.Contains("LbCount: (5000/5000)", Screen(ui.transform.Find("GmMainUI/uiDeathKnightControl/uiEnchant/uiLevelInfo/Price2")));   // step 3's gold against the reply's
	}

	[Fact]
	public void DeathKnight_ContractRefusesAHeroBelowTheLinesMaxGrade()
	{
		LoadHeroes();
		UIDeathKnightMain ui = Open<UIDeathKnightMain>(eUI.UI_DEATH_KNIGHT);
		Frames(3);
		int before = Singleton<NetWorkObject>.instance.PacketNum;
		ui.OnClickDeathKnightEvolution();   // the owned knight is grade 3, level 1, never awakened
		Assert.Equal(Localization.Get(LocKeys.DK_EvolutionErr3), Singleton_AssetUI<PopupMessagebox>.instance.Desc);
		Assert.Equal(before, Singleton<NetWorkObject>.instance.PacketNum);
	}

	// The treasure house after its enter reply.
	static UITreasureHouse OpenTreasureHouse()
	{
		UITreasureHouse house = Open<UITreasureHouse>(eUI.UI_TREASURE_HOUSE);
		Frames(200, () => AccountInfo.instance.stage.treasureStage[3] > 0);
		Frames(3);
		return house;
	}

	[Fact]
	public void TreasureHouse_ShowsAGatePerTrackWithTheRepliedFloors_ItsWorldMapShowsTheTracksMapsRefusesAMapPastTheCurrentFloorAndEntersTheCurrentOneThroughTheParty()
	{
		UITreasureHouse house = OpenTreasureHouse();
		UITreasureGate[] gates = house.GateGrid.GetComponentsInChildren<UITreasureGate>();
		Assert.Equal(ResourceManager.instance.treasureMaps.Length, gates.Length);
		Assert.Equal(new[] { 1, 1, 1, 1 }, AccountInfo.instance.stage.treasureStage);
		Assert.All(gates, g => Assert.False(string.IsNullOrEmpty(g.LbTimer.text)));   // each track's next reset

		gates[1].OnClick_Enter();
		Frames(30);
		UITreasure_WorldMap map = house.WorldMap;
		Assert.True(map.gameObject.activeInHierarchy);
		Assert.Equal(Localization.Get("Race_Nature"), map.LbTitle.text);
		Assert.Equal(ResourceManager.instance.treasureMaps[1].Datas[0].Name, map.MapItems_0[0].LbMapName.text);
		Assert.All(map.MapItems_0, i => Assert.True(i.gameObject.activeSelf));   // ten maps, one page

		map.MapItems_0[5].SendMessage("OnClick");   // past the current floor: cannot be entered
		Popup_TreasureMap popup = Popup_TreasureMap.instance;
		Assert.False(popup.EnterButton.isEnabled);
		Assert.Equal(Localization.Get(LocKeys.NotEnter), popup.LbButton.text);

		map.MapItems_0[1].SendMessage("OnClick");   // the current floor (the reply's level 1)
		Assert.True(popup.EnterButton.isEnabled);
		Assert.Equal(ResourceManager.instance.GetResMap(7012).Name, popup.LbMapName.text);
		Assert.Equal(Localization.Get(LocKeys.Enter), popup.LbButton.text);
		popup.OnClick_EnterMap();
		Frames(5);
		Assert.Equal(eUI.UI_PARTY, MainLobbyController.GetCurrentUI());
		Assert.Equal(eBattleMode.TREASURE, SceneController.Mode);
		Assert.Equal(7012, SceneController.MapInfo.Index);
	}

	// A track whose reset day (30) is past the end of the month counted to (February): the gate and the track's map
	// count to that month's last day.
	[Fact]
	public void Treasure_AResetDayPastTheMonthsEnd_CountsToThatMonthsLastDay()
	{
		AccountInfo.ServerTime = new DateTime(2027, 1, 31, 11, 30, 0);
		MainLobbyController mc = LobbyScene();
		AccountInfo.instance.stage.treasureInitTimer[1] = 30;
		mc.OpenMenu(eUI.UI_TREASURE_HOUSE);
		Frames(200, () => AccountInfo.instance.stage.treasureStage[3] > 0);
		Frames(3);
		UITreasureHouse house = (UITreasureHouse)mc.GetUI(eUI.UI_TREASURE_HOUSE);
		UITreasureGate gate = house.GateGrid.GetComponentsInChildren<UITreasureGate>()[1];
		Assert.StartsWith("Day 27 12h", gate.LbTimer.text);   // to February 28th

		gate.OnClick_Enter();
		Frames(30);
		Assert.StartsWith("Day 27 12h", house.WorldMap.LbInitTimer.text);
	}

	[Fact]
	public void Treasure_HellModeOpensOnlyAfterEveryNormalMapIsCleared()
	{
		UITreasureHouse house = OpenTreasureHouse();   // the reply: every normal map cleared before
		int[] cleared = (int[])AccountInfo.instance.stage.treasureClearedStage.Clone();
		AccountInfo.instance.stage.treasureClearedStage[2] = 9;
		house.OnClick_HellMode();
		Assert.Equal(UITreasureHouse.eTreasureDifficulty.Normal, UITreasureHouse.SelectedDifficulty);

		AccountInfo.instance.stage.treasureClearedStage = cleared;
		house.OnClick_HellMode();
		Assert.Equal(UITreasureHouse.eTreasureDifficulty.Hell, UITreasureHouse.SelectedDifficulty);
		house.OnClick_EnterHellMode();
		Frames(30);
		Assert.Equal(ResourceManager.instance.treasureMapsHell.Datas[0].Name, house.WorldMap.MapItems_0[0].LbMapName.text);
		Assert.False(house.WorldMap.MapItems_0[5].gameObject.activeSelf);   // five hell floors a page
		Assert.False(house.WorldMap.LbTitle.gameObject.activeInHierarchy || house.WorldMap.LbInitTimer.gameObject.activeInHierarchy);   // no gate title or reset timer

		house.WorldMap.OnClickRanking();
		Frames(300, () => Popup_TreasureHellRank.IsInstantiate());
		Frames(3);
		string ranks = Screen(Popup_TreasureHellRank.instance);
		Assert.Contains("Rival", ranks);
		Assert.Contains("05:00", ranks);
		Assert.Equal(-1, AccountInfo.instance.stage.treasureHellClearedStage);   // no record of the player's own
	}

	// The maps set from a server dictionary that holds the hell maps before the three normal tracks.
	[Fact]
	public void Treasure_MapsSetWithTheHellEntryFirstFillTheNormalSlotsInTheirOrder()
	{
		var maps = new System.Collections.Generic.Dictionary<ResTreasureMap.eTreasureDungeonType, System.Collections.Generic.List<STreasureMapData>>();
		foreach (var type in new[] { ResTreasureMap.eTreasureDungeonType.Hard, ResTreasureMap.eTreasureDungeonType.Alliance, ResTreasureMap.eTreasureDungeonType.Nature, ResTreasureMap.eTreasureDungeonType.Emperor })
			maps[type] = new System.Collections.Generic.List<STreasureMapData> { new STreasureMapData() };
		TreasureDataStorage storage = new GameObject().AddComponent<TreasureDataStorage>();

		storage.SetTreasureMap(maps);

		Assert.Equal(maps.Keys.Skip(1), storage.TreasureMapsNormal.Select(m => m.DGType));
		Assert.Single(storage.TreasureMapsHell.Datas);
	}

	// The laboratory's resource rows after the load reply, by the item each researches.
	static UILab_Resource LabRow(UILaboratory ui, int item)
	{
		Frames(200, () => Array.Exists(ui.GetComponentsInChildren<UILab_Resource>(), r => r.LbItemName.text.Length > 0));
		return Array.Find(ui.GetComponentsInChildren<UILab_Resource>(), r => r.LbItemName.text == ResourceManager.instance.GetResItem(item).Name);
	}

	[Fact]
	public void Laboratory_KeysShortOfAStepStartNothing_ThenStartsCancelsAndCollectsAResearchFromItsRow()
	{
		AccountInfo.instance.account.GameKey = 3;   // a gold step costs 5
		UILaboratory ui = Open<UILaboratory>(eUI.UI_LABORATORY);
		UILab_Resource gold = LabRow(ui, 1);
		int before = Singleton<NetWorkObject>.instance.PacketNum;
		gold.OnClickMax();
		gold.OnClickResearch();
		Assert.Equal(0, Lab_ResearchResCtrl.Instance.GetResourceItem(gold.iRefIndex).iCostCount);
		Assert.Equal(before, Singleton<NetWorkObject>.instance.PacketNum);

		AccountInfo.instance.account.GameKey = 30;
		gold.OnClickInc();
		Assert.Equal(5, Lab_ResearchResCtrl.Instance.GetResourceItem(gold.iRefIndex).iCostCount);
		Assert.Equal(ErrorCode.SUCCESS, Tap(gold.OnClickResearch, PacketCode.COMM_PROTOCOL_RESOURCE_RESEARCH_START));
		Assert.Equal(Lab_ResearchResCtrl.EState.Research, Lab_ResearchResCtrl.Instance.GetResourceItem(gold.iRefIndex).eCurState);
		Assert.Equal(25, AccountInfo.instance.account.GameKey);   // the reply's keys

		Assert.Equal(ErrorCode.SUCCESS, Tap(gold.OnClickResearch, PacketCode.COMM_PROTOCOL_RESOURCE_RESEARCH_CANCEL));
		Assert.Equal(Lab_ResearchResCtrl.EState.Ready, Lab_ResearchResCtrl.Instance.GetResourceItem(gold.iRefIndex).eCurState);
		Assert.Equal(30, AccountInfo.instance.account.GameKey);

		UILab_Resource crystal = LabRow(ui, 2);   // its research ended before the screen opened
		Assert.Equal(Lab_ResearchResCtrl.EState.GetItem, Lab_ResearchResCtrl.Instance.GetResourceItem(crystal.iRefIndex).eCurState);
		Assert.Equal(ErrorCode.SUCCESS, Tap(crystal.OnClickResearch, PacketCode.COMM_PROTOCOL_RESOURCE_RESEARCH_REWARD));
		Assert.Equal(Lab_ResearchResCtrl.EState.Ready, Lab_ResearchResCtrl.Instance.GetResourceItem(crystal.iRefIndex).eCurState);
		Assert.Equal(11000, AccountInfo.instance.account.Gold);
	}
}
