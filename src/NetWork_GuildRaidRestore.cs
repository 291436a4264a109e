/*
 * Sends a guild raid restore request with no fields beyond the packet code. Recv reads only the
 * result, calling back and then clearing on success, and passing any other code to ErrorResult.
 */
using UnityEngine;



class NetWork_GuildRaidRestore : NetWork_Base
{
    public NetWork_GuildRaidRestore() : base()
    {
        packet_code = PacketCode.COMM_PROTOCOL_GUILDRAID_RESTORE;
    }

    public void Send()
    {
        Singleton<NetWorkObject>.instance.Send(this);
    }

    override public void Recv(string Packet)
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
};
