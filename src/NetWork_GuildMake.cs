/*
 * Creates a guild with a name, four mark values, a greeting and an auto-join flag. On success Recv
 * makes the new guild the account's guild and updates the account's gold from the reply. It then
 * calls back and clears the request.
 */
using System;
using UnityEngine;

class NetWork_GuildMake : NetWork_Base
{
    public NetWork_GuildMake() : base()
    {
        packet_code = PacketCode.COMM_PROTOCOL_GUILD_MAKE;
    }

    public void Send(string guild_name,int mark_pattern,int mark_bg,int mark_outline,int mark_color,string guild_greetings,bool is_auto)
    {
        packet.Add(packet_string.guild_name, guild_name);
        packet.Add(packet_string.mark_pattern, mark_pattern);
        packet.Add(packet_string.mark_bg, mark_bg);
        packet.Add(packet_string.mark_outline, mark_outline);
        packet.Add(packet_string.mark_color, mark_color);
        packet.Add(packet_string.guild_greetings, guild_greetings);
        // The bool is sent as 0 or 1, since Convert.ToInt32 maps false to 0 and true to 1.
        packet.Add(packet_string.is_auto,Convert.ToInt32(is_auto));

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

        long guild_seq = 0;
        json.GetField(ref guild_seq, packet_string.guild_seq);

        // Set before the callback, so the callback already sees the new guild as the account's
        // guild.
        Singleton<AccountInfo>.instance.guild.uid = guild_seq;
        Singleton<AccountInfo>.instance.guild.joinedPast = true;

        json.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.now_gold);

        if (netCallback != null)
            netCallback((ErrorCode)result);

        ClearData();
    }
}
