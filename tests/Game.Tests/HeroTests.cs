using System.Linq;
using PD.Common;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>The hero screens (heroes, equipment, summon, combine) opened from the lobby against the server stand-in.</summary>
public class HeroTests
{
	// The account as the world entry leaves it (heroes 1-3, equipment 101-103, story cleared to 1003), then the lobby scene.
	static void Lobby()
	{
		AccountInfo account = Singleton<AccountInfo>.instance;
		account.stage.SetStoryContinentNum(14);
		account.stage.SetEasyStage(1003);
		Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO);
		Request(PacketCode.COMM_PROTOCOL_LOAD_ITEM_INFO);
		LobbyScene();
	}

	static T Open<T>(eUI ui) where T : MonoBehaviour
	{
		MainLobbyController.mc.OpenMenu(ui);
		Frames(30);
		return (T)MainLobbyController.mc.GetUI(ui);
	}

	[Fact]
	public void HeroScreen_ListsTheAccountsHeroesAndShowsThePickedOne()
	{
		Lobby();
		UIHeroMngMain main = Open<UIHeroMngMain>(eUI.UI_HERO);

		UIHeroInfo[] shown = main.HeroListBottom.uiHeroItems.Where(i => i.gameObject.activeSelf && i.hInfo != null).ToArray();
		Assert.Equal(3, shown.Length);
		HeroInfo picked = shown.First(i => i.hInfo.heroIndex == 130001002).hInfo;
		shown.First(i => i.hInfo == picked).SendMessage("OnClick");
		Assert.Same(picked, main.SelectedHeroInfo);
		Assert.Equal(ResourceManager.instance.GetResCreature(130001002).Name, main.LbHeroName.text);
	}

	// The category dropdown's Race: the list shows the race headers only, a tapped header opens its heroes, and the
	// hero screen made anew starts on Race again.
	[Fact]
	public void HeroList_RaceGroupsTheHeroesUnderHeadersThatOpen_AndIsRemembered()
	{
		Lobby();
		UIHeroListMng_Base list = Open<UIHeroMngMain>(eUI.UI_HERO).HeroListBottom;
		Tap(list, "Slider/MainButton");
		Tap(list, "Slider/Buttons4");

		UIHeroListCategory[] headers = list.GetComponentsInChildren<UIHeroListCategory>().Where(h => h.gameObject.activeSelf).ToArray();
		Assert.Equal(new[] { "Alliance", "Nature", "Emperor", "Angel", "Devil", "None" }, headers.Select(h => h.LbName.text));
		Assert.DoesNotContain(list.uiHeroItems, i => i.gameObject.activeSelf);
		headers[0].SendMessage("OnClick");
		Frames(5);
		HeroInfo[] shown = list.uiHeroItems.Where(i => i.gameObject.activeSelf).Select(i => i.hInfo).ToArray();
		Assert.Equal(2, shown.Length);
		Assert.All(shown, h => Assert.Equal(ResCreature.eRace.Alliance, ResourceManager.instance.GetResCreature(h.heroIndex).Race));

		LobbyScene();
		list = Open<UIHeroMngMain>(eUI.UI_HERO).HeroListBottom;
		Assert.Equal("Race", list.transform.Find("Slider/MainButton/LbMainButton").GetComponent<UILabel>().text);
		Assert.Equal(6, list.GetComponentsInChildren<UIHeroListCategory>().Count(h => h.gameObject.activeSelf));
	}

	[Fact]
	public void HeroLock_RefusedForAHeroInTheArenaDefenceParty()
	{
		Lobby();
		Request(PacketCode.COMM_PROTOCOL_DEFENCE_PARTY_LOAD);   // heroes 1-3 defend in the arena
		UIHeroMngMain main = Open<UIHeroMngMain>(eUI.UI_HERO);
		Assert.True(Singleton<AccountInfo>.instance.Arena.IsHeroInDefParty(main.SelectedHeroInfo.uid));
		int sent = Singleton<NetWorkObject>.instance.PacketNum;

		main.OnClickHeroLock();

		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);
		Assert.False(main.SelectedHeroInfo.IsHoldHero);
	}

	// The hero screen on hero seq 2 (130001002) with the given tab open.
	static UIHeroMngMain HeroTab(int tab)
	{
		Lobby();
		return HeroScreen(2, tab);
	}

	// Level up with hero seq 1 as the material: the growth tab's enchant list, the material row, start; refused while gold is short.
	[Fact]
	public void LevelUp_RefusedWhenGoldIsShort_ElseSpendsGoldAndUsesUpTheMaterial()
	{
		UIHeroMngMain main = HeroTab(3);
		Singleton<AccountInfo>.instance.account.Gold = 100;   // the material costs 300
		main.HeroStateWindow.GrowupInfo.OnClickEnchantType();
		Frames(2);
		main.HeroStateWindow.GrowupInfo.GetComponentsInChildren<UIHeroInfo>().First(i => i.hInfo != null && i.hInfo.uid == 1).SendMessage("OnClick");
		int sent = Singleton<NetWorkObject>.instance.PacketNum;
		main.HeroGrowupSlots.OnClickStart();
		Frames(5);
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);
		Assert.Equal(1, Singleton<AccountInfo>.instance.Heroes[2].level);

		Singleton<AccountInfo>.instance.account.Gold = 10000;
		main.HeroGrowupSlots.OnClickStart();
		Frames(150, () => Singleton<AccountInfo>.instance.Heroes[2].level == 2);
		Frames(90);   // the enchant effects end (buttons enabled again)

		AccountInfo account = Singleton<AccountInfo>.instance;
		Assert.Equal(PacketCode.COMM_PROTOCOL_HEROENCHANT, Singleton<NetWorkObject>.instance.LastSendPacket.packet_code);
		Assert.Equal(2, account.Heroes[2].level);
		Assert.Equal(9700, account.account.Gold);
		Assert.False(account.Heroes.ContainsKey(1));
	}

	[Fact]
	public void SkillUp_SpendsTheSkillPointOnTheUltimate()
	{
		UIHeroMngMain main = HeroTab(1);
		HeroInfo hero = Singleton<AccountInfo>.instance.Heroes[2];
		int ultimate = ResourceManager.instance.GetResCreature(hero.heroIndex).UltimateSkill;
		Assert.Equal(0, hero.GetSkillLevel(ultimate));

		main.HeroStateWindow.SkillInfo.GetComponentsInChildren<UIHeroSkillUpItem>().First(i => i.LbSkillType.text == Localization.Get(LocKeys.LOC_SkillTypeUltimate)).SendMessage("OnClick");
		Popup_HeroSkillUp.instance.OnClickSkillUp();
		Frames(120, () => hero.skillPoint == 0);
		Frames(75);   // the skill up effect ends (buttons enabled again)

		Assert.Equal(0, hero.skillPoint);
		Assert.Equal(1, hero.GetSkillLevel(ultimate));
	}

	// The summon building, as the lobby map's tap opens it: the spell books load, then the screen.
	static UISummon OpenSummon()
	{
		Lobby();
		UnityEngine.Object.FindObjectOfType<LobbyMapController2D>().OnClickSummonUI();
		Frames(60, () => MainLobbyController.mc.GetUI(eUI.UI_HERO_SUMMON) != null);
		Frames(30);
		Singleton<AccountInfo>.instance.account.MaxHeroNum = 50;   // as the log-in gives it
		return (UISummon)MainLobbyController.mc.GetUI(eUI.UI_HERO_SUMMON);
	}

	// The summon screen's confirm popup answered yes, then the 7 second effect.
	static void ConfirmAndWatchSummon(UISummon summon)
	{
		Singleton_AssetUI<PopupMessagebox>.instance.OnClick_Confirm();
		Frames(300, () => summon.EffectSummon.BtReturnSummon.activeInHierarchy);
	}

	[Fact]
	public void SummonScreen_LoadsTheSoulStones_BookSummonSpendsTheBookAndShowsTheNewHero()
	{
		UISummon summon = OpenSummon();
		AccountInfo account = Singleton<AccountInfo>.instance;
		Assert.Equal(30, account.DicSoulStoneCounts.Values.Sum());
		account.account.Gold = 10000;   // the book costs 300
		Assert.Equal(3, account.GetSpellBookCount((int)ResItem.eItemCategory.SpellsBook));

		summon.OnClickSummonOnce();
		ConfirmAndWatchSummon(summon);

		Assert.Equal(PacketCode.COMM_PROTOCOL_SPELLSBOOK_USE, Singleton<NetWorkObject>.instance.LastSendPacket.packet_code);
		Assert.Equal(2, account.GetSpellBookCount((int)ResItem.eItemCategory.SpellsBook));
		Assert.Equal(9700, account.account.Gold);
		Assert.Equal(140001003, account.Heroes[6].heroIndex);
		Assert.Equal(ResourceManager.instance.GetResCreature(140001003).Name, summon.EffectSummon.LbHeroName.text);
	}

	[Fact]
	public void SummonEffect_TakesNoBackKey_ThenItsResultShowsAndTheButtonsAnswer()
	{
		UISummon summon = OpenSummon();
		Singleton<AccountInfo>.instance.account.Gold = 10000;
		summon.OnClickSummonOnce();
		Singleton_AssetUI<PopupMessagebox>.instance.OnClick_Confirm();
		Frames(300, () => UIButton.DisableAll);   // the effect runs
		Frames(20);
		Input.PressKey(KeyCode.Escape);
		Frames(30);
		Assert.True(summon.EffectSummon.gameObject.activeInHierarchy);   // the effect is not left

		Frames(300, () => summon.EffectSummon.BtReturnSummon.activeInHierarchy);
		Assert.Equal(ResourceManager.instance.GetResCreature(140001003).Name, summon.EffectSummon.LbHeroName.text);
		Tap(summon.EffectSummon, "BtReturnSummon", 60);
		Click("MainLobby/TopInfo/ReturnButton");
		Frames(30);
		Assert.Equal(eUI.UI_LOBBY, MainLobbyController.GetCurrentUI());
	}

	[Fact]
	public void BookSummon_RefusedWithoutABook()
	{
		UISummon summon = OpenSummon();
		Singleton<AccountInfo>.instance.account.Gold = 10000;
		Singleton<AccountInfo>.instance.SetSpellbookCount((int)ResItem.eItemCategory.SpellsBook, 0);
		summon.SelectedBook.HasCount = 0;
		int sent = Singleton<NetWorkObject>.instance.PacketNum;

		summon.OnClickSummonOnce();
		Singleton_AssetUI<PopupMessagebox>.instance.OnClick_Confirm();
		Frames(5);

		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);
		Assert.False(Singleton<AccountInfo>.instance.Heroes.ContainsKey(6));
	}

	[Fact]
	public void CombineRun_RefusedWhenAMaterialIsMissing()
	{
		Lobby();
		Singleton<AccountInfo>.instance.Heroes.Remove(1);   // hero 130001001, the first material
		UIHeroCombine combine = Open<UIHeroCombine>(eUI.UI_HERO_COMBINE);
		Assert.Equal(ResourceManager.instance.GetResCreature(140001003).Name, combine.LbTargetHeroName.text);
		Assert.Equal(Localization.Get(LocKeys.HeroCombine_NoExistHero), combine.uiMaterialHeroInfoList[0].LbState.text);
		int sent = Singleton<NetWorkObject>.instance.PacketNum;

		combine.OnClickCombineHeroRun();
		Frames(5);

		Assert.False(combine.BtHeroCombineRun.gameObject.activeSelf);
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);
	}

	// Each of the recipe's two slots has one owned hero that qualifies: the slot takes it and the combine is offered.
	[Fact]
	public void CombineScreen_ASlotWithOneQualifyingHeroTakesIt()
	{
		Lobby();
		UIHeroCombine combine = Open<UIHeroCombine>(eUI.UI_HERO_COMBINE);

		Assert.Equal(Localization.Get(LocKeys.HeroCobmine_UsableExistHero), combine.uiMaterialHeroInfoList[0].LbState.text);
		Assert.True(combine.BtHeroCombineRun.gameObject.activeSelf);
	}

	// The first slot's only hero falls short: its button opens the picker to browse, without the complete button. Closed, and the
	// second slot's button tapped in the same frame (as the command files tap): the picker offers the complete for its usable hero.
	[Fact]
	public void CombinePicker_OpenedToPickAfterABrowse_ChecksThePickedHero()
	{
		Lobby();
		Singleton<AccountInfo>.instance.Heroes[1].grade = 2;   // the first slot asks for grade 3
		UIHeroCombine combine = Open<UIHeroCombine>(eUI.UI_HERO_COMBINE);
		combine.uiMaterialHeroInfoList[0].BtModify.SendMessage("OnClick");
		Assert.False(Popup_UniqueHeroSelect.instance.BtSelectComplete.gameObject.activeSelf);
		Popup_UniqueHeroSelect.instance.OnClick_Close();

		combine.uiMaterialHeroInfoList[1].BtModify.SendMessage("OnClick");

		Assert.True(Popup_UniqueHeroSelect.instance.BtSelectComplete.isEnabled);
		Assert.Equal(Localization.Get(LocKeys.HeroCombine_SelectHero), Popup_UniqueHeroSelect.instance.LbSelectComplete.text);
	}

	[Fact]
	public void EquipmentSell_NotOfferedForALockedPiece()
	{
		UIHeroMngMain main = HeroTab(2);
		EquipmentInfo earring = Singleton<AccountInfo>.instance.Items[101];
		earring.isHold = true;

		main.HeroStateWindow.EquipInfo.GetComponentInChildren<UIEquipSet>().OnClick();
		main.HeroStateWindow.EquipInfo.GetComponentsInChildren<UIEquipments>().First(e => e.eInfo == earring).SendMessage("OnClick");

		Popup_EquipmentsInfo popup = Singleton_AssetUI<Popup_EquipmentsInfo>.instance;
		Assert.Same(earring, popup.SelectedItem);
		Assert.True(popup.BtEquip.isEnabled);
		Assert.False(popup.BtSell.isEnabled);
	}

	// The hero tab's earring tapped and its enchant popup opened, with gold enough.
	static Popup_EquipmentsEnchant EnchantEarring(out EquipmentInfo earring)
	{
		UIHeroMngMain main = HeroTab(2);
		EquipmentInfo piece = Singleton<AccountInfo>.instance.Items[101];
		earring = piece;
		Singleton<AccountInfo>.instance.account.Gold = 100000;
		main.HeroStateWindow.EquipInfo.GetComponentInChildren<UIEquipSet>().OnClick();
		main.HeroStateWindow.EquipInfo.GetComponentsInChildren<UIEquipments>().First(e => e.eInfo == piece).SendMessage("OnClick");
		Singleton_AssetUI<Popup_EquipmentsInfo>.instance.OnClickEnchant();
		return Popup_EquipmentsEnchant.instance;
	}

	// The earring (no bonus option yet) enchanted +1 to +2: the reply opens its first bonus option, ATK +5.
	[Fact]
	public void Enchant_ThatOpensABonusOption_ShowsItAndTheConfirmComesBack()
	{
		EquipmentInfo earring;
		Popup_EquipmentsEnchant popup = EnchantEarring(out earring);
		Assert.Equal(eITEMOPTION.NONE, earring.GetBonusOption(0).option);

		Assert.Equal(ErrorCode.SUCCESS, Tap(popup.OnClickCofirm, PacketCode.COMM_PROTOCOL_HERO_ITEM_ENCHANT));
		Frames(300, () => popup.BtConfirm.activeSelf);

		Assert.True(popup.BtConfirm.activeSelf);   // the enchant came to its end
		Assert.Equal(2, earring.enchant);
		Transform options = popup.transform.Find("EnchantMng/NewBonusOption");
		Assert.False(options.Find("SpPoint1").gameObject.activeSelf);
		Assert.Equal(Localization.Get("ATK") + " +5", options.Find("LbBonusOption1").GetComponent<UILabel>().text);
	}

	// The server refuses the enchant: the screen takes taps again, its confirm back.
	[Fact]
	public void Enchant_RefusedByTheServer_TheConfirmComesBackAndTheBlockerCloses()
	{
		EquipmentInfo earring;
		Popup_EquipmentsEnchant popup = EnchantEarring(out earring);

		popup.OnClickCofirm();
		Assert.False(popup.BtConfirm.activeSelf);
		Reply(PacketCode.COMM_PROTOCOL_HERO_ITEM_ENCHANT, (int)ErrorCode.ERROR_ALREADY_MAX_COUNT);
		Frames(30);

		Assert.True(popup.BtConfirm.activeSelf);
		Assert.False(popup.transform.Find("Blocker").gameObject.activeSelf);
	}

	[Fact]
	public void SpellGrant_RefusedWithoutTheSpellStone_TheSpellBoxListsTheOwnedDEFStonesUntilTheFilterTurnsDEFOff()
	{
		UIHeroMngMain main = HeroTab(2);
		Request(PacketCode.COMM_PROTOCOL_LOADSPELL);   // DEF D x2, DEF C x1
		EquipmentInfo earring = Singleton<AccountInfo>.instance.Items[101];   // main option DEF
		Singleton<AccountInfo>.instance.account.Gold = 100000;
		main.HeroStateWindow.EquipInfo.GetComponentInChildren<UIEquipSet>().OnClick();
		main.HeroStateWindow.EquipInfo.GetComponentsInChildren<UIEquipments>().First(e => e.eInfo == earring).SendMessage("OnClick");
		Singleton_AssetUI<Popup_EquipmentsInfo>.instance.OnClickEnchant();
		Popup_EquipmentsEnchant.instance.OnClickSpellUI();

		UISpellItem[] spells = Popup_EquipmentsEnchant.instance.GetComponentsInChildren<UISpellItem>();
		Assert.Equal(6, spells.Count(s => s.resSpell.Option == eITEMOPTION.DEF));
		spells.First(s => s.resSpell.Grade == ResSpellOption.eSpellGrade.SS).OnClick();   // no SS stone owned
		int sent = Singleton<NetWorkObject>.instance.PacketNum;

		Popup_EquipmentsEnchant.instance.OnClickCofirm();
		Singleton_AssetUI<PopupMessagebox>.instance.OnClick_Confirm();
		Frames(5);

		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);
		Assert.Null(earring.Spell);

		// The spell box lists the owned DEF stones until the filter turns DEF off; the filter's options begin after ATK.
		Popup_EquipmentsEnchant.instance.GetComponentInChildren<UIEquipments_Spell>().OnClickSpellBox();
		Assert.Null(GameObject.Find("Popup_SpellBox(Clone)/SpellFilter"));   // it opens on its list, the filter hidden
		GameObject.Find("Popup_SpellBox(Clone)/Body/ToggleHasSpell").SendMessage("OnClick");   // owned stones only
		System.Func<eITEMOPTION[]> listed = () => Popup_SpellBox.instance.GetComponentsInChildren<UISpellItem>().Where(i => i.gameObject.activeInHierarchy).Select(i => i.resSpell.Option).ToArray();
		Assert.Equal(new[] { eITEMOPTION.DEF, eITEMOPTION.DEF }, listed());

		Tap(Popup_SpellBox.instance, "BtFilter", 1);
		UISpellFilter filter = UnityEngine.Object.FindObjectOfType<UISpellFilter>();
		SimpleCheckToggle[] toggles = filter.GetComponentsInChildren<SimpleCheckToggle>();
		Assert.DoesNotContain(toggles, t => t.GetComponentInChildren<UILabel>().text == Localization.Get("ATK") + "+");
		toggles.First(t => t.GetComponentInChildren<UILabel>().text == Localization.Get("DEF") + "+").SendMessage("OnClick");
		Tap(filter, "BtConfirm", 1);

		Assert.Empty(listed());
	}

	// Picks the owned hero into each of the first recipe's two slots and confirms the combine (10000 gold before).
	static void RunCombine(UIHeroCombine combine)
	{
		AccountInfo account = Singleton<AccountInfo>.instance;
		account.account.Gold = 10000;
		account.account.MaxHeroNum = 50;   // as the log-in gives it

		foreach (UIHeroCombineItem slot in combine.uiMaterialHeroInfoList.Take(2))
		{
			slot.BtModify.SendMessage("OnClick");   // the slot's button opens the picker on the owned hero
			Assert.True(Popup_UniqueHeroSelect.instance.BtSelectComplete.isEnabled);
			Popup_UniqueHeroSelect.instance.OnClickSelectComplete();
		}
		combine.OnClickCombineHeroRun();
		Singleton_AssetUI<PopupMessagebox>.instance.OnClick_Confirm();
	}

	[Fact]
	public void CombineRun_PickedMaterialsAreUsedUpForTheNewHero()
	{
		Lobby();
		UIHeroCombine combine = Open<UIHeroCombine>(eUI.UI_HERO_COMBINE);
		AccountInfo account = Singleton<AccountInfo>.instance;
		RunCombine(combine);
		Frames(300, () => account.Heroes.ContainsKey(7));

		Assert.Equal(PacketCode.COMM_PROTOCOL_HERO_COMBINE, Singleton<NetWorkObject>.instance.LastSendPacket.packet_code);
		Assert.False(account.Heroes.ContainsKey(1) || account.Heroes.ContainsKey(2));
		Assert.Equal(140001003, account.Heroes[7].heroIndex);
		Assert.Equal(9000, account.account.Gold);

		// The reveal covers the screen's own controls until its confirm.
		Frames(300, () => combine.FX_HeroCombine.BtConfirm.gameObject.activeInHierarchy);
		Assert.False(combine.GridMaterialHeroList.gameObject.activeInHierarchy);
		combine.FX_HeroCombine.OnClickConfirm();
		Frames(30);
		Assert.True(combine.GridMaterialHeroList.gameObject.activeInHierarchy);
	}

	[Fact]
	public void CombineScreen_BackKeyLeavesItInOnePress_BeforeAndAfterACombine_ButDoesNothingDuringTheReveal()
	{
		Lobby();
		Open<UIHeroCombine>(eUI.UI_HERO_COMBINE);
		Input.PressKey(KeyCode.Escape);
		Frames(30);
		Assert.Equal(eUI.UI_LOBBY, MainLobbyController.GetCurrentUI());

		UIHeroCombine combine = Open<UIHeroCombine>(eUI.UI_HERO_COMBINE);
		RunCombine(combine);
		Frames(300, () => combine.FX_HeroCombine.BtConfirm.gameObject.activeInHierarchy);
		Input.PressKey(KeyCode.Escape);
		Frames(30);
		Assert.Equal(eUI.UI_HERO_COMBINE, MainLobbyController.GetCurrentUI());
		Assert.True(combine.FX_HeroCombine.BtConfirm.gameObject.activeInHierarchy);

		combine.FX_HeroCombine.BtConfirm.SendMessage("OnClick");
		Frames(30);
		Input.PressKey(KeyCode.Escape);
		Frames(30);
		Assert.Equal(eUI.UI_LOBBY, MainLobbyController.GetCurrentUI());
	}
}
