/// <summary>
/// Starts an awakening (constellation) dungeon as NetWork_HeroDGStart starts a hero dungeon: sends
/// the map and party slots and reads the planned gains of each area.
/// </summary>
internal class NetWork_AwakenDGStart : NetWork_Base
{
	public NetWork_AwakenDGStart() { packet_code = PacketCode.COMM_PROTOCOL_AWAKENDUNGEON_START; }

	public void Send(int map_index)
	{
		packet.Add(packet_string.os_type, DeviceInfo.osType);
		packet.Add(packet_string.table_version, AssetBundlePatcher.tableMD5);
		packet.Add(packet_string.map_index, map_index);
		PartyInfo party = Singleton<AccountInfo>.instance.PartyManager.party;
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

		RecvNetData.ReadBigBossBattleNoti(json);
		ReadAreas(json.GetField(packet_string.awakenmode));

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}

	/// <summary>Reads array_area_1, array_area_2, ... (as many as the reply has) into the battle gains.</summary>
	public static void ReadAreas(JSONObject mode)
	{
		int count = 0;
		while (mode != null && mode.GetField(Utility.Game.AppendForamtString(packet_string.array_area_, (count + 1).ToString())) != null)
			++count;
		BattleGainInfo gain = Singleton<AccountInfo>.instance.BattleGain;
		gain.SetMaxArea(count);
		for (int i = 0; i < count; ++i)
		{
			JSONObject area = mode.GetField(Utility.Game.AppendForamtString(packet_string.array_area_, (i + 1).ToString()));
			BattleGainInfo.AreaInfo info = gain.GetAreaInfo(i);
			area.GetField(ref info.iExp, packet_string.exp);
			area.GetField(ref info.iGold, packet_string.gold);
			area.GetField(ref info.iLuckyGold, packet_string.lucky_gold);
			area.GetField(ref info.iCrystal, packet_string.crystal);
			area.GetField(ref info.iKey, packet_string.key);
		}
	}
}
