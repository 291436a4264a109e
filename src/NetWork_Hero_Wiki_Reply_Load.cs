/*
 * Fetches one page of replies for a wiki entry and makes it the current contents of
 * WikiInfo.comment. The reply total goes into totalCnt, and ListCommentItem is emptied and
 * refilled from wiki_list in server order before the callback runs.
 */
using UnityEngine;

internal class NetWork_Hero_Wiki_Reply_Load : NetWork_Base
{
    public NetWork_Hero_Wiki_Reply_Load()
    {
        packet_code = PacketCode.COMM_PROTOCOL_HERO_WIKI_REPLY_LOAD;
    }

    public void Send(long wiki_seq, int req_page)
    {
        packet.Add(packet_string.wiki_seq, wiki_seq);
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
        wiki_info.GetField(ref Singleton<WikiInfo>.instance.comment.totalCnt, packet_string.count);
        // Clearing first discards any earlier page, and if the reply carries no entries the list
        // stays empty.
        Singleton<WikiInfo>.instance.comment.ListCommentItem.Clear();

        JSONObject wiki_list = wiki_info.GetField(packet_string.wiki_list);

        for (int i = 0; i < wiki_list.Count; ++i) {
            CommentItemInfo item = new CommentItemInfo();
            // The reply's own sequence comes from reply_seq. user_seq, level and nickname are
            // copied so each item carries its writer's details next to contents and writeDate.
            wiki_list[i].GetField(ref item.commentSeq, packet_string.reply_seq);
            wiki_list[i].GetField(ref item.userSeq, packet_string.user_seq);
            wiki_list[i].GetField(ref item.dbIndex, packet_string.db_index);
            wiki_list[i].GetField(ref item.contents, packet_string.content);
            wiki_list[i].GetField(ref item.writeDate, packet_string.make_time);
            wiki_list[i].GetField(ref item.AccountLevel, packet_string.level);
            wiki_list[i].GetField(ref item.nickName, packet_string.nickname);
            Singleton<WikiInfo>.instance.comment.ListCommentItem.Add(item);
        }

        if(netCallback != null)
        {
            netCallback((ErrorCode)res);
        }
        ClearData();
    }
}
