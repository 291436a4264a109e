using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using PD.Common;
using Xunit;
using static GameHost;

/// <summary>Guild, guild raid, guild war and personal raid, played from the lobby against the server stand-in.</summary>
public class GuildTests
{
	/// <summary>
	/// Battles are told apart from the lobby by this name: StartBattle waits for it to stop being
	/// "MainLobby", and refused starts assert it still is.
	/// </summary>
	static string Scene() { return SceneManager.GetActiveScene().name; }

	// The player's heroes shared out over the party's teams.
	static void Fill()
	{
		PartyManager pm = Singleton<AccountInfo>.instance.PartyManager;
		long[] heroes = Singleton<AccountInfo>.instance.Heroes.Keys.ToArray();
		int teams = pm.GetMaxPartyCount();
		// Round-robin over the teams: a hero at index i goes to team i mod teams. With 5 heroes
		// and 3 teams, team 0 gets heroes 0 and 3, team 1 gets 1 and 4, and team 2 gets 2. So each
		// hero is added to one team only.
		for (int t = 0; t < teams; t++)
		{
			// The team is picked before its slots are added, because AddPartySlot goes through
			// pm.party.
			pm.SetCurPartyNumber(t);
			for (int i = t; i < heroes.Length; i += teams) pm.party.AddPartySlot(heroes[i]);
		}
		// Team 0 is left current once every team is filled.
		pm.SetCurPartyNumber(0);
	}

	// Start on the open party screen; a not-full party asks first, and the player fights anyway.
	static void StartBattle(MonoBehaviour party)
	{
		// The message box appears only when the party is not full. When no box shows, Confirm is
		// skipped and the start goes on directly.
		party.SendMessage("OnClick_BattleStart");
		Frames(10);
		if (GameObject.Find("PopupMessagebox(Clone)") != null) Confirm();
		// Waits at most 90 frames; a refused start stays in the lobby, and the caller's assertions
		// catch that.
		Frames(90, () => Scene() != "MainLobby");
	}

	// The heroes shared out on the open party screen, then its start.
	static void FillAndStart() { Fill(); StartBattle(MainLobbyController.mc.GetUI(eUI.UI_PARTY)); }

	// The guild raid's boss page opened from the lobby.
	static UIGuildRaidMng GuildRaid()
	{
		MainLobbyController mc = GuildLobby();
		mc.lobby.OnClick_GuildRaid();
		Frames(60);
		return (UIGuildRaidMng)mc.GetUI(eUI.UI_GUILDRAID);
	}

	// The personal raid's boss page opened from the lobby.
	static UIPersonalRaidMng PersonalRaid(MainLobbyController mc)
	{
		mc.lobby.OnClick_PersonalRaid();
		Frames(30);
		return (UIPersonalRaidMng)mc.GetUI(eUI.UI_PERSONALRAID);
	}

	[Fact]
	public void Guild_FindByFilterAndByName_ThenMake_TheInfoPageShowsTheGuildAndItsMembers()
	{
		MainLobbyController mc = Lobby();
		mc.MapController2D.OnClickGuildMng();
		Frames(30);
		Assert.Contains("GuildFind/WrapContent/guild_001/LbGuildName: Night Watch", Screen());

		// The third filter choice asks with filter 1; a name search sends the name with filter 0 and lists what it found.
		Transform find = mc.GetUI(eUI.UI_GUILD).transform.Find("GuildFind");
		System.Text.Json.Nodes.JsonObject sent = Sent(Logged(() => Tap(find, "Slider/Buttons2")), PacketCode.COMM_PROTOCOL_LOADGUILD_FIND);
		Assert.Equal(1, (int)sent["is_auto"]);
		// The input's value is set directly, as typed text would leave it, before BtFind is
		// tapped.
		find.Find("Input_Find").GetComponent<UIInput>().value = "Night";
		sent = Sent(Logged(() => Tap(find, "BtFind")), PacketCode.COMM_PROTOCOL_LOADGUILD_FIND);
		Assert.Equal(0, (int)sent["is_auto"]);
		Assert.Equal("Night", (string)sent["search_name"]);
		Assert.Contains("GuildFind/WrapContent/guild_000/LbGuildName: Night Watch", Screen());
		// After the name search, the second row is gone: the list holds only what the search
		// found.
		Assert.DoesNotContain("GuildFind/WrapContent/guild_001/LbGuildName", Screen());

		MakeGuild(mc, "DawnRiders");

		Assert.Equal(501, Singleton<AccountInfo>.instance.guild.uid);
		Assert.Equal(9500, Singleton<AccountInfo>.instance.account.Gold);
		string screen = Screen();
		Assert.Contains("GuildInfo/LbGuildName: Local Guild", screen);
		Assert.Contains("GuildInfo/MyInfoParent/LbMyGrade: Guild master", screen);
		Assert.Contains("GuildInfo/WrapContent/member_000/LbNickname: Rival", screen);
	}

