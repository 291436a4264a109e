/*
 * Drives hero and inventory screens from the lobby that the local Lobby helper builds from the
 * log-in replies. Each test presses a button and, for a refusal, compares the sent-packet count
 * before and after to show nothing went out. When an action goes through, GameHost's Tap(action,
 * code) presses the confirm and returns the ErrorCode of the named request's reply, and the test
 * then checks account values and labels. Box and Tooltip read the shared message box and tooltip,
 * where both refusals and results appear.
 */
using System.Linq;
using PD.Common;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>
/// Hero requests no other run sends: inventory and equipment set expansions, the set change, unequip all, the shared hero,
/// the skill reset, sealing a hero, the death knight contract, essence conversion and a friend's hero details; each
/// from its screen's button to the reply shown, and the checks that refuse before a request is sent.
/// </summary>
public class HeroRequestsTests
{
	/// <summary>
	/// PacketNum counts the packets sent. A refusal made before sending leaves it unchanged.
	/// </summary>
	static int Sent => Singleton<NetWorkObject>.instance.PacketNum;
	static PopupMessagebox Box => Singleton_AssetUI<PopupMessagebox>.instance;
	static string Tooltip => Singleton_AssetUI<Popup_TooltipCenter>.instance.LbText1.text;

	// The lobby after the log-in's account, hero and item loads.
	static MainLobbyController Lobby(params PacketCode[] more)
	{
		// Replies for the log-in loads. Extra codes in more supply the state that a test needs,
		// such as an equipped item or a spent skill point.
		Reply(PacketCode.COMM_PROTOCOL_SELECT_WORLD);
		Reply(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO);
		Reply(PacketCode.COMM_PROTOCOL_LOAD_ITEM_INFO);
		foreach (PacketCode code in more) Reply(code);
		// The story continent is set together with the stage below so that the later hero tabs are
		// unlocked.
		AccountInfo.instance.stage.SetStoryContinentNum(14);
		AccountInfo.instance.stage.SetEasyStage(1003);   // the skill and equipment tabs open
		return LobbyScene();
	}

	/// <summary>
	/// Takes the first active label with that name. First throws if there is none, which fails the
	/// test.
	/// </summary>
	static string Label(Component root, string name) =>
		root.GetComponentsInChildren<UILabel>().First(l => l.gameObject.activeInHierarchy && l.name == name).text;

	[Fact]
	public void HeroInventory_ExpandRefusedWithoutTheGold_ExpandPaysTheChosenCrystalsAndAddsFiveSlots()
	{
		Lobby();
		UIHeroListMng_Base list = HeroScreen(1).HeroListBottom;
		int max = AccountInfo.instance.account.MaxHeroNum;
		list.OnClick_ExpandSlot();
		AccountInfo.instance.account.Gold = 999;   // the first step costs 1000 gold, the popup's default
		int before = Sent;
		// At 999 gold the buy is refused before sending, so neither the packet count nor the
		// expand count changes.
		Popup_HeroInvenExpand.instance.OnClick_Buy();
		Assert.Equal(before, Sent);
		Assert.Equal(0, AccountInfo.instance.account.HeroExpandCount);

		list.OnClick_ExpandSlot();
		// Paying in crystals switches the price to the crystal one, which is 10 at the first step.
		Popup_HeroInvenExpand.instance.OnClick_Crystal();
		Assert.Equal("10", Label(Popup_HeroInvenExpand.instance, "LbPrice_Crystal"));   // the first step's crystal price

		Assert.Equal(ErrorCode.SUCCESS, Tap(Popup_HeroInvenExpand.instance.OnClick_Buy, PacketCode.COMM_PROTOCOL_HERO_INVENTORY_EXPAND));

		Assert.Equal(1, AccountInfo.instance.account.HeroExpandCount);
		// One step adds five slots, and paying 10 crystals leaves 90.
		Assert.Equal(max + 5, AccountInfo.instance.account.MaxHeroNum);
		Assert.Equal(90, AccountInfo.instance.account.Crystal_Total);
		// The 3 is the three heroes loaded at log-in.
		Assert.Equal(Utility.Game.GetCurSlashMaxFormat(3, max + 5), Label(list, "LbSlotCount"));
	}

