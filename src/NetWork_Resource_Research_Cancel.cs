/// <summary>Cancels a running resource research; the server gives the keys back.</summary>
internal class NetWork_Resource_Research_Cancel : NetWork_Base
{
	public NetWork_Resource_Research_Cancel() { packet_code = PacketCode.COMM_PROTOCOL_RESOURCE_RESEARCH_CANCEL; }

	public void Send(int item_index)
	{
		packet.Add(packet_string.item_index, item_index);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	/// <summary>
	/// A nonzero result goes to ErrorResult and returns early, so on failure neither the key info
	/// nor netCallback is reached.
	/// </summary>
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

		// The reply's key counts are read only after the result check; the callback runs next, and
		// ClearData comes last.
		RecvNetData.ReadGameKeyInfo(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
