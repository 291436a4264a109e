/*
 * Sends a text message to the current guild, tagged with the guild uid. Recv acts only on the
 * result code: on success it calls back and then clears, and any other code goes to ErrorResult.
 */
using UnityEngine;

class NetWork_GuildMessage : NetWork_Base
{
    public NetWork_GuildMessage() : base()
    {
        packet_code = PacketCode.COMM_PROTOCOL_GUILD_MESSAGE;
    }

    public void Send(string text)
    {
        packet.Add(packet_string.guild_seq, Singleton<AccountInfo>.instance.guild.uid);
        packet.Add(packet_string.guild_text, text);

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


        int gold = 0;
        json.GetField(ref gold, packet_string.now_gold);


        if (netCallback != null)
            netCallback((ErrorCode)result);

        ClearData();
    }
}
