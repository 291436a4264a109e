/// <summary>Combines essence into the next grade or splits it into the one below; the reply carries the new counts.</summary>
internal class NetWork_Convert_Essence : NetWork_Base
{
	public NetWork_Convert_Essence() { packet_code = PacketCode.COMM_PROTOCOL_CONVERT_ESSENCE; }

	public void Send(int source_type, int dest_type, int count)
	{
		// The source grade goes under the type key and the destination under target_type; count is
		// passed unchanged, so the direction of the convert follows only from these two types.
		packet.Add(packet_string.type, source_type);
		packet.Add(packet_string.target_type, dest_type);
		packet.Add(packet_string.count, count);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet);
		int result = 0;
		json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result, Packet);
			return;
		}

		// All three essence counts and gold are overwritten from the reply, including any grade
		// the convert did not touch.
		json.GetField(ref AccountInfo.instance.account.LowEssenceCount, packet_string.low_essence);
		json.GetField(ref AccountInfo.instance.account.MiddleEssenceCount, packet_string.middle_essence);
		json.GetField(ref AccountInfo.instance.account.HighEssenceCount, packet_string.high_essence);
		json.GetField(ref AccountInfo.instance.account.Gold, packet_string.now_gold);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
