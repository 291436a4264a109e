/*
 * Hands built JSON replies straight to each request's Recv and checks what reading them writes
 * into AccountInfo and onto the request: arena league changes and gains, guild boss gold, hero
 * experience and mails, raid records, cup bests and instructor data. Request fetches the request
 * with a callback that writes the shared got field, and Reply wraps a body under its block name.
 */
using System.Collections.Generic;
using PD.Common;
using Xunit;

/// <summary>Replies whose reading carries rules, handed to the request's Recv as NetWorkObject hands them.</summary>
public class RequestReplyTests
{
	/// <summary>
	/// Last code a request's callback reported. Every test shares it, and each Request call first
	/// resets it to a failure value, so a later SUCCESS can only come from that request.
	/// </summary>
	static ErrorCode got;

	static T Request<T>(PacketCode code) where T : NetWork_Base
	{
		got = ErrorCode.Network_Fail;
		return (T)Singleton<NetWorkObject>.instance.GetPacket(code, c => got = c);
	}

	static JSONObject Reply(string block, JSONObject body)
	{
		// Produces {"result":0,"<block>":body}; each test pairs this zero result with a SUCCESS
		// callback.
		JSONObject reply = JSONObject.Create();
		reply.AddField("result", 0);
		reply.AddField(block, body);
		return reply;
	}

	static JSONObject Arena(int leagueGrade, int nowArenaPoint)
	{
		// Fixed gains of every arena reply; only the league grade and the arena point differ
		// between tests.
		JSONObject arena = JSONObject.Create();
		arena.AddField("addgold", 300);
		arena.AddField("now_gold", 5300);
		arena.AddField("now_trophy", 1020);
		arena.AddField("add_trophy", 20);
		arena.AddField("league_grade", leagueGrade);
		arena.AddField("now_arena_point", nowArenaPoint);
		return arena;
	}

	[Fact]
	public void ArenaEnd_HigherLeagueInReplyIsAPromotion_GainsAreTheRepliedGoodsAndTheArenaPointRise()
	{
		AccountInfo account = AccountInfo.instance;
		account.account.ArenaRank = ResArenaLeague.eLeague.Bronze3;
		// Starting arena point 100, so the replied 130 gives a gain of 130 - 100 = 30.
		account.account.Arenapoint = 100;
		NetWork_ArenaEnd end = Request<NetWork_ArenaEnd>(PacketCode.COMM_PROTOCOL_ARENA_END);

		end.Recv(Reply("arena", Arena((int)ResArenaLeague.eLeague.Bronze2, 130)).ToString());

		Assert.Equal(ErrorCode.SUCCESS, got);
		Assert.Equal(ResArenaLeague.eLeague.Bronze3, end.eOldLeague);
		Assert.Equal(ResArenaLeague.eLeague.Bronze2, end.eNewLeague);
		Assert.Equal(ResArenaLeague.eLeague.Bronze2, account.account.ArenaRank);
		Assert.Equal(NetWork_League_Load.eLeagueStatus.LEAGUE_UP, account.Arena.eLeagueChange);
		Assert.Equal(1020, account.Arena.CurMyInfo.iTrophyCount);
		Assert.Equal(300, end.iAddGold);
		// Gold ends at the replied now_gold of 5300, while addgold's 300 is held on the request as
		// the gain.
		Assert.Equal(5300, account.account.Gold);
		Assert.Equal(30, end.iAddArenaPoint);
		Assert.Equal(130, account.account.Arenapoint);
	}

	[Fact]
	public void ArenaEnd_LowerLeagueInReplyIsADemotion()
	{
		AccountInfo.instance.account.ArenaRank = ResArenaLeague.eLeague.Silver3;
		NetWork_ArenaEnd end = Request<NetWork_ArenaEnd>(PacketCode.COMM_PROTOCOL_ARENA_END);

		end.Recv(Reply("arena", Arena((int)ResArenaLeague.eLeague.Bronze1, 0)).ToString());

		// Bronze1 is expected to sit below Silver3 in the enum's order, which this comparison
		// relies on.
		Assert.True(end.eNewLeague < end.eOldLeague);
		Assert.Equal(NetWork_League_Load.eLeagueStatus.LEAGUE_DOWN, AccountInfo.instance.Arena.eLeagueChange);
	}

	[Fact]
	public void GuildBigBossEnd_AddsGoldAndHeroExpAndKeepsMailOnlyWhenFlagged()
	{
		AccountInfo account = AccountInfo.instance;
		// Registered under seq 77, the hero_seq the reply row names, so the row's level and exp
		// land on this object.
		HeroInfo hero = new HeroInfo(77, 0);
		account.Heroes[77] = hero;
		JSONObject heroRow = JSONObject.Create();
		heroRow.AddField("hero_seq", 77);
		heroRow.AddField("hero_now_exp", 450);
		heroRow.AddField("hero_now_level", 12);
		JSONObject heroes = JSONObject.Create();
		heroes.Add(heroRow);
		JSONObject clear = JSONObject.Create();
		clear.AddField("addgold", 1000);
		clear.AddField("now_gold", 9000);
		clear.AddField("hero_info", heroes);
		// bmsg 0 and bfmsg 1: the item mail index 5 is expected as 0, while the first-clear mail
		// index 6 is kept.
		clear.AddField("bmsg", 0);
		clear.AddField("msg_idx", 5);
		clear.AddField("bfmsg", 1);
		clear.AddField("fmsg_idx", 6);
		NetWork_GuildBigBoss_End end = Request<NetWork_GuildBigBoss_End>(PacketCode.COMM_PROTOCOL_GUILDBIGBOSS_END);

		end.Recv(Reply("bigboss", clear).ToString());

		Assert.Equal(ErrorCode.SUCCESS, got);
		Assert.Equal(1000, end.IncGold);
		Assert.Equal(9000, account.account.Gold);
		Assert.Equal(12, hero.level);
		Assert.Equal(450, hero.exp);
		Assert.Equal(0, end.iGetItemMail);
		Assert.Equal(6, end.iFirstItemMail);
	}

