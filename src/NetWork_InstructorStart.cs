/// <summary>Starts a training battle against the instructor of a level; the battle costs a battle stone.</summary>
internal class NetWork_InstructorStart : NetWork_Base
{
	public NetWork_InstructorStart() { packet_code = PacketCode.COMM_PROTOCOL_INSTRUCTOR_START; }

	public void Send(int level)
	{
		// Every training battle sends the same map index, 9001, so the level passed by the caller
		// is what tells the battles apart.
		packet.Add(packet_string.map_index, 9001);
		packet.Add(packet_string.level, level);
		PartyInfo party = Singleton<AccountInfo>.instance.PartyManager.party;
		// One hero seq goes out per slot of the current party, keyed with a 1-based suffix: slot 0
		// uses the key with 1 appended, and slot 2 uses 3.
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

		// On success only the battle stone data is read back before the callback runs.
		RecvNetData.ReadBattleStoneInfo(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
