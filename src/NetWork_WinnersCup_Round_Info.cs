/*
 * Requests a winners cup league view by league rank, grade, group and round. On a zero result,
 * Recv hands the reply to ReadLeague before netCallback and ClearData. ReadLeague is static and
 * also serves the league total result reply, so both replies write the same ArenaCupDatas
 * singleton: first the league and round fields, then the user and bracket lists, then the optional
 * league and reward lists and the ban picks. The player's own row also copies the league and last
 * round into AccountInfo.ArenaCup, and the read ends by clearing ArenaCupDatas.isDirty.
 */
using System;

/// <summary>
/// Loads a winners cup league's round state: the current and last rounds, the player's group and
/// the league's players (the users of the groups and the tournament bracket), the leagues to view
/// and the reward tiers.
/// </summary>
internal class NetWork_WinnersCup_Round_Info : NetWork_Base
{
	public NetWork_WinnersCup_Round_Info() { packet_code = PacketCode.COMM_PROTOCOL_WINNERSCUP_ROUND_INFO; }

	public void Send(int league_rank, int league_grade, int group_num, int round)
	{
		packet.Add(packet_string.league_rank, league_rank);
		packet.Add(packet_string.league_grade, league_grade);
		packet.Add(packet_string.group_num, group_num);
		packet.Add(packet_string.round, round);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet, -2, false, false);
		int result = 0;
		json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		ReadLeague(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}

