/*
 * Requests one page of the guild ranking and writes it into a caller-supplied
 * RecycleList<SGuildListInfo>, held in NetDataManager.GuildDatas between Send and Recv. Page 1
 * resizes the list and overwrites its entries, while any other page appends new entries. Ranks are
 * then recomputed across the whole list.
 */
using UnityEngine;

internal class NetWork_LoadGuildRank : NetWork_Base
{
	public const int GetDataCount = 10;

	/// <summary>
	/// Remembered from Send so Recv knows whether to rebuild the list or append to it.
	/// </summary>
	private int Page = 0;
	public NetWork_LoadGuildRank()
	{
		packet_code = PacketCode.COMM_PROTOCOL_GUILDRANK;
	}

	public void Send( int InPage, RecycleList<SGuildListInfo> InGuildDatas )
	{
		Page = InPage;
		NetDataManager.GuildDatas = InGuildDatas;
		
		packet.Add( packet_string.page, Page );
		
		Singleton<NetWorkObject>.instance.Send(this);
	}
	
	public override void Recv(string Packet)
	{		
		JSONObject Jsonpcaket = JSONObject.Create(Packet);
		
		int iResult = 0 ;
		Jsonpcaket.GetField(ref iResult, packet_string.result);
		
		if(iResult != 0)
		{
			ErrorResult((ErrorCode)iResult, null);
			return ;
		}
		
		////////////////////////////////
		JSONObject JsonRankInfo = Jsonpcaket.GetField(packet_string.rank);
		
		if( Page == 1 )
		{
			// Page 1 sizes the list to the response count, or 0 when the rank field is absent. The
			// loop then overwrites entries 0 to Count - 1 in place.
			NetDataManager.GuildDatas.AdjustListSize( (JsonRankInfo == null) ? 0 : JsonRankInfo.Count );
		}
		
		if(null != JsonRankInfo )
		{
			for(int i = 0; i < JsonRankInfo.Count; i++)
			{
				SGuildListInfo item = null;
				if( Page != 1 )
				{
				item = new SGuildListInfo();
				}
				else
				{
					item = NetDataManager.GuildDatas[i];
				}
				
				JsonRankInfo[i].GetField(ref item.GuildSeq, 		packet_string.guild_seq);
				JsonRankInfo[i].GetField(ref item.Name, 			packet_string.guild_name);
				JsonRankInfo[i].GetField(ref item.Mark_Pattern, 	packet_string.mark_pattern);
				JsonRankInfo[i].GetField(ref item.Mark_Bg, 			packet_string.mark_bg);
				JsonRankInfo[i].GetField(ref item.Mark_OutLine, 	packet_string.mark_outline);
				JsonRankInfo[i].GetField(ref item.Mark_Color, 		packet_string.mark_color);
				JsonRankInfo[i].GetField(ref item.LastWeekRaidPoint, packet_string.lastweek_raid_point);
				JsonRankInfo[i].GetField(ref item.MemberCount, 		packet_string.mamber_count);
				
				// Fields this response does not carry are reset, so reused entries keep nothing
				// from an earlier guild.
				item.Notice = string.Empty;
				item.IsAuto = false;
				
				for(int medalSlot = 0; medalSlot < item.Medals.Length; ++medalSlot)
				{
					item.Medals[medalSlot] = 0;
				}
				
				if( Page != 1 )
				{
					NetDataManager.GuildDatas.Add( item );
				}
			}
		}

		// Ranks run over the whole list in server order with no sort here, so appended pages
		// continue the numbering. If page 1 ends at position 10, the first guild of page 2 gets
		// rank 11 unless its LastWeekRaidPoint equals its neighbour's.
		long inPrevScore = -1;
		int iPrevRank = -1;
		for( int i = 0; i < NetDataManager.GuildDatas.Count; i++ )
		{
			if( NetDataManager.GuildDatas[i].LastWeekRaidPoint == inPrevScore )
			{
				NetDataManager.GuildDatas[i].iRank = iPrevRank;
			}
			else
			{
				NetDataManager.GuildDatas[i].iRank = (i+1);
			}

			inPrevScore = NetDataManager.GuildDatas[i].LastWeekRaidPoint;
			iPrevRank = NetDataManager.GuildDatas[i].iRank;
		}

		NetDataManager.GuildDatas = null;

		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
		
		ClearData();
	}
}
