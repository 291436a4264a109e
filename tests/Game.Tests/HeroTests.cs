using System;
using System.IO;
using System.Linq;
using System.Text;
using PD.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HeroTests
{
	static bool registered;

	static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.RunFrame(1f / 30f); }

	static void Load(PacketCode code, string fields)
	{
		Singleton<NetWorkObject>.instance.GetPacket(code, null);
		Singleton<NetWorkObject>.instance.RecvParser(NetWorkObject.EncodePacket("{\"result\":0,\"protocol\":" + (int)code + "," + fields + "}"), false);
	}

	static string Reply(string name)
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

	static string Tree(Transform t, int d = 0)
	{
		if (!t.gameObject.activeInHierarchy) return "";
		var sb = new StringBuilder(new string(' ', d * 2) + t.name + " [" + string.Join(",", t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name)) + "]\n");
		foreach (Transform c in t) sb.Append(Tree(c, d + 1));
		return sb.ToString();
	}

	[Fact]
	public void Probe()
	{
		var w = new StreamWriter("/tmp/jobsA/probe.log") { AutoFlush = true };
		Console.SetOut(w);
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		if (!registered) { EngineHost.RegisterScene("Title0", typeof(HeroTests)); EngineHost.RegisterScene("MainLobby", typeof(MainLobbyController)); registered = true; }
		Load(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO, Reply("COMM_PROTOCOL_LOAD_HERO_INFO"));
		Load(PacketCode.COMM_PROTOCOL_LOAD_ITEM_INFO, Reply("COMM_PROTOCOL_LOAD_ITEM_INFO"));
		Console.WriteLine("heroes " + Singleton<AccountInfo>.instance.Heroes.Count);
		SceneManager.LoadScene("MainLobby");
		Frames(5);
		Console.WriteLine("--- open hero");
		MainLobbyController.mc.OpenMenu(eUI.UI_HERO);
		Frames(5);
		Console.WriteLine(Screen());
		Console.WriteLine(Tree(MainLobbyController.mc.GetUI(eUI.UI_HERO).transform));
		w.Flush();
	}
}