	[Fact]
	public void ItemInventory_AtTheLastStepOffersNoExpansion_ElseExpandPaysGoldAndAddsTheStepsSlots()
	{
		Lobby();
		UIHeroMngState_Equip equip = HeroScreen(2, 2).HeroStateWindow.EquipInfo;
		int max = AccountInfo.instance.account.MaxItemNum;
		// At expand count 3 there is no further step, so only the max-inventory message shows and
		// nothing is sent.
		AccountInfo.instance.account.ItemExpandCount = 3;
		int before = Sent;
		equip.OnClick_ExpandItemSlot();
		Assert.Equal(Localization.Get(LocKeys.Msg_MaxItemInventory), Box.Desc);
		Assert.Equal(before, Sent);

		AccountInfo.instance.account.ItemExpandCount = 0;
		equip.OnClick_ExpandItemSlot();

		Assert.Equal(ErrorCode.SUCCESS, Tap(Popup_HeroInvenExpand.instance.OnClick_Buy, PacketCode.COMM_PROTOCOL_ITEM_INVENTORY_EXPAND));

		Assert.Equal(1, AccountInfo.instance.account.ItemExpandCount);
		// At step 0 ten slots are added and 1000 gold is paid, leaving 9000. The label shows the
		// four items owned.
		Assert.Equal(max + 10, AccountInfo.instance.account.MaxItemNum);
		Assert.Equal(9000, AccountInfo.instance.account.Gold);
		Assert.Equal(string.Format(Localization.Get(LocKeys.EquipCount), 4, max + 10), equip.LbItemCount.text);
	}

	[Fact]
	public void SharedHero_TheReplysLeaderIsSharedAndHeld()
	{
		Lobby();
		UIHeroMngMain main = HeroScreen(3);
		main.OnClickShareHero();

		Assert.Equal(ErrorCode.SUCCESS, Tap(Box.OnClick_Confirm, PacketCode.COMM_PROTOCOL_CHANGE_LEADER_HERO));

		Assert.Equal(3, AccountInfo.instance.account.SharedHeroUID);
		Assert.True(AccountInfo.instance.Heroes[3].IsHoldHero);
		Assert.Contains(ResourceManager.instance.GetResCreature(140001003).Name, Tooltip);
	}

	[Fact]
	public void EquipSet_RefusedBelowFiveHundredCrystals_ASecondSetForFiveHundredCrystals()
	{
		Lobby();
		// 499 is one crystal short of the 500 price, so the message box refuses the purchase
		// before anything is sent.
		AccountInfo.instance.account.Crystal_Total = 499;
		UIHeroMngMain main = HeroScreen(2, 2);
		Assert.False(main.BtEquipSlotNum2.gameObject.activeSelf);
		int before = Sent;
		main.OnClickEquipSlotPlus();
		Assert.Equal(Localization.Get(LocKeys.Msg_LowCrystal), Box.Desc);
		Assert.Equal(before, Sent);

		AccountInfo.instance.account.Crystal_Total = 1000;
		main.OnClickEquipSlotPlus();

		Assert.Equal(ErrorCode.SUCCESS, Tap(Singleton_AssetUI<PopupMessagebox_Buy>.instance.OnClick_Confirm, PacketCode.COMM_PROTOCOL_HERO_ITEM_SLOT_EXPAND));

		Assert.Equal(2, AccountInfo.instance.Heroes[2].MaxSlotCount);
		// 1000 crystals minus the 500 price leaves 500, and the second set's button appears.
		Assert.Equal(500, AccountInfo.instance.account.Crystal_Total);
		Assert.True(main.BtEquipSlotNum2.gameObject.activeSelf);
	}

