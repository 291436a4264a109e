/// <summary>Starts a personal raid against the current boss; reads the planned area gains and the raid's state.</summary>
internal class NetWork_PersonalRaidStart : NetWork_Base
{
	public NetWork_PersonalRaidStart() { packet_code = PacketCode.COMM_PROTOCOL_PERSONALRAID_START; }

	public void Send(int map_index, int boss_index)
	{
		// The OS type and the table MD5 go with the start request alongside the map and the boss.
		packet.Add(packet_string.os_type, DeviceInfo.osType);
		packet.Add(packet_string.table_version, AssetBundlePatcher.tableMD5);
		packet.Add(packet_string.map_index, map_index);
		packet.Add(packet_string.boss_index, boss_index);
		// A personal raid always fights with the first party.
		PartyInfo party = AccountInfo.instance.PartyManager.party;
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

		// The notice, game keys and area gains are read first. ReadAreas is given the personalraid
		// object as found, and only the state reads below are skipped when that object is missing.
		RecvNetData.ReadBigBossBattleNoti(json);
		RecvNetData.ReadGameKeyInfo(json);
		JSONObject raid = json.GetField(packet_string.personalraid);
		NetWork_AwakenDGStart.ReadAreas(raid);
		// As at the raid end, play info is read only when the state read returns a non-zero value.
		if (raid != null && RecvNetData.ReadPersonalRaid_StateInfo(raid) != 0)
			RecvNetData.ReadPersonalRaid_PlayInfo(raid);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
