/// <summary>
/// Moves a hero into the warehouse. Send posts the hero sequence; Recv removes the hero sequence
/// reported by the server from the account's heroes and updates arena points.
/// </summary>
internal class NetWork_WareHouseInHero : NetWork_Base
{
	public NetWork_WareHouseInHero()
	{
		packet_code = PacketCode.COMM_PROTOCOL_WAREHOUSE_IN_HERO;
	}

	public void Send(long hero_seq)
	{
		packet.Add(packet_string.hero_seq, hero_seq);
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
		long _hero_uid = 0L;
		json.GetField(ref _hero_uid, packet_string.hero_seq);
		// Uses the sequence from the reply, not the one sent; Dictionary.Remove on a missing key
		// leaves the dictionary unchanged.
		Singleton<AccountInfo>.instance.Heroes.Remove(_hero_uid);
		json.GetField(ref Singleton<AccountInfo>.instance.account.Arenapoint, packet_string.arena_point);
		if (netCallback != null)
		{
			netCallback((ErrorCode)_result);
		}
		ClearData();
	}
}
