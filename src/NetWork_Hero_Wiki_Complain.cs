/*
 * Sends a complaint about a wiki entry as three numbers: type, target sequence and reason. The
 * reply is only checked for its result code, and no local state changes before the callback runs
 * and the request is cleared.
 */
using UnityEngine;

internal class NetWork_Hero_Wiki_Complain : NetWork_Base
{
    public NetWork_Hero_Wiki_Complain()
    {
        packet_code = PacketCode.COMM_PROTOCOL_HERO_WIKI_COMPLAIN;
    }

    public void Send(int complain_type, long complain_seq, int complain_reason)
    {
        packet.Add(packet_string.complain_type, complain_type);
        packet.Add(packet_string.complain_seq, complain_seq);
        packet.Add(packet_string.complain_reason, complain_reason);
        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
    {
        var result_info = JSONObject.Create(Packet);
        int res = 0;
        result_info.GetField(ref res, packet_string.result);

        if (res != (int)ErrorCode.ERROR_NONE) {
            ErrorResult((ErrorCode)res, null);
            return;
        }

        if(netCallback != null)
        {
            netCallback((ErrorCode)res);
        }

        ClearData();
    }
}