	[Fact]
	public void EquipSet_ApplyingTheSetInUseSendsNothing_ApplyingTheSecondSetSwitchesTheHerosSet()
	{
		Lobby();
		UIHeroMngMain main = HeroScreen(2, 2);
		int before = Sent;
		// Set 1 is already in use, so applying it only shows a tooltip.
		main.OnClickEquipSlotApply();
		Assert.Equal(string.Format(Localization.Get(LocKeys.Msg_HeroEquipSlotSame), 1), Tooltip);
		Assert.Equal(before, Sent);
		// Waits for that tooltip to close so the tooltip asserted later holds the new text.
		Frames(300, () => !Popup_TooltipCenter.bActiveTooltip);

		AccountInfo.instance.Heroes[2].MaxSlotCount = 2;   // as the set expansion's reply leaves it
		// Choosing set 2 before applying makes the apply a real change, which is confirmed and
		// sent.
		main.OnClickEquipSlotNum2();
		main.OnClickEquipSlotApply();

		Assert.Equal(ErrorCode.SUCCESS, Tap(Box.OnClick_Confirm, PacketCode.COMM_PROTOCOL_HERO_ITEM_SLOT_CHANGE));

		Assert.Equal(2, AccountInfo.instance.Heroes[2].SlotNum);
		Assert.Equal(string.Format(Localization.Get(LocKeys.HeroEquipSlot_Select), 2), Tooltip);
	}

