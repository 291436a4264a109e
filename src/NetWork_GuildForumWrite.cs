/*
 * Posts text to the guild forum. Send packs the text with the notice, write_index and
 * guild_message_push values, each defaulting to 0. Recv reads only the result: on success it calls
 * back and then clears, and any other code goes to ErrorResult.
 */
using UnityEngine;


class NetWork_GuildForumWrite : NetWork_Base
{

    public NetWork_GuildForumWrite() : base()
    {
        packet_code = PacketCode.COMM_PROTOCOL_GUILD_FORUMWRITE;
    }
    
    public void Send(string forum_text, int notice = 0, long write_index = 0, int guild_message_push = 0)
    {
        packet.Add(packet_string.forum_text, forum_text);
        packet.Add(packet_string.notice, notice);
        packet.Add(packet_string.write_index, write_index);
        packet.Add(packet_string.guild_message_push, guild_message_push);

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
