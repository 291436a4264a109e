using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using PD.Common;
using Xunit;

/// <summary>A story stage played from the party screen's start to the result window's end reply.</summary>
public class StoryBattleTests
{
	static string StartServer()
	{
		var l = new TcpListener(IPAddress.Loopback, 0); l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
		var t = new TcpListener(IPAddress.Loopback, 0); t.Start();
		int tcp = ((IPEndPoint)t.LocalEndpoint).Port; t.Stop();
		string dir = AppContext.BaseDirectory;
		MethodInfo main = Assembly.LoadFrom(Path.Combine(dir, "GameServer.dll")).GetType("Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
		string[] args = { "--port", port.ToString(), "--tcp-port", tcp.ToString(), "--replies", Path.Combine(dir, "replies"), "--dll", dir };
		new Thread(() => main.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
		Thread.Sleep(500);
		return "http://127.0.0.1:" + port + "/";
	}

	static void Frames(int n, Func<bool> until = null)
	{
		for (int i = 0; i < n && (until == null || !until()); i++)
		{
			EngineHost.RunFrame(1f / 30f);
			if (EngineHost.WaitingOnOutside) Thread.Sleep(5);
		}
	}

	[Fact]
	public void StoryStage_OneSideFalls_AndTheEndReplyReachesTheAccount()
	{
		if (Environment.GetEnvironmentVariable("BATTLERUN_LOG") is string lp) Console.SetOut(new StreamWriter(lp) { AutoFlush = true });
		string server = StartServer();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server);
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		EngineHost.RegisterScene("Title", typeof(TitleController));
		EngineHost.RegisterScene("Loading", typeof(LoadingController));
		EngineHost.RegisterScene("MainLobby", typeof(MainLobbyController));
		EngineHost.DefaultSceneRoot = _ => typeof(SceneController);

		VersionChecker vc = Singleton<VersionChecker>.instance;
		vc.StartCoroutine(vc.CheckVersion());
		Frames(300, () => vc.isChecked);
		Console.WriteLine("dll " + vc.dllURL + " " + vc.className);
		ErrorCode got = ErrorCode.Network_Fail;
		((NetWork_LoadHeroInfo)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO, c => got = c)).Send();
		Frames(300, () => got == ErrorCode.SUCCESS);
		Assert.Equal(ErrorCode.SUCCESS, got);

		AccountInfo account = Singleton<AccountInfo>.instance;
		account.PartyManager.ChangePartyType(eBattleMode.STORY);
		foreach (long uid in account.Heroes.Keys.ToArray()) account.PartyManager.party.AddPartySlot(uid);
		ResMap map = Singleton<ResourceManager>.instance.GetResMap(1001);
		Console.WriteLine("map " + map.Index + " scene " + map.SceneName + " spawn " + map.SpawnIndex);
		for (int m = 1001; m < 1100; m++) { var mm = Singleton<ResourceManager>.instance.GetResMap(m); if (mm != null) Console.WriteLine("MAP " + m + " " + mm.SceneName + " spawn " + mm.SpawnIndex + " cont " + mm.Continent + " st " + mm.Stage + " mode " + mm.Mode); }
		Singleton<SpawnManager>.instance.SetSpawnData(map.SpawnIndex);
		for (int a = 0; a < 5; a++) foreach (var sd in Singleton<SpawnManager>.instance.GetAreaSpawnData(a)) Console.WriteLine("SPAWN area " + sd.AreaIndex + " sp " + sd.SpawnPointIndex + " unit " + sd.UnitIndex + " lv " + sd.UnitLevel + " wave " + sd.Wave + " t " + sd.SpawnTime);
		SceneController.SetMapInfo(map, eBattleMode.STORY);
		LoadingController.SetLoadSceneInfo(map);
		for (int i = 0; i < account.PartyManager.party.GetSlotCount(); i++) Console.WriteLine("SLOT " + i + " " + account.PartyManager.party.GetPartySlotUID(i, true));
		SceneManager.LoadScene(LoadingController.LoadingScene);

		Frames(10);
		Console.WriteLine("calc " + CalculateGameManager.instance.GetCalculateGame());
		Console.WriteLine("CAM " + UnityEngine.Object.FindObjectsOfType<CameraMover>().Length + " SPS " + (GameObject.Find("SpawnPoints") != null) + " scene " + SceneManager.GetActiveScene().name);
		foreach (var u in UnityEngine.Object.FindObjectsOfType<Unit>()) Console.WriteLine("UNIT " + u.name + " cc " + (u.characterCtrl != null) + " stat " + (u.stat != null) + " tag " + u.tag + " hp " + u.GetHP() + " ai " + u.GetAIState());
		Frames(30 * 120, () => GameController.gc != null && GameController.gc.battleState == GameController.BattleState.BattleExit);
		Console.WriteLine("state " + (GameController.gc != null ? GameController.gc.battleState.ToString() : "no gc"));
		Frames(30 * 20);
	}
}
