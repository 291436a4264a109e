using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using PD.Common;
using Xunit;

/// <summary>
/// Star dungeon, treasure house and shop, laboratory, destiny temple and kabbalah, death knight:
/// each opened through MainLobbyController.OpenMenu against the game server stand-in (in-process).
/// </summary>
public class DungeonTests
{
	static string server;
	static void StartServer()
	{
		if (server == null)
		{
			int Free() { var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); int p = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop(); return p; }
			int port = Free(), tcp = Free();
			string dir = AppContext.BaseDirectory;
			MethodInfo main = Assembly.LoadFrom(Path.Combine(dir, "GameServer.dll")).GetType("Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
			string[] args = { "--port", port.ToString(), "--tcp-port", tcp.ToString(), "--replies", Path.Combine(dir, "replies"), "--dll", dir };
			new Thread(() => main.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
			Thread.Sleep(500);
			server = "http://127.0.0.1:" + port + "/";
		}
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server);
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
	}

	static void Frames(int n, Func<bool> until = null)
	{
		for (int i = 0; i < n && (until == null || !until()); i++)
		{
			EngineHost.RunFrame(1f / 30f);
			if (EngineHost.WaitingOnOutside) Thread.Sleep(5);
		}
	}

	// The lobby scene's root, then the menu opened as a lobby button opens it.
	static T Open<T>(eUI ui) where T : MonoBehaviour
	{
		StartServer();
		MainLobbyController.StackOpenUI.Clear();
		Func<string, Type> other = EngineHost.DefaultSceneRoot;
		EngineHost.DefaultSceneRoot = name => name == "MainLobby" ? typeof(MainLobbyController) : other?.Invoke(name);
		UnityEngine.SceneManagement.SceneManager.LoadScene("MainLobby");
		Frames(3);
		MainLobbyController mc = MainLobbyController.mc;
		mc.OpenMenu(ui);
		return (T)mc.GetUI(ui);
	}

	static string Screen(Component root)
	{
		var sb = new StringBuilder();
		foreach (var l in root.GetComponentsInChildren<UILabel>())
			if (l.gameObject.activeInHierarchy && !string.IsNullOrEmpty(l.text)) sb.AppendLine(l.name + ": " + l.text);
		return sb.ToString();
	}

	static void ClickWith(UIButton button, Action handler)
	{
		UIButton.current = button;   // as the button's onClick runs its handler
		try { handler(); } finally { UIButton.current = null; }
	}

	[Fact]
	public void StarDungeon_ListsTheChosenDaysDungeonsAndStartsItsParty()
	{
		UIConstellationDungeon ui = Open<UIConstellationDungeon>(eUI.UI_STAR_DUNGEON);
		Frames(200, () => ui.IsEnableStarDungeon(0) && ui.Tabs.CurrentTab == 0);
		Assert.True(ui.IsEnableStarDungeon(6));

		ClickWith(ui.BtConstellation[2], ui.OnClick_Constellation);
		Frames(5);
		UIAwakeDGItem awaken = ui.Table.GetComponentInChildren<UIAwakeDGItem>();
		Console.WriteLine(Screen(ui));
		Assert.Equal(ResourceManager.instance.GetResMap(2001).Name, awaken.LbName.text);

		ui.Tabs.OnClickTabs(ui.Tabs.TabSprites[1].gameObject);
		Frames(100, () => ui.Table.GetComponentInChildren<UIHeroDGItem>() != null);
		UIHeroDGItem hero = ui.Table.GetComponentInChildren<UIHeroDGItem>();
		Assert.Equal(ResourceManager.instance.GetResCreature(1001).Name, hero.LbName.text);
		hero.OnClick_Start();
		Assert.Equal(eUI.UI_PARTY, MainLobbyController.GetCurrentUI());
		Assert.Equal(eBattleMode.STAR_HERO_DUNGEON, SceneController.Mode);
	}

	[Fact]
	public void StarDungeon_FailedAwakenLoadAsksNoHeroList()
	{
		UIConstellationDungeon ui = Open<UIConstellationDungeon>(eUI.UI_STAR_DUNGEON);
		NetWork_Base awaken = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_AWAKENDG_LIST);
		int before = Singleton<NetWorkObject>.instance.PacketNum;
		awaken.ErrorResult(ErrorCode.ERROR_Not_Enough_Crystal);   // the reply's error, before the server answers
		Frames(60);
		Assert.Equal(before, Singleton<NetWorkObject>.instance.PacketNum);   // no hero list asked
		Assert.Equal(99, ui.Tabs.CurrentTab);   // no list shown
	}

	[Fact]
	public void TreasureHouse_ShowsAGatePerTrackWithTheRepliedFloors()
	{
		UITreasureHouse ui = Open<UITreasureHouse>(eUI.UI_TREASURE_HOUSE);
		Frames(200, () => AccountInfo.instance.stage.treasureStage[3] > 0);
		Frames(3);
		UITreasureGate[] gates = ui.GateGrid.GetComponentsInChildren<UITreasureGate>();
		Assert.Equal(ResourceManager.instance.treasureMaps.Length, gates.Length);
		Assert.Equal(new[] { 1, 1, 1, 1 }, AccountInfo.instance.stage.treasureStage);
		Assert.All(gates, g => Assert.False(string.IsNullOrEmpty(g.LbTimer.text)));   // each track's next reset
	}

	[Fact]
	public void Laboratory_ListsTheResourcesToResearch()
	{
		UILaboratory ui = Open<UILaboratory>(eUI.UI_LABORATORY);
		Frames(200, () => ui.GetComponentsInChildren<UILab_Resource>().Length > 0 && ui.GetComponentInChildren<UILab_Resource>().LbItemName.text.Length > 0);
		string screen = Screen(ui);
		Assert.Contains(ResourceManager.instance.GetResItem(1).Name, screen);
		Assert.Contains(ResourceManager.instance.GetResItem(2).Name, screen);
	}
}
