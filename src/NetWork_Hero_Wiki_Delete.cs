/*
 * Deletes one wiki entry and, in the same round trip, gets back a refreshed page of the hero's
 * wiki list, which replaces the page held in the WikiInfo singleton. Send passes the hero, sort
 * order and page so the server can return that page. Recv stores the total count, empties the list
 * and rebuilds it entry by entry before calling back.
 */
using UnityEngine;

internal class NetWork_Hero_Wiki_Delete : NetWork_Base
{
    public NetWork_Hero_Wiki_Delete()
    {
        packet_code = PacketCode.COMM_PROTOCOL_HERO_WIKI_DELETE;
    }

    public void Send(long wiki_seq, int hero_index, int sort_type, int req_page)
    {
        packet.Add(packet_string.wiki_seq, wiki_seq);
        packet.Add(packet_string.hero_index, hero_index);
        packet.Add(packet_string.sort_type, sort_type);
        packet.Add(packet_string.page, req_page);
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

        JSONObject wiki_info = result_info.GetField(packet_string.wiki_info);
        wiki_info.GetField(ref Singleton<WikiInfo>.instance.totalCnt, packet_string.count);
        // The list is cleared before parsing so it holds only the returned page. An empty
        // wiki_list leaves it empty, while totalCnt still comes from count.
        Singleton<WikiInfo>.instance.ListWikiItem.Clear();

        JSONObject wiki_list = wiki_info.GetField(packet_string.wiki_list);

        for (int i = 0; i < wiki_list.Count; ++i) {
            WikiItemInfo item = new WikiItemInfo();
            wiki_list[i].GetField(ref item.wikiSeq, packet_string.wiki_seq);
            wiki_list[i].GetField(ref item.userSeq, packet_string.user_seq);
            wiki_list[i].GetField(ref item.dbIndex, packet_string.db_index);
            // The server's good and bad counts map onto likeCnt and unlikeCnt.
            wiki_list[i].GetField(ref item.likeCnt, packet_string.good_cnt);
            wiki_list[i].GetField(ref item.unlikeCnt, packet_string.bad_cnt);
            wiki_list[i].GetField(ref item.contents, packet_string.content);
            wiki_list[i].GetField(ref item.writeDate, packet_string.make_time);
            wiki_list[i].GetField(ref item.AccountLevel, packet_string.level);
            wiki_list[i].GetField(ref item.nickName, packet_string.nickname);
            wiki_list[i].GetField(ref item.commentCnt, packet_string.comment_cnt);
            wiki_list[i].GetField(ref item.heroIndex, packet_string.leader_hero_index);
            // Each parsed entry is appended in the order the server sent it.
            Singleton<WikiInfo>.instance.ListWikiItem.Add(item);
        }

        if(netCallback != null)
        {
            netCallback((ErrorCode)res);
        }
        ClearData();
    }
}
