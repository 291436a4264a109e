using System.Linq;
using PD.Common;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>The hero screen's growth actions (evolve, stat mastery) refused by their rules, on the default account; an evolution on the growth account.</summary>
public class HeroGrowthTests
{
	// The lobby with the default account's heroes (1-3, level 1), the hero screen on hero seq 2 (130001002, grade 3), growth tab.
	static UIHeroMngMain GrowthTab()
	{
		Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO);
		LobbyScene();
		return HeroScreen(2, 3);
	}

	// The growth account: hero seq 1 (130001001) at grade 1's level cap, hero seq 2 its material. The presentation
	// of the evolution stays up (the hero screen hidden) until its confirm button is tapped.
	[Fact]
	public void Evolve_ThePresentationsConfirmButtonReturnsToTheHeroScreen()
	{
		using (new Replies("growth"))
		{
			Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO);
			LobbyScene();
			MainLobbyController.mc.OpenMenu(eUI.UI_HERO);
			Frames(60);
			UIHeroMngMain main = (UIHeroMngMain)MainLobbyController.mc.GetUI(eUI.UI_HERO);
			main.HeroListBottom.uiHeroItems.First(i => i.gameObject.activeSelf && i.hInfo != null && i.hInfo.uid == 1).SendMessage("OnClick");
			main.HeroStateWindow.Tabs.TabSprites[3].SendMessage("OnClick");
			main.HeroStateWindow.GrowupInfo.transform.Find("GrowupTypes/BtEvolution").SendMessage("OnClick");
			Frames(2);
			main.HeroStateWindow.GrowupInfo.GetComponentsInChildren<UIHeroInfo>().First(i => i.hInfo != null && i.hInfo.uid == 2).SendMessage("OnClick");
			main.HeroGrowupSlots.ButtonFixedEvolution.SendMessage("OnClick");
			UIHeroGrowupProduction production = main.HeroGrowupProd;
			Frames(400, () => production.BtConfirm.gameObject.activeInHierarchy);
			Assert.False(main.HeroManage.activeSelf);

			production.BtConfirm.SendMessage("OnClick");
			Frames(30);

			Assert.False(production.gameObject.activeSelf);
			Assert.True(main.HeroManage.activeSelf);
			Assert.Equal(2, Singleton<AccountInfo>.instance.Heroes[1].grade);
			Assert.DoesNotContain(main.HeroListBottom.uiHeroItems, i => i.gameObject.activeSelf && i.hInfo != null && i.hInfo.uid == 2);
		}
	}

	[Fact]
	public void Evolve_RefusedBelowTheLevelCap_StatMastery_RefusedWithoutThreeAwakeningsAndTheTopLevel()
	{
		UIHeroMngMain main = GrowthTab();
		main.HeroStateWindow.GrowupInfo.OnClickEvolutionType();
		Frames(2);
		HeroInfo material = Singleton<AccountInfo>.instance.Heroes[1];   // grade 3, as hero 2
		int sent = Singleton<NetWorkObject>.instance.PacketNum;

		Assert.Equal(-1, main.HeroGrowupSlots.AddConsumeHero(material));
		Frames(5);

		Assert.True(main.HeroGrowupSlots.LbBlockConsume.gameObject.activeSelf);
		Assert.False(main.HeroGrowupSlots.ButtonFixedEvolution.isEnabled);
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);
		Assert.Equal(3, Singleton<AccountInfo>.instance.Heroes[2].grade);

		// Stat mastery: refused without three awakenings and the top level.
		main.HeroStateWindow.GrowupInfo.OnClickStatMasteryType();
		Frames(2);

		Assert.NotEqual(UIHeroMngState_Growup.EGrowType.StatMastery, main.HeroStateWindow.GrowupInfo.CurrentGrowType);
		Assert.Equal(Localization.Get(LocKeys.Msg_RequiredStatMasteryCondition), Singleton_AssetUI<Popup_TooltipCenter>.instance.LbText1.text);
	}
}
