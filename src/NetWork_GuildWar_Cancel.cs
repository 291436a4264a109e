/*
 * Sends a guild war cancel request for one guild seq; a nonzero result goes to ErrorResult,
 * otherwise netCallback runs and the request data is cleared.
 */
using UnityEngine;

class NetWork_GuildWar_Cancel : NetWork_Base
{
    public NetWork_GuildWar_Cancel()
	{
		this.packet_code = PacketCode.COMM_PROTOCOL_GUILDWAR_CANCEL_WAR;
	}

    public void Send(long guild_seq)
    {
        packet.Add(packet_string.guild_seq, guild_seq);

		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject root = JSONObject.Create(Packet, -2, false, false);

        int result = 0;
		root.GetField(ref result, packet_string.result, null);
		if (result != 0)
		{
			this.ErrorResult((ErrorCode)result, Packet);
			return;
		}
		if (this.netCallback != null)
		{
			this.netCallback((ErrorCode)result);
		}
		this.ClearData();
	}
}
