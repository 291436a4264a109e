using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using PD.Common;
using Xunit;

public class ArenaTests
{
	static string server;
	static string StartServer()
	{
		if (server != null) return server;
		var l = new TcpListener(IPAddress.Loopback, 0); l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
		var t = new TcpListener(IPAddress.Loopback, 0); t.Start();
		int tcp = ((IPEndPoint)t.LocalEndpoint).Port; t.Stop();
		string dir = AppContext.BaseDirectory;
		MethodInfo main = Assembly.LoadFrom(Path.Combine(dir, "GameServer.dll")).GetType("Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
		string[] args = { "--port", port.ToString(), "--tcp-port", tcp.ToString(), "--replies", Path.Combine(dir, "replies"), "--dll", dir };
		new Thread(() => main.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
		Thread.Sleep(500);
		return server = "http://127.0.0.1:" + port + "/";
	}

	static void Frames(int n, Func<bool> until = null)
	{
		for (int i = 0; i < n && (until == null || !until()); i++)
		{
			EngineHost.RunFrame(1f / 30f);
			if (EngineHost.WaitingOnOutside) Thread.Sleep(5);
		}
	}

	static string Screen()
	{
		var sb = new StringBuilder();
		foreach (var l in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (l.gameObject.activeInHierarchy && !string.IsNullOrEmpty(l.text)) sb.AppendLine(NGUITools.GetHierarchy(l.gameObject) + ": " + l.text);
		return sb.ToString();
	}

	[Fact]
	public void Probe()
	{
		var w = new StreamWriter("/tmp/jobsC/probe.log") { AutoFlush = true };
		Console.SetOut(w);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", StartServer());
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		var fx = ButtonConstellationBuff.GetResLoad_FX_UI_SlotColor();
		Console.WriteLine("fx " + fx + " children " + fx.transform.childCount + " rqm " + fx.GetComponentInChildren<RenderQueueModifier>());
		var slot = Resources.Load<GameObject>("UIAllySlots_Normal");
		ErrorCode got = ErrorCode.Network_Fail;
		((NetWork_LoadHeroInfo)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO, c => got = c)).Send();
		Frames(300, () => got == ErrorCode.SUCCESS);
		got = ErrorCode.Network_Fail;
		((NetWork_DefenceParty_Load)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_DEFENCE_PARTY_LOAD, c => got = c)).Send();
		Frames(300, () => got == ErrorCode.SUCCESS);
		MainLobbyController.StackOpenUI.Clear();
		var mc = new GameObject("MainLobby").AddComponent<MainLobbyController>();
		Frames(5);
		Console.WriteLine("--- open arena");
		mc.OpenMenu(eUI.UI_ARENA);
		Frames(60);
		Console.WriteLine(Screen());
		var arena = (UIArenaMng)mc.GetUI(eUI.UI_ARENA);
		for (int tab = 1; tab <= 2; tab++)
		{
			Console.WriteLine("--- tab " + tab);
			arena.Tabs.OnClickTabs(arena.Tabs.TabSprites[tab].gameObject);
			Frames(60);
			Console.WriteLine(Screen());
		}
		Console.WriteLine("--- fight Rival");
		arena.Tabs.OnClickTabs(arena.Tabs.TabSprites[1].gameObject);
		Frames(60);
		UnityEngine.Object.FindObjectsOfType<UIArenaList_NormalBattle>().First(r => r.gameObject.activeInHierarchy).OnClick_Battle();
		Frames(60);
		Console.WriteLine("ui " + MainLobbyController.GetCurrentUI() + " mode " + SceneController.Mode);
		var party = (UIPartyMng_Normal)mc.GetUI(eUI.UI_PARTY);
		Console.WriteLine(Screen());
		party.OnClick_BattleStart();
		Frames(60);
		Console.WriteLine(Screen());
		Singleton<VersionChecker>.instance.dllURL = server + "dll/BattleCalc.dll";
		Singleton<VersionChecker>.instance.className = "BattleCalc.CalculateGame";
		EngineHost.RegisterScene("Loading", typeof(LoadingController));
		EngineHost.RegisterScene("MainLobby", typeof(MainLobbyController));
		EngineHost.DefaultSceneRoot = _ => typeof(SceneController);
		Frames(30 * 120, () => GameController.gc != null && GameController.gc.battleState == GameController.BattleState.BattleExit);
		Console.WriteLine("state " + (GameController.gc != null ? GameController.gc.GetType().Name + " " + GameController.gc.battleState.ToString() : "no gc"));
		Frames(30 * 10);
		Console.WriteLine(Screen());
		w.Flush();
	}
}
