using System;
using System.IO;
using System.Linq;
using PD.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GameHost;

/// <summary>From the title scene to the lobby, and the lobby's opening chain.</summary>
public class StartFlowTests
{
	static bool Shown<T>() where T : MonoBehaviour
	{
		T ui = UnityEngine.Object.FindObjectOfType<T>();
		return ui != null && ui.gameObject.activeInHierarchy;
	}

	/// <summary>Plays the title as a player taps it: on the first start the language picker (English checked; another language's row
	/// tapped) and its confirm, null where no picker is due; the physical server's row of that index (where the version reply
	/// lists several) and its confirm, the agreement's two toggles, "touch to start", the first server.</summary>
	static MainLobbyController EnterLobby(int physicalServer = -1, string language = "English")
	{
		PlayerPrefs.DeleteKey("AgreeTerms");
		MainLobbyController before = MainLobbyController.mc;
		SceneManager.LoadScene("Title");
		if (language != null)
		{
			Frames(900, Shown<Popup_SelectLanguage>);
			Assert.True(Shown<Popup_SelectLanguage>() && Popup_SelectLanguage.instance.Tables.transform.Find("English/toggle").GetComponent<UIToggle>().value);
			if (language != "English")
				Tap(Popup_SelectLanguage.instance.Tables, language + "/toggle", 1);
			Tap(Popup_SelectLanguage.instance, "BtConfirm", 1);
		}
		if (physicalServer >= 0)
		{
			Frames(900, Shown<Popup_SelectPhysicalServer>);
			Tap(Popup_SelectPhysicalServer.instance.Tables.transform.GetChild(physicalServer), "toggle", 1);
			Tap(Popup_SelectPhysicalServer.instance, "BtConfirm", 1);
			Confirm();
		}
		Frames(900, Shown<Popup_Agreement>);
		foreach (UIToggle toggle in Popup_Agreement.instance.Toggles)
			toggle.SendMessage("OnClick");
		TitleController title = UnityEngine.Object.FindObjectOfType<TitleController>();
		Frames(300, () => title.Step == TitleController.eStep.WaitTouch);
		EventDelegate.Execute(title.BtStart.onClick);
		Frames(900, Shown<UIServerItem>);
		UnityEngine.Object.FindObjectOfType<UIServerItem>().SendMessage("OnClick");
		Frames(900, () => MainLobbyController.mc != null && MainLobbyController.mc != before && MainLobbyController.mc.bCompleteRefresh);
		return MainLobbyController.mc;
	}

	[Fact]
	public void TitleToLobby_AsAGuest_TopInfoShowsTheAccountFromTheServer()
	{
		MainLobbyController mc = EnterLobby();

		Assert.NotNull(mc);
		Assert.Equal(eUI.UI_LOBBY, MainLobbyController.GetCurrentUI());
		Assert.Equal("Guest", mc.lobby.uiAccount.LbName.text);
		string[] goods = mc.TopInfo.PropertyInfos.Select(p => p.LbCost.text).ToArray();
		Assert.Contains("10,000", goods);	// gold
		Assert.Contains("100", goods);		// crystals
		Assert.Contains("10", goods);		// battle stones
	}

