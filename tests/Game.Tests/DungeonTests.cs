using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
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
		MainLobbyController mc = new GameObject("MainLobby").AddComponent<MainLobbyController>();
		Frames(2);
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

	[Fact]
	public void StarDungeon_OpensOnTheWeeksDungeons()
	{
		UIConstellationDungeon ui = Open<UIConstellationDungeon>(eUI.UI_STAR_DUNGEON);
		Frames(200, () => ui.IsEnableStarDungeon(0) && ui.Tabs.CurrentTab == 0);
		Console.WriteLine(Screen(ui));
		Assert.True(ui.IsEnableStarDungeon(6));
	}
}
