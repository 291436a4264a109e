/*
 * Loads one page of wiki entries for a hero in the chosen sort order and replaces the WikiInfo
 * singleton's list with it. Recv reads the total count, clears the list and rebuilds it from
 * wiki_list. Unlike the delete and write replies, it also hands the whole reply to AddRewardables
 * and shows the reward popup before the callback runs.
 */
using UnityEngine;

internal class NetWork_Hero_Wiki_Load : NetWork_Base
{
    public NetWork_Hero_Wiki_Load()
    {
        packet_code = PacketCode.COMM_PROTOCOL_HERO_WIKI_LOAD;
    }

    public void Send(int hero_index, int sort_type, int req_page)
    {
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
        // Clearing first keeps only the requested page, so entries from an earlier page never mix
        // in. An empty wiki_list leaves the list empty.
        Singleton<WikiInfo>.instance.ListWikiItem.Clear();

        JSONObject wiki_list = wiki_info.GetField(packet_string.wiki_list);

        for (int i = 0; i < wiki_list.Count; ++i) {
            WikiItemInfo item = new WikiItemInfo();
            wiki_list[i].GetField(ref item.wikiSeq, packet_string.wiki_seq);
            wiki_list[i].GetField(ref item.userSeq, packet_string.user_seq);
            wiki_list[i].GetField(ref item.dbIndex, packet_string.db_index);
            // good_cnt and bad_cnt feed likeCnt and unlikeCnt, and make_time becomes writeDate.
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

        // Rewardables are read from the top-level reply, not from wiki_info, and the popup runs
        // after the list is already rebuilt.
        Singleton<AccountInfo>.instance.AddRewardables(result_info);
        Singleton<AccountInfo>.instance.ShowPopupRewardable();

        if(netCallback != null)
        {
            netCallback((ErrorCode)res);
        }
        ClearData();
    }
}
