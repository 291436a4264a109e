/// <summary>Starts a friendly battle against the party NetWork_ArenaLobby loaded, sending the party's hero slots as NetWork_ArenaStart does.</summary>
internal class NetWork_FriendsWarStart : NetWork_Base
{
	public NetWork_FriendsWarStart() { packet_code = PacketCode.COMM_PROTOCOL_FRIENDSWAR_START; }

	public void Send()
	{
		EnemyPartyInfo enemy = Singleton<AccountInfo>.instance.EnemyParty;
		// The party version, user sequence and database index all come from the cached EnemyParty
		// at send time.
		packet.Add(packet_string.ver, enemy.iPartyVer);
		packet.Add(packet_string.map_index, 9001);
		packet.Add(packet_string.target_seq, enemy.UserSeq);
		packet.Add(packet_string.target_db_index, enemy.UserDbIndex);
		PartyInfo party = Singleton<AccountInfo>.instance.PartyManager.party;
		// One key per party slot, numbered from 1, carrying whatever GetPartySlotUID returns for
		// that slot; a five-slot party sends array_hero_seq_1 to array_hero_seq_5.
		for (int i = 0; i < party.GetSlotCount(); ++i)
			packet.Add(Utility.Game.AppendForamtString(packet_string.array_hero_seq_, i + 1), party.GetPartySlotUID(i, true));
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

		// On success only the battle stone data is refreshed before the callback.
		RecvNetData.ReadBattleStoneInfo(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
