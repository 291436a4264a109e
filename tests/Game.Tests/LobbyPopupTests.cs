/*
 * Drives the lobby's popups through their own click handlers and frame waits, then checks the
 * account values, labels and sent-packet counts that result. Each test enters through Lobby, which
 * loads the lobby scene and waits for its refresh. The shop tests add OpenShop, which seeds fixed
 * balances so that prices trace to exact numbers. Whether an action reached the server is read
 * from NetWorkObject.PacketNum before and after: an unchanged count means the client refused the
 * action itself.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using PD.Common;
using Xunit;
using static GameHost;

/// <summary>
/// The lobby's popups against the game server stand-in (GameHost): shop and purchase, the back key, mail box,
/// memorandum, chat, settings, the first-play tutorial.
/// </summary>
public class LobbyPopupTests
{
	static MainLobbyController Lobby()
	{
		Reply(PacketCode.COMM_PROTOCOL_SELECT_WORLD);
		MainLobbyController mc = LobbyScene();
		// Tests never act on a half-built lobby, because this waits until bCompleteRefresh is set,
		// with 300 as the frame bound given to Frames.
		Frames(300, () => mc.bCompleteRefresh);
		return mc;
	}

	#region Shop
	static Account OpenShop(EShopMainCategory category)
	{
		Lobby();
		Account acc = Singleton<AccountInfo>.instance.account;
		// Fixed balances make later results traceable: the first gold product costs 10 crystals
		// (100 to 90) and adds 1000 gold (10000 to 11000).
		acc.Gold = 10000; acc.Crystal_Total = 100;
		Popup_Shop.instance.OpenUI(ResItem.eType.None, category);
		Frames(200, () => Popup_Shop.instance.gameObject.activeSelf);
		// Selects the category through the tab handler, and the two frames let its product rows
		// appear before a test reads them by path.
		Popup_Shop.instance.OnSelectMainCategory((int)category);
		Frames(2);
		return acc;
	}

	/// <summary>Taps the first product of the shown category and its confirm popup's buy button.</summary>
	static void BuyFirstProduct()
	{
		// UIShop_ProductInfo0 is the first row of the shown category; sending OnClick runs the
		// row's tap handler, which opens the buy confirm popup used next.
		GameObject.Find("Popup_Shop(Clone)/Wr_Product/UIShop_ProductInfo0").SendMessage("OnClick");
		Frames(2);
		Popup_ShopBuyConfirm.instance.OnClickBuy();
		Frames(2);
	}

	static PopupMessagebox WaitMessage(string desc)
	{
		// Matching the text makes sure an earlier message box with other text does not end the
		// wait.
		Frames(200, () => PopupMessagebox.IsInstantiate() && PopupMessagebox.instance.gameObject.activeSelf && PopupMessagebox.instance.Desc == desc);
		return PopupMessagebox.instance;
	}

	[Fact]
	public void Shop_NotEnoughCrystalsSendsNoPurchase_InGameCurrencyPurchase_TakesTheServerReply_BoughtUpToItsLimitIsRefusedWithoutARequest()
	{
		Account acc = OpenShop(EShopMainCategory.Gold);
		Assert.Equal("Shop 2", Label("Popup_Shop(Clone)/Wr_Product/UIShop_ProductInfo0/Lb_Name"));
		// A limit of 1 means one successful purchase uses it up, which the third attempt below
		// relies on.
		Assert.Equal(1, Popup_Shop.instance.GetProductInfo(2).iMaxCount);   // the load reply's limit
		// Five crystals is below the 10-crystal price, so the purchase must stop in the client:
		// the packet count, gold and crystals all stay unchanged.
		acc.Crystal_Total = 5;
		int sent = Singleton<NetWorkObject>.instance.PacketNum;
		BuyFirstProduct();
		Frames(10);
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);
		Assert.Equal(10000, acc.Gold);
		Assert.Equal(5, acc.Crystal_Total);

		acc.Crystal_Total = 100;
		BuyFirstProduct();
		// The purchase is only applied when the server's reply arrives, so the test waits for gold
		// to change rather than a fixed number of frames.
		Frames(200, () => acc.Gold != 10000);

		Assert.Equal(11000, acc.Gold);
		Assert.Equal(90, acc.Crystal_Total);
		Assert.Equal(1, Popup_Shop.instance.GetProductInfo(2).iBuyCount);
		sent = Singleton<NetWorkObject>.instance.PacketNum;

		// Here iBuyCount (1) equals iMaxCount (1), so the client shows Shop_CantBuyMaxCount and
		// sends nothing, and gold stays at 11000.
		BuyFirstProduct();

		Assert.Equal(Localization.Get(LocKeys.Shop_CantBuyMaxCount), WaitMessage(Localization.Get(LocKeys.Shop_CantBuyMaxCount)).Desc);
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);
		Assert.Equal(11000, acc.Gold);
	}

	/// <summary>Put on the close sound: each play of it (each window closed) counts.</summary>
	sealed class CloseSound : MonoBehaviour { public static int Played; void Awake() { Played++; } }

	[Fact]
	public void BackKey_InTheLobby_ClosesTheTopPopupFirst_ThenLeavesAScreenWithAModel_ClosingTheModelViewOnce()
	{
		MainLobbyController mc = Lobby();
		((GameObject)Resources.Load(SoundKeys.sound_lobby_touch_close)).AddComponent<CloseSound>();
		// The summon screen brings up the model view with its NPC, which the second Escape must
		// close.
		mc.MapController2D.OnClickSummonUI();
		Frames(60, () => mc.GetUI(eUI.UI_HERO_SUMMON) != null && !WaitingIndicator.PlayIndicator);
		ModelViewController view = Singleton_AssetUI<ModelViewController>.instance;
		Assert.True(view.gameObject.activeSelf);   // the summon screen's NPC
		Popup_Shop.instance.OpenUI(ResItem.eType.None, EShopMainCategory.Key);
		Frames(200, () => Popup_Shop.instance.gameObject.activeSelf);

		// The first Escape closes only the topmost popup, the shop, and leaves the summon screen
		// as the current UI.
		Input.PressKey(KeyCode.Escape);
		Frames(2);
		Assert.False(Popup_Shop.instance.gameObject.activeSelf);
		Assert.Equal(eUI.UI_HERO_SUMMON, MainLobbyController.GetCurrentUI());
		// The count is taken after the shop has closed, so the +1 checked below belongs only to
		// leaving the summon screen.
		int closes = CloseSound.Played;

		Input.PressKey(KeyCode.Escape);
		Frames(30);
		Assert.Equal(eUI.UI_LOBBY, MainLobbyController.GetCurrentUI());
		// Leaving must hide both the model view and its camera.
		Assert.False(view.gameObject.activeSelf || view.modelCamera.gameObject.activeSelf);
		Assert.Equal(closes + 1, CloseSound.Played);   // the model view's close
	}

	[Fact]
	public void Laboratory_AnotherTab_SetsTheModelViewsBackgroundAgain_WithoutClosingTheView()
	{
		MainLobbyController mc = Lobby();
		((GameObject)Resources.Load(SoundKeys.sound_lobby_touch_close)).AddComponent<CloseSound>();
		mc.OpenMenu(eUI.UI_LABORATORY);
		Frames(30);
		// Opening the laboratory may itself play the close sound, so the count is taken
		// afterwards.
		int closes = CloseSound.Played;

		((UILaboratory)mc.GetUI(eUI.UI_LABORATORY)).uiMenuTabs.ForceClickTab(2);
		Frames(2);
		// An unchanged count shows that switching tabs only reset the background and did not close
		// and reopen the model view.
		Assert.Equal(closes, CloseSound.Played);
		Assert.True(Singleton_AssetUI<ModelViewController>.instance.gameObject.activeSelf);
	}

	[Fact]
	public void Shop_PaidReceipt_IsCheckedByTheServerAndCredited()
	{
		Account acc = OpenShop(EShopMainCategory.Package);
		// Switches store billing to its paid test path, so the purchase produces a receipt for the
		// server to check.
		StoreBilling.SetPaidForTest(true);
		BuyFirstProduct();
		// A guest account is warned before paying, and the purchase continues only after this
		// confirm.
		WaitMessage(Localization.Get(LocKeys.WarningGuestPurchase)).OnClick_Confirm();

		WaitMessage(Localization.Get(LocKeys.IAP_SuccessPurchase));
		Assert.Equal(Localization.Get(LocKeys.IAP_SuccessPurchase), PopupMessagebox.instance.Desc);
		// The credit (100 to 200 crystals) comes from the server's answer to the receipt check.
		Assert.Equal(200, acc.Crystal_Total);
	}
	#endregion

	#region Mail box, memorandum
	/// <summary>
	/// The row name, such as Mail0, is the item's child name under the mailbox Grid.
	/// </summary>
	static void TapReceive(string row) { Popup_MailBox.instance.transform.Find("Grid/" + row + "/BtReceive").SendMessage("OnClick"); }

	[Fact]
	public void MailBox_ListsTheRepliedMail_ClaimingTheGoldMailRaisesTheGoldAndRemovesIt()
	{
		Lobby().TopInfo.OnClickMail();
		Frames(200, () => Popup_MailBox.IsInstantiate() && Popup_MailBox.instance.LbCount.text.Length > 0);
		Assert.Equal("4", Label("Popup_MailBox(Clone)/LbCount"));
		string[] messages = Popup_MailBox.instance.GetComponentsInChildren<UIMailBoxItem>().Select(m => m.LbMessage.text).ToArray();
		Assert.Equal(new[] { "Welcome gift: 500 gold", "Login gift: 10 crystals", "Event gift: a lottery box", "Event gift: a select box" }, messages);
		int sent = Singleton<NetWorkObject>.instance.PacketNum;

		// Tap returns the error code of the COMM_PROTOCOL_RECV_MESSAGE reply that follows the
		// receive button.
		Assert.Equal(ErrorCode.SUCCESS, Tap(() => TapReceive("Mail0"), PacketCode.COMM_PROTOCOL_RECV_MESSAGE));

		// Claiming one mail sends exactly one request.
		Assert.Equal(sent + 1, Singleton<NetWorkObject>.instance.PacketNum);
		// The welcome gift's 500 gold is added to the account's 10000.
		Assert.Equal(10500, Singleton<AccountInfo>.instance.account.Gold);
		Assert.Equal("3", Label("Popup_MailBox(Clone)/LbCount"));
		// With the gold mail removed, the list shifts up, so row Mail0 now shows the login gift.
		Assert.Equal("Login gift: 10 crystals", Label("Popup_MailBox(Clone)/Grid/Mail0/LbMessage"));
		Assert.Equal(3, Singleton<AccountInfo>.instance.iMailMaxCount[0]);
		// The claimed reward is also announced in an image popup titled with its amount and item
		// name.
		Assert.Equal("500 " + Localization.Get("Item_Gold"), Label("Popup_MessageImage(Clone)/LbPopupTitle"));
	}

	[Fact]
	public void MailBox_SelectBoxMailClaimsTheChosenOption()
	{
		Lobby().TopInfo.OnClickMail();
		Frames(200, () => Popup_MailBox.IsInstantiate() && Popup_MailBox.instance.LbCount.text.Length > 0);
		// A select-box mail opens the option picker instead of sending a claim.
		TapReceive("Mail3");
		Popup_SelectOption select = Popup_SelectOption.instance;
		Assert.Equal("Item select box", select.LbTitle.text);
		SUIItemInfos.Slot[] options = select.WrapList.GetComponentsInChildren<SUIItemInfos.Slot>();
		// The two slots carry item indexes 1 and 2, in that order.
		Assert.Equal(new[] { 1, 2 }, options.Select(o => o.itemIndex));

		options[0].SendMessage("OnClick");
		// Picking a slot and then confirming the image popup sends the claim with the chosen
		// option.
		Assert.Equal(ErrorCode.SUCCESS, Tap(() => PopupMessagebox_Image.instance.OnClick_Confirm(), PacketCode.COMM_PROTOCOL_RECV_MESSAGE));

		Assert.Equal(11500, Singleton<AccountInfo>.instance.account.Gold);   // the reply for option 1: 1000 gold
		Assert.Equal("3", Label("Popup_MailBox(Clone)/LbCount"));
		Assert.DoesNotContain("Event gift: a select box", Popup_MailBox.instance.GetComponentsInChildren<UIMailBoxItem>().Select(m => m.LbMessage.text));
		// The picker closes once the claim succeeds.
		Assert.False(select.gameObject.activeSelf);
	}

	[Fact]
	public void Memorandum_OpensOnThePrologue()
	{
		Lobby().lobby.OnClick_Memorandum();
		Frames(2);

		Assert.Equal("Long ago the continent was at peace.", Label("Popup_Memorendum(Clone)/uiMemorandum/PrologueScroll/PrologueDesc"));
		Assert.Null(Shown<UINpcItem>());   // the NPC rows sit in the hidden NPC scroll
		Popup_Memorendum.instance.OnClickClose();
	}
	#endregion

	#region Chat
	[Fact]
	public void Chat_SentLineComesBackIntoTheWindow_LinesOfBlockedUsersAreNotShown()
	{
		// Chat needs the TCP link, so the test connects first and waits until a channel above 0 is
		// assigned.
		PickServer();
		NetWorkObject net = Singleton<NetWorkObject>.instance;
		net.Connect();
		WaitFor(() => net.TcpState == NetWorkObject.eTcpState.Enable && ChatManager.instance.GetChannel() > 0);
		Lobby().TopInfo.OnClickChat();
		Frames(2);
		UIChatWindow chat = UnityEngine.Object.FindObjectOfType<UIChatWindow>();
		Assert.Equal("1 " + Localization.Get(LocKeys.Channel), chat.LbChannel.text);

		// Typed into the window's input and submitted there (the input's submit is the window's send).
		chat.input_normal.value = "hello all";
		chat.input_normal.Submit();
		// The line appears only when it comes back from the server, so the test waits instead of
		// reading the label at once.
		WaitFor(() => chat.textChat.textLabel.text.Contains("hello all"));

		// The player's own line is prefixed with ColorTable.My and the guest nickname.
		Assert.Contains(UIChatWindow.ColorTable.My + "Guest : hello all", chat.textChat.textLabel.text);
		Assert.Equal(string.Empty, chat.input_normal.value);

		// User 77 is marked as banned before two chat packets, from users 77 and 78, are fed
		// straight into RecvParser.
		ChatManager.instance.BanUsers[77] = true;
		int before = ChatData.mParagraphs.size;
		foreach (long user in new long[] { 77, 78 })
			Singleton<NetWorkObject>.instance.RecvParser(NetWorkObject.EncodePacket("{\"result\":0,\"protocol\":" + (int)PacketCode.TCP_PROTOCOL_CHAT_NORMAL
				+ ",\"user_seq\":" + user + ",\"nickname\":\"User" + user + "\",\"lang_type\":1,\"text\":\"hi\"}"), true);
		Frames(2);

		// Only user 78's line is added; the banned user's line never reaches the paragraphs.
		Assert.Equal(before + 1, ChatData.mParagraphs.size);
		Assert.EndsWith("User78 : hi", chat.textChat.textLabel.text);
	}
	#endregion

	#region Settings
	[Fact]
	public void Settings_ChangesAreStoredOnClose_AndOnlyAChangedPushOptionGoesToTheServer()
	{
		MainLobbyController mc = Lobby();
		mc.TopInfo.OnClickOption();
		Frames(2);
		const string root = "Popup_ConfigurationNew(Clone)/";
		Assert.Equal("Music", Label(root + "Game/BGM/LB_Name"));
		GameObject.Find(root + "Game/BGM").SendMessage("OnClickDecrease");
		GameObject.Find(root + "Tabs/TabNotifications").SendMessage("OnClick");
		Frames(1);
		// The notifications tab is the second of the four tab objects and the only active one.
		Assert.Equal(new[] { false, true, false, false }, Popup_ConfigurationNew.instance.TabObjects.Select(t => t.activeSelf).ToArray());
		Assert.Equal("Boss alarm", Label(root + "Notifications/PushBoss/LB_Name"));
		GameObject.Find(root + "Notifications/PushBoss/Off").SendMessage("OnClick");
		// The count is taken before closing, because settings are sent to the server on close.
		int sent = Singleton<NetWorkObject>.instance.PacketNum;

		Popup_ConfigurationNew.instance.OnClickClose();
		// Turning the boss alarm off is stored as "0".
		Assert.Equal("0", PlayerPrefs.GetString("CT_Push_Boss"));
		Assert.Equal(0.2f, float.Parse(PlayerPrefs.GetString("CT_BGMVolume")), 3);
		// Only the changed push option is sent; the music volume is stored locally.
		Assert.Equal(sent + 1, Singleton<NetWorkObject>.instance.PacketNum);

		// Opened and closed again unchanged: nothing more is sent.
		mc.TopInfo.OnClickOption();
		Frames(2);
		Popup_ConfigurationNew.instance.OnClickClose();
		Assert.Equal(sent + 1, Singleton<NetWorkObject>.instance.PacketNum);
	}
	#endregion

	#region Tutorial
	[Fact]
	public void NewAccount_PlaysTheTutorialBattle_NamesItself_AndReachesTheLobby()
	{
		using (new Replies("new"))   // a new account
		{
			// The title as a player taps it: the language picker's confirm (English), the agreement, touch to start, the first world (no character there yet).
			SceneManager.LoadScene("Title");
			// The title scene takes many frames to load, hence the 900-frame bound.
			Frames(900, () => UnityEngine.Object.FindObjectOfType<Popup_SelectLanguage>() != null);
			Tap(Popup_SelectLanguage.instance, "BtConfirm", 1);
			Frames(900, () => Popup_Agreement.IsInstantiate() && Popup_Agreement.instance.gameObject.activeSelf);
			// Every agreement toggle is tapped so that the start step can be reached.
			foreach (UIToggle toggle in Popup_Agreement.instance.Toggles) toggle.SendMessage("OnClick");
			TitleController title = UnityEngine.Object.FindObjectOfType<TitleController>();
			Frames(300, () => title.Step == TitleController.eStep.WaitTouch);
			// EventDelegate.Execute runs the start button's onClick list as a touch would.
			EventDelegate.Execute(title.BtStart.onClick);
			Frames(300, () => UnityEngine.Object.FindObjectOfType<UIServerItem>() != null);
			UnityEngine.Object.FindObjectOfType<UIServerItem>().SendMessage("OnClick");

			// The first world has no character, so the tutorial battle starts and shows the NPC's
			// first line.
			Frames(900, () => GameController.gc is GameController_Tutorial && Popup_NPCmessage.IsInstantiate() && Popup_NPCmessage.instance.gameObject.activeInHierarchy);
			Assert.Equal(eBattleMode.TUTORIAL, SceneController.Mode);
			Assert.Equal("Follow me.", Popup_NPCmessage.instance.LbNpcMsg.text);
			Popup_NPCmessage.instance.BtNext.SendMessage("OnClick");
			Frames(5);
			// Two Next taps bring up the nickname popup.
			Popup_NPCmessage.instance.BtNext.SendMessage("OnClick");
			Frames(5);

			UIInput input = Popup_TutorialNickname.instance.GetComponentInChildren<UIInput>(true);
			input.value = "Abc";
			Popup_TutorialNickname.instance.OnClick_Confirm();
			// "Abc" has 3 letters, fewer than the 4 to 14 the message asks for, so the name is
			// refused and the NPC message explains why.
			Assert.Equal("That name cannot be used. Try another (4 to 14 letters).", Popup_NPCmessage.instance.LbNpcMsg.text);
			input.value = "Commander";
			Popup_TutorialNickname.instance.OnClick_Confirm();
			// Waits until the lobby has loaded, its refresh is complete and the tutorial flag is
			// cleared.
			Frames(900, () => SceneManager.GetActiveScene().name == "MainLobby" && MainLobbyController.mc != null && MainLobbyController.mc.bCompleteRefresh && !TutorialManager.isTutorial);
		}
		// The forced tutorial's bit is set only by the server's answer to COMPLETE_TUTORIAL.
		Assert.True(TutorialManager.CheckTutorialClear(TutorialManager.eTutorial.ForceTutorial));
		Assert.False(TutorialManager.isTutorial);
		Assert.Equal(eUI.UI_LOBBY, MainLobbyController.GetCurrentUI());
	}
	#endregion
}
