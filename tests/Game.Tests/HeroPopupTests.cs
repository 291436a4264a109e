/*
 * Drives the hero and equipment popups through their own click handlers and checks their labels,
 * the account and the packet counter. Each test builds the account either with GameHost's Request
 * or by passing JSON replies directly to the game's parsers (NetWork_LoadHeroInfo.Recv,
 * NetWork_WareHouseLoad.Recv, NetWorkObject.RecvParser), then opens the lobby and the screen under
 * test. A refusal is shown by Sent being unchanged across the tap, so nothing was sent. Frames
 * advances the game for a number of frames, and can stop early once its condition holds; many
 * steps wait this way for a reply or an effect before asserting.
 */
using System.Linq;
using PD.Common;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>
/// Hero and equipment popups: experience potions, stat mastery, equipment combine, hold and set bonus, the hero info
/// popups' skill lists, sealed heroes, the combine material list, the
/// equipment get and soul stone popups; on the default account or on replies fed through the game's own parsers.
/// </summary>
public class HeroPopupTests
{
	// The lobby, the hero screen on the hero of that seq, the tab of that index (growth 3, equipment 2; open once story stage 1003 is cleared).
	static UIHeroMngMain HeroScreen(long seq, int tab)
	{
		AccountInfo.instance.stage.SetStoryContinentNum(14);
		AccountInfo.instance.stage.SetEasyStage(1003);
		LobbyScene();
		// The qualified call is needed: this class's own HeroScreen has the same signature and
		// hides the one imported by `using static`, so an unqualified call would recurse into
		// itself. The story progress is set before LobbyScene builds the lobby.
		return GameHost.HeroScreen(seq, tab);
	}

	/// <summary>
	/// Only labels active in the hierarchy count, so hidden rows and templates are left out. The
	/// texts come in GetComponentsInChildren order, which is why some callers sort them before
	/// comparing.
	/// </summary>
	static string[] Labels(Component root, string name) =>
		root.GetComponentsInChildren<UILabel>().Where(l => l.gameObject.activeInHierarchy && l.name == name).Select(l => l.text).ToArray();

	/// <summary>
	/// Read before and after a tap: an equal value means the tap sent nothing, one more means
	/// exactly one packet went out.
	/// </summary>
	static int Sent => Singleton<NetWorkObject>.instance.PacketNum;

	[Fact]
	public void PotionEnchant_WithoutPotionsSendsNothing_UsesTheChosenPotionsAndTheHeroLevelsUp()
	{
		Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO);
		UIHeroMngMain main = HeroScreen(1, 3);
		main.HeroStateWindow.GrowupInfo.OnClickEnchantType();
		Frames(2);
		// The popup is first opened with the account's potion count as loaded; the plus and
		// enchant taps that follow leave the enchant button disabled.
		main.OnClickHeroExpUp();
		int before = Sent;
		Popup_HeroPotionEnchant.instance.OnClickPlus();
		Popup_HeroPotionEnchant.instance.OnClickEnchant();
		Assert.False(Popup_HeroPotionEnchant.instance.BtEnchant.isEnabled);
		Assert.Equal(before, Sent);

		// Five potions are given and the popup is reopened so that it reads the new count.
		AccountInfo.instance.account.ExpPotion = 5;
		main.OnClickHeroExpUp();
		Popup_HeroPotionEnchant popup = Popup_HeroPotionEnchant.instance;
		popup.OnClickPlus();
		Assert.Equal("2", popup.LbUseCount.text);
		Assert.Equal("5", popup.LbHaveCount.text);
		Assert.Equal(ResourceManager.instance.GetResCreature(130001001).Name, popup.LbHeroName.text);
		popup.OnClickEnchant();
		// Waits up to 60 frames for the enchant reply to raise the hero to level 2.
		Frames(60, () => AccountInfo.instance.Heroes[1].level == 2);

