/*
 * Applies a guild to guild war with two guard lists, sending the elite and normal guard seqs as
 * JSON arrays next to the guild seq; the reply is only checked for an error before netCallback and
 * ClearData run.
 */
using UnityEngine;

class NetWork_GuildWar_Apply : NetWork_Base
{
    public NetWork_GuildWar_Apply()
	{
		this.packet_code = PacketCode.COMM_PROTOCOL_GUILDWAR_APPLY_WAR;
	}

    public void Send(long guild_seq, long[] elite_guard_seq, long[] normal_guard_seq)
    {
        // Each array keeps the input order, and an empty input gives an empty array.
        JSONObject eliteobj = JSONObject.Create();
        for (int i = 0; i < elite_guard_seq.Length; i++)
        {
            eliteobj.Add(elite_guard_seq[i]);
        }

        JSONObject normalobj = JSONObject.Create();
        for (int i = 0; i < normal_guard_seq.Length; i++)
        {
            normalobj.Add(normal_guard_seq[i]);
        }

        packet.Add(packet_string.guild_seq, guild_seq);
        packet.Add(packet_string.elite_guard, eliteobj);
        packet.Add(packet_string.normal_guard, normalobj);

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
