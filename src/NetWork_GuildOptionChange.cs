/*
 * Changes the current guild's mark, greeting and auto-join settings. Send packs the four mark
 * values, the greeting and is_auto as given, with no guild uid. Recv reads only the result: on
 * success it calls back and then clears, otherwise ErrorResult takes over.
 */
using UnityEngine;

class NetWork_GuildOptionChange : NetWork_Base
{
    public NetWork_GuildOptionChange() : base()
    {
        packet_code = PacketCode.COMM_PROTOCOL_GUILD_OPTION_CHANGE;
    }

    public void Send(int mark_pattern,int mark_bg,int mark_outline,int mark_color,string greetings,int is_auto)
    {
        packet.Add(packet_string.mark_pattern, mark_pattern);
        packet.Add(packet_string.mark_bg, mark_bg);
        packet.Add(packet_string.mark_outline, mark_outline);
        packet.Add(packet_string.mark_color, mark_color);
        packet.Add(packet_string.greetings, greetings);
        packet.Add(packet_string.is_auto, is_auto);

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
