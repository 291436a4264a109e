/// <summary>
/// The league request: the player's own league standing (CurMyInfo), the league's ranking
/// (ListLeagueRanking) and the league-change status since the last load (ArenaInfo.eLeagueChange).
/// </summary>
public class NetWork_League_Load : NetWork_Base
{
	/// <summary>
	/// Recv casts the reply's status straight to this enum, so a value outside 0 to 2 is stored as
	/// an unnamed member.
	/// </summary>
	public enum eLeagueStatus { LEAGUE_NONE = 0, LEAGUE_UP = 1, LEAGUE_DOWN = 2 }

	public NetWork_League_Load() { packet_code = PacketCode.COMM_PROTOCOL_LEAGUE_LOAD; }

	public void Send()
	{
		Singleton<NetWorkObject>.instance.Send(this);
	}

	/// <summary>
	/// Reads one ranking row field by field. It serves both the reply's top level, which holds the
	/// player's own row, and each entry of the info list, so both share one layout. league_grade
	/// arrives as an int and is cast to ResArenaLeague.eLeague.
	/// </summary>
	static SArenaRankInfo ReadRank(JSONObject json)
	{
		SArenaRankInfo info = new SArenaRankInfo();
		int league = 0;
		json.GetField(ref info.iRank, packet_string.rank);
		json.GetField(ref info.UserSeq, packet_string.user_seq);
		json.GetField(ref info.DbIndex, packet_string.db_index);
		json.GetField(ref info.iHeroIndex, packet_string.hero_index);
		json.GetField(ref info.iHeroGrade, packet_string.hero_grade);
		json.GetField(ref info.iHeroLevel, packet_string.hero_level);
		json.GetField(ref info.iHeroDeathKnightLevel, packet_string.deathknight_floor);
		json.GetField(ref info.iLevel, packet_string.level);
		json.GetField(ref info.strNickName, packet_string.nickname);
		json.GetField(ref info.strGuildName, packet_string.guildname);
		json.GetField(ref league, packet_string.league_grade);
		info.eLeague = (ResArenaLeague.eLeague)league;
		json.GetField(ref info.iTrophyCount, packet_string.league_point);
		json.GetField(ref info.iAtkCount, packet_string.attack_point);
		json.GetField(ref info.iDefCount, packet_string.defence_point);
		json.GetField(ref info.iBanHeroIndex, packet_string.ban_pick);
		return info;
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
		// The player's own standing is the reply's top level; the name and level are the account's.
		SArenaRankInfo me = ReadRank(json);
		// The seq, nickname, level and ban hero read from the reply are replaced with the local
		// account's and arena's values, so CurMyInfo shows these values whatever the top level
		// held.
		me.UserSeq = Singleton<NetWorkObject>.instance.m_UserSeq;
		me.strNickName = Singleton<AccountInfo>.instance.account.Nickname;
		me.iLevel = Singleton<AccountInfo>.instance.account.Level;
		me.iBanHeroIndex = arena.iBanHeroIndex;
		arena.CurMyInfo = me;
		int status = 0;
		// The status value arrives as an int, for example 1 for a promotion or 2 for a demotion.
		json.GetField(ref status, packet_string.status);
		arena.eLeagueChange = (eLeagueStatus)status;

		// The ranking is rebuilt from scratch on each load and then sorted with
		// SArenaRankInfo.SortRank, so the final order does not depend on the order the server
		// sends rows.
		arena.ListLeagueRanking.Clear();
		JSONObject list = json.GetField(packet_string.info);
		for (int i = 0; list != null && i < list.Count; ++i)
			arena.ListLeagueRanking.Add(ReadRank(list[i]));
		arena.ListLeagueRanking.Sort(SArenaRankInfo.SortRank);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
