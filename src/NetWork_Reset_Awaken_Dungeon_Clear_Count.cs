/// <summary>Buys a reset of the week's awakening dungeon clears with crystals; the reply carries the new counts.</summary>
internal class NetWork_Reset_Awaken_Dungeon_Clear_Count : NetWork_Base
{
	public NetWork_Reset_Awaken_Dungeon_Clear_Count() { packet_code = PacketCode.COMM_PROTOCOL_RESET_AWAKEN_DUNGEON_CLEAR_COUNT; }

	/// <summary>
	/// Sends no arguments; the new crystal total is read back from the reply.
	/// </summary>
	public void Send()
	{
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

		Account account = Singleton<AccountInfo>.instance.account;
		// The clear count is zeroed and then taken from clear_count. The reset count gets no such
		// zeroing before its read.
		account.constellationEnterCount = 0;
		json.GetField(ref account.constellationEnterCount, packet_string.clear_count);
		json.GetField(ref account.constellationResetCount, packet_string.reset_count);
		RecvNetData.ReadCrystalInfo(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
