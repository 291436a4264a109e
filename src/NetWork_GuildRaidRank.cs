/*
 * Loads one page of guild raid rankings into a caller-supplied RecycleList. Send records the page
 * and parks the list in NetDataManager.GuildDatas. Recv fills the list in place for page 1 and
 * appends new entries for later pages. It then assigns ranks over the whole list and drops the
 * shared reference before the callback.
 */
using UnityEngine;

class NetWork_GuildRaidRank : NetWork_Base
{
    // 한번에 받는 데이터 수는...
    public const int GetDataCount = 10;
    private int Page;
    public NetWork_GuildRaidRank() : base()
    {
        packet_code = PacketCode.COMM_PROTOCOL_LOAD_GUILDRAID_RANK;
    }

    public void Send(int InPage, RecycleList<SGuildListInfo> InGuildDatas)
    {
        // Kept because Recv chooses between filling in place and appending from it.
        Page = InPage;
        NetDataManager.GuildDatas = InGuildDatas;

        packet.Add(packet_string.page, Page);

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

        JSONObject j_rankInfo = json.GetField(packet_string.rank);

        // Page 1 sizes the list to the reply's entry count, or zero without a rank array, and then
        // fills its elements in place by index.
        if (Page == 1)
            NetDataManager.GuildDatas.AdjustListSize(j_rankInfo != null ? j_rankInfo.Count : 0);

        if (j_rankInfo != null)
        {
            for (int i = 0; i < j_rankInfo.Count; i++)
            {

                SGuildListInfo guildData = null;
                if (Page != 1)
                    guildData = new SGuildListInfo();
                else
                    guildData = NetDataManager.GuildDatas[i];

                j_rankInfo[i].GetField(ref guildData.GuildSeq, packet_string.guild_seq);
                j_rankInfo[i].GetField(ref guildData.Name, packet_string.guild_name);
                j_rankInfo[i].GetField(ref guildData.Mark_Pattern, packet_string.mark_pattern);		    // 기본마크
                j_rankInfo[i].GetField(ref guildData.Mark_Bg, packet_string.mark_bg);				    // 안보이는 마크(배경)
                j_rankInfo[i].GetField(ref guildData.Mark_OutLine, packet_string.mark_outline);			// 얇은 테두리	
                j_rankInfo[i].GetField(ref guildData.Mark_Color, packet_string.mark_color);			// 컬러
                j_rankInfo[i].GetField(ref guildData.LastWeekRaidPoint, packet_string.raid_point);
                j_rankInfo[i].GetField(ref guildData.MemberCount, packet_string.mamber_count);
                // Ranking replies carry no notice, auto-join flag or medals, so these are reset;
                // reused page-1 entries then show no stale values.
                guildData.Notice = string.Empty;
                guildData.IsAuto = false;

                for (int el = 0; el < guildData.Medals.Length; el++)
                {
                    guildData.Medals[el] = 0;
                }

                if (Page != 1)
                    NetDataManager.GuildDatas.Add(guildData);
            }

            long prevPoint = -1;
            int prevRank = -1;
            // Ranks are competition style by LastWeekRaidPoint in list order: points 900, 900, 700
            // give ranks 1, 1, 3. Ties are found only between neighbours, so entries must arrive
            // in point order.
            for (int i = 0; i < NetDataManager.GuildDatas.Count; ++i)
            {
                if (NetDataManager.GuildDatas[i].LastWeekRaidPoint == prevPoint)
                {
                    NetDataManager.GuildDatas[i].iRank = prevRank;
                }
                else
                    NetDataManager.GuildDatas[i].iRank = i + 1;

                prevPoint = NetDataManager.GuildDatas[i].LastWeekRaidPoint;
                prevRank = NetDataManager.GuildDatas[i].iRank;
            }
        }

        NetDataManager.GuildDatas = null;

        if (netCallback != null)
            netCallback((ErrorCode)result);

        packet.Clear();
    }
}
