// Use: every test starts as a fresh player start (GameHost.Fresh, run by the assembly attribute below); drive it with
// `using static GameHost;` Frames, Request and Reply. The server stand-in runs once per process (Server, GAME_SERVER_URL).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using PD.Common;
using UnityEngine;

[assembly: FreshStart]

sealed class FreshStartAttribute : Xunit.Sdk.BeforeAfterTestAttribute { public override void Before(MethodInfo test) => GameHost.Fresh(); }

public static class GameHost
{
	public static readonly string Server = Start();
	static readonly string Prefs = Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Environment.ProcessId);
	static readonly List<(FieldInfo f, object v)> Statics = StartValues(typeof(AccountInfo).Assembly, typeof(UICamera).Assembly);

	// The game's and NGUI's static fields as a new process has them: plain values, strings and empty references.
	static List<(FieldInfo, object)> StartValues(params Assembly[] assemblies)
	{
		var l = new List<(FieldInfo, object)>();
		foreach (Type t in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters))
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly)
					try { object v = f.GetValue(null); if (v == null || f.FieldType.IsValueType || v is string) l.Add((f, v)); } catch (TypeInitializationException) { }
		return l;
	}

	// The server stand-in on free ports, and the engine set up as the player sets it up (scenes in build order).
	static string Start()
	{
		int Free() { var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); int p = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop(); return p; }
		string dir = AppContext.BaseDirectory, port = Free().ToString();
		MethodInfo main = Assembly.LoadFrom(Path.Combine(dir, "GameServer.dll")).GetType("Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
		string[] args = { "--port", port, "--tcp-port", Free().ToString(), "--replies", Path.Combine(dir, "replies"), "--dll", dir };
		new Thread(() => main.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
		Thread.Sleep(500);
		string url = "http://127.0.0.1:" + port + "/";
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
		EngineHost.ResourcesPath = Path.Combine(dir, "Resources");
		EngineHost.RegisterScene("Title", typeof(TitleController));
		EngineHost.RegisterScene(LoadingController.LoadingScene, typeof(LoadingController));
		EngineHost.RegisterScene("MainLobby", typeof(MainLobbyController));
		EngineHost.DefaultSceneRoot = _ => typeof(SceneController);
		return url;
	}

	/// <summary>A fresh player start on a fresh install: no objects, no PlayerPrefs, the game's static state as a new process has it.</summary>
	public static void Fresh()
	{
		EngineHost.PersistentDataPath = Prefs;
		EngineHost.Reset();
		if (Directory.Exists(Prefs)) Directory.Delete(Prefs, true);
		foreach (var (f, v) in Statics) f.SetValue(null, v);
		ChatData.Clear(); SingletonTemplate<Lab_ResearchResCtrl>.DestroyInstance();   // filled start lists, generic singletons
	}

	public static void Frames(int n, Func<bool> until = null)
	{
		for (int i = 0; i < n && (until == null || !until()); i++)
		{
			EngineHost.RunFrame(1f / 30f);
			if (EngineHost.WaitingOnOutside) Thread.Sleep(5);
		}
	}

	/// <summary>Runs frames in real time until `until` holds or the time is up: for what arrives from outside (TCP).</summary>
	public static void WaitFor(Func<bool> until, int milliseconds = 10000)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!until() && clock.ElapsedMilliseconds < milliseconds) { EngineHost.RunFrame(1f / 30f); Thread.Sleep(10); }
	}

	/// <summary>Runs frames while the waiting indicator is open (a request unanswered): a player waits out the spinner before he taps.</summary>
	public static void Settle() => WaitFor(() => !WaitingIndicator.PlayIndicator);

	/// <summary>The request sent as the game sends it (its own Send()), run until the server's reply came back.</summary>
	public static ErrorCode Request(PacketCode code)
	{
		ErrorCode got = ErrorCode.Network_Fail;
		NetWork_Base packet = Singleton<NetWorkObject>.instance.GetPacket(code, c => got = c);
		packet.GetType().GetMethod("Send", Type.EmptyTypes).Invoke(packet, null);
		WaitFor(() => got != ErrorCode.Network_Fail);
		return got;
	}

	/// <summary>The server stand-in's reply file for the code, with that result, fed through NetWorkObject.</summary>
	public static void Reply(PacketCode code, int result = 0)
	{
		string file = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "replies", code + ".json")).Trim();
		Singleton<NetWorkObject>.instance.GetPacket(code);
		Singleton<NetWorkObject>.instance.RecvParser(NetWorkObject.EncodePacket("{\"result\":" + result + ",\"protocol\":" + (int)code + "," + file.Substring(1)), false);
	}

	/// <summary>The lobby after log-in: the battle calculation's address as the version reply gives it, the select-world and hero replies read, the lobby scene loaded.</summary>
	public static MainLobbyController Lobby()
	{
		Singleton<VersionChecker>.instance.dllURL = Server + "dll/BattleCalc.dll";
		Singleton<VersionChecker>.instance.className = "BattleCalc.CalculateGame";
		Reply(PacketCode.COMM_PROTOCOL_SELECT_WORLD);
		Reply(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO);
		return LobbyScene();
	}

	/// <summary>The lobby scene loaded afresh on the account as it stands, its screen stack empty, its requests answered (the waiting indicator closed).</summary>
	public static MainLobbyController LobbyScene()
	{
		MainLobbyController.StackOpenUI.Clear();
		UnityEngine.SceneManagement.SceneManager.LoadScene("MainLobby");
		Frames(5);
		Frames(300, () => !WaitingIndicator.PlayIndicator);
		return MainLobbyController.mc;
	}

	/// <summary>The texts of the active labels, a line each with its object path.</summary>
	public static string Screen()
	{
		var sb = new System.Text.StringBuilder();
		foreach (var l in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (l.gameObject.activeInHierarchy && !string.IsNullOrEmpty(l.text)) sb.AppendLine(NGUITools.GetHierarchy(l.gameObject) + ": " + l.text);
		return sb.ToString();
	}

	/// <summary>The first shown component of the type by object name (the top row of a list).</summary>
	public static T Shown<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy).OrderBy(c => c.name).FirstOrDefault();

	public static string Message() { return GameObject.Find("PopupMessagebox(Clone)/LbDesc")?.GetComponent<UILabel>().text; }
	public static void Confirm(string box = "PopupMessagebox(Clone)") { Settle(); GameObject.Find(box).SendMessage("OnClick_Confirm"); Frames(30); }

	// The guild building, its create tab and the make popup, as the player fills and taps them.
	public static UIGuildMng MakeGuild(MainLobbyController mc, string name = "DawnRiders")
	{
		mc.MapController2D.OnClickGuildMng();
		Frames(30);
		var guild = (UIGuildMng)mc.GetUI(eUI.UI_GUILD);
		guild.transform.Find("Tabs/TabManage").gameObject.SendMessage("OnClick");
		Popup_GuildMake.instance.Input_GuildName.value = name;
		Popup_GuildMake.instance.Input_GuildNotice.value = "Everyone welcome";
		Popup_GuildMake.instance.transform.Find("ConfirmCreate").gameObject.SendMessage("OnClick");
		Frames(120, () => Singleton<AccountInfo>.instance.guild.members != null && Screen().Contains("GuildInfo/MyInfoParent/LbMyGrade"));
		return guild;
	}

	// The lobby with a guild made, its screen closed again (only a guild member enters the guild war and raid).
	public static MainLobbyController GuildLobby()
	{
		MainLobbyController mc = Lobby();
		MakeGuild(mc);
		Settle();
		mc.PopUIStack();
		Frames(30);
		return mc;
	}

	// The guild war's first guild, its second guard attacked: the party screen.
	public static MonoBehaviour GuildWarParty()
	{
		MainLobbyController mc = GuildLobby();
		mc.lobby.OnClick_GuildWar();
		Frames(60);
		var war = (UIGuildWar)mc.GetUI(eUI.UI_GUILDWAR);
		war.transform.Find("Guild1").gameObject.SendMessage("OnClick");
		Frames(30);
		war.transform.Find("UIGuildWarMap/GuardGrid/UIGW_GuildGuard1").gameObject.SendMessage("OnClick");
		Frames(60);
		return mc.GetUI(eUI.UI_GUILDWAR_PARTY);
	}

	// A finger's tap on the control at `path` under `c`: the OnClick message a touch sends, then the frames.
	public static void Tap(Component c, string path, int frames = 30)
	{
		Settle();
		GameObject go = c.transform.Find(path).gameObject;
		Xunit.Assert.True(go.activeInHierarchy, path);
		go.SendMessage("OnClick");
		Frames(frames);
	}

	/// <summary>The text of the label at the scene path, or null while it is not shown.</summary>
	public static string Label(string path) { GameObject go = GameObject.Find(path); return go == null ? null : go.GetComponent<UILabel>().text; }

	// The hero screen opened from the lobby's menu on the hero of that seq, on the state tab of that index (skill 1, equipment 2, growth 3).
	public static UIHeroMngMain HeroScreen(long seq, int tab = 0)
	{
		MainLobbyController.mc.OpenMenu(eUI.UI_HERO);
		Frames(60);
		UIHeroMngMain main = (UIHeroMngMain)MainLobbyController.mc.GetUI(eUI.UI_HERO);
		main.HeroListBottom.uiHeroItems.First(i => i.gameObject.activeSelf && i.hInfo != null && i.hInfo.uid == seq).SendMessage("OnClick");
		main.HeroStateWindow.Tabs.OnClickTabs(main.HeroStateWindow.Tabs.TabSprites[tab].gameObject);
		Frames(3);
		return main;
	}

	// A tap on the control at the scene path, as the command files' `click` taps it.
	public static void Click(string path) { Settle(); GameObject.Find(path).SendMessage("OnClick"); }

	// The tap, run until the request's reply came back through the screens' own callback. A reply may be read while the tap
	// runs (its download done before the request's coroutine first looks, as when the thread is held up right after the send):
	// then it is the last one read.
	public static ErrorCode Tap(Action tap, PacketCode code)
	{
		ErrorCode got = ErrorCode.Network_Fail;
		Settle();
		string last = Singleton<NetWorkObject>.instance.LastRecvPacket;
		tap();
		var read = ReferenceEquals(Singleton<NetWorkObject>.instance.LastRecvPacket, last) ? null : System.Text.Json.Nodes.JsonNode.Parse(Singleton<NetWorkObject>.instance.LastRecvPacket);
		if (read != null && (int)read["protocol"] == (int)code) return (ErrorCode)(int)read["result"];
		NetWork_Base packet = Singleton<NetWorkObject>.instance.GetPacket(code);
		NetworkDelegate screens = packet.netCallback;
		packet.netCallback = c => { got = c; if (screens != null) screens(c); };
		WaitFor(() => got != ErrorCode.Network_Fail);
		return got;
	}

	/// <summary>What the server stand-in logged while the action ran (a line "http CODE {request}" per request).</summary>
	public static string Logged(Action action)
	{
		TextWriter console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(TextWriter.Synchronized(log));
		try { action(); }
		finally { Console.SetOut(console); }
		return log.ToString();
	}

	/// <summary>The last request of the code in such a log.</summary>
	public static System.Text.Json.Nodes.JsonObject Sent(string log, PacketCode code)
	{
		string line = log.Split('\n').Last(l => l.StartsWith("http " + code + " "));
		return System.Text.Json.Nodes.JsonNode.Parse(line.Substring(("http " + code + " ").Length)).AsObject();
	}

	/// <summary>Logs in at the server and picks its first world in the server list, as the title does.</summary>
	public static void PickServer()
	{
		NetWork_AuthCheck auth = null;
		((NetWork_AuthCheck)Singleton<NetWorkObject>.instance.GetPacket(NetWork_AuthCheck.packetCode, c => auth = (NetWork_AuthCheck)Singleton<NetWorkObject>.instance.GetPacket(NetWork_AuthCheck.packetCode)))
			.Send(AuthLinkInfo.EType.GUEST, string.Empty, string.Empty, string.Empty);
		Frames(300, () => auth != null);
		Popup_ServerSelect.instance.OpenWindow(auth.servers, null);
		UnityEngine.Object.FindObjectOfType<UIServerItem>().SendMessage("OnClick");
	}
}

/// <summary>The server stand-in answers from stubs/GameServer/replies-&lt;name&gt; until disposed.</summary>
public sealed class Replies : IDisposable
{
	static readonly FieldInfo replies = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "GameServer").GetType("Program").GetField("replies", BindingFlags.Static | BindingFlags.NonPublic);
	readonly object old = replies.GetValue(null);
	public Replies(string name) { replies.SetValue(null, Path.Combine(AppContext.BaseDirectory, "replies-" + name)); }
	public void Dispose() { replies.SetValue(null, old); }
}
