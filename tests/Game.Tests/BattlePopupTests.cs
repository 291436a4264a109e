/*
 * Opens popups of the world map, star dungeons, battle, laboratory and treasure shop as their
 * callers do, against the in-process test server, and checks their rows, labels, and the requests
 * they send or withhold. Open replies with the select-world data, builds the lobby scene and opens
 * one menu. StartHeroDungeon instead runs the version check, loads the heroes, fills a hero
 * dungeon party with all of them and loads map 3001 through the loading scene. Sends compares
 * PacketNum around a tap to tell whether anything went out. Tap given a packet code yields a
 * result that is checked against ErrorCode.SUCCESS.
 */
using System;
using System.Linq;
using UnityEngine;
using PD.Common;
using Xunit;
using static GameHost;

/// <summary>
/// Popups of the world map (star reward, instant clear and its summed result), the star dungeons (drop info,
/// the hero dungeon's rounds), the battle (pause, auto skills), the laboratory's hero research result and the
/// treasure shop's slot expansion and paid refresh, each opened as its caller opens it against the server stand-in (in-process).
/// </summary>
public class BattlePopupTests
{
	// The lobby after the default account's log-in (its select-world data), then the menu as its button opens it.
	static T Open<T>(eUI ui) where T : MonoBehaviour
	{
		Reply(PacketCode.COMM_PROTOCOL_SELECT_WORLD);
		LobbyScene();
		MainLobbyController.mc.OpenMenu(ui);
		Frames(3);
		// Three frames let the menu open before GetUI returns it, cast to the caller's type.
		return (T)MainLobbyController.mc.GetUI(ui);
	}

	#region World map
	[Fact]
	public void StarReward_RowsFollowTheStarsAndAReachedRowsClaimSendsItsRequest()
	{
		UIWorldMap map = Open<UIWorldMap>(eUI.UI_WORLD_MAP);
		AccountInfo.instance.stage.SetAllStarCount(3);   // rows at 3, 6 and 9 stars
		map.OnClick_StarReward();
		UIStarRewardItem[] rows = Popup_StarReward.instance.Grid.GetComponentsInChildren<UIStarRewardItem>();
		Assert.Equal(3, rows.Length);
		Assert.Equal("3", Popup_StarReward.instance.LbMyStar.text);
		// At 3 stars only the first row can be claimed: the second is shown but unreached, and the
		// third is locked.
		Assert.True(rows[0].BtRecv.isEnabled);
		Assert.False(rows[1].BtRecv.isEnabled);   // shown, not reached
		Assert.True(rows[2].SpLock.gameObject.activeSelf);   // locked behind the 6-star row

		// The claim marks the first star reward as received and hides that row's claim button.
		Assert.Equal(ErrorCode.SUCCESS, Tap(rows[0].OnClick_Recv, PacketCode.COMM_PROTOCOL_STAGESTAR_REWARD));
		Assert.True(ResourceManager.instance.GetStageStarRewardList()[0].bRecvReward);
		Assert.False(rows[0].BtRecv.gameObject.activeSelf);
	}

	// Whether the tap sent a request.
	static bool Sends(Action tap) { int sent = Singleton<NetWorkObject>.instance.PacketNum; tap(); Frames(5); return Singleton<NetWorkObject>.instance.PacketNum != sent; }

	[Fact]
	public void InstantClear_WithoutAClearTicketSends_OneClearOpensTheSummedResult()
	{
		Open<UIWorldMap>(eUI.UI_WORLD_MAP);
		AccountInfo.instance.PartyManager.ChangePartyType(eBattleMode.STORY);   // the story party goes with the clear
		AccountInfo.instance.account.Clearticket = 0;
		Popup_InstantComplete.instance.OpenPopup(eBattleMode_Server.MODE_STORY, 1001);
		// With no clear tickets, the multi clear sends nothing and no result popup is ever
		// created.
		Assert.False(Sends(Popup_InstantComplete.instance.OnClick_Multi));
		Assert.False(Popup_AutoBattleResult.IsInstantiate());

		AccountInfo.instance.account.Clearticket = 5;
		Popup_InstantComplete.instance.OpenPopup(eBattleMode_Server.MODE_STORY, 1001);
		// A single clear with 5 tickets: the result shows a count of 1 and 400 gold, and the
		// ticket count becomes the reply's 4.
		Assert.Equal(ErrorCode.SUCCESS, Tap(Popup_InstantComplete.instance.OnClick_One, PacketCode.COMM_PROTOCOL_PRECEDE_INSTANTCOMPLETE));
		Popup_AutoBattleResult result = Popup_AutoBattleResult.instance;
		Assert.True(result.gameObject.activeSelf);
		Assert.Equal("1", result.LbCount.text);
		Assert.Equal("400", result.LbGold.text);
		Assert.Equal(4, AccountInfo.instance.account.Clearticket);   // the reply's count
	}

