/// <summary>
/// Settles a winners cup battle. The reply's point for this battle is a new record when it beats
/// the best point held for the round (the best hit against this opponent in the round of 16);
/// a record replaces the best, and the round's total point follows the reply.
/// </summary>
internal class NetWork_WinnersCup_Battle_End : NetWork_Base
{
	public int iAddGold = 0;
	public int iAddKey = 0;
	public int iAddCrystal = 0;
	public int iAddArenaPoint = 0;
	public bool isNewArenaCupPoint = false;

	public NetWork_WinnersCup_Battle_End() { packet_code = PacketCode.COMM_PROTOCOL_WINNERSCUP_BATTLE_END; }

	/// <summary>
	/// heroSeqs[i] is sent under array_hero_seq_ with suffix i + 1, so the first hero goes to
	/// suffix 1.
	/// </summary>
	public void Send(long target_seq, int round, int map_index, int streakkill, int killcount, bool iswin, int iDiedCount, long[] heroSeqs)
	{
		// Cleared on each send so that a record flag from an earlier battle does not survive into
		// this reply.
		isNewArenaCupPoint = false;
		packet.Add(packet_string.target_seq, target_seq);
		packet.Add(packet_string.round, round);
		packet.Add(packet_string.map_index, map_index);
		packet.Add(packet_string.streakkill, streakkill);
		packet.Add(packet_string.killcount, killcount);
		packet.Add(packet_string.iswin, iswin ? 1 : 0);
		packet.Add(packet_string.count, iDiedCount);
		for (int i = 0; i < heroSeqs.Length; ++i)
			packet.Add(Utility.Game.AppendForamtString(packet_string.array_hero_seq_, i + 1), heroSeqs[i]);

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

		AccountInfo account = AccountInfo.instance;
		// Captured before the reply overwrites Arenapoint, for the difference taken below.
		int iBeforeArenaPoint = account.account.Arenapoint;
		JSONObject cup = json.GetField(packet_string.winnerscup);
		cup.GetField(ref iAddGold, packet_string.addgold);
		cup.GetField(ref iAddCrystal, packet_string.addcrystal);
		cup.GetField(ref iAddKey, packet_string.addkey);

		int point = 0;
		// A record needs the point field present and strictly above the held best. With a best of
		// 800, a point of 800 changes nothing, while 850 sets the flag and becomes the new best.
		if (cup.GetField(ref point, packet_string.point) && point > account.ArenaCup.iHitBestArenaCupPoint)
		{
			isNewArenaCupPoint = true;
			account.ArenaCup.iHitBestArenaCupPoint = point;
		}
		// Seeded with the current total so that a reply without rank_point writes the same value
		// back.
		int total = account.ArenaCup.iArenaCupPoint;
		if (cup.GetField(ref total, packet_string.rank_point))
			account.ArenaCup.iArenaCupPoint = total;

		cup.GetField(ref account.account.Gold, packet_string.now_gold);
		RecvNetData.ReadGameKeyInfo(cup);
		RecvNetData.ReadCrystalInfo(cup);
		cup.GetField(ref account.account.Arenapoint, packet_string.now_arena_point);
		// For example, 1200 before and 1350 in now_arena_point gives 150; without that field, the
		// difference is 0.
		iAddArenaPoint = account.account.Arenapoint - iBeforeArenaPoint;
		account.AddRewardables(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}

	public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
	{
		// This one error code also makes SendAsmInfos run before the base handling decides the
		// action.
		if (_code == ErrorCode.ERROR_SHUTDOWN_Dll_Code)
			Utility.Game.SendAsmInfos();
		return base.HandlingError(_code, Packet);
	}
}
