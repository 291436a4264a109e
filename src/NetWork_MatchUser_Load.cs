using System;

/// <summary>
/// Loads the league opponents for normal battles (a paid refresh when asked), with the time of the
/// next free refresh and the bonus for having beaten them all; rows read as the defence record's.
/// </summary>
internal class NetWork_MatchUser_Load : NetWork_Base
{
	public NetWork_MatchUser_Load() { packet_code = PacketCode.COMM_PROTOCOL_MATCHUSER_LOAD; }

	public void Send(bool bRefresh)
	{
		packet.Add(packet_string.is_refresh, bRefresh ? 1 : 0);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet);
		int result = 0;
		json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		ArenaInfo arena = Singleton<AccountInfo>.instance.Arena;
		RecvNetData.ReadCrystalInfo(json);
		string time = string.Empty;
		json.GetField(ref time, packet_string.refresh_time);
		if (!DateTime.TryParse(time, out arena.DtRefreshTime))
			arena.DtRefreshTime = DateTime.MinValue;
		arena.iNomalAllClearBonusArenaPt = 0;
		json.GetField(ref arena.iNomalAllClearBonusArenaPt, packet_string.add_arena_point);

		arena.ListNormalBattle.Clear();
		JSONObject list = json.GetField(packet_string.target_list);
		for (int i = 0; list != null && i < list.Count; ++i)
		{
			JSONObject row = list[i];
			SArenaNormalBattleInfo info = new SArenaNormalBattleInfo();
			row.GetField(ref info.UserSeq, packet_string.user_seq);
			row.GetField(ref info.DbIndex, packet_string.db_index);
			row.GetField(ref info.iHeroIndex, packet_string.hero_index);
			row.GetField(ref info.iHeroGrade, packet_string.hero_grade);
			row.GetField(ref info.iHeroLevel, packet_string.hero_level);
			row.GetField(ref info.iHeroDeathKnightLevel, packet_string.deathknight_floor);
			int league_grade = 0;
			row.GetField(ref league_grade, packet_string.league_grade);
			info.eLeague = (ResArenaLeague.eLeague)league_grade;
			row.GetField(ref info.iLevel, packet_string.level);
			row.GetField(ref info.strNickName, packet_string.nickname);
			row.GetField(ref info.strGuildName, packet_string.guildname);
			row.GetField(ref info.iTrophyCount, packet_string.league_point);
			row.GetField(ref info.iAtkCount, packet_string.attack_point);
			row.GetField(ref info.iDefCount, packet_string.defence_point);
			// A row already beaten shows as won and can no longer be fought.
			row.GetField(ref info.bVictory, packet_string.win);
			row.GetField(ref info.iBanHeroIndex, packet_string.ban_pick);
			arena.ListNormalBattle.Add(info);
		}

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