		Assert.Equal(2, AccountInfo.instance.Heroes[1].level);   // the reply's level
		Assert.False(popup.gameObject.activeSelf);
	}

	// Hero seq 1: hero 130001001 awakened three times (133001001) at level 60, stat mastery open.
	[Fact]
	public void StatMastery_RefusedWithoutArcanum_ShowsTheClassStatsAndRaisesThemByTheReply()
	{
		AccountInfo.instance.Heroes.Clear();   // as the hero load's Send does, then its reply
		new NetWork_LoadHeroInfo().Recv("{\"result\":0,\"HeroInfo\":[{\"hero_seq\":1,\"hero_index\":133001001,\"grade\":6,\"level\":60},{\"hero_seq\":2,\"hero_index\":130001002,\"grade\":3,\"level\":1}]}");
		// With no arcanum the first grow is refused locally with a tooltip, before anything is
		// sent.
		AccountInfo.instance.account.ArcanumCount = 0;
		UIHeroMngState_Growup growup = HeroScreen(1, 3).HeroStateWindow.GrowupInfo;
		growup.OnClickStatMasteryType();
		Frames(2);
		int before = Sent;
		growup.OnClickStatNormalGrow();
		Assert.Equal(before, Sent);
		Assert.Equal(Localization.Get(LocKeys.Msg_RequireArcanum), Singleton_AssetUI<Popup_TooltipCenter>.instance.LbText1.text);

		// Arcanum is given only after the refusal. The table's names are checked against the
		// localized texts of the five stat keys in row order.
		AccountInfo.instance.account.ArcanumCount = 100;
		Assert.Equal(new[] { "ATK", "DEF", "HP", "CRITICAL", "HIT_RATING" }.Select(Localization.Get), Labels(growup.StatMasteryTable, "LbStatName"));
		Assert.All(Labels(growup.StatMasteryTable, "LbPoint"), p => Assert.Equal("0/10", p));

		// This grow is sent, and its reply fills the points.
		growup.OnClickStatNormalGrow();
		Frames(60);   // the reply, then the points counted up

		Assert.All(Labels(growup.StatMasteryTable, "LbPoint"), p => Assert.Equal("1/10", p));   // a point in each of the reply's slots
		Assert.Equal(1f, AccountInfo.instance.Heroes[1].GetStatMasteryPoint(5));
	}

	[Fact]
	public void HeroInfo_SkillListTogglesFromLevelOneToTheMax_OfAGivenGradeKeepsTheListAtLevelOne()
	{
		Popup_HeroInfo popup = Singleton_AssetUI<Popup_HeroInfo>.instance;
		popup.OpenPopup(130001001, 1, 0, -2);   // as the analysis popup's hero opens it
		// Before the toggle all four skill names carry the level-one prefix.
		Assert.Equal(4, Labels(popup.uiHeroSkillList, "LbSkillName").Length);
		Assert.All(Labels(popup.uiHeroSkillList, "LbSkillName"), n => Assert.StartsWith("Lv.1 ", n));

		// The toggle switches the list to the skills' top levels and relabels its button Minimum.
		popup.OnClick_SkillMinMax();

		Assert.DoesNotContain(Labels(popup.uiHeroSkillList, "LbSkillName"), n => n.StartsWith("Lv.1 "));
		Assert.Equal(Localization.Get(LocKeys.Minimum), popup.LbSkillMinMax.text);

		// Of a given grade the list stays at level one.
		popup.OpenPopup(140001003, 1, 0, 4);   // as the hero combine's target opens it

		// Opened with a grade argument, the same toggle leaves every name at level one and shows
		// the not-described tooltip instead.
		popup.OnClick_SkillMinMax();

		Assert.All(Labels(popup.uiHeroSkillList, "LbSkillName"), n => Assert.StartsWith("Lv.1 ", n));
		Assert.Equal(Localization.Get(LocKeys.HeroSkillNotDesc), Singleton_AssetUI<Popup_Tooltip>.instance.LbText2.text);
	}

	[Fact]
	public void HeroInfoBuy_ShowsTheShopHerosSkillCards()
	{
		Popup_HeroInfo_Buy popup = Singleton_AssetUI<Popup_HeroInfo_Buy>.instance;
		popup.OpenPopup(140001003, 1, null, null);   // as the treasure shop's hero product opens it

		// Each card's own name label must match the popup's visible name labels. Both sides are
		// sorted, so the order of the children does not matter, only which names appear.
		UISimpleSkillItem[] cards = popup.GetComponentsInChildren<UISimpleSkillItem>();
		Assert.Equal(4, cards.Length);
		Assert.Equal(cards.Select(c => c.uiSkill.GetComponentsInChildren<UILabel>().First(l => l.name == "LbSkillName").text).OrderBy(s => s),
			Labels(popup, "LbSkillName").OrderBy(s => s));
		Assert.All(Labels(popup, "LbSkillName"), n => Assert.StartsWith("Lv.1 ", n));
	}

	[Fact]
	public void SealedHeroes_ThePickedHerosDetailsLoadAndItsReleaseNeedsArenaPoints()
	{
		Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO);
		new NetWork_WareHouseLoad().Recv("{\"result\":0,\"hero_list\":[{\"hero_seq\":6,\"hero_index\":130001004,\"grade\":3,\"level\":12}]}");   // the warehouse as loaded before
		// The refresh flag is cleared so that the temple opens on the sealed list parsed just
		// above.
		UIKabbalahTemple.heroSealedNeedRefresh = false;
		LobbyScene();
		MainLobbyController.mc.OpenMenu(eUI.UI_ACCOUNT_SKILL);
		((UIKabbalahTemple)MainLobbyController.mc.GetUI(eUI.UI_ACCOUNT_SKILL)).OnClick_SealedHero();
		Popup_SealedHeroInventory popup = Popup_SealedHeroInventory.instance;

		popup.GetComponentsInChildren<UIHeroInfo>().First(h => h.hInfo != null && h.hInfo.uid == 6).SendMessage("OnClick");
		// The details load after the tap; waiting for an active name label shows that they
		// arrived.
		Frames(60, () => Labels(popup, "LbName").Length > 0);

		Assert.Equal(new[] { ResourceManager.instance.GetResCreature(130001004).Name }, Labels(popup, "LbName"));
		Assert.True(popup.BtHeroSeal.isEnabled);
		int before = Sent;
		popup.OnClickUnSealedHero();   // no arena points
		Assert.Equal(before, Sent);
	}

	[Fact]
	public void SealedHeroes_DeathKnightsAmongThemselvesShowTheHigherGradeFirst()
	{
		Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO);
		// Both heroes share floor 1 and differ in grade, so the expected order of 7 before 6 puts
		// the grade 4 hero ahead of the grade 3 hero.
		new NetWork_WareHouseLoad().Recv("{\"result\":0,\"hero_list\":[{\"hero_seq\":6,\"hero_index\":130001004,\"grade\":3,\"level\":1,\"deathknight_floor\":1},{\"hero_seq\":7,\"hero_index\":140001003,\"grade\":4,\"level\":1,\"deathknight_floor\":1}]}");
		UIKabbalahTemple.heroSealedNeedRefresh = false;
		LobbyScene();
		MainLobbyController.mc.OpenMenu(eUI.UI_ACCOUNT_SKILL);
		((UIKabbalahTemple)MainLobbyController.mc.GetUI(eUI.UI_ACCOUNT_SKILL)).OnClick_SealedHero();

		Assert.Equal(new long[] { 7, 6 }, Popup_SealedHeroInventory.instance.GetComponentsInChildren<UIHeroInfo>().Where(h => h.hInfo != null).Select(h => h.hInfo.uid));
	}

	[Fact]
	public void CombineEQ_PicksUnequippedPiecesIntoTheSlotsUnlessVetoed_TwoPiecesCombineIntoTheRepliedPiece()
	{
		Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO);
		Request(PacketCode.COMM_PROTOCOL_LOAD_ITEM_INFO);
		UIHeroMngMain main = HeroScreen(3, 2);
		main.HeroStateWindow.EquipInfo.BtItemCombine.SendMessage("OnClick");
		Popup_CombineEQ popup = Popup_CombineEQ.instance;
		// Only pieces that are neither equipped nor held are offered, so the grid's size must
		// equal this count.
		int free = AccountInfo.instance.Items.Values.Count(e => !e.isEquip && !e.isHold);
		UIEquipments[] List() => popup.ItemGrid.GetComponentsInChildren<UIEquipments>();
		Assert.Equal(free, List().Length);
		// Both uids are read before any tap, because each tap takes the tapped piece out of the
		// grid and the next piece moves up to index 0.
		long[] picked = List().Take(2).Select(e => e.eInfo.uid).ToArray();
		List()[0].SendMessage("OnClick");
		int before = Sent;
		popup.transform.Find("BtCombine").SendMessage("OnClick");   // one piece: no combine row for it
		Assert.Equal(before, Sent);
		// With the first piece taken, index 0 is now the second picked piece.
		List()[0].SendMessage("OnClick");
		Assert.Equal(2, popup.SelectedItemCount);
		Assert.Equal("2/5", popup.LbSelectedCount.text);
		Assert.Equal(free - 2, List().Length);
		// With two pieces selected the combine chance reads 5%.
		Assert.Equal("5%", popup.LbProbability.text);
		popup.PreAddMaterialEventDele = () => false;   // as the combine tutorial refuses more
		List()[0].SendMessage("OnClick");
		Assert.Equal(2, popup.SelectedItemCount);
		popup.PreAddMaterialEventDele = null;   // as the tutorial lets go of it

		// Tap performs the click, then returns the error code of the hero item combine reply.
		Assert.Equal(ErrorCode.SUCCESS, Tap(() => popup.transform.Find("BtCombine").SendMessage("OnClick"), PacketCode.COMM_PROTOCOL_HERO_ITEM_COMBINE));

		// Exactly one packet since the refused one-piece tap, which sent nothing.
		Assert.Equal(before + 1, Sent);
		Assert.DoesNotContain(picked[0], AccountInfo.instance.Items.Keys);
		Assert.DoesNotContain(picked[1], AccountInfo.instance.Items.Keys);
		// The replied piece arrives as uid 201 with item index 11012, and the selection is emptied
		// afterwards.
		Assert.Equal(11012, AccountInfo.instance.Items[201].index);
		Assert.Equal(0, popup.SelectedItemCount);
		Popup_CombineResultEQ result = Popup_CombineResultEQ.instance;
		Assert.True(result.gameObject.activeSelf);
		// The result popup holds the same EquipmentInfo object that the account now keeps under
		// 201, not a copy.
		Assert.Same(AccountInfo.instance.Items[201], result.SelectedItem);
		Assert.Equal(new[] { AccountInfo.instance.Items[201].name }, Labels(result, "LbItemName"));
	}

	[Fact]
	public void HoldEquipment_ConfirmedHoldLocksThePiece()
	{
		Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO);
		Request(PacketCode.COMM_PROTOCOL_LOAD_ITEM_INFO);
		HeroScreen(3, 2);
		EquipmentInfo earring = AccountInfo.instance.Items[101];
		Singleton_AssetUI<Popup_EquipmentsInfo>.instance.OpenPopup(Popup_EquipmentsInfo.eOpenType.EquipmentManage, earring);   // as the list's piece opens it

		Singleton_AssetUI<Popup_EquipmentsInfo>.instance.OnClickHold();
		Popup_HoldEquipment hold = Singleton_AssetUI<Popup_HoldEquipment>.instance;
		Assert.True(hold.gameObject.activeSelf);
		hold.OnClickConfirm();
		// Waits for the hold reply to lock the piece. The last packet sent must be the hold
		// request.
		Frames(60, () => earring.isHold);

		Assert.Equal(PacketCode.COMM_PROTOCOL_HERO_ITEM_HOLD, Singleton<NetWorkObject>.instance.LastSendPacket.packet_code);
		Assert.True(earring.isHold);
	}

	[Fact]
	public void HeroCombineMaterialList_ShowsTheRecipesMaterialHeroes()
	{
		Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO);
		LobbyScene();
		MainLobbyController.mc.OpenMenu(eUI.UI_HERO_COMBINE);
		Frames(30);

		((UIHeroCombine)MainLobbyController.mc.GetUI(eUI.UI_HERO_COMBINE)).OnClickMaterialHeroListView();

		Popup_HeroCombineMaterialList popup = Popup_HeroCombineMaterialList.instance;
		string[] heroes = { ResourceManager.instance.GetResCreature(130001001).Name, ResourceManager.instance.GetResCreature(130001002).Name };
		// The material rows and the acquire rows both list the recipe's two heroes, in the
		// recipe's order.
		Assert.Equal(heroes, popup.uiHeroDetailInfo_MaterialList.Where(r => r.gameObject.activeSelf).Select(r => r.LbHeroName.text));
		Assert.Equal(heroes, popup.uiHeroDetailInfo_AcquireList.Where(r => r.gameObject.activeSelf).Select(r => r.LbHeroName.text));
	}

	[Fact]
	public void SetItemApplying_ListsTheWornSetWithItsPieces()
	{
		Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO);
		Request(PacketCode.COMM_PROTOCOL_LOAD_ITEM_INFO);
		UIHeroMngMain main = HeroScreen(2, 2);
		foreach (int item in new[] { 101, 102 })   // the earring and the necklace of set 1, as two equip replies put them on
		{
			// The equip request is taken first, then its encoded reply is parsed. Seq 101 and 102
			// go on hero seq 2 this way in turn.
			Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_EQUIP);
			Singleton<NetWorkObject>.instance.RecvParser(NetWorkObject.EncodePacket("{\"result\":0,\"protocol\":" + (int)PacketCode.COMM_PROTOCOL_HERO_ITEM_EQUIP +
				",\"hero_seq\":2,\"item_slot_group\":1,\"seal\":0,\"unequip_item_seq\":0,\"item_seq\":" + item + "}"), false);
		}

		// Opening the set view builds one row per worn set. The two pieces of set 1 make a single
		// row that names the set and holds both uids.
		main.HeroStateWindow.EquipSlots.ShowSetValue();

		UISetItemApplyingItem[] rows = Popup_SetItemApplying.instance.GetComponentsInChildren<UISetItemApplyingItem>();
		Assert.Single(rows);
		Assert.Contains(ResourceManager.instance.GetItemSet(1).SetName, rows[0].LbDesc.text);
		Assert.Equal(new[] { 101L, 102L }, rows[0].GetComponentsInChildren<UIEquipments>().Select(e => e.eInfo.uid).OrderBy(u => u));
	}

	[Fact]
	public void EquipmentsGet_AGiftBoxPieceShowsItsPopup()
	{
		LobbyScene();
		Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_GIFTBOX);   // the gift box's reply with a belt (item 11014)
		Singleton<NetWorkObject>.instance.RecvParser(NetWorkObject.EncodePacket("{\"result\":0,\"protocol\":" + (int)PacketCode.COMM_PROTOCOL_GUILD_GIFTBOX +
			",\"gift\":{\"item_type\":2,\"item_info\":{\"item_seq\":104,\"item_index\":11014,\"item_enchant\":0,\"option_type_main\":2,\"option_value_main\":20}}}"), false);

		Popup_EquipmentsGet popup = Singleton_AssetUI<Popup_EquipmentsGet>.instance;
		// Parsing the gift box reply on its own opens the popup and adds piece 104, marked as new.
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(ResourceManager.instance.GetResItem(11014).Name, popup.LbItemName.text);
		Assert.True(AccountInfo.instance.Items[104].isNew);
	}

	[Fact]
	public void SoulStoneInfo_ListsTheLoadedSoulStones()
	{
		Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_LOAD_SOULSTONE));   // as the result window's hero stone box syncs them first

		Popup_SoulStoneInfo.instance.OpenWindow(null);

		// Single fails unless exactly one soul stone row is shown. Its count label and its icon
		// must match the loaded stones and hero 130001001's resource.
		UISoulStoneHero row = Popup_SoulStoneInfo.instance.GetComponentsInChildren<UISoulStoneHero>().Single();
		Assert.Equal(new[] { "(30/30)" }, Labels(row, "LbCount"));
		Assert.Equal(ResourceManager.instance.GetResCreature(130001001).IconName, row.GetComponentsInChildren<UISprite>().First(sp => sp.name == "SpUnitIcon").spriteName);
	}
}
