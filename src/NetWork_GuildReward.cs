/// <summary>
/// Claims a guild reward of the given type and stores the guild heart count from the reply.
/// </summary>
internal class NetWork_GuildReward : NetWork_Base
{
	public NetWork_GuildReward() { packet_code = PacketCode.COMM_PROTOCOL_GUILD_REWARD; }
	
	
	public void Send(int reward_type)
    {
        packet.Add(packet_string.reward_type, reward_type);
        packet.Add(packet_string.guild_seq, Singleton<AccountInfo>.instance.guild.uid);

        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
	{
		JSONObject recv_json = JSONObject.Create(Packet);

		int result = 0;
		recv_json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}
        // Written straight into the guild field. If the field is absent, it keeps its old value.
        recv_json.GetField(ref Singleton<AccountInfo>.instance.guild.heartCount, packet_string.now_guild_heart);

		if (netCallback != null)
			netCallback((ErrorCode)result);
        
		ClearData();
    }
}
