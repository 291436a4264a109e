/// <summary>Expels a member from the guild; on success the member leaves the local member list.</summary>
internal class NetWork_GuildExile : NetWork_Base
{
	/// <summary>
	/// Send stores the target so that Recv, which reads no member from the reply, knows which
	/// member to drop.
	/// </summary>
	long target_seq = 0;

	public NetWork_GuildExile() { packet_code = PacketCode.COMM_PROTOCOL_GUILD_EXILE; }

	public void Send(long user_seq)
	{
		target_seq = user_seq;
		packet.Add(packet_string.guild_seq, AccountInfo.instance.guild.uid);
		packet.Add(packet_string.target_seq, user_seq);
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

		GuildInfo guild = AccountInfo.instance.guild;
		// memberCount is resynced to the list size only when the member was actually in a non-null
		// list; otherwise both stay unchanged.
		if (guild.members != null && guild.members.Remove(target_seq))
			guild.memberCount = guild.members.Count;

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
