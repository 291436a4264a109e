/// <summary>Settles a friendly arena battle; public fields hold the gains for the result window after Recv.</summary>
internal class NetWork_FriendsWarEnd : NetWork_Base
{
	/// <summary>
	/// These keep their values until the next successful Recv overwrites them, so a failed reply
	/// leaves the previous battle's numbers in place.
	/// </summary>
	public int iNowTrophy = 0;
	public int iAddTrophy = 0;
	public int iAddGold = 0;
	public int iAddKey = 0;
	public int iAddCrystal = 0;
	public int iAddArenaPoint = 0;

	public NetWork_FriendsWarEnd() { packet_code = PacketCode.COMM_PROTOCOL_FRIENDSWAR_END; }

	public void Send(int streakkill, int killcount, bool iswin, int iDiedCount, long[] heroSeqs)
	{
		// This and NetWork_FriendsWarStart both send map_index 9001, and the target comes from the
		// same EnemyParty, which must still hold this battle's opponent.
		packet.Add(packet_string.map_index, 9001);
		packet.Add(packet_string.target_seq, Singleton<AccountInfo>.instance.EnemyParty.UserSeq);
		packet.Add(packet_string.target_db_index, Singleton<AccountInfo>.instance.EnemyParty.UserDbIndex);
		packet.Add(packet_string.streakkill, streakkill);
		packet.Add(packet_string.killcount, killcount);
		packet.Add(packet_string.iswin, iswin ? 1 : 0);
		packet.Add(packet_string.count, iDiedCount);
		// Hero keys count from 1: three heroes go out as array_hero_seq_1 to array_hero_seq_3.
		for (int i = 0; i < heroSeqs.Length; ++i)
			packet.Add(Utility.Game.AppendForamtString(packet_string.array_hero_seq_, i + 1), heroSeqs[i]);

		// NetEnd receives the filled request before Send queues it.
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
		// The arena point is saved before the reply overwrites it so the gain can be derived: 1200
		// before and 1230 now gives iAddArenaPoint 30.
		int iBeforeArenaPoint = account.account.Arenapoint;
		JSONObject info = json.GetField(packet_string.friendswar);
		info.GetField(ref iAddGold, packet_string.addgold);
		info.GetField(ref iAddCrystal, packet_string.addcrystal);
		info.GetField(ref iAddKey, packet_string.addkey);
		info.GetField(ref iNowTrophy, packet_string.now_trophy);
		info.GetField(ref iAddTrophy, packet_string.add_trophy);
		info.GetField(ref account.account.Gold, packet_string.now_gold);
		RecvNetData.ReadGameKeyInfo(info);
		RecvNetData.ReadCrystalInfo(info);
		info.GetField(ref account.account.Arenapoint, packet_string.now_arena_point);
		iAddArenaPoint = account.account.Arenapoint - iBeforeArenaPoint;
		// Rewardables are read from the reply's root, not from the friendswar block.
		account.AddRewardables(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}

	public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
	{
		// On ERROR_SHUTDOWN_Dll_Code, SendAsmInfos runs first; the base handler still decides the
		// action that is returned.
		if (_code == ErrorCode.ERROR_SHUTDOWN_Dll_Code)
			Utility.Game.SendAsmInfos();
		return base.HandlingError(_code, Packet);
	}
}
