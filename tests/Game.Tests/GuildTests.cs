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

/// <summary>Guild, guild raid, guild war and personal raid, opened from the lobby against the server stand-in.</summary>
public class GuildTests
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

	static void Load(PacketCode code, string file)
	{
		string f = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "replies", file + ".json")).Trim().TrimStart('{').TrimEnd('}');
		Singleton<NetWorkObject>.instance.GetPacket(code, null);
		Singleton<NetWorkObject>.instance.RecvParser(NetWorkObject.EncodePacket("{\"result\":0,\"protocol\":" + (int)code + "," + f + "}"), false);
	}

	static string Screen()
	{
		var sb = new StringBuilder();
		foreach (var l in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (l.gameObject.activeInHierarchy && !string.IsNullOrEmpty(l.text)) sb.AppendLine(NGUITools.GetHierarchy(l.gameObject) + ": " + l.text);
		return sb.ToString();
	}

	// The lobby after log-in: the select-world reply read, the lobby scene loaded.
	static MainLobbyController Lobby()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", StartServer());
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		EngineHost.RegisterScene("Loading", typeof(LoadingController));
		EngineHost.RegisterScene("MainLobby", typeof(MainLobbyController));
		EngineHost.DefaultSceneRoot = _ => typeof(SceneController);
		Singleton<VersionChecker>.instance.dllURL = server + "dll/BattleCalc.dll";
		Singleton<VersionChecker>.instance.className = "BattleCalc.CalculateGame";
		Load(PacketCode.COMM_PROTOCOL_SELECT_WORLD, "COMM_PROTOCOL_SELECT_WORLD");
		if (Singleton<AccountInfo>.instance.Heroes.Count == 0) Load(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO, "COMM_PROTOCOL_LOAD_HERO_INFO");
		return LobbyScene();
	}

	static MainLobbyController LobbyScene()
	{
		MainLobbyController.StackOpenUI.Clear();
		SceneManager.LoadScene("MainLobby");
		Frames(5);
		return MainLobbyController.mc;
	}

	static void Fill()
	{
		PartyManager pm = Singleton<AccountInfo>.instance.PartyManager;
		long[] heroes = Singleton<AccountInfo>.instance.Heroes.Keys.ToArray();
		int teams = pm.GetMaxPartyCount();
		for (int t = 0; t < teams; t++)
		{
			pm.SetCurPartyNumber(t);
			for (int i = t; i < heroes.Length; i += teams) pm.party.AddPartySlot(heroes[i]);
		}
		pm.SetCurPartyNumber(0);
	}

	static void PlayerClick(GameObject go) { go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver); }

	static void Step(string name, Action a, int frames = 60)
	{
		Console.WriteLine("--- " + name);
		try { a(); Frames(frames); } catch (Exception e) { Console.WriteLine(e); }
		Console.WriteLine(Screen().Replace("\r", ""));
	}

	[Fact]
	public void Probe()
	{
		var w = new StreamWriter("/tmp/jobsD/probe.log") { AutoFlush = true };
		Console.SetOut(w);
		MainLobbyController mc = Lobby();
		Step("guild", () => mc.MapController2D.OnClickGuildMng());
		var g = (UIGuildMng)mc.GetUI(eUI.UI_GUILD);
		Step("create tab", () => g.Tabs.OnClickTabs(g.Tabs.TabSprites[5].gameObject));
		Step("make", () => { Popup_GuildMake.instance.Input_GuildName.value = "DawnRiders"; Popup_GuildMake.instance.Input_GuildNotice.value = "Everyone welcome"; Popup_GuildMake.instance.OnClick_Confirm(); }, 120);
		Step("raid", () => { mc.PopUIStack(); mc.lobby.OnClick_GuildRaid(); }, 90);
		var r = (UIGuildRaidMng)mc.GetUI(eUI.UI_GUILDRAID);
		Step("raid practice", () => r.MainPage.OnClickPracticeMode(), 90);
		Step("raid practice go", () => { Fill(); mc.GetUI(eUI.UI_PARTY).SendMessage("OnClick_BattleStart"); }, 30);
		Step("confirm", () => GameObject.Find("UI Root/Camera/PopupMessagebox(Clone)").SendMessage("OnClick_Confirm"), 30);
		Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
		Frames(30 * 90, () => GameController.gc != null && GameController.gc.battleState == GameController.BattleState.BattleExit);
		Console.WriteLine("battle " + (GameController.gc != null ? GameController.gc.GetType().Name + " " + GameController.gc.battleState : "none") + " scene " + SceneManager.GetActiveScene().name);
		Frames(30 * 10);
		Console.WriteLine(Screen());
		return;
		mc = LobbyScene();
		Step("war", () => mc.lobby.OnClick_GuildWar(), 120);
		var war = (UIGuildWar)mc.GetUI(eUI.UI_GUILDWAR);
		Step("war crest", () => PlayerClick(war.transform.Find("Guild1").gameObject), 120);
		Step("war attack", () => war.GetComponentInChildren<UIGuildWarMap>().OnClick_Attack(), 90);
		Step("war battle", () => { Fill(); mc.GetUI(eUI.UI_GUILDWAR_PARTY).SendMessage("OnClick_BattleStart"); }, 30);
		Step("confirm", () => GameObject.Find("UI Root/Camera/PopupMessagebox(Clone)").SendMessage("OnClick_Confirm"), 30);
		Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
		mc = LobbyScene();
		Step("personal", () => mc.lobby.OnClick_PersonalRaid(), 90);
		Step("personal enter", () => ((UIPersonalRaidMng)mc.GetUI(eUI.UI_PERSONALRAID)).OnClick_Enter(), 90);
		Step("personal battle", () => { Fill(); mc.GetUI(eUI.UI_PARTY).SendMessage("OnClick_BattleStart"); }, 30);
		Step("confirm", () => GameObject.Find("UI Root/Camera/PopupMessagebox(Clone)").SendMessage("OnClick_Confirm"), 30);
		Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
	}
}
