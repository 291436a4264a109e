using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PD.Common;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>
/// The arena cup's round and banned heroes as the round reply gives them (the cup account of
/// stubs/GameServer/replies-cup); the requests checked as the server stand-in logs them.
/// </summary>
public class ArenaCupRoundTests
{
	/// <summary>The server stand-in answers from stubs/GameServer/replies-&lt;name&gt; until disposed.</summary>
	sealed class Account : IDisposable
	{
		static readonly FieldInfo replies = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "GameServer").GetType("Program").GetField("replies", BindingFlags.Static | BindingFlags.NonPublic);
		readonly object old = replies.GetValue(null);
		public Account(string name) { replies.SetValue(null, Path.Combine(AppContext.BaseDirectory, "replies-" + name)); }
		public void Dispose() { replies.SetValue(null, old); }
	}

	[Fact]
	public void ArenaCup_TheFightCarriesTheRoundOfTheReply_AndThisWeeksBannedHeroIsRefused()
	{
		using (new Account("cup"))
		{
			MainLobbyController mc = Lobby();
			Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO));   // the cup account: hero 8 is banned this week
			string log = Logged(() =>
			{
				mc.lobby.OnClick_ArenaCup();
				Frames(60);
				UIArenaCupMng cup = (UIArenaCupMng)mc.GetUI(eUI.UI_ARENA_CUP);
				cup.UserGrid.GetComponentsInChildren<UIArenaCupUserItem>().First(r => r.GetComponentsInChildren<UILabel>().Any(l => l.text == "Rival")).OnClick_Fight();
				Frames(60);
			});
			Assert.Equal(16, (int)Sent(log, PacketCode.COMM_PROTOCOL_WINNERSCUP_SELECT_TARGET)["round"]);
			Assert.Equal(eUI.UI_ARENA_CUP_PARTY, MainLobbyController.GetCurrentUI());

			UIHeroInfo banned = UnityEngine.Object.FindObjectsOfType<UIHeroInfo>().First(h => h.gameObject.activeInHierarchy && h.hInfo != null && h.hInfo.uid == 8);
			banned.gameObject.SendMessage("OnClick");
			Frames(5);
			Assert.Equal(NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_Arenabanpick_to_defparty_), Message());
			Assert.False(Singleton<AccountInfo>.instance.PartyManager.party.ExistPartySlot(8, true));
		}
	}
}
