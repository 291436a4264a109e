using System;
using System.IO;
using System.Linq;
using PD.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GameHost;

/// <summary>
/// Lobby popups opened from their callers against the game server stand-in: attendance, account enchant,
/// the lottery draw (shop and mail), chat options, Kakao group chats and wiki comments typed on the keyboard.
/// </summary>
public class LobbyScreensTests
{
	/// <summary>A reply of the default replies folder with its text changed by edit, fed through NetWorkObject.</summary>
	static void ReplyEdited(PacketCode code, Func<string, string> edit)
	{
		string f = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "replies", code + ".json")).Trim().TrimStart('{').TrimEnd('}');
		Singleton<NetWorkObject>.instance.GetPacket(code, null);
		Singleton<NetWorkObject>.instance.RecvParser(NetWorkObject.EncodePacket("{\"result\":0,\"protocol\":" + (int)code + "," + edit(f) + "}"), false);
	}

	static MainLobbyController Lobby(Func<string, string> editAccount = null)
	{
		ReplyEdited(PacketCode.COMM_PROTOCOL_SELECT_WORLD, editAccount ?? (s => s));
		foreach (PacketCode code in new[] { PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO, PacketCode.COMM_PROTOCOL_LOAD_ITEM_INFO, PacketCode.COMM_PROTOCOL_LOAD_STORYMODE_STAGE })
			Reply(code);
		MainLobbyController mc = LobbyScene();
		Frames(300, () => mc.bCompleteRefresh);
		return mc;
	}

	static T Find<T>(Component root, string path) where T : Component { Transform t = root.transform.Find(path); return t == null ? null : t.GetComponent<T>(); }

	// Attendance: entering the lobby on a day whose check recorded attendance opens the calendar
	[Fact]
	public void Attendance_RecordedTodayOpensTheCalendarOnLobbyEntry()
	{
		ReplyEdited(PacketCode.COMM_PROTOCOL_SELECT_WORLD, s => s);
		ReplyEdited(PacketCode.COMM_PROTOCOL_DAY_CHECK, s => s.Replace("\"is_success\": 0", "\"is_success\": 1").Replace("\"attendance_count\": 0", "\"attendance_count\": 3")
			.Replace("{now}", AccountInfo.ServerTime.ToString("yyyy-MM-dd HH:mm:ss")));
		MainLobbyController.StackOpenUI.Clear();
		SceneManager.LoadScene("MainLobby");
		Frames(300, () => Popup_Attendance.IsInstantiate() && Popup_Attendance.instance.gameObject.activeSelf);

		UIAttendanceSlot[] days = Popup_Attendance.instance.Grid.GetComponentsInChildren<UIAttendanceSlot>();
		Assert.Equal(7, days.Length);
		Assert.Equal(new[] { true, true, false, false }, days.Take(4).Select(d => d.SpStamp.gameObject.activeSelf));
		Assert.True(days[2].SpNowDaySelected.gameObject.activeSelf);
		Assert.Equal("Item crystal", days[0].LbRewardCount.text);

		// Shown once: closing clears the flag, so the manual button's chain does not show it again on its own.
		Popup_Attendance.instance.OnClickClose();
		Assert.False(Singleton<AccountInfo>.instance.attendance.isAttended);
	}

	// Account: the account panel's enchant button
	[Fact]
	public void AccountEnchant_ShowsTheScorePointsAndWhatTheLearntEnchantsAdd()
	{
		MainLobbyController lobby = Lobby(s => s.Replace("\"as_point\": 0", "\"as_point\": 500")
			.Replace("\"AwakenStoneInfo\": []", "\"reinforce\": [{ \"reinforce_index\": 1, \"reinforce_level\": 2 }], \"AwakenStoneInfo\": []"));
		UIAccount account = UnityEngine.Object.FindObjectOfType<UIAccount>();
		Assert.True(account.SpRedDot.gameObject.activeSelf);   // 500 points cover the next level's 300

		account.OnClickAccountEnchant();

		Popup_AccountEnchant popup = Popup_AccountEnchant.instance;
		Assert.Equal("500", popup.LbScorePoint.text);
		Assert.Equal("300", popup.LbNextPrice.text);
		Assert.Equal(Localization.Get(ResGlobalBuff.eClass.Heroexp_up.ToString()) + " +20", popup.LbEffects.text);
	}

	// Shop: a lottery box product opens the draw; drawing buys it and the draw stops on the item the reply names
	[Fact]
	public void Shop_LotteryBoxDrawBuysTheBoxAndShowsTheWonItem()
	{
		Lobby();
		Account acc = Singleton<AccountInfo>.instance.account;
		Popup_Shop.instance.OpenUI(ResItem.eType.None, EShopMainCategory.Utility);
		Frames(200, () => Popup_Shop.instance.gameObject.activeSelf && Popup_Shop.instance.ListProduct[(int)EShopMainCategory.Utility].Count > 0);
		Popup_Shop.instance.OnSelectMainCategory((int)EShopMainCategory.Utility);
		GameObject.Find("Popup_Shop(Clone)/Wr_Product/UIShop_ProductInfo0").SendMessage("OnClick");
		int sent = Singleton<NetWorkObject>.instance.PacketNum;
		Popup_ShopBuyConfirm.instance.OnClickBuy();

		// The draw shows the box's candidates (gold, crystals); nothing is bought before the draw.
		Popup_DestinyRandomBox box = Popup_DestinyRandomBox.instance;
		Assert.True(box.gameObject.activeSelf);
		Assert.Equal("Item lottery", box.LbTitle.text);
		Assert.Equal(new[] { "Icon_Gold", "Icon_Crystal" }, box.Grid.GetComponentsInChildren<UIEquipments>().Select(e => e.SpIcon.spriteName));
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);

		box.OnClickGamble();
		Frames(300, () => !Popup_DestinyRandomBox.isGambling);

		// The purchase reply (1000 gold won) is taken and the won item shown once the draw stops.
		Assert.Equal(11000, acc.Gold);
		Assert.True(Popup_MessageImage.IsInstantiate() && Popup_MessageImage.instance.gameObject.activeSelf);
		Assert.True(box.BtGamble.isEnabled);   // a shop box may be drawn again
	}

	// Mail: a lottery box mail opens the draw; drawing claims the mail and the draw stops on the reply's item
	[Fact]
	public void MailBox_LotteryMailsDrawClaimsItAndEndsOnTheRepliedItem()
	{
		Lobby().TopInfo.OnClickMail();
		Frames(200, () => Popup_MailBox.IsInstantiate() && Popup_MailBox.instance.LbCount.text.Length > 0);
		UIMailBoxItem row = Find<UIMailBoxItem>(Popup_MailBox.instance.Grid, "Mail2");
		Assert.Equal("Icon_Box", row.SpItemIcon.spriteName);
		int sent = Singleton<NetWorkObject>.instance.PacketNum;

		Find<UIButton>(row, "BtReceive").SendMessage("OnClick");

		Popup_DestinyRandomBox box = Popup_DestinyRandomBox.instance;
		Assert.True(box.gameObject.activeSelf);
		UIEquipments[] candidates = box.Grid.GetComponentsInChildren<UIEquipments>();
		Assert.Equal(2, candidates.Length);
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);
		box.OnClickGamble();
		WaitFor(() => !Popup_DestinyRandomBox.isGambling);

		Assert.Equal(sent + 1, Singleton<NetWorkObject>.instance.PacketNum);
		Assert.Equal(candidates[1].transform.position, box.SpSelect.transform.position);   // the crystals, the reply's item
		Assert.Equal(150, Singleton<AccountInfo>.instance.account.Crystal_Total);
		Assert.Equal("Icon_Crystal", Popup_MessageImage.instance.SpImage.spriteName);
		Assert.Equal("3", Popup_MailBox.instance.LbCount.text);
	}

	// Chat options: a notice kind turned off is stored and its row unticked
	[Fact]
	public void ChatOption_TurningANoticeKindOffStoresItAndUnticksTheRow()
	{
		Lobby();
		Singleton_AssetUI<Popup_ChatOption>.instance.OpenPopup();
		UIOptionItem[] rows = Singleton_AssetUI<Popup_ChatOption>.instance.Grid.GetComponentsInChildren<UIOptionItem>();
		Assert.Equal(10, rows.Length);
		Assert.Equal("Normal", rows[0].LbName.text);
		Assert.True(rows[0].SpCheck.gameObject.activeSelf);

		rows[0].OnClick();

		Assert.Equal(0, (int)(ChatManager.optionFlag & ChatManager.eChatType.CHAT_NORMAL));
		Assert.Equal(1022, PlayerPrefs.GetInt(Utility.PrefKeys.ChatOption));
		Assert.False(rows[0].SpCheck.gameObject.activeSelf);
	}

	// Kakao friends: the group chats page lists the chats the Kakao service handed over and today's invites
	[Fact]
	public void KakaoChats_ListTheChatsAndTodaysInvites()
	{
		MainLobbyController lobby = Lobby();
		KakaoHandler kakao = Singleton<KakaoHandler>.instance;
		kakao.SetChats("{\"elements\":[{\"id\":11,\"title\":\"Raid team\",\"member_count\":5},{\"id\":12,\"title\":\"Family\",\"member_count\":3}]}");
		kakao.todayInviteGroupLImit = 5; kakao.todayInviteGroupCount = 1;

		lobby.OpenMenu(eUI.UI_KAKAOFRIEND);

		UIKakaoFriend_Chat page = (UIKakaoFriend_Chat)lobby.GetUI(eUI.UI_KAKAOFRIEND);
		UIKakaoChatItem[] rows = page.Grid.GetComponentsInChildren<UIKakaoChatItem>();
		Assert.Equal(new[] { "Raid team", "Family" }, rows.Select(r => r.LbName.text));
		Assert.Equal("5", rows[0].LbMemberCount.text);
		Assert.Equal("1/5", page.LbInviteCount.text);
	}

	// Wiki: the board lists the hero's posts, a like reaches the server; a comment typed on the on-screen keyboard is sent and the
	// answers come back; too short or too low a level sends nothing
	[Fact]
	public void Wiki_BoardListsThePostsOfTheHeroAndALikeReachesTheServer_ACommentTooShortOrTooLowLevelSendsNothing_TypedOnTheKeyboardIsSentAndTheAnswersReload()
	{
		MainLobbyController lobby = Lobby(s => s.Replace("\"level\": 1,", "\"level\": 10,"));
		lobby.OpenMenu(eUI.UI_HERO);
		Frames(30);
		((UIHeroMngMain)lobby.GetUI(eUI.UI_HERO)).OnClickAnalysis();
		Popup_HeroAnalysis.instance.OnSelectTab((int)Popup_HeroAnalysis.eState.Board);
		Frames(300, () => Popup_HeroAnalysis.instance.transform.Find("UIWikiList/WikiItemParents/UIWikiItem0")?.gameObject.activeSelf == true);
		UIWikiItem post = Popup_HeroAnalysis.instance.transform.Find("UIWikiList/WikiItemParents/UIWikiItem0").GetComponent<UIWikiItem>();
		Assert.Equal("Strong in the front row.", Find<UILabel>(post, "LbContents").text);
		Assert.Equal("Lv.5 Rival", Find<UILabel>(post, "LbUserInfo").text);
		Assert.False(Popup_HeroAnalysis.instance.transform.Find("UIWikiList/WikiItemParents/UIWikiItem1").gameObject.activeSelf);
		post.OnClickLike();
		Frames(300, () => Find<UILabel>(post, "LbLikeCount").text == "3");
		Assert.Equal("3", Find<UILabel>(post, "LbLikeCount").text);

		post.OnClickComment();
		Frames(300, () => Singleton<WikiInfo>.instance.comment.totalCnt > 0);
		Popup_WikiComment comments = Popup_WikiComment.instance;
		int sent = Singleton<NetWorkObject>.instance.PacketNum;
		comments.OnClickCommentWrite();
		TouchScreenKeyboard.Type("ok");
		Frames(10);
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);
		Assert.Equal(Utility.Game.AppendForamtString(Localization.Get(LocKeys.Wiki_WriteContentsErrorLow), WikiInfo.ContentsMinSize), PopupMessagebox.instance.Desc);

		Singleton<WikiInfo>.instance.comment.currentPage = 2;
		comments.OnClickCommentWrite();
		Assert.True(TouchScreenKeyboard.Type("Nice hero, thanks!"));
		Frames(300, () => Singleton<WikiInfo>.instance.comment.currentPage == 1);

		Assert.Equal(sent + 1, Singleton<NetWorkObject>.instance.PacketNum);
		Assert.Equal(1, Singleton<WikiInfo>.instance.comment.currentPage);
		Assert.Equal("Agreed.", comments.transform.Find("UICommentList/WikiItemParents/UICommentItem0/LbContents").GetComponent<UILabel>().text);

		// Below the writing level no keyboard opens at all.
		Singleton<AccountInfo>.instance.account.Level = 9;
		comments.OnClickCommentWrite();
		Assert.False(TouchScreenKeyboard.Type("Nice hero, thanks!"));
		Frames(10);
		Assert.Equal(sent + 1, Singleton<NetWorkObject>.instance.PacketNum);
	}

	// Special attendance: a new player's calendar opens instead of the basic one
	[Fact]
	public void SpecialAttendance_NewPlayersCalendarShowsItsDaysAndTheLastDaysReward()
	{
		ReplyEdited(PacketCode.COMM_PROTOCOL_SELECT_WORLD, s => s);
		ReplyEdited(PacketCode.COMM_PROTOCOL_DAY_CHECK, s => s.Replace("\"is_success\": 0, \"type\": 0", "\"is_success\": 1, \"type\": 1").Replace("\"attendance_count\": 0", "\"attendance_count\": 2")
			.Replace("{now}", AccountInfo.ServerTime.ToString("yyyy-MM-dd HH:mm:ss")));
		MainLobbyController.StackOpenUI.Clear();
		SceneManager.LoadScene("MainLobby");
		Frames(300, () => Popup_SpecialAttendance.instance.gameObject.activeSelf && Popup_SpecialAttendance.instance.LbTitle.text.Length > 0);

		Popup_SpecialAttendance popup = Popup_SpecialAttendance.instance;
		Assert.False(Popup_Attendance.IsInstantiate());
		Assert.Equal(Localization.Get(LocKeys.NewAttendanceTitle), popup.LbTitle.text);
		Assert.Equal(new[] { "Day 1", "Day 2", "Day 3" }, popup.WrapList.GetComponentsInChildren<UISpecialAttendanceSlot>().Take(3).Select(d => d.LbToday.text));
		Assert.Equal("Day 7", popup.LastReward.LbToday.text);
	}

	// Growth package: a bought package's level reward is taken once the account reaches the level
	[Fact]
	public void GrowthPackage_ReachedLevelRewardIsTakenAndTheRowShowsItTaken()
	{
		MainLobbyController lobby = Lobby(s => s.Replace("\"level\": 1,", "\"level\": 5,").Replace("\"growth_package\": 0", "\"growth_package\": 1"));
		lobby.lobby.OnClick_GrowthPackage();
		UIGrowthRewardSlot[] rows = Popup_GrowthPackage.instance.WrapList.GetComponentsInChildren<UIGrowthRewardSlot>();
		Assert.Equal(new[] { "Level 5", "Level 10" }, rows.Select(r => r.LbLevelNeeded.text));

		// Level 10 is not reached: its claim sends nothing.
		int sent = Singleton<NetWorkObject>.instance.PacketNum;
		rows[1].GetReward();
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);

		rows[0].GetReward();
		Frames(300, () => Singleton<AccountInfo>.instance.package.DicGrowthAlreadyGet.ContainsKey(5));
		Assert.Equal(150, Singleton<AccountInfo>.instance.account.Crystal_Total);
		Assert.True(rows[0].SpRewardComplete.gameObject.activeSelf);
		Assert.False(rows[0].ButtonGetReward.gameObject.activeSelf);
	}

	// Shop: a big package opens the package popup; buying it goes to the store (unpaid)
	[Fact]
	public void ShopPackage_BigPopupShowsTheProductAndItsBuyGoesToTheStore()
	{
		Lobby();
		Popup_Shop.instance.OpenUI(ResItem.eType.None, EShopMainCategory.Crystal);
		Frames(200, () => Popup_Shop.instance.ListProduct[(int)EShopMainCategory.Crystal].Count > 0);
		Popup_Shop.instance.OnSelectMainCategory((int)EShopMainCategory.Crystal);
		GameObject.Find("Popup_Shop(Clone)/Wr_Product/UIShop_ProductInfo0").SendMessage("OnClick");

		Popup_ShopBuyPackageConfirm popup = Popup_ShopBuyPackageConfirm.instance;
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal("Crystal package", popup.Lb_Name.text);
		Assert.Equal("9.99", popup.Lb_Price.text);

		popup.OnClickBuy();
		Frames(5);
		Assert.Equal(Localization.Get(LocKeys.WarningGuestPurchase), PopupMessagebox.instance.Desc);
		PopupMessagebox.instance.OnClick_Confirm();
		string unpaid = string.Format(Localization.Get(LocKeys.IAP_FailedPurchase), "unpaid");
		Frames(300, () => PopupMessagebox.instance.Desc == unpaid);
		Assert.Equal(unpaid, PopupMessagebox.instance.Desc);
		Assert.Equal(100, Singleton<AccountInfo>.instance.account.Crystal_Total);
	}

	// Account level-up: a stage end that raises the account fills the level-up popup the result window opens
	[Fact]
	public void AccountLevelUp_StageEndRaisingTheAccountFillsTheLevelUpPopup()
	{
		Lobby();
		ReplyEdited(PacketCode.COMM_PROTOCOL_STORYMODE_END, s => s.Replace("\"bigboss_appear\": 0,",
			"\"bigboss_appear\": 0, \"levelup\": { \"exp\": 250, \"level\": 2, \"addgold\": 100, \"addkey\": 5, \"addcrystal\": 10, \"add_as_point\": 10, \"as_point\": 10 },"));

		Assert.True(Popup_AccountLevelUp.bLevelUp);
		Assert.Equal(2, Singleton<AccountInfo>.instance.account.Level);
		Assert.Equal(10, Singleton<AccountInfo>.instance.account.AccountScorePoint);
		Popup_AccountLevelUp popup = Popup_AccountLevelUp.instance;
		Assert.Equal(new[] { "2", "5", "100", "10", "10" }, new[] { popup.LbLevel, popup.LbIncKey, popup.LbIncGold, popup.LbIncCrystal, popup.LbIncAccountScore }.Select(l => l.text));
		Assert.True(popup.GoAccountScore.activeSelf);
	}
}