	[Fact]
	public void GuildMake_ANameWithASpaceIsRefused_GoldShortOfTheCostIsRefused()
	{
		MainLobbyController mc = Lobby();
		MakeGuild(mc, "Dawn Riders");
		// A name with a space is refused, so the guild uid stays 0 and a fail message is shown
		// instead.
		Assert.Equal(0, Singleton<AccountInfo>.instance.guild.uid);
		Assert.Equal("Guild fail info", Message());
		// The box is closed so that the make popup, still open, takes the next click.
		Confirm();

		// The account's gold is set to 100, below the 500 the refusal message names.
		Singleton<AccountInfo>.instance.account.Gold = 100;
		Popup_GuildMake.instance.Input_GuildName.value = "DawnRiders";
		Popup_GuildMake.instance.transform.Find("ConfirmCreate").gameObject.SendMessage("OnClick");
		Frames(30);
		Assert.Equal(0, Singleton<AccountInfo>.instance.guild.uid);
		Assert.Equal("Making a guild costs 500 gold.", Message());
	}

	[Fact]
	public void GuildMain_NotAMemberReply_LeavesTheGuild()
	{
		Lobby();
		// The player is marked a member first, so the test can check that the reply clears it.
		Singleton<AccountInfo>.instance.guild.uid = 501;
		// got starts at SUCCESS, so the assertion below proves the callback ran with the reply's
		// error.
		ErrorCode got = ErrorCode.SUCCESS;
		Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOADGUILD_MAIN, c => got = c);
		// The reply carries only a result and a protocol. It is fed straight through RecvParser
		// with no request sent.
		Singleton<NetWorkObject>.instance.RecvParser(NetWorkObject.EncodePacket("{\"result\":" + (int)ErrorCode.ERROR_not_guild_member + ",\"protocol\":" + (int)PacketCode.COMM_PROTOCOL_LOADGUILD_MAIN + "}"), false);
		Assert.Equal(ErrorCode.ERROR_not_guild_member, got);
		Assert.Equal(0, Singleton<AccountInfo>.instance.guild.uid);
	}

	[Fact]
	public void GuildRaid_BossPageThenPractice_StartsThePracticeBattle_WhoseBossHasAHundredMillionHealth()
	{
		UIGuildRaidMng raid = GuildRaid();
		string screen = Screen();
		Assert.Contains("MainPage/LbBossname: Raid Boss", screen);
		Assert.Contains("MainPage/uiMembers/LbMyPracticeCount: (5/5)", screen);
		Assert.Contains("MainPage/LbBossHpPer: 100.00% Boss HP 100,000", screen);

		raid.MainPage.OnClickPracticeMode();
		Frames(30);
		FillAndStart();

		Assert.Equal(eBattleMode.GUILDRAID_PRACTICE, SceneController.Mode);
		Assert.Equal(2001, SceneController.MapInfo.Index);
		Assert.Contains(Scene(), new[] { LoadingController.LoadingScene, SceneController.MapInfo.SceneName });

		// Waits up to 900 frames until the raid controller has a boss and the battle has begun.
		Frames(900, () => GameController.gc is GameController_Raid r && r.unitBoss != null && r.battleState == GameController.BattleState.BattleBegin);
		var gc = (GameController_Raid)GameController.gc;
		// 1e8 is the hundred million of the test's name, both as the boss's max HP and as the
		// raid's start HP.
		Assert.Equal(1e8, gc.unitBoss.stat.MaxHP);
		Assert.Equal(1e8, gc.StartHP);
	}

	[Fact]
	public void GuildRaid_NoPlaysLeft_TheStartIsRefused()
	{
		UIGuildRaidMng raid = GuildRaid();
		// Only the player's own member row, keyed by his user seq, loses its plays.
		Singleton<AccountInfo>.instance.guild.members[Singleton<NetWorkObject>.instance.m_UserSeq].RaidPlayCount = 0;
		raid.MainPage.OnClickStart();
		Frames(30);
		Fill();
		// The start is sent directly rather than through StartBattle, so no confirm closes the
		// refusal message before it is read.
		MainLobbyController.mc.GetUI(eUI.UI_PARTY).SendMessage("OnClick_BattleStart");
		Frames(30);
		Assert.Equal("No enough play count", Message());
		Assert.Equal("MainLobby", Scene());
	}

	[Fact]
	public void GuildWar_TheMapListsTheGuards_TheFirstIsAttacked_HisOwnPartyShownAndStarted()
	{
		MainLobbyController mc = GuildLobby();
		mc.lobby.OnClick_GuildWar();
		Frames(60);
		var war = (UIGuildWar)mc.GetUI(eUI.UI_GUILDWAR);
		Assert.Contains("UIGuildWar(Clone)/Guild1/LbName: Night Watch", Screen());

		war.transform.Find("Guild1").gameObject.SendMessage("OnClick");
		Frames(30);
		string screen = Screen();
		Assert.Contains("UIGuildWarMap/LbGuildName: Night Watch", screen);
		Assert.Contains("UIGuildWarMap/GuildItem/LbName: Night Watch", screen);
		Assert.Contains("GuardGrid/UIGW_GuildGuard0/LbName: Ironhide", screen);
		Assert.Contains("GuardGrid/UIGW_GuildGuard1/LbName: Nightshade", screen);
		MonoBehaviour party = null;
		// One log covers both the attack-party load and the start, so each request's target_seq
		// can be checked below.
		string log = Logged(() =>
		{
			war.transform.Find("UIGuildWarMap/GuardGrid/UIGW_GuildGuard0").gameObject.SendMessage("OnClick");
			Frames(60);
			Assert.Equal(eUI.UI_GUILDWAR_PARTY, MainLobbyController.GetCurrentUI());
			Assert.Contains("EnemySlots/LbDeckPower: 1,300", Screen());   // Ironhide's row: power 1,300, a knight leads

			party = mc.GetUI(eUI.UI_GUILDWAR_PARTY);
			party.SendMessage("OnClick_AutoParty");
			Confirm();
			Assert.True(Singleton<AccountInfo>.instance.PartyManager.party.GetExistSlotCount() > 0);
			StartBattle(party);
		});
		// The same guard's seq has to reach both the party load and the battle start.
		Assert.Equal(2003, (long)Sent(log, PacketCode.COMM_PROTOCOL_GUILDWAR_LOADATTACK_PARTY)["target_seq"]);
		Assert.Equal(2003, (long)Sent(log, PacketCode.COMM_PROTOCOL_GUILDWAR_START)["target_seq"]);
		EnemyPartyInfo enemy = Singleton<AccountInfo>.instance.EnemyParty;
		Assert.Equal("Ironhide", enemy.strUserName);
		// The leader hero's index ties the enemy party to the knight shown in Ironhide's row.
		Assert.Equal(130001001, enemy.Heroes[enemy.lLeaderHeroSeq].heroIndex);

		Assert.Equal(eBattleMode.GUILDWAR, SceneController.Mode);
		Assert.Contains(Scene(), new[] { LoadingController.LoadingScene, SceneController.MapInfo.SceneName });
	}

	[Fact]
	public void GuildWar_NeverInAGuild_CannotEnter()
	{
		Lobby().lobby.OnClick_GuildWar();
		Frames(10);
		Assert.Equal("Guild war can not enter", Message());
		Assert.Equal(eUI.UI_LOBBY, MainLobbyController.GetCurrentUI());
	}

	[Fact]
	public void GuildWar_NoAttacksLeft_TheStartIsRefused()
	{
		MonoBehaviour party = GuildWarParty();
		// With no attacks left, the start must stop before the battle scene loads.
		Singleton<AccountInfo>.instance.account.GuildWarRemainCount = 0;
		party.SendMessage("OnClick_BattleStart");
		Frames(10);
		Assert.Equal("Gw low attack count", Message());
		Assert.Equal("MainLobby", Scene());
	}

	[Fact]
	public void PersonalRaid_BossPageThenEnter_StartsTheRaidOnTheBossMap_TheBeatenBossesResultShowsTheEndReplysGold()
	{
		MainLobbyController mc = Lobby();
		// The clear count is reset before the boss page opens and reads it.
		Singleton<AccountInfo>.instance.PersonalRaid.clearCount = 0;
		UIPersonalRaidMng raid = PersonalRaid(mc);
		string screen = Screen();
		Assert.Contains("UIPersonalRaidMng(Clone)/MainPage/LbBossName: Raid Boss", screen);
		Assert.Contains("UIPersonalRaidMng(Clone)/MainPage/LbClearCount: (19/19)", screen);

		raid.OnClick_Enter();
		Frames(30);
		Assert.Equal(eBattleMode.PERSONALRAID, SceneController.Mode);
		Assert.Equal(2001, SceneController.MapInfo.Index);
		FillAndStart();
		Assert.Contains(Scene(), new[] { LoadingController.LoadingScene, SceneController.MapInfo.SceneName });

		// Up to 9000 frames (300 s at 1/30 s a frame) for the battle to end and the result window
		// to show. The further 150 frames run before the gold label is read.
		Frames(9000, () => UnityEngine.Object.FindObjectOfType<UIResultWindow_PersonalRaid>()?.gameObject.activeInHierarchy == true);
		Frames(150);
		Assert.Contains("UIResultWindow_PersonalRaid(Clone)/LbTakeGold/Label: +300", Screen());
	}

	[Fact]
	public void PersonalRaid_NoBossOpen_EnterIsOff()
	{
		MainLobbyController mc = Lobby();
		// With no boss open, the page is expected to disable Enter and show a zero remaining time.
		Singleton<AccountInfo>.instance.PersonalRaid.Status = SBigBossInfo.eStatus.None;
		Assert.False(PersonalRaid(mc).BtEnter.isEnabled);
		Assert.Contains("UIPersonalRaidMng(Clone)/MainPage/LbRemainTime: 00:00:00", Screen());
	}
}
