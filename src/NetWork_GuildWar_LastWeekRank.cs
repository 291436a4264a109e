/*
 * Fetches last week's guild war ranking and writes it straight into the Popup_GuildWarRank
 * instance: the guild's own rank and points, and a list of ranked guilds.
 */
using UnityEngine;

class NetWork_GuildWar_LastWeekRank : NetWork_Base
{
    public NetWork_GuildWar_LastWeekRank()
	{
		this.packet_code = PacketCode.COMM_PROTOCOL_GUILDWAR_LASTWEEK_RANK;
	}

    public void Send(long guild_seq)
    {
        packet.Add(packet_string.guild_seq, guild_seq);

		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject root = JSONObject.Create(Packet, -2, false, false);
        
        int result = 0;
		root.GetField(ref result, packet_string.result, null);
		if (result != 0)
		{
			this.ErrorResult((ErrorCode)result, Packet);
			return;
		}
		JSONObject info = root.GetField(packet_string.info);
		if (info != null)
		{
			info.GetField(ref Popup_GuildWarRank.instance.TotalRank, packet_string.rank, null);
			info.GetField(ref Popup_GuildWarRank.instance.TotalPoint, packet_string.guildwar_point, null);
			// The list is cleared before reading, so a reply with no guildwar_rank leaves it
			// empty; when info itself is missing, nothing in the popup changes.
			Popup_GuildWarRank.instance.TotalRanks.Clear();
			JSONObject ranks = info.GetField(packet_string.guildwar_rank);
			if (ranks != null)
			{
				for (int i = 0; i < ranks.Count; i++)
				{
					// At most 100 entries are kept, e.g. a reply of 150 ranks stores the first 100
					// in reply order.
					if (Popup_GuildWarRank.instance.TotalRanks.Count >= 100)
					{
						break;
					}
					UIGW_RankItem.SGW_Rank sGW_Rank = new UIGW_RankItem.SGW_Rank();
					ranks[i].GetField(ref sGW_Rank.rank, packet_string.rank, null);
					ranks[i].GetField(ref sGW_Rank.name, packet_string.guild_name, null);
					ranks[i].GetField(ref sGW_Rank.score, packet_string.guildwar_point, null);
					Popup_GuildWarRank.instance.TotalRanks.Add(sGW_Rank);
				}
			}
		}
		if (this.netCallback != null)
		{
			this.netCallback((ErrorCode)result);
		}
		this.ClearData();
	}
}
