/*
 * Loads one page of the current guild's forum into a list the caller supplies. Send parks that
 * list in the shared NetDataManager.postDatas slot and sends the page and the guild uid. Recv
 * appends one SGuildPost per reply entry to that list, except the notice entry, whose text goes
 * into BoardNotice. It then drops the shared reference before invoking the callback, so Send must
 * run before Recv.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

class NetWork_GuildForumLoad : NetWork_Base
{
    // 한번에 받는 데이터 수는...
    public const int GetDataCount = 10;

    /// <summary>
    /// Notice text from the latest successful load; it is assigned only when a reply contains a
    /// notice entry.
    /// </summary>
    public string BoardNotice;

    public NetWork_GuildForumLoad() : base()
    {
        packet_code = PacketCode.COMM_PROTOCOL_GUILD_FORUMLOAD;
    }

    public void Send(int page, List<SGuildPost> list)
    {
        NetDataManager.postDatas = list;

        packet.Add(packet_string.page, page);
        packet.Add(packet_string.guild_seq, Singleton<AccountInfo>.instance.guild.uid);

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

        JSONObject jsonForum = json.GetField(packet_string.forum);
        if (jsonForum != null)
        {
            for (int i=0; i<jsonForum.Count; i++)
            {
                DateTime dtWriteTime;
                string wrtieTime = string.Empty;
                jsonForum[i].GetField(ref wrtieTime, packet_string.write_time);
                if (!DateTime.TryParse(wrtieTime, out dtWriteTime))
                    dtWriteTime = DateTime.MinValue;

                // An entry stamped with this fixed date is the board notice, not a post, so it is
                // never added to the list. A write time that failed to parse is MinValue and never
                // matches.
                if(dtWriteTime.Year == 2000 &&
                    dtWriteTime.Month == 1 &&
                    dtWriteTime.Day == 1)
                {
                    // 공지사항
                    jsonForum[i].GetField(ref BoardNotice, packet_string.text);
                    continue;
                }



                SGuildPost postData = new SGuildPost();

                jsonForum[i].GetField(ref postData.write_index,packet_string.index);
                jsonForum[i].GetField(ref postData.user_seq, packet_string.user_seq);
                jsonForum[i].GetField(ref postData.text, packet_string.text);
                jsonForum[i].GetField(ref postData.hero_index, packet_string.hero_index);
                jsonForum[i].GetField(ref postData.nickname,packet_string.nickname);
                jsonForum[i].GetField(ref postData.level,packet_string.level);
                postData.write_time = wrtieTime;

                NetDataManager.postDatas.Add(postData);
            }
        }

        // Dropped before the callback so that a later reply cannot add posts to this caller's
        // list.
        NetDataManager.postDatas = null;
        packet.Clear();

        if (netCallback != null)
            netCallback((ErrorCode)result);
    }
}
