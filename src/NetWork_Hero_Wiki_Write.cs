/*
 * Writes a new wiki entry for a hero in the given language and, on success, replaces the WikiInfo
 * singleton's list and total with the page the server returns. The reply is checked twice, first
 * the main result code and then a sub_result. Either one failing stops processing before any local
 * state changes.
 */
using UnityEngine;

internal class NetWork_Hero_Wiki_Write : NetWork_Base
{
    public NetWork_Hero_Wiki_Write()
    {
        packet_code = PacketCode.COMM_PROTOCOL_HERO_WIKI_WRITE;
    }

    public void Send(int hero_index, int lang_type, string content)
    {
        packet.Add(packet_string.hero_index, hero_index);
        packet.Add(packet_string.lang_type, lang_type);
        packet.Add(packet_string.content, content);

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

        int sub_result = 0;
        // A reply can pass the main check and still carry a failure here, and that code goes to
        // ErrorResult in the same way, leaving the list untouched. For example, result ERROR_NONE
        // with a nonzero sub_result still ends in ErrorResult.
        result_info.GetField(ref sub_result, packet_string.sub_result);

        if (sub_result != (int)ErrorCode.ERROR_NONE) {
            ErrorResult((ErrorCode)sub_result, null);
            return;
        }

        JSONObject wiki_info = result_info.GetField(packet_string.wiki_info);
        wiki_info.GetField(ref Singleton<WikiInfo>.instance.totalCnt, packet_string.count);
        // The list is cleared and then refilled from wiki_list, so it holds only the returned
        // page.
        Singleton<WikiInfo>.instance.ListWikiItem.Clear();

        JSONObject wiki_list = wiki_info.GetField(packet_string.wiki_list);

        for (int i = 0; i < wiki_list.Count; ++i) {
            WikiItemInfo item = new WikiItemInfo();
            wiki_list[i].GetField(ref item.wikiSeq, packet_string.wiki_seq);
            wiki_list[i].GetField(ref item.userSeq, packet_string.user_seq);
            wiki_list[i].GetField(ref item.dbIndex, packet_string.db_index);
            wiki_list[i].GetField(ref item.likeCnt, packet_string.good_cnt);
            wiki_list[i].GetField(ref item.unlikeCnt, packet_string.bad_cnt);
            wiki_list[i].GetField(ref item.contents, packet_string.content);
            wiki_list[i].GetField(ref item.writeDate, packet_string.make_time);
            wiki_list[i].GetField(ref item.AccountLevel, packet_string.level);
            wiki_list[i].GetField(ref item.nickName, packet_string.nickname);
            wiki_list[i].GetField(ref item.commentCnt, packet_string.comment_cnt);
            wiki_list[i].GetField(ref item.heroIndex, packet_string.leader_hero_index);
            Singleton<WikiInfo>.instance.ListWikiItem.Add(item);
        }

        if(netCallback != null)
        {
            // The callback receives res, which is ERROR_NONE here because both checks passed.
            netCallback((ErrorCode)res);
        }
        ClearData();
    }
}
