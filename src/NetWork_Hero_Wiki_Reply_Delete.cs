/*
 * Deletes one reply on a wiki entry and receives a refreshed page of that entry's replies, which
 * replaces WikiInfo.comment's list. Send names the reply, its parent entry and the page to return.
 * Recv stores the reply total, clears ListCommentItem and rebuilds it before calling back.
 */
using UnityEngine;

internal class NetWork_Hero_Wiki_Reply_Delete : NetWork_Base
{
    public NetWork_Hero_Wiki_Reply_Delete()
    {
        packet_code = PacketCode.COMM_PROTOCOL_HERO_WIKI_REPLY_DELETE;
    }

    public void Send(long reply_seq, long wiki_seq, int req_page)
    {
        packet.Add(packet_string.reply_seq, reply_seq);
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
        // The list is cleared before parsing, so afterwards it holds only the returned page, or
        // nothing when wiki_list is empty.
        Singleton<WikiInfo>.instance.comment.ListCommentItem.Clear();

        JSONObject wiki_list = wiki_info.GetField(packet_string.wiki_list);

        for (int i = 0; i < wiki_list.Count; ++i) {
            CommentItemInfo item = new CommentItemInfo();
            // Replies arrive under wiki_info and wiki_list just like wiki entries, but each id is
            // read from reply_seq into commentSeq, and no vote or comment counts are parsed.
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
