/*
 * Drives the temple buildings on the lobby map and the popups they open, then checks the labels
 * and the shared AccountInfo they update. Each test enters the lobby and triggers a building
 * handler or popup button. Where a request is expected, it passes that action to Tap with its
 * packet code and asserts the reply's error code before reading any state. Because the account
 * singleton is shared, the kabbalah test sets the crystal total directly to choose which branch
 * the reset takes.
 */
using PD.Common;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>
/// The temples on the lobby map: the destiny temple's dice board, the kabbalah skill reset and the
/// spell house, each from its building against the game server stand-in.
/// </summary>
public class TempleTests
{
	[Fact]
	public void DestinyTemple_TheBuildingLoadsTheBoardAndShowsItsState()
	{
		MainLobbyController mc = Lobby();

		Assert.Equal(ErrorCode.SUCCESS, Tap(mc.MapController2D.OnClickDestinyTemple, PacketCode.COMM_PROTOCOL_LOAD_DESTINY));

		UIDestinyTemple temple = (UIDestinyTemple)mc.GetUI(eUI.UI_DESTINY_TEMPLE);
		Assert.Equal("2", temple.LbPosition.text);
		Assert.Equal(new[] { "3", "1", "2" }, new[] { temple.LbNormalDice.text, temple.LbOddDice.text, temple.LbEvenDice.text });
		Assert.Equal("2030-01-01 00:00", temple.LbFreeDiceTime.text);
		// TrimEnd removes the final newline so Split yields one entry per board row; if it were
		// kept, an empty ninth entry would break the count of 8.
		string[] board = temple.LbBoard.text.TrimEnd('\n').Split('\n');
		Assert.Equal(8, board.Length);
		// The marked row matches the position label above, which reads 2.
		Assert.Equal("> 2 [1] 1002 (200-600) x1 *", board[2]);
		Assert.Equal("  3 [1] 1003 (300-900) x3", board[3]);
		Assert.StartsWith("+2 (", temple.LbEvents.text);
	}

	// The kabbalah temple's reset button and its popup, slot 1 (skill 1 at level 3 in the log-in reply) ticked.
	[Fact]
	public void KabbalahReset_ShowsTheSlotsAndPrice_TooFewCrystalsClosesWithoutARequest_AndEmptiesTheChosenSlot()
	{
		MainLobbyController mc = Lobby();
		mc.MapController2D.OnClickKabbalahTemple();
		Frames(5);
		UIKabbalahTemple temple = (UIKabbalahTemple)mc.GetUI(eUI.UI_ACCOUNT_SKILL);
		temple.transform.Find("BtSkillReset").SendMessage("OnClick");
		Popup_KabbalahSkillReset popup = Popup_KabbalahSkillReset.instance;
		popup.CheckBox[0].SendMessage("OnClick");
		AccountInfo info = Singleton<AccountInfo>.instance;
		Assert.Equal("1 Lv.3\n", temple.LbSkills.text);
		Assert.All(popup.CheckBox, box => Assert.True(box.gameObject.activeSelf));
		Assert.Equal("50", popup.LbCount.text);

		// 40 crystals is below the 50 shown as the price, so the reset must send nothing: the
		// packet counter stays the same and slot 0 keeps its one skill.
		info.account.Crystal_Total = 40;
		int sent = Singleton<NetWorkObject>.instance.PacketNum;
		popup.BtSkillReset.SendMessage("OnClick");
		Frames(5);
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);
		Assert.Single(info.Kabbalah.SelectKabbalahDictionary(0));

		// The popup is reopened and slot 1 is ticked again before the affordable attempt.
		info.account.Crystal_Total = 100;
		temple.transform.Find("BtSkillReset").SendMessage("OnClick");
		popup = Popup_KabbalahSkillReset.instance;
		popup.CheckBox[0].SendMessage("OnClick");

		Assert.Equal(ErrorCode.SUCCESS, Tap(() => popup.BtSkillReset.SendMessage("OnClick"), PacketCode.COMM_PROTOCOL_RESET_KAVALA_SKILL));

		Assert.Empty(info.Kabbalah.SelectKabbalahDictionary(0));
		// 100 minus the 50 price leaves 50.
		Assert.Equal(50, info.account.Crystal_Total);
		Assert.Equal(string.Empty, temple.LbSkills.text);
	}

	[Fact]
	public void SpellHouse_TheBuildingLeadsToTheEnchantPopupInItsSpellState_WhereASpellIsGranted()
	{
		MainLobbyController mc = Lobby();
		Reply(PacketCode.COMM_PROTOCOL_LOAD_ITEM_INFO);
		Reply(PacketCode.COMM_PROTOCOL_LOADSPELL);
		mc.MapController2D.OnClickSpellHouse();
		Frames(10);
		Assert.True(mc.GetUI(eUI.UI_SPELL_HOUSE).gameObject.activeSelf);

		Popup_EquipmentsEnchant popup = Popup_EquipmentsEnchant.instance;
		popup.OpenPopup(AccountInfo.instance.Items[101]);
		Assert.Equal(Localization.Get("DoGrant"), popup.LbConfirm.text);

		popup.OnClickCofirm();
		Assert.Equal(ErrorCode.SUCCESS, Tap(() => PopupMessagebox.instance.OnClick_Confirm(), PacketCode.COMM_PROTOCOL_SPELL_GRANT));
	}
}
