/// <summary>
/// Settles a league arena battle as NetWork_InstructorEnd settles a training one, and reads the
/// league change: the league before (the account's) and after (the reply's), kept for the result
/// window, with the player's own rank entry and best league updated.
/// </summary>
internal class NetWork_ArenaEnd : NetWork_Base
{
	/// <summary>
	/// ClearData empties only the request fields and the callback, so these results keep the last
	/// reply's values for the caller to read once its callback has run.
	/// </summary>
	public int iNowTrophy = 0;
	public int iAddTrophy = 0;
	public int iAddGold = 0;
	public int iAddKey = 0;
	public int iAddCrystal = 0;
	public int iAddArenaPoint = 0;
	public ResArenaLeague.eLeague eOldLeague = ResArenaLeague.eLeague.Beginner;
	public ResArenaLeague.eLeague eNewLeague = ResArenaLeague.eLeague.Beginner;

	public NetWork_ArenaEnd() { packet_code = PacketCode.COMM_PROTOCOL_ARENA_END; }

	public void Send(int streakkill, int killcount, bool iswin, int iDiedCount, long[] heroSeqs)
	{
		EnemyPartyInfo enemy = Singleton<AccountInfo>.instance.EnemyParty;
		packet.Add(packet_string.map_index, 9001);
		packet.Add(packet_string.target_seq, enemy.UserSeq);
		packet.Add(packet_string.target_db_index, enemy.UserDbIndex);
		packet.Add(packet_string.revenge, enemy.HistoryIndex);
		packet.Add(packet_string.streakkill, streakkill);
		packet.Add(packet_string.killcount, killcount);
		packet.Add(packet_string.iswin, iswin ? 1 : 0);
		packet.Add(packet_string.count, iDiedCount);
		// Hero keys are one-based: three heroes go out as array_hero_seq_1, array_hero_seq_2 and
		// array_hero_seq_3.
		for (int i = 0; i < heroSeqs.Length; ++i)
			packet.Add(Utility.Game.AppendForamtString(packet_string.array_hero_seq_, i + 1), heroSeqs[i]);

		// NetEnd gets this request before Send, so anything it puts into packet goes out with the
		// request.
		CalculateGameManager.instance.GetCalculateGame().NetEnd(this);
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

		AccountInfo account = Singleton<AccountInfo>.instance;
		// The arena points are taken before now_arena_point overwrites them, so the gain can be
		// worked out later: 120 before and 150 in the reply give iAddArenaPoint 30.
		int iBeforeArenaPoint = account.account.Arenapoint;
		JSONObject arena = json.GetField(packet_string.arena);
		arena.GetField(ref iAddGold, packet_string.addgold);
		arena.GetField(ref iAddCrystal, packet_string.addcrystal);
		arena.GetField(ref iAddKey, packet_string.addkey);
		arena.GetField(ref iNowTrophy, packet_string.now_trophy);
		arena.GetField(ref iAddTrophy, packet_string.add_trophy);

		eOldLeague = account.account.ArenaRank;
		// league_grade starts at the old league, the value that stands if the reply leaves it
		// unread.
		int league_grade = (int)eOldLeague;
		arena.GetField(ref league_grade, packet_string.league_grade);
		eNewLeague = (ResArenaLeague.eLeague)league_grade;

		// The player's own rank entry follows the reply; setting it moves account.ArenaRank too.
		SArenaRankInfo my = account.Arena.CurMyInfo ?? new SArenaRankInfo();
		my.iTrophyCount = iNowTrophy;
		my.eLeague = eNewLeague;
		account.Arena.CurMyInfo = my;
		// The enum values are compared, so a larger value counts as a league up; for example,
		// Beginner before and a larger value after gives LEAGUE_UP.
		account.Arena.eLeagueChange = (eNewLeague == eOldLeague) ? NetWork_League_Load.eLeagueStatus.LEAGUE_NONE
			: (eNewLeague > eOldLeague) ? NetWork_League_Load.eLeagueStatus.LEAGUE_UP : NetWork_League_Load.eLeagueStatus.LEAGUE_DOWN;
		// The best league and best trophy count only rise; a loss never lowers them.
		if (eNewLeague > account.Arena.eBestLeague)
			account.Arena.eBestLeague = eNewLeague;
		if (iNowTrophy > account.Arena.iBestTrophyCount)
			account.Arena.iBestTrophyCount = iNowTrophy;

		arena.GetField(ref account.account.Gold, packet_string.now_gold);
		RecvNetData.ReadGameKeyInfo(arena);
		RecvNetData.ReadCrystalInfo(arena);
		arena.GetField(ref account.account.Arenapoint, packet_string.now_arena_point);
		iAddArenaPoint = account.account.Arenapoint - iBeforeArenaPoint;
		account.AddRewardables(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}

	public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
	{
		// The assembly info goes out before the base handling, which shows the error and sends the
		// game back to the title.
		if (_code == ErrorCode.ERROR_SHUTDOWN_Dll_Code)
			Utility.Game.SendAsmInfos();
		return base.HandlingError(_code, Packet);
	}
}
