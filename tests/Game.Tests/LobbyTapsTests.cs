using System;
using System.IO;
using PD.Common;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>Lobby controls tapped as the command files tap them: the world map's own back button, a guild member's gift box.</summary>
public class LobbyTapsTests
{
	[Fact]
	public void WorldMap_BackTapped_ReturnsToTheLobby()
	{
		MainLobbyController mc = Lobby();
		Click("MainLobby/MapController2D/BulidingParent/WorldMap");
		Frames(60);
		Assert.Equal(eUI.UI_WORLD_MAP, MainLobbyController.GetCurrentUI());
		Assert.Null(GameObject.Find("MainLobby/TopInfo/ReturnButton"));   // the top bar hides its own back button here

		Click("MainLobby/ScreenRoot/UIWorldMap(Clone)/BtReturn");
		Frames(30);
		Assert.Equal(eUI.UI_LOBBY, MainLobbyController.GetCurrentUI());
		Assert.True(mc.lobby.gameObject.activeInHierarchy);
	}

	[Fact]
	public void GuildGiftBox_AMemberBackFromTheGuildPageOpensIt()
	{
		// A member of guild 501: the select-world reply names the guild; its main reply ranks it 3rd last week.
		string account = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "replies", "COMM_PROTOCOL_SELECT_WORLD.json")).Trim();
		account = account.Replace("\"guild_seq\": 0, \"guild_name\": \"\"", "\"guild_seq\": 501, \"guild_name\": \"Local Guild\"");
		Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_SELECT_WORLD, null);
		Singleton<NetWorkObject>.instance.RecvParser(NetWorkObject.EncodePacket("{\"result\":0,\"protocol\":" + (int)PacketCode.COMM_PROTOCOL_SELECT_WORLD + "," + account.Substring(1)), false);
		Reply(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO);
		MainLobbyController mc = LobbyScene();
		Assert.Equal(501, Singleton<AccountInfo>.instance.guild.uid);
		Assert.False(mc.lobby.BtColorGuildGiftBox.gameObject.activeSelf);   // last week's rank not loaded yet

		Click("MainLobby/MapController2D/BulidingParent/Guild");
		WaitFor(() => MainLobbyController.GetCurrentUI() == eUI.UI_GUILD);
		Click("MainLobby/TopInfo/ReturnButton");
		Frames(30);
		Assert.Equal(3, Singleton<AccountInfo>.instance.guild.lastWeekRaidRank);
		Assert.True(mc.lobby.BtColorGuildGiftBox.gameObject.activeInHierarchy);

		Click("MainLobby/ScreenRoot/UILobby(Clone)/BtColorGuildGiftBox");
		Assert.Equal(ErrorCode.SUCCESS, Tap(() => Click("PopupMessagebox(Clone)/BtConfirm"), PacketCode.COMM_PROTOCOL_GUILD_GIFTBOX));
		Assert.Equal(10100, Singleton<AccountInfo>.instance.account.Gold);   // the reply's 100 gold
		Assert.Equal(UILobby.GiftBoxSprName_Open, mc.lobby.SpGuildGiftBox.spriteName);   // closed until the cool time
	}
}
