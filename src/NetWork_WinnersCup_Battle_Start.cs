/// <summary>Starts a winners cup battle against the opponent the enemy party holds, in the player's current round.</summary>
internal class NetWork_WinnersCup_Battle_Start : NetWork_Base
{
	public NetWork_WinnersCup_Battle_Start() { packet_code = PacketCode.COMM_PROTOCOL_WINNERSCUP_BATTLE_START; }

	/// <summary>
	/// party_ver goes out as ver, and the player's and the opponent's heroes go out as numbered
	/// keys starting at 1.
	/// </summary>
	public void Send(int round, int party_ver, int map_index, long target_seq, int target_db_index, long[] target_hero_seq)
	{
		packet.Add(packet_string.round, round);
		packet.Add(packet_string.ver, party_ver);
		packet.Add(packet_string.map_index, map_index);
		packet.Add(packet_string.target_seq, target_seq);
		packet.Add(packet_string.target_db_index, target_db_index);
		// robby_time carries the time the enemy party was received, formatted with
		// STR_Dt_to_server.
		packet.Add(packet_string.robby_time, AccountInfo.instance.EnemyParty.DtRecvTime.ToString(STR_Dt_to_server));
		PartyInfo party = AccountInfo.instance.PartyManager.party;
		// One key is sent per slot of the current party, for every slot GetSlotCount reports.
		for (int i = 0; i < party.GetSlotCount(); ++i)
			packet.Add(Utility.Game.AppendForamtString(packet_string.array_hero_seq_, i + 1), party.GetPartySlotUID(i, true));
		// A null target_hero_seq sends no target hero keys instead of throwing.
		for (int i = 0; target_hero_seq != null && i < target_hero_seq.Length; ++i)
			packet.Add(Utility.Game.AppendForamtString(packet_string.array_target_hero_seq_, i + 1), target_hero_seq[i]);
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

		// On success, only the battle stone info is read before netCallback.
		RecvNetData.ReadBattleStoneInfo(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
