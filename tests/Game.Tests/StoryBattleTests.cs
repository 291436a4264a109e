using System;
using System.IO;
using System.Linq;
using PD.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GameHost;

/// <summary>
/// A story stage as the party screen starts it: the loading scene fetches the server's battle
/// calculation, the map scene's controller spawns both sides, they fight until one falls, and the
/// result window's end request comes back into the account. The game server stand-in runs in-process.
/// </summary>
public class StoryBattleTests
{
	[Fact]
	public void StoryStage_EnemiesFall_AndTheEndReplyReachesTheAccount()
	{
		if (Environment.GetEnvironmentVariable("BATTLERUN_LOG") is string lp) Console.SetOut(new StreamWriter(lp) { AutoFlush = true });
		VersionChecker vc = Singleton<VersionChecker>.instance;
		vc.StartCoroutine(vc.CheckVersion());
		Frames(300, () => vc.isChecked);
		ErrorCode world = ErrorCode.Network_Fail, heroes = ErrorCode.Network_Fail, end = ErrorCode.Network_Fail;
		((NetWork_SelectWorld)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_SELECT_WORLD, c => world = c))
			.Send(new NetWork_AuthCheck.SServer { WorldIndex = 1, DBIndex = 1, UserSeq = 1001 }, "Guest", 1);
		Frames(300, () => world == ErrorCode.SUCCESS);
		((NetWork_LoadHeroInfo)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO, c => heroes = c)).Send();
		Frames(300, () => heroes == ErrorCode.SUCCESS);

		// What the world map and the party screen set before the loading scene (UIPartyMng_Normal.CompletedFadeOut).
		AccountInfo account = Singleton<AccountInfo>.instance;
		account.PartyManager.ChangePartyType(eBattleMode.STORY);
		foreach (long uid in account.Heroes.Keys.ToArray()) account.PartyManager.party.AddPartySlot(uid);
		ResMap map = Singleton<ResourceManager>.instance.GetResMap(1001);
		SceneController.SetMapInfo(map, eBattleMode.STORY);
		LoadingController.SetLoadSceneInfo(map);
		SceneManager.LoadScene(LoadingController.LoadingScene);

		NetWork_StoryModeEnd endRequest = null;
		Frames(30 * 120, () => (endRequest = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_STORYMODE_END) as NetWork_StoryModeEnd) != null
			&& account.account.Gold != 10000);

		Assert.NotNull(CalculateGameManager.instance.GetCalculateGame());
		Unit[] units = Enumerable.Range(0, GameController.gc.GetUnitNum()).Select(GameController.gc.GetUnit).ToArray();   // the battle's units: the fallen hide a while after
		Assert.Equal(2, units.Count(u => u.GetTeamIndex() == 1));
		Assert.All(units.Where(u => u.GetTeamIndex() == 1), u => Assert.True(u.isDied));
		Assert.Contains(units, u => u.GetTeamIndex() == 0 && !u.isDied);
		Assert.Equal(GameController.BattleState.BattleExit, GameController.gc.battleState);
		Assert.Equal(10400, account.account.Gold);   // the end reply's now_gold
		Assert.Equal(400, endRequest.IncGold);
	}

	[Fact]
	public void StoryStart_RefusedWithNoHeroInTheParty()
	{
		Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO));
		MainLobbyController.StackOpenUI.Clear();
		MainLobbyController mc = new GameObject("MainLobby").AddComponent<MainLobbyController>();
		Frames(5);
		AccountInfo account = Singleton<AccountInfo>.instance;
		account.account.GameKey = 30;
		mc.OpenBattlePartyMng(Singleton<ResourceManager>.instance.GetResMap(1001), eBattleMode.STORY);
		Frames(60);
		account.PartyManager.party.ClearPartySlot();
		UIPartyMng_Normal screen = (UIPartyMng_Normal)mc.GetUI(eUI.UI_PARTY);
		screen.OnClick_BattleStart();
		Frames(5);
		Assert.Equal(Localization.Get(LocKeys.Msg_EmptyPartySlot), Singleton_AssetUI<PopupMessagebox>.instance.LbDesc.text);
		Assert.Equal(eUI.UI_PARTY, MainLobbyController.GetCurrentUI());   // no start request: the screen stays
	}
}
