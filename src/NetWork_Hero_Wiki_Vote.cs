/*
 * Casts a vote on a wiki entry and writes the server's updated like and dislike counts back into
 * the item given to Send.
 */
using UnityEngine;

internal class NetWork_Hero_Wiki_Vote : NetWork_Base
{
    /// <summary>
    /// Send sets this and Recv reads it, so each reply updates the item from the most recent Send.
    /// </summary>
    private WikiItemInfo itemInfo;

    public NetWork_Hero_Wiki_Vote()
    {
        packet_code = PacketCode.COMM_PROTOCOL_HERO_WIKI_VOTE;
    }

    public void Send(WikiItemInfo InItem, int vote_type)
    {
        itemInfo = InItem;
        packet.Add(packet_string.wiki_seq, itemInfo.wikiSeq);
        packet.Add(packet_string.vote_type, vote_type);
        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
    {
        JSONObject result_info = JSONObject.Create(Packet);

        int res = (int)ErrorCode.ERROR_NONE;
        result_info.GetField(ref res, packet_string.result);

        if (res != (int)ErrorCode.ERROR_NONE) {
            ErrorResult((ErrorCode)res, null);
            return;
        }

        // Only these three fields change; the rest of the item keeps its values.
        result_info.GetField(ref itemInfo.wikiSeq, packet_string.wiki_seq);
        result_info.GetField(ref itemInfo.likeCnt, packet_string.good_cnt);
        result_info.GetField(ref itemInfo.unlikeCnt, packet_string.bad_cnt);

        if(netCallback != null)
        {
            netCallback((ErrorCode)res);
        }
        ClearData();
    }
}
