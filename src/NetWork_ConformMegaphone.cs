/// <summary>Pays for a world-chat shout; the chat window sends the text only after this succeeds.</summary>
internal class NetWork_ConformMegaphone : NetWork_Base
{
	public NetWork_ConformMegaphone() { packet_code = PacketCode.COMM_PROTOCOL_CONFORM_MEGAPHONE; }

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
			ErrorResult((ErrorCode)result, Packet);
			return;
		}

		RecvNetData.ReadCrystalInfo(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