	[Fact]
	public void PersonalRaidEnd_NewRecordMovesTheRecord()
	{
		PersonalRaidInfo raid = AccountInfo.instance.PersonalRaid;
		// Old best floor 3; the replied floor 7 with is_newrecord 1 replaces it, together with the
		// time 65000.
		raid.iRankFloor = 3;
		JSONObject clear = JSONObject.Create();
		clear.AddField("floor", 7);
		clear.AddField("time", 65000);
		clear.AddField("is_newrecord", 1);
		NetWork_PersonalRaidEnd end = Request<NetWork_PersonalRaidEnd>(PacketCode.COMM_PROTOCOL_PERSONALRAID_END);

		end.Recv(Reply("personalraid", clear).ToString());

		Assert.True(end.bNewRecord);
		Assert.Equal(7, raid.iRankFloor);
		Assert.Equal(65000, raid.lRankTime);
	}

	[Fact]
	public void PersonalRaidEnd_WithoutNewRecordKeepsTheRecord()
	{
		PersonalRaidInfo raid = AccountInfo.instance.PersonalRaid;
		// Best floor 9 stays because is_newrecord is 0; the replied floor 4 only becomes the last
		// floor.
		raid.iRankFloor = 9;
		JSONObject clear = JSONObject.Create();
		clear.AddField("floor", 4);
		clear.AddField("is_newrecord", 0);
		NetWork_PersonalRaidEnd end = Request<NetWork_PersonalRaidEnd>(PacketCode.COMM_PROTOCOL_PERSONALRAID_END);

		end.Recv(Reply("personalraid", clear).ToString());

		Assert.False(end.bNewRecord);
		Assert.Equal(9, raid.iRankFloor);
		Assert.Equal(4, raid.iLastFloor);
	}

	[Fact]
	public void WinnersCupBattleEnd_PointAboveTheBestIsANewRecord()
	{
		ArenaCupInfo cup = AccountInfo.instance.ArenaCup;
		// In the quarter finals the best to beat is iQuarterFinalsPoint 500, so 650 makes a new
		// best.
		cup.eLastRound = ArenaCupInfo.ERoundState.QuarterFinals;
		cup.iQuarterFinalsPoint = 500;
		JSONObject result = JSONObject.Create();
		result.AddField("point", 650);
		NetWork_WinnersCup_Battle_End end = Request<NetWork_WinnersCup_Battle_End>(PacketCode.COMM_PROTOCOL_WINNERSCUP_BATTLE_END);

		end.Recv(Reply("winnerscup", result).ToString());

		Assert.True(end.isNewArenaCupPoint);
		Assert.Equal(650, cup.iHitBestArenaCupPoint);
	}

	[Fact]
	public void WinnersCupBattleEnd_PointBelowTheBestIsNoRecord()
	{
		ArenaCupInfo cup = AccountInfo.instance.ArenaCup;
		// In the round of 16 the best is iBestHitPoint 800, which 650 does not pass.
		cup.eLastRound = ArenaCupInfo.ERoundState.RoundOf16;
		cup.iBestHitPoint = 800;
		JSONObject result = JSONObject.Create();
		result.AddField("point", 650);
		NetWork_WinnersCup_Battle_End end = Request<NetWork_WinnersCup_Battle_End>(PacketCode.COMM_PROTOCOL_WINNERSCUP_BATTLE_END);
		// Cleared first so the false read afterwards reflects Recv, not a value the request
		// already held.
		end.isNewArenaCupPoint = false;

		end.Recv(Reply("winnerscup", result).ToString());

		Assert.False(end.isNewArenaCupPoint);
		Assert.Equal(800, cup.iBestHitPoint);
	}

	[Fact]
	public void InstructorLoad_OnceLoadedAnswersFromWhatIsHeld()
	{
		JSONObject row = JSONObject.Create();
		row.AddField("level", 4);
		JSONObject list = JSONObject.Create();
		list.Add(row);
		JSONObject reply = Reply("instructor", list);
		// clear_level sits at the top level of the reply, beside the instructor block.
		reply.AddField("clear_level", 3);
		NetWork_Instructor_Load load = Request<NetWork_Instructor_Load>(PacketCode.COMM_PROTOCOL_INSTRUCTOR_LOAD);

		load.Recv(reply.ToString());
		Assert.Equal(3, AccountInfo.instance.Arena.iClearLevel);
		Assert.Equal(new List<int> { 4 }, AccountInfo.instance.Arena.ListInstructorBattle);

		// A second request is sent with no reply fed in; its callback still reports SUCCESS from
		// what the first Recv stored.
		load = Request<NetWork_Instructor_Load>(PacketCode.COMM_PROTOCOL_INSTRUCTOR_LOAD);
		load.Send();
		Assert.Equal(ErrorCode.SUCCESS, got);
	}
}
