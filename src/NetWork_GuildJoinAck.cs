/*
 * Answers a player's request to join the current guild. Send packs the guild uid, the applicant's
 * target_seq and the is_ok flag. Recv reads only the result, calling back and then clearing on
 * success. No local guild state is changed here.
 */
using UnityEngine;

class NetWork_GuildJoinAck : NetWork_Base
{
    public NetWork_GuildJoinAck() : base()
    {
        packet_code = PacketCode.COMM_PROTOCOL_GUILD_JOIN_ACK;
    }

    public void Send(long target_seq,int is_ok)
    {
        packet.Add(packet_string.guild_seq, Singleton<AccountInfo>.instance.guild.uid);
        packet.Add(packet_string.target_seq, target_seq);
        packet.Add(packet_string.is_ok, is_ok);

        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
    {
        JSONObject json = JSONObject.Create(Packet);

        int result = 0;
        json.GetField(ref result, packet_string.result);
        if (result != (int)ErrorCode.ERROR_SUCCESS)
        {
            ErrorResult((ErrorCode)result);
            return;
        }

        if (netCallback != null)
            netCallback((ErrorCode)result);

        ClearData();
    }
}