	/// <summary>An account whose treasure shop was never refreshed: the log-in reply's and the shop's refresh time come empty (as the
	/// daily heart's does); the account loads and the shop's list loads.</summary>
	[Fact]
	public void AnEmptyTreasureShopRefreshTime_TheLogInReplyAndTheShopsListStillLoad()
	{
		ErrorCode Read(PacketCode code, string from)
		{
			ErrorCode got = ErrorCode.Network_Fail;
			string reply = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "replies", code + ".json")).Trim().Replace(from, "\"init_time\": \"\"");
			Singleton<NetWorkObject>.instance.GetPacket(code, c => got = c);
			Singleton<NetWorkObject>.instance.RecvParser(NetWorkObject.EncodePacket("{\"result\":0,\"protocol\":" + (int)code + "," + reply.Substring(1)), false);
			return got;
		}

		Assert.Equal(ErrorCode.SUCCESS, Read(PacketCode.COMM_PROTOCOL_SELECT_WORLD, "\"init_time\": \"2000-01-01 00:00:00\""));
		Assert.Equal(ErrorCode.SUCCESS, Read(PacketCode.COMM_PROTOCOL_TREASURE_SHOP_LOAD, "\"init_time\": \"2030-01-01 00:00:00\""));
		Assert.Equal(2, Singleton<AccountInfo>.instance.TreasureShop.ProductList.Count(p => p.iSlotNum > 0));
	}

	/// <summary>With two physical servers in the version reply, the second is picked by its row and confirmed; the start goes on to the lobby.</summary>
	[Fact]
	public void TwoPhysicalServers_TheSecondPicked_TheStartGoesOnToTheLobby()
	{
		using (new Replies("servers"))
		{
			MainLobbyController mc = EnterLobby(1);

			Assert.Equal("Local2", Singleton<VersionChecker>.instance.SelectedServer);
			Assert.NotNull(mc);
			Assert.Equal(eUI.UI_LOBBY, MainLobbyController.GetCurrentUI());
		}
	}

	/// <summary>One of the account's loads at the world's entry refused: the loading still goes on to the lobby.</summary>
	[Fact]
	public void AccountLoadRefused_TheLoadingGoesOnToTheLobby()
	{
		using (new Replies("loadrefused"))
		{
			MainLobbyController mc = EnterLobby();

			Assert.NotNull(mc);
			Assert.Equal("MainLobby", SceneManager.GetActiveScene().name);
		}
	}

	/// <summary>The first start's language picker, Korean picked: the lobby shows the Korean column (the guild building's
	/// name); the next start shows no picker and keeps Korean.</summary>
	[Fact]
	public void FirstStart_KoreanPicked_TheLobbyShowsKorean_TheNextStartKeepsItWithoutAPicker()
	{
		string GuildName() => GameObject.Find("MainLobby/MapController2D/BulidingParent/Guild").GetComponent<LobbyMapObject>().GetNameObject().GetComponent<UILabel>().text;

		EnterLobby(language: "Korean");
		Assert.Equal("길드", GuildName());

		EnterLobby(language: null);
		Assert.Equal("길드", GuildName());
	}

	[Fact]
	public void LobbyNotice_FromTheLogInReply_TickedNotTodayAndClosedByItsButton_IsNotShownAgainThatDay()
	{
		using (new Replies("notice"))
		{
			EnterLobby();
			Frames(30, Shown<Popup_Notice>);
			Assert.True(Shown<Popup_Notice>());
			Assert.Equal("Maintenance tomorrow from 04:00 to 06:00.", Popup_Notice.instance.LbNoticeText.text);

			Tap(Popup_Notice.instance, "BtNotToday", 1);
			Tap(Popup_Notice.instance, "BtClose", 1);
			EnterLobby(language: null);
			Frames(30, Shown<Popup_Notice>);

			Assert.False(Shown<Popup_Notice>());
		}
	}

	/// <summary>Each menu opens its screen from the lobby (a party screen as the game opens it, for a map and mode) and goes back.</summary>
	[Fact]
	public void EveryMappedMenu_OpensItsScreenFromTheLobby_WithoutAnException()
	{
		eUI[] noScreen = { eUI.UI_FRIENDVIST };	// the first commit names no screen for a visit
		TextWriter console = Console.Out;
		foreach (eUI ui in Enum.GetValues<eUI>().Where(u => u > eUI.UI_LOBBY && !noScreen.Contains(u)))
		{
			Fresh();
			foreach (PacketCode code in new[] { PacketCode.COMM_PROTOCOL_SELECT_WORLD, PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO, PacketCode.COMM_PROTOCOL_LOAD_ITEM_INFO })
				Reply(code);
			MainLobbyController mc = LobbyScene();
			var log = new StringWriter();
			Console.SetOut(log);
			bool shown;
			MonoBehaviour screen;
			try
			{
				if (ui == eUI.UI_PARTY) mc.OpenBattlePartyMng(Singleton<ResourceManager>.instance.GetResMap(9001), eBattleMode.ARENA, ui);
				else if (ui == eUI.UI_ARENA_CUP_PARTY) mc.OpenBattlePartyMng(Singleton<ResourceManager>.instance.GetResMap(9002), eBattleMode.ARENACUP_DEFENSEPARTY, ui);
				else if (ui == eUI.UI_GUILDWAR_PARTY) mc.OpenBattlePartyMng(null, eBattleMode.GUILDWAR_DEFENSEPARTY, ui);
				else mc.OpenMenu(ui);
				Frames(5);
				Frames(300, () => !EngineHost.WaitingOnOutside);
				screen = mc.GetUI(ui);
				shown = screen != null && screen.gameObject.activeInHierarchy;
				mc.PopUIStack();
				Frames(5);
			}
			finally { Console.SetOut(console); }

			Assert.True(shown, ui + " shows no screen");
			Assert.False(screen.gameObject.activeInHierarchy, ui + " stays open");
			Assert.True(mc.lobby.gameObject.activeInHierarchy && MainLobbyController.GetCurrentUI() == eUI.UI_LOBBY, ui + " does not go back to the lobby");
			Assert.False(log.ToString().Contains("[Exception]"), ui + ":\n" + log);
		}
	}

	// Lobby map: a building tapped on the lobby scene opens its screen; the top bar's back button returns to the map
	[Fact]
	public void LobbyBuilding_TappedOpensItsScreen_TopBarBackReturnsToTheMap()
	{
		MainLobbyController mc = Lobby();

		GameObject.Find("MainLobby/MapController2D/BulidingParent/Laboratory").SendMessage("OnClick");
		Frames(30);

		Assert.Equal(eUI.UI_LABORATORY, MainLobbyController.GetCurrentUI());
		Assert.True(mc.GetUI(eUI.UI_LABORATORY).gameObject.activeInHierarchy);
		Assert.False(mc.MapController2D.gameObject.activeSelf);

		GameObject.Find("MainLobby/TopInfo/ReturnButton").SendMessage("OnClick");
		Frames(30);

		Assert.Equal(eUI.UI_LOBBY, MainLobbyController.GetCurrentUI());
		Assert.True(mc.MapController2D.gameObject.activeSelf);
	}
}
