using System.Linq;
using PD.Common;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>
/// The arena cup from the lobby's button: the fight against a group's player, its round and banned heroes as the
/// round reply gives them (the cup account of stubs/GameServer/replies-cup); the requests checked as the server stand-in logs them.
/// </summary>
public class ArenaCupRoundTests
{
	[Fact]
	public void ArenaCup_TheFightCarriesTheRoundOfTheReplyAndOpensTheCupPartyAgainstTheTarget_AndThisWeeksBannedHeroIsRefused()
	{
		using (new Replies("cup"))
		{
			MainLobbyController mc = Lobby();
			Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO));   // the cup account: hero 8 is banned this week
			string log = Logged(() =>
			{
				mc.lobby.OnClick_ArenaCup();
				Frames(60);
				UIArenaCupMng cup = (UIArenaCupMng)mc.GetUI(eUI.UI_ARENA_CUP);
				Tap(cup, "ListOfMatches/Round16_2/BtRound");   // the bracket's group 2: its round view lists that group's players
				Assert.Equal(new[] { "Storm", "Ember" }, cup.transform.Find("Battle/UserGrid").GetComponentsInChildren<UILabel>().Where(l => l.name == "LbUserName").Select(l => l.text));
				cup.UserGrid.GetComponentsInChildren<UIArenaCupUserItem>().First(r => r.GetComponentsInChildren<UILabel>().Any(l => l.text == "Rival")).OnClick_Fight();
				Frames(60);
			});
			Assert.Equal(16, (int)Sent(log, PacketCode.COMM_PROTOCOL_WINNERSCUP_SELECT_TARGET)["round"]);
			Assert.Equal(eUI.UI_ARENA_CUP_PARTY, MainLobbyController.GetCurrentUI());
			Assert.Equal(eBattleMode.ARENACUP, SceneController.Mode);
			EnemyPartyInfo enemy = Singleton<AccountInfo>.instance.EnemyParty;
			Assert.Equal(2001, enemy.UserSeq);
			Assert.Equal(201, enemy.HeroSeq[0]);
			Assert.True(enemy.HeroIsBot[6]);

			UIHeroInfo banned = UnityEngine.Object.FindObjectsOfType<UIHeroInfo>().First(h => h.gameObject.activeInHierarchy && h.hInfo != null && h.hInfo.uid == 8);
			banned.gameObject.SendMessage("OnClick");
			Frames(5);
			Assert.Equal(NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_Arenabanpick_to_defparty_), Message());
			Assert.False(Singleton<AccountInfo>.instance.PartyManager.party.ExistPartySlot(8, true));
		}
	}

	// A second fight against Rival, refused by the server: its message shows and the cup party screen stays shut, though Rival's party of the first is still held.
	[Fact]
	public void ArenaCup_AFightTheServerRefusesOpensNoPartyScreen()
	{
		using (new Replies("cup"))
		{
			MainLobbyController mc = Lobby();
			mc.lobby.OnClick_ArenaCup();
			Frames(60);
			UIArenaCupUserItem rival = ((UIArenaCupMng)mc.GetUI(eUI.UI_ARENA_CUP)).UserGrid.GetComponentsInChildren<UIArenaCupUserItem>().First(r => r.GetComponentsInChildren<UILabel>().Any(l => l.text == "Rival"));
			rival.OnClick_Fight();
			Frames(60);
			Click("MainLobby/TopInfo/ReturnButton");
			Frames(10);
			Assert.Equal(eUI.UI_ARENA_CUP, MainLobbyController.GetCurrentUI());
			rival.OnClick_Fight();   // sent with the party version of the first (1): refused, no attacks left
			Frames(60);

			Assert.Equal(NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_ALREADY_MAX_COUNT), Message());
			Assert.Equal(eUI.UI_ARENA_CUP, MainLobbyController.GetCurrentUI());
		}
	}
}