	#endregion

	#region Star dungeons and battle
	[Fact]
	public void StarDungeonDropInfo_ListsEachConstellationsStonesHeld()
	{
		UIConstellationDungeon ui = Open<UIConstellationDungeon>(eUI.UI_STAR_DUNGEON);
		// Arrow's middle stone count is set to 7 and read back from the second row's second count
		// label; there are seven rows in all.
		AccountInfo.instance.SetAwakenStone(ResCreature.eConstellation.Arrow, 2, 7);
		ui.OnClick_DropInfo();
		UIStarDGDropInfoItem[] rows = Popup_StarDungeonDropInfo.instance.Grid.GetComponentsInChildren<UIStarDGDropInfoItem>();
		Assert.Equal(7, rows.Length);
		Assert.Equal("7", rows[1].LbHaveCount[1].text);   // Arrow, middle stone
		Assert.Equal(Localization.Get("StarDropInfo_Arrow"), rows[1].LbDesc.text);
	}

	// Map 3001 from its start: the calculation download, the loading scene, the battle.
	static GameController_HeroDungeon StartHeroDungeon()
	{
		VersionChecker vc = Singleton<VersionChecker>.instance;
		// The coroutine's version check must finish (isChecked) before the heroes load and the
		// battle map is set up.
		vc.StartCoroutine(vc.CheckVersion());
		WaitFor(() => vc.isChecked);
		Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO));
		AccountInfo account = Singleton<AccountInfo>.instance;
		account.PartyManager.ChangePartyType(eBattleMode.STAR_HERO_DUNGEON);
		foreach (long uid in account.Heroes.Keys.ToArray()) account.PartyManager.party.AddPartySlot(uid);
		ResMap map = Singleton<ResourceManager>.instance.GetResMap(3001);
		SceneController.SetMapInfo(map, eBattleMode.STAR_HERO_DUNGEON);
		LoadingController.SetLoadSceneInfo(map);
		UnityEngine.SceneManagement.SceneManager.LoadScene(LoadingController.LoadingScene);
		// Waits up to 1800 frames for the hero dungeon controller to reach BattleBegin; IsType
		// then returns it with its own type.
		Frames(30 * 60, () => GameController.gc is GameController_HeroDungeon && GameController.gc.battleState == GameController.BattleState.BattleBegin);
		return Assert.IsType<GameController_HeroDungeon>(GameController.gc);
	}

	[Fact]
	public void HeroDungeon_PlaysItsThreeRoundsToTheEndRequest()
	{
		GameController_HeroDungeon gc = StartHeroDungeon();
		Assert.Equal(1, gc.currentArea);
		// Round 1 must be cleared within 900 frames. The end wait then allows 3600 frames for the
		// end packet to exist and gold to reach 10400.
		Frames(30 * 30, () => gc.currentArea == 2);
		Assert.Equal(2, gc.currentArea);   // round 1 cleared, round 2's enemies come
		Frames(30 * 120, () => Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERODUNGEON_END) != null && AccountInfo.instance.account.Gold == 10400);
		Assert.Equal(3, gc.clearArea);
		Assert.Equal(GameController.BattleState.BattleExit, gc.battleState);
		Assert.Equal(string.Format(Localization.Get(LocKeys.BattleRoundNum), 3), UIBattleAddon_HeroDungeon.instance.LbRound.text);
		// Three areas are cleared, the round label reads round 3, and every team 1 unit is dead.
		Assert.All(UnityEngine.Object.FindObjectsOfType<Unit>().Where(u => u.GetTeamIndex() == 1), u => Assert.True(u.isDied));
	}

	[Fact]
	public void Battle_PauseStopsTimeAndAutoSkillRowsTurnAutoUseOnAndOff_BackKeyClosesTheTopPopupFirst_ThenOpensThePauseWindow()
	{
		GameController_HeroDungeon gc = StartHeroDungeon();
		UIBattleMain ui = gc.BattleUI;
		Assert.Same(ui, Assert.Single(UnityEngine.Object.FindObjectsOfType<UIBattleMain>()));   // one battle HUD
		ui.BtAutoSkill.SendMessage("OnClick");
		UILabel[] rows = Popup_AutoSkills.instance.Grid.GetComponentsInChildren<UILabel>();
		// Tapping the first row flips that skill's auto use, and its label ends with the new
		// state.
		Assert.Equal(3, rows.Length);   // one per party hero's skill
		bool before = PlayerController.pc.IsAutoSkill(0);
		rows[0].SendMessage("OnClick");
		Assert.NotEqual(before, PlayerController.pc.IsAutoSkill(0));
		Assert.EndsWith(before ? "OFF" : "ON", rows[0].text);

		// The back key closes the top popup first, then opens the pause window.
		Input.PressKey(KeyCode.Escape);
		Frames(2);
		Assert.False(Popup_AutoSkills.IsInstantiate() && Popup_AutoSkills.instance.gameObject.activeSelf);
		Assert.False(Popup_PauseWindow.IsInstantiate() && Popup_PauseWindow.instance.gameObject.activeSelf);

		Input.PressKey(KeyCode.Escape);
		Frames(2);
		Assert.True(Popup_PauseWindow.instance.gameObject.activeSelf);
		// The pause window sets timeScale to 0, and Continue restores it.
		Assert.Equal(0f, Time.timeScale);
		Popup_PauseWindow.instance.OnClick_Continue();

		// The pause button opens the same window and stops time in the same way.
		ui.transform.Find("BtPause").SendMessage("OnClick");
		Assert.Equal(0f, Time.timeScale);
		Popup_PauseWindow.instance.OnClick_Continue();
		Assert.NotEqual(0f, Time.timeScale);
		Assert.False(Popup_PauseWindow.instance.gameObject.activeSelf);
	}
	#endregion

	#region Laboratory and treasure shop
	[Fact]
	public void LabHeroResearch_ResultPopupShowsTheTargetAtItsNewGrade()
	{
		using (new Replies("lab"))
		{
			UILaboratory lab = Open<UILaboratory>(eUI.UI_LABORATORY);
			Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO));   // hero 1 (grade 1, level cap), hero 2 (grade 1)
			Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_DEFENCE_PARTY_LOAD));   // hero 1 alone defends
			AccountInfo.instance.account.ExpPotion = 10000;   // the lab account's potions
			Frames(30);
			lab.uiMenuTabs.ForceClickTab(1);
			Frames(5);
			UILab_ResearchHero page = lab.uiResearchHero;
			// Hero 1 is picked as the target, then auto sort chooses the materials: hero 2 is the
			// only one chosen.
			page.mSelectList.GetComponentsInChildren<UIHeroInfo>().First(h => h.gameObject.activeInHierarchy && h.hInfo.uid == 1).SendMessage("OnClick");
			page.mTargetList.OnClickCommand();
			page.mMtrlList.OnClickAutoSort();
			Assert.Equal(2, Lab_ResearchHeroCtrl.Instance.mMaterialHeroList.Single().uid);
			page.mSelectList.OnClickFixedEvolution();
			// Confirming sends the evolution request. The wait ends when the result popup is
			// active, showing grade 1 to 2 and the target at grade 2.
			Assert.Equal(ErrorCode.SUCCESS, Tap(Singleton_AssetUI<PopupMessagebox>.instance.OnClick_Confirm, PacketCode.COMM_PROTOCOL_HERO_EVOLUTION));
			Frames(200, () => Popup_ResultResearchHero.IsInstantiate() && Popup_ResultResearchHero.instance.gameObject.activeSelf);
			Popup_ResultResearchHero result = Popup_ResultResearchHero.instance;
			Assert.Equal(string.Format(Localization.Get("LabResearchHeroGrade"), 1, 2), result.LbGrade.text);
			Assert.Equal(2, result.Grid.GetComponentInChildren<UIHeroInfo>().hInfo.grade);
			Assert.False(AccountInfo.instance.Heroes.ContainsKey(2));   // the material is used up
		}
	}

	[Fact]
	public void LabHeroResearch_TargetWithoutEnoughMaterialsDoesNotLock()
	{
		UILaboratory lab = Open<UILaboratory>(eUI.UI_LABORATORY);
		Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO));   // grades 3, 3, 4
		AccountInfo.instance.account.ExpPotion = 100000;
		Frames(30);
		lab.uiMenuTabs.ForceClickTab(1);
		Frames(5);
		UILab_ResearchHero page = lab.uiResearchHero;
		page.mSelectList.GetComponentsInChildren<UIHeroInfo>().First(h => h.gameObject.activeInHierarchy && h.hInfo.uid == 1).SendMessage("OnClick");
		page.mTargetList.OnClickCommand();   // a grade-3 target needs three grade-3 materials; one is owned
		Assert.Equal(string.Format(Localization.Get(LocKeys.Laboratory_EvolutionMsg5), 3, 2), Singleton_AssetUI<PopupMessagebox>.instance.Desc);
		// The command button still reads the decision text, which shows the target was not locked.
		Assert.Equal(Localization.Get(LocKeys.Decision), page.mTargetList.LbCommand.text);
	}

	[Fact]
	public void TreasureShop_LockedRowOpensTheSlotPopup_BuyWithoutTheGoldSends_ElseExpandsTheShop()
	{
		UITreasureShop shop = Open<UITreasureShop>(eUI.UI_TREASURE_SHOP);
		Frames(60);
		TreasureShopItem locked = shop.GetComponentsInChildren<TreasureShopItem>().First(i => i.SpLock.gameObject.activeSelf);
		locked.SendMessage("OnClick");
		Popup_TreasureShopSlot_Buy popup = Popup_TreasureShopSlot_Buy.instance;
		// The locked row is slot 3, priced at 3,000 gold. With 2999 gold the player is one short,
		// so nothing is sent and the low gold message shows.
		Assert.Equal(string.Format(Localization.Get(LocKeys.NumSlot), 3), popup.LbSlotName_Gold.text);
		Assert.Equal("3,000", popup.LbPrice_Gold.text);
		AccountInfo.instance.account.Gold = 2999;
		Assert.False(Sends(popup.OnClick_Buy));
		Assert.Equal(Localization.Get(LocKeys.Msg_LowGold), Singleton_AssetUI<PopupMessagebox>.instance.Desc);

		AccountInfo.instance.account.Gold = 10000;
		// With 10000 gold the expansion goes through: 10000 − 3000 leaves 7000.
		Assert.Equal(ErrorCode.SUCCESS, Tap(popup.OnClick_Buy, PacketCode.COMM_PROTOCOL_TREASURE_SHOP_SLOT_EXPAND));
		Assert.Equal(3, AccountInfo.instance.TreasureShop.GetCanExpandSlotNum());
		Assert.Equal(7000, AccountInfo.instance.account.Gold);
	}

	/// <summary>Products that are neither hero nor equipment open the item buy popup; its buy button sends the row's slot.</summary>
	[Fact]
	public void TreasureShop_ItemProductsBuyButton_SendsThePurchaseWithTheRowsSlot()
	{
		UITreasureShop shop = Open<UITreasureShop>(eUI.UI_TREASURE_SHOP);
		Frames(60);
		string first = Logged(() =>
		{
			// Each item row opens the image buy popup, whose buy button is clicked by its scene
			// path.
			Tap(shop, "WrItem/TreasureShopItem0", 5);
			Assert.Equal(ErrorCode.SUCCESS, Tap(() => Click("UI Root/Camera/Popup_MessageImage_Buy(Clone)/BtBuy"), PacketCode.COMM_PROTOCOL_TREASURE_SHOP_BUY));
		});
		// Confirm answers the popup left by the first purchase before the second row is tapped.
		Confirm();
		string second = Logged(() =>
		{
			Tap(shop, "WrItem/TreasureShopItem1", 5);
			Assert.Equal(ErrorCode.SUCCESS, Tap(() => Click("UI Root/Camera/Popup_MessageImage_Buy(Clone)/BtBuy"), PacketCode.COMM_PROTOCOL_TREASURE_SHOP_BUY));
		});

		// The first row sends product_slot 1 and the second sends 2, so the sent slot numbers
		// start at 1.
		Assert.Equal(1, (int)Sent(first, PacketCode.COMM_PROTOCOL_TREASURE_SHOP_BUY)["product_slot"]);
		Assert.Equal(2, (int)Sent(second, PacketCode.COMM_PROTOCOL_TREASURE_SHOP_BUY)["product_slot"]);
	}

	[Fact]
	public void TreasureShopRefresh_ConsumeBoxRefusesWhenCrystalsAreShort()
	{
		UITreasureShop shop = Open<UITreasureShop>(eUI.UI_TREASURE_SHOP);
		Frames(60);
		AccountInfo.instance.account.Crystal_Total = 19;   // the refresh costs 20
		int sent = Singleton<NetWorkObject>.instance.PacketNum;

		shop.OnClick_Refresh();
		Assert.Equal("20", PopupMessagebox_Consume.instance.LbCost.text);
		// Confirming with 19 crystals against a cost of 20 shows the low crystal message, and
		// PacketNum is unchanged.
		PopupMessagebox_Consume.instance.OnClick_Confirm();
		Frames(2);

		Assert.Equal(Localization.Get(LocKeys.Msg_LowCrystal), Singleton_AssetUI<PopupMessagebox>.instance.Desc);
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);
	}
	#endregion
}
