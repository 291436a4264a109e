/*
 * Searches guilds by name with an is_auto flag and fills a caller-supplied RecycleList with the
 * matches. Send parks the list in NetDataManager.GuildDatas, and Recv sizes and fills it, then
 * drops the reference before invoking the callback.
 */
using UnityEngine;

class NetWork_LoadGuildFind : NetWork_Base
{
	public NetWork_LoadGuildFind()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOADGUILD_FIND;
	}

	//-- Client To Server
	public void Send(int is_auto, string search_name, RecycleList<SGuildListInfo> list)
	{
		NetDataManager.GuildDatas = list;
		
		packet.Add(packet_string.is_auto, is_auto);
		packet.Add(packet_string.search_name, search_name);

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

		JSONObject find_info = json_data.GetField(packet_string.find_info);

		// The list is sized to the number of matches before each entry is filled in place by
		// index.
		NetDataManager.GuildDatas.AdjustListSize(find_info.Count);
		for(int i = 0; i < find_info.Count; i++)
		{
			var gInfo = NetDataManager.GuildDatas[i];
			
			find_info [i].GetField(ref gInfo.GuildSeq, packet_string.guild_seq, null);
			find_info [i].GetField(ref gInfo.LastWeekRaidPoint, packet_string.lastweek_raid_point, null);
			
			int auto = 0;
			find_info [i].GetField(ref auto, packet_string.is_auto, null);
			// Any positive is_auto counts as true.
			gInfo.IsAuto = auto > 0;
			
			find_info [i].GetField(ref gInfo.Mark_Pattern, packet_string.mark_pattern, null);
			find_info [i].GetField(ref gInfo.Mark_Bg, packet_string.mark_bg, null);
			find_info [i].GetField(ref gInfo.Mark_OutLine, packet_string.mark_outline, null);
			find_info [i].GetField(ref gInfo.Mark_Color, packet_string.mark_color, null);
			
			find_info [i].GetField(ref gInfo.Name, packet_string.guild_name, null);
			find_info [i].GetField(ref gInfo.Notice, packet_string.guild_greetings, null);
			
			find_info [i].GetField(ref gInfo.MemberCount, packet_string.member_count, null);
		}
		
		NetDataManager.GuildDatas = null;

		if(netCallback != null)
		{
			netCallback((ErrorCode) result);
		}

		ClearData();
	}
	

}
