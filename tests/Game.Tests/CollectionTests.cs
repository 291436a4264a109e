using System;
using System.IO;
using System.Linq;
using System.Text;
using PD.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CollectionTests
{
	static bool registered;

	static void Frames(int n) { for (int i = 0; i < n; i++) { EngineHost.RunFrame(1f / 30f); if (EngineHost.WaitingOnOutside) System.Threading.Thread.Sleep(5); } }

	static string StartServer()
	{
		var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0); l.Start();
		int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port; l.Stop();
		var t = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0); t.Start();
		int tcp = ((System.Net.IPEndPoint)t.LocalEndpoint).Port; t.Stop();
		string dir = AppContext.BaseDirectory;
		var main = System.Reflection.Assembly.LoadFrom(Path.Combine(dir, "GameServer.dll")).GetType("Program").GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
		string[] args = { "--port", port.ToString(), "--tcp-port", tcp.ToString(), "--replies", Path.Combine(dir, "replies"), "--dll", dir };
		new System.Threading.Thread(() => main.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
		System.Threading.Thread.Sleep(500);
		return "http://127.0.0.1:" + port + "/";
	}

	static void Reply(PacketCode code, string fields)
	{
		Singleton<NetWorkObject>.instance.GetPacket(code);
		Singleton<NetWorkObject>.instance.RecvParser(NetWorkObject.EncodePacket("{\"result\":0,\"protocol\":" + (int)code + "," + fields + "}"), false);
	}

	static string ReplyFile(string name)
	{
		string f = File.ReadAllText("/work/main/stubs/GameServer/replies/" + name + ".json");
		return f.Trim().TrimStart('{').TrimEnd('}');
	}

	static string Screen()
	{
		var sb = new StringBuilder();
		foreach (var l in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (l.gameObject.activeInHierarchy && !string.IsNullOrEmpty(l.text)) sb.AppendLine(NGUITools.GetHierarchy(l.gameObject) + ": " + l.text);
		return sb.ToString();
	}

	static string Tree(Transform t, int d)
	{
		var sb = new StringBuilder();
		sb.Append(' ', d * 2).Append(t.name).Append(t.gameObject.activeSelf ? "" : " (off)");
		var l = t.GetComponent<UILabel>(); if (l != null) sb.Append(" '" + l.text + "'");
		sb.AppendLine();
		foreach (Transform c in t) sb.Append(Tree(c, d + 1));
		return sb.ToString();
	}

	[Fact]
	public void Probe()
	{
		var w = new StreamWriter("/tmp/jobsB/probe.log") { AutoFlush = true };
		Console.SetOut(w);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", StartServer());
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		if (!registered) { EngineHost.RegisterScene("Title0", typeof(CollectionTests)); EngineHost.RegisterScene("MainLobby", typeof(MainLobbyController)); registered = true; }
		Reply(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO, ReplyFile("COMM_PROTOCOL_LOAD_HERO_INFO"));
		foreach (var c in new[] { "COMM_PROTOCOL_SELECT_WORLD", "COMM_PROTOCOL_LOAD_ITEM_INFO", "COMM_PROTOCOL_LOAD_STORYMODE_STAGE", "COMM_PROTOCOL_LOAD_PICTORIAL_BOOK", "COMM_PROTOCOL_LOADSPELL" })
			try { Reply(Enum.Parse<PacketCode>(c), ReplyFile(c)); } catch (Exception e) { Console.WriteLine(c + ": " + e); }
		SceneManager.LoadScene("MainLobby");
		Frames(5);
		foreach (eUI ui in new[] { eUI.UI_HERO_STATISTICS, eUI.UI_PICTORIAL_BOOK, eUI.UI_FRIENDS, eUI.UI_ACCOUNT_SKILL, eUI.UI_SPELL_HOUSE, eUI.UI_CREATOR })
		{
			Console.WriteLine("--- open " + ui);
			try { MainLobbyController.mc.OpenMenu(ui); Frames(5); } catch (Exception e) { Console.WriteLine(e); }
			Frames(30);
			Console.WriteLine("sent: " + (Singleton<NetWorkObject>.instance.LastSendPacket == null ? "" : Singleton<NetWorkObject>.instance.LastSendPacket.packet_code.ToString()));
			Console.WriteLine(Screen());
			if (ui == eUI.UI_HERO_STATISTICS) Console.WriteLine(Tree(MainLobbyController.mc.GetUI(ui).transform, 0));
			try { MainLobbyController.mc.PopUIStack(); Frames(2); } catch (Exception e) { Console.WriteLine(e); }
		}
		w.Flush();
	}
}
