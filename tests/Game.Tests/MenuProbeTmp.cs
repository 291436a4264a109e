using System;
using System.IO;
using System.Linq;
using PD.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
using static GameHost;

public class MenuProbeTmp
{
	readonly ITestOutputHelper o;
	public MenuProbeTmp(ITestOutputHelper o) { this.o = o; }

	[Fact]
	public void Probe()
	{
		TextWriter old = Console.Out;
		var report = new System.Text.StringBuilder();
		foreach (eUI ui in Enum.GetValues(typeof(eUI)))
		{
			if (ui <= eUI.UI_LOBBY) continue;
			var sw = new StringWriter();
			Console.SetOut(sw);
			Fresh();
		foreach (PacketCode code in new[] { PacketCode.COMM_PROTOCOL_SELECT_WORLD, PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO, PacketCode.COMM_PROTOCOL_LOAD_ITEM_INFO,
			PacketCode.COMM_PROTOCOL_LOAD_STORYMODE_STAGE, PacketCode.COMM_PROTOCOL_LOAD_PICTORIAL_BOOK, PacketCode.COMM_PROTOCOL_LOADSPELL, PacketCode.COMM_PROTOCOL_LOAD_FRIEND_LIST })
			Reply(code);
		MainLobbyController.StackOpenUI.Clear();
		SceneManager.LoadScene("MainLobby");
		Frames(5);
		MainLobbyController mc = MainLobbyController.mc;
			sw.GetStringBuilder().Clear();
			string thrown = "";
			bool active = false; string type = "-";
			try
			{
				if (ui == eUI.UI_PARTY) mc.OpenBattlePartyMng(Singleton<ResourceManager>.instance.GetResMap(9001), eBattleMode.ARENA, ui);
				else if (ui == eUI.UI_ARENA_CUP_PARTY) mc.OpenBattlePartyMng(Singleton<ResourceManager>.instance.GetResMap(9002), eBattleMode.ARENACUP_DEFENSEPARTY, ui);
				else if (ui == eUI.UI_GUILDWAR_PARTY) mc.OpenBattlePartyMng(null, eBattleMode.GUILDWAR_DEFENSEPARTY, ui);
				else mc.OpenMenu(ui);
				Frames(5); Frames(300, () => !EngineHost.WaitingOnOutside);
				MonoBehaviour s = mc.GetUI(ui);
				active = s != null && s.gameObject.activeInHierarchy; type = s?.GetType().Name ?? "null";
				Console.Out.WriteLine("--- pop");
				mc.PopUIStack();
				Frames(5);
				active = active && !s.gameObject.activeInHierarchy && mc.GetUI(eUI.UI_LOBBY).gameObject.activeInHierarchy;
			}
			catch (Exception e) { thrown = "THROWN " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace; }
			Console.SetOut(old);
			string log = sw.ToString();
			var exc = log.Split("\n").Select((l, i) => (l, i)).Where(x => x.l.StartsWith("[Exception]") || x.l.StartsWith("[Error]")).ToList();
			report.AppendLine($"== {ui}: screen={type} active={active} cur={MainLobbyController.GetCurrentUI()} {thrown}");
			var lines = log.Split("\n");
			foreach (var (l, i) in exc) report.AppendLine(string.Join("\n", lines.Skip(i).Take(6)));
		}
		File.WriteAllText("/tmp/menuprobe-report.txt", report.ToString());
	}
}