	/// <summary>Reads the league, its rounds and its players into ArenaCupDatas.</summary>
	public static void ReadLeague(JSONObject json)
	{
		ArenaCupDatas datas = Singleton<ArenaCupDatas>.instance;
		// Each enum is seeded with its current value so that a reply lacking the field writes the
		// same value back; the int fields read directly work the same way.
		int value = (int)datas.eLeagueRank;
		json.GetField(ref value, packet_string.league_rank);
		datas.eLeagueRank = (ArenaCupInfo.ELeagueRank)value;
		json.GetField(ref datas.iLeagueGrade, packet_string.league_grade);
		json.GetField(ref datas.iGroupNum, packet_string.group_num);
		value = (int)datas.eCurRoundState;
		json.GetField(ref value, packet_string.round);
		datas.eCurRoundState = (ArenaCupInfo.ERoundState)value;
		value = (int)datas.eLastRoundState;
		json.GetField(ref value, packet_string.last_round);
		datas.eLastRoundState = (ArenaCupInfo.ERoundState)value;
		value = (int)datas.eCupStatus;
		json.GetField(ref value, packet_string.status);
		datas.eCupStatus = (ArenaCupDatas.ECupStatus)value;
		value = (int)datas.eUserState;
		json.GetField(ref value, packet_string.type);
		datas.eUserState = (ArenaCupDatas.EUserState)value;

		// Both lists are emptied on every read, even when user_list is absent, unlike the league
		// and reward lists below.
		datas.ListUserInfo.Clear();
		datas.ListTournamentItemInfo.Clear();
		JSONObject users = json.GetField(packet_string.user_list);
		for (int i = 0; users != null && i < users.Count; ++i)
		{
			JSONObject row = users[i];
			ArenaCupUserInfo user = new ArenaCupUserInfo();
			TournamentUserInfo bracket = new TournamentUserInfo();
			row.GetField(ref user.uid, packet_string.user_seq);
			row.GetField(ref user.db_index, packet_string.db_index);
			row.GetField(ref user.userName, packet_string.nickname);
			row.GetField(ref user.iLevel, packet_string.level);
			row.GetField(ref user.iCurPoint, packet_string.point);
			row.GetField(ref user.iCurRank, packet_string.rank);
			row.GetField(ref user.iMatchNum, packet_string.match_num);
			row.GetField(ref user.iArenaGrade, packet_string.arena_grade);
			row.GetField(ref user.iRoundOf16GroupNum, packet_string.group_num);
			int round = 0;
			row.GetField(ref round, packet_string.last_round);
			user.eLastRound = (ArenaCupInfo.ERoundState)round;
			// DetailInfo is created only when the row has count, and here it holds just the attack
			// count.
			if (row.GetField(packet_string.count) != null)
			{
				user.DetailInfo = new ArenaCupUserInfo.SDetailInfo();
				row.GetField(ref user.DetailInfo.canAtkCount, packet_string.count);
			}
			JSONObject heroes = row.GetField(packet_string.hero_list);
			// Each hero's five fields stay 0 where the row lacks them.
			for (int h = 0; heroes != null && h < heroes.Count; ++h)
			{
				int index = 0, slot = 0, grade = 0, level = 0, dk = 0;
				heroes[h].GetField(ref index, packet_string.hero_index);
				heroes[h].GetField(ref slot, packet_string.position);
				heroes[h].GetField(ref grade, packet_string.grade);
				heroes[h].GetField(ref level, packet_string.level);
				heroes[h].GetField(ref dk, packet_string.deathknight_floor);
				user.ListHeroInfo.Add(new ArenaCupUserInfo.SHeroInfo(index, slot, grade, level, dk));
			}
			datas.ListUserInfo.Add(user);
			// The league the player's own row is listed in is the player's league, and the row's last round the player's round.
			if (user.uid == Singleton<NetWorkObject>.instance.m_UserSeq)
			{
				ArenaCupInfo cup = Singleton<AccountInfo>.instance.ArenaCup;
				cup.eLeagueRank = datas.eLeagueRank;
				cup.iLeagueGrade = datas.iLeagueGrade;
				cup.eLastRound = user.eLastRound;
			}

			// Each user row also yields a bracket entry at the same index, so
			// ListTournamentItemInfo[i] and ListUserInfo[i] describe the same user.
			bracket.uid = user.uid;
			bracket.userName = user.userName;
			bracket.iRoundOf16GroupNum = user.iRoundOf16GroupNum;
			row.GetField(ref bracket.iQuarterFinalsMatchNum, packet_string.quarter_match_num);
			row.GetField(ref bracket.iSemiFinalsMatchNum, packet_string.semi_match_num);
			// The bracket's trophy point is the user's current point from the same row.
			bracket.iTrophyPoint = user.iCurPoint;
			bracket.lastRound = user.eLastRound;
			datas.ListTournamentItemInfo.Add(bracket);
		}
		// The leagues the player may view and the cup's reward tiers, where the reply carries them.
		JSONObject leagues = json.GetField(packet_string.league_list);
		// Cleared only when league_list is present, so a reply without it keeps the previous
		// leagues.
		if (leagues != null) datas.ListArenaCupLeagueInfo.Clear();
		for (int i = 0; leagues != null && i < leagues.Count; ++i)
		{
			ArenaCupLeagueInfo league = new ArenaCupLeagueInfo();
			int rank = 0;
			leagues[i].GetField(ref rank, packet_string.league_rank);
			league.eLeagueRank = (ArenaCupInfo.ELeagueRank)rank;
			leagues[i].GetField(ref league.iLeagueGrade, packet_string.league_grade);
			datas.ListArenaCupLeagueInfo.Add(league);
		}
		JSONObject rewards = json.GetField(packet_string.reward_list);
		// Likewise, the reward tiers are replaced only when reward_list is present.
		if (rewards != null) datas.ListArenaCupRewardItem.Clear();
		for (int i = 0; rewards != null && i < rewards.Count; ++i)
		{
			ArenaCupRewardItem reward = new ArenaCupRewardItem();
			rewards[i].GetField(ref reward.iCrystalCount, packet_string.crystal);
			rewards[i].GetField(ref reward.iSoulStoneCount, packet_string.soulstone);
			datas.ListArenaCupRewardItem.Add(reward);
		}
		// This week's and next week's banned heroes (upgrade ids), where the reply carries them.
		JSONObject thisWeek = json.GetField(packet_string.ban_pick);
		// Exactly two entries are needed: [a, b] passes a and b on, while one or three entries
		// leave the ban picks unchanged.
		if (thisWeek != null && thisWeek.Count == 2)
		{
			Singleton<AccountInfo>.instance.ArenaCup.SetThisWeekBanPick((int)thisWeek[0].i, (int)thisWeek[1].i);
		}
		JSONObject nextWeek = json.GetField(packet_string.next_ban_pick);
		if (nextWeek != null && nextWeek.Count == 2)
		{
			Singleton<AccountInfo>.instance.ArenaCup.SetNextWeekBanPick((int)nextWeek[0].i, (int)nextWeek[1].i);
		}
		// Marked clean only once every part of the reply has been read.
		datas.isDirty = false;
	}
}