	[Fact]
	public void UnEquipAll_TakesTheSetsPiecesOff_WithNothingWornSendsNothing()
	{
		Lobby(PacketCode.COMM_PROTOCOL_HERO_ITEM_EQUIP);   // hero 2 wears the earring (item 101) in set 1
		UIHeroMngMain main = HeroScreen(2, 2);
		Assert.Equal(101, AccountInfo.instance.Heroes[2].GetEquipmentInfo(eITEMSLOT.EARRING, 1).uid);
		main.HeroStateWindow.EquipSlots.UnEquipAll();
		// Unequip all asks first, and only the confirm sends the request.
		Assert.Equal(Localization.Get("WantUnequipAll"), Box.Desc);

		Assert.Equal(ErrorCode.SUCCESS, Tap(Box.OnClick_Confirm, PacketCode.COMM_PROTOCOL_HERO_ITEM_UNEQUIP_ALL));

		Assert.Null(AccountInfo.instance.Heroes[2].GetEquipmentInfo(eITEMSLOT.EARRING, 1));
		Assert.False(AccountInfo.instance.Items[101].isEquip);

		// With nothing worn now, the next one sends nothing.
		int before = Sent;
		main.HeroStateWindow.EquipSlots.UnEquipAll();
		// With nothing worn, the same error text as the server's reply is shown locally, and
		// nothing is sent.
		Assert.Equal(NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_Not_Exist_UnEquip_Item), Box.Desc);
		Assert.Equal(before, Sent);
	}

	[Fact]
	public void SkillReset_WithoutATicketOffersTheShop_ATicketGivesTheSpentPointBack()
	{
		Lobby(PacketCode.COMM_PROTOCOL_HERO_SKILL_ENCHANT);   // hero 2 has spent its point
		UIHeroMngState_Skill skill = HeroScreen(2, 1).HeroStateWindow.SkillInfo;
		Assert.Equal(0, AccountInfo.instance.Heroes[2].skillPoint);
		skill.OnClickSkillReset();
		int before = Sent;
		// Without a ticket, confirming the reset shows the low-ticket message instead of sending.
		Box.OnClick_Confirm();
		Assert.Equal(Localization.Get(LocKeys.LOC_Msg_SkillLowTicket), Box.Desc);
		Assert.Equal(before, Sent);

		AccountInfo.instance.account.SkillResetTicket = 1;
		skill.OnClickSkillReset();

		Assert.Equal(ErrorCode.SUCCESS, Tap(Box.OnClick_Confirm, PacketCode.COMM_PROTOCOL_HERO_SKILL_INIT));

		// The reset returns the single spent point and uses up the one ticket.
		Assert.Equal(1, AccountInfo.instance.Heroes[2].skillPoint);
		Assert.Equal(0, AccountInfo.instance.account.SkillResetTicket);
		Assert.Equal(string.Format(Localization.Get(LocKeys.LOC_SkillPoint), 1), skill.LbSkillPoint.text);
	}

	[Fact]
	public void SealHero_TheHeroGoesToTheWarehouseAndLeavesTheList_RefusedForTheSharedHero()
	{
		Lobby();
		UIHeroMngMain main = HeroScreen(3);
		// Hero 3 is sealed. Since it was selected, the screen moves its selection to hero 1.
		main.OnClickSealedHero();

		Assert.Equal(ErrorCode.SUCCESS, Tap(Box.OnClick_Confirm, PacketCode.COMM_PROTOCOL_WAREHOUSE_IN_HERO));

		Assert.False(AccountInfo.instance.Heroes.ContainsKey(3));
		Assert.Equal(Localization.Get(LocKeys.SealedComplete), Box.Desc);
		Assert.Equal(1, main.SelectedHeroInfo.uid);   // the shared hero is picked instead
		Assert.True(UIKabbalahTemple.heroSealedNeedRefresh);

		// Hero 1 leads: its seal is refused.
		int before = Sent;
		// Hero 1 is the shared hero now, so its seal is refused by a tooltip.
		main.OnClickSealedHero();
		Assert.Equal(Localization.Get(LocKeys.NotSealedDesc2), Singleton_AssetUI<Popup_Tooltip>.instance.LbText2.text);
		Assert.Equal(before, Sent);
	}

	// The death knight screen for hero seq 5 (130001001 awakened three times, grade 6, level 60) and the other heroes given,
	// its contract panel open.
	static UIDeathKnightMain DeathKnightContract(string heroes, int gold)
	{
		Lobby();
		// The reply adds hero 5, and the given heroes are spliced into the same JSON array after
		// it.
		new NetWork_LoadHeroInfo().Recv("{\"result\":0,\"HeroInfo\":[{\"hero_seq\":5,\"hero_index\":133001001,\"grade\":6,\"level\":60}," + heroes + "]}");
		AccountInfo.instance.account.Gold = gold;
		MainLobbyController.mc.OpenMenu(eUI.UI_DEATH_KNIGHT);
		Frames(3);
		UIDeathKnightMain ui = (UIDeathKnightMain)MainLobbyController.mc.GetUI(eUI.UI_DEATH_KNIGHT);
		ui.OnClickDeathKnightControl();
		return ui;
	}

	// Hero seq 6 (130011002) is the contract's price.
	[Fact]
	public void DeathKnightContract_RefusedWithoutItsGold_TheHeroBecomesTheLinesDeathKnight()
	{
		// 4999 gold is one below the 5000 the contract costs, since 5000 of the later 10000
		// remains.
		UIDeathKnightMain ui = DeathKnightContract("{\"hero_seq\":6,\"hero_index\":130011002,\"grade\":3,\"level\":1}", 4999);
		int before = Sent;
		ui.OnClickDeathKnightEvolution();
		Assert.Equal(Localization.Get(LocKeys.DK_EvolutionErr4), Box.Desc);
		Assert.Equal(before, Sent);

		AccountInfo.instance.account.Gold = 10000;
		ui.OnClickDeathKnightEvolution();   // the one target and the one price hero are picked without asking
		Assert.Equal(Localization.Get(LocKeys.DK_EvolutionConfirm), Box.Desc);

		Assert.Equal(ErrorCode.SUCCESS, Tap(Box.OnClick_Confirm, PacketCode.COMM_PROTOCOL_CONTRACT_DEATHKNIGHT));

		HeroInfo knight = AccountInfo.instance.Heroes[5];
		// Hero 5 keeps its seq but takes a new index and knight level 1, and price hero 6 is
		// consumed.
		Assert.Equal(233001001, knight.heroIndex);
		Assert.Equal(1, knight.DeathKnightLevel);
		Assert.False(AccountInfo.instance.Heroes.ContainsKey(6));
		Assert.Equal(5000, AccountInfo.instance.account.Gold);
	}

	// Two heroes of the line can become its knight and two can pay: the target's picker, then from its complete the price's
	// picker, which stays open for its pick; its complete brings the contract's confirm.
	[Fact]
	public void DeathKnightContract_ThePricesPickerOpenedByTheTargetsPickStaysOpen()
	{
		// Heroes 5 and 7 can both become the knight, and heroes 6 and 8 can both pay, so each
		// choice needs a picker.
		UIDeathKnightMain ui = DeathKnightContract("{\"hero_seq\":7,\"hero_index\":133001001,\"grade\":6,\"level\":60},{\"hero_seq\":6,\"hero_index\":130011002,\"grade\":3,\"level\":1}," +
			"{\"hero_seq\":8,\"hero_index\":130011002,\"grade\":3,\"level\":1}", 10000);
		ui.OnClickDeathKnightEvolution();
		Frames(3);
		// Completing the target pick opens the price pick in the same popup, which must stay
		// active.
		Popup_UniqueHeroSelect.instance.OnClickSelectComplete();
		Frames(3);

		Assert.True(Popup_UniqueHeroSelect.instance.gameObject.activeInHierarchy);
		Assert.Equal(130011002, Popup_UniqueHeroSelect.instance.GetComponentsInChildren<UIHeroInfo>().First(i => i.hInfo != null).hInfo.heroIndex);
		Popup_UniqueHeroSelect.instance.OnClickSelectComplete();
		Assert.Equal(Localization.Get(LocKeys.DK_EvolutionConfirm), Box.Desc);
	}

	// The essence conversion popup from the death knight screen (10 low essence make one middle).
	[Fact]
	public void EssenceConversion_NineLowMakeNothing_TenLowMakeOneMiddle()
	{
		Lobby();
		// With nine low essence, one increase leaves the source at 0, and the convert button stays
		// disabled.
		AccountInfo.instance.account.LowEssenceCount = 9;
		MainLobbyController.mc.OpenMenu(eUI.UI_DEATH_KNIGHT);
		Frames(3);
		UIDeathKnightMain knight = (UIDeathKnightMain)MainLobbyController.mc.GetUI(eUI.UI_DEATH_KNIGHT);
		knight.OnClickConversion();
		Popup_EssenceConversion popup = Popup_EssenceConversion.instance;
		popup.OnClickInc();
		Assert.Equal("0", Label(popup, "LbSourceCount"));
		Assert.False(popup.GetComponentsInChildren<UIButton>().First(b => b.name == "BtConversion").isEnabled);

		AccountInfo.instance.account.LowEssenceCount = 10;
		// The popup is reopened so it reads the new count of ten.
		knight.OnClickConversion();
		popup = Popup_EssenceConversion.instance;
		popup.OnClickInc();
		Assert.Equal("10", Label(popup, "LbSourceCount"));
		Assert.Equal("1", Label(popup, "LbDestCount"));
		popup.OnClickConversion();

		Assert.Equal(ErrorCode.SUCCESS, Tap(Box.OnClick_Confirm, PacketCode.COMM_PROTOCOL_CONVERT_ESSENCE));

		// The reply leaves no low essence, one middle essence and 9000 gold.
		Assert.Equal(0, AccountInfo.instance.account.LowEssenceCount);
		Assert.Equal(1, AccountInfo.instance.account.MiddleEssenceCount);
		Assert.Equal(9000, AccountInfo.instance.account.Gold);
		Assert.Equal(Utility.Game.GetMultiPlyValueFormat(1), Label(popup, "LbMiddleCount"));
	}

	[Fact]
	public void FriendHero_AHeldFingerLoadsAndShowsTheFriendsHero()
	{
		Lobby(PacketCode.COMM_PROTOCOL_LOAD_FRIEND_LIST);
		// Opening the story party screen for map 1001 gives the friend list its hero tab.
		MainLobbyController.mc.OpenBattlePartyMng(ResourceManager.instance.GetResMap(1001), eBattleMode.STORY);
		Frames(10);
		UIHeroListMng_Friend friends = ((UIPartyMng_Normal)MainLobbyController.mc.GetUI(eUI.UI_PARTY)).GetComponentInChildren<UIHeroListMng_Friend>();
		friends.OnSelectTab(1);
		UIHeroInfo_Helper helper = friends.GetComponentsInChildren<UIHeroInfo_Helper>().First();
		Assert.Equal("Friend", helper.LbUserName.text);
		int before = Sent;

		// Only a held press loads the friend's hero. After 20 frames nothing has been sent yet.
		helper.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
		Frames(20);
		Assert.Equal(before, Sent);   // under a second: still a tap
		// Waits up to 300 frames for hero 21 to be cached, which means the detail reply has
		// arrived.
		Frames(300, () => NetDataManager.FindCacheHeroInfo(21) != null);
		Frames(2);

		Popup_HeroInfo_Detail popup = Singleton_AssetUI<Popup_HeroInfo_Detail>.instance;
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(5, NetDataManager.FindCacheHeroInfo(21).level);   // Friend's leader hero as the reply has it
		Assert.Equal(ResourceManager.instance.GetResCreature(130001002).Name, Label(popup, "lbHeroName"));
	}
}
