/*
 * Loads the cumulative guild ranking into a caller-owned RecycleList, then sorts it and assigns
 * ranks that allow ties. Send parks the list in NetDataManager.GuildDatas for Recv to fill, so it
 * must go through Send before the reply arrives. Recv releases that reference before calling the
 * callback.
 */
using UnityEngine;

class NetWork_LoadGuildCumulative : NetWork_Base
{
	public NetWork_LoadGuildCumulative()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOADGUILD_CUMULATIVE;
	}

	public void Send(RecycleList<SGuildListInfo> InGuildDatas)
	{
		NetDataManager.GuildDatas = InGuildDatas;
		
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json_data = JSONObject.Create(Packet, -2, false, false);

		int result = 0;
		json_data.GetField(ref result, packet_string.result, null);
		if(result!= 0)
		{
			ErrorResult((ErrorCode) result);
			return;
		}

		JSONObject list = json_data.GetField(packet_string.info);

		// The list is sized to the reply count, or 0 when info is missing, so an absent list still
		// yields an empty, sorted result.
		NetDataManager.GuildDatas.AdjustListSize(list != null ? list.Count : 0);
		if(list != null)
		{
			for(int i = 0; i < list.Count; i++)
			{
				var gInfo = NetDataManager.GuildDatas[i];
				
				list [i].GetField(ref gInfo.GuildSeq, packet_string.guild_seq, null);
				list [i].GetField(ref gInfo.Name, packet_string.guild_name, null);
				list [i].GetField(ref gInfo.Notice, packet_string.guild_greetings, null);
				list [i].GetField(ref gInfo.Mark_Pattern, packet_string.mark_pattern, null);
				list [i].GetField(ref gInfo.Mark_Bg, packet_string.mark_bg, null);
				list [i].GetField(ref gInfo.Mark_OutLine, packet_string.mark_outline, null);
				list [i].GetField(ref gInfo.Mark_Color, packet_string.mark_color, null);
				
				list [i].GetField(ref gInfo.MemberCount, packet_string.mamber_count, null);
				
				list[i].GetField(ref gInfo.IsAuto, packet_string.is_auto, null);
				
				// Medals are stored from platinum at index 5 down to iron at 0, and
				// LastWeekRaidPoint below is derived from all six.
				list [i].GetField(ref gInfo.Medals[5], packet_string.platinum, null);
				list [i].GetField(ref gInfo.Medals[4], packet_string.gold, null);
				list [i].GetField(ref gInfo.Medals[3], packet_string.silver, null);
				list [i].GetField(ref gInfo.Medals[2], packet_string.bronze, null);
				list [i].GetField(ref gInfo.Medals[1], packet_string.copper, null);
				list [i].GetField(ref gInfo.Medals[0], packet_string.iron, null);

				list [i].GetField(ref gInfo.RankPoint, packet_string.rank_point, null);
				
				gInfo.LastWeekRaidPoint = Utility.Game.GetGuildTrophyPoint(gInfo.Medals[5], gInfo.Medals[4], gInfo.Medals[3], gInfo.Medals[2], gInfo.Medals[1], gInfo.Medals[0]);
			}
		}
		
		NetDataManager.GuildDatas.Sort(SGuildListInfo.CompareRankPointFunc);

		// After sorting, entries with equal RankPoint are adjacent and share the earlier rank,
		// while the next distinct value takes its position plus one. For example, points 900, 900,
		// 700 give ranks 1, 1, 3. curParam starts at -1, so the first entry gets rank 1 unless its
		// RankPoint is itself -1.
		long curParam = -1;
		int  curRank = -1;
		for(int i = 0; i < NetDataManager.GuildDatas.Count; i ++)
		{
			if(NetDataManager.GuildDatas[i].RankPoint == curParam)
			{
				NetDataManager.GuildDatas[i].iRank = curRank;
			}
			else
			{
				NetDataManager.GuildDatas[i].iRank = i + 1;
			}
			
			curParam = NetDataManager.GuildDatas[i].RankPoint;
			curRank = NetDataManager.GuildDatas[i].iRank;
		}
		
		// 길드 리스트 초기화.
		NetDataManager.GuildDatas = null;

		if(netCallback != null)
		{
			netCallback((ErrorCode) result);
		}
		
		ClearData();
	}
	

}
