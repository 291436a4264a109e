/*
 * Asks to join a guild by its sequence number. Send remembers that number in GuildSeq because the
 * reply does not carry it. Recv reads is_auto and, when the join was immediate, adopts that guild
 * as the account's guild before the callback runs.
 */
using UnityEngine;

class NetWork_GuildJoinReq : NetWork_Base
{
    private long GuildSeq;
    public bool IsAuto;
    public NetWork_GuildJoinReq() : base()
    {
        packet_code = PacketCode.COMM_PROTOCOL_GUILD_JOIN_REQ;
    }

    public void Send(long InGuildSeq)
    {
        GuildSeq = InGuildSeq;
        packet.Add(packet_string.guild_seq, InGuildSeq);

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

        int is_auto = 0;
        json.GetField(ref is_auto, packet_string.is_auto);
        // Any positive is_auto counts as true; when it is false, the account's guild is left
        // unchanged.
        IsAuto = (is_auto > 0 ? true : false);

        if (IsAuto)
        {
            Singleton<AccountInfo>.instance.guild.uid = GuildSeq;
            Singleton<AccountInfo>.instance.guild.joinedPast = true;
        }

        packet.Clear();

        if (netCallback != null)
            netCallback((ErrorCode)result);

        netCallback = null;
    }
}
