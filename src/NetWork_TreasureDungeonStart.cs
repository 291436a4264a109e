/// <summary>
/// Starts a treasure-dungeon run. Send posts the map index and the UID of every party slot, keyed
/// with a 1-based index. Recv reads notifications and game keys, then loads rewards for exactly
/// three areas into the account's BattleGain, whose area count is set to 3 before the areas are
/// fetched.
/// </summary>
internal class NetWork_TreasureDungeonStart : NetWork_Base
{
	public NetWork_TreasureDungeonStart()
	{
		packet_code = PacketCode.COMM_PROTOCOL_TREASUREDUNGEON_START;
	}

	public void Send(int map_index)
	{
		packet.Add(packet_string.map_index, map_index);
		// One entry per party slot; GetPartySlotUID is called with true for every slot.
		int slotCount = Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount();
		long[] heroSeqs = new long[slotCount];
		for (int i = 0; i < heroSeqs.Length; i++)
		{
			heroSeqs[i] = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, true);
		}
		Utility.Game.sharedSB.Length = 0;
		for (int j = 0; j < heroSeqs.Length; j++)
		{
			Utility.Game.sharedSB.AppendFormat(packet_string.array_hero_seq_, j + 1);
			packet.Add(Utility.Game.sharedSB.ToString(), heroSeqs[j]);
			Utility.Game.sharedSB.Length = 0;
		}
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet);
		int _result = 0;
		json.GetField(ref _result, packet_string.result);
		if (_result != 0)
		{
			ErrorResult((ErrorCode)_result);
			return;
		}
		RecvNetData.ReadBigBossBattleNoti(json);
		RecvNetData.ReadGameKeyInfo(json);
		JSONObject mode = json.GetField(packet_string.treasuredungeon);
		// The area count is set before GetAreaInfo is called for indexes 0 to 2. Area keys are
		// 1-based, so index 0 reads the area formatted with "1".
		Singleton<AccountInfo>.instance.BattleGain.SetMaxArea(3);
		for (int i = 0; i < 3; i++)
		{
			JSONObject area = mode.GetField(Utility.Game.AppendForamtString(packet_string.array_area_, (i + 1).ToString()));
			BattleGainInfo.AreaInfo areaInfo = Singleton<AccountInfo>.instance.BattleGain.GetAreaInfo(i);
			area.GetField(ref areaInfo.iExp, packet_string.exp);
			area.GetField(ref areaInfo.iGold, packet_string.gold);
			area.GetField(ref areaInfo.iLuckyGold, packet_string.lucky_gold);
			area.GetField(ref areaInfo.iCrystal, packet_string.crystal);
			area.GetField(ref areaInfo.iKey, packet_string.key);
		}
		if (netCallback != null)
		{
			netCallback((ErrorCode)_result);
		}
		ClearData();
	}
}
