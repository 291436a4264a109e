/*
 * Requests one page of the player's guild history and appends the entries to a caller-owned list.
 * On page 1 the reply also carries heart donor nicknames and a mini ranking, which are kept in
 * HeartRanks and GuildRanks for the caller to read. Send records the page and the list, and Recv
 * depends on both.
 */
using UnityEngine;
using System.Collections.Generic;

//-----------------------------------------------------------------------------
// Desc.	: 길드 히스토리 요청
//-----------------------------------------------------------------------------
class NetWork_LoadGuildHistory : NetWork_Base
{
	public const int GetDataCount = 10;
	
	private int ReqPage;
	
	public string[] HeartRanks;
	public string[] GuildRanks;
	


	public NetWork_LoadGuildHistory()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOAD_GUILDHISTORY;
	}

	/// <summary>
	/// The guild sent is always the player's own guild uid; only the page varies.
	/// </summary>
	public void Send(int page, List<SGuildHistory> list)
	{
		ReqPage  = page;
		NetDataManager.HistoryDatas = list;

		packet.Add(packet_string.page, ReqPage);
		packet.Add(packet_string.guild_seq, Singleton<AccountInfo>.instance.guild.uid);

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

		JSONObject history_list = json_data.GetField(packet_string.history);
		if(history_list != null)
		{
			for(int i = 0; i < history_list.Count; ++i)
			{
				// Entries are appended to the caller's list, never replacing it, so clearing
				// between pages is up to the caller.
				var hInfo = new SGuildHistory();
				
				history_list[i].GetField(ref hInfo.history_type, packet_string.history_type, null);
				history_list[i].GetField(ref hInfo.value1, packet_string.value1, null);
				history_list[i].GetField(ref hInfo.value2, packet_string.value2, null);
				history_list[i].GetField(ref hInfo.value3, packet_string.value3, null);
				history_list[i].GetField(ref hInfo.make_time, packet_string.make_time, null);
				
				NetDataManager.HistoryDatas.Add(hInfo);
			}
		}
		
		// Only page 1 refreshes the rank arrays, so later pages leave the arrays from the first
		// load unchanged.
		if(ReqPage == 1)
		{
			var heart_list = json_data.GetField(packet_string.heart_list);
			if(heart_list != null)
			{
				if(0 < heart_list.Count)
				{
					HeartRanks = new string[heart_list.Count];
				}
				
				for(int i = 0; i < heart_list.Count; ++i)
				{
					heart_list[i].GetField(ref HeartRanks[i], packet_string.nickname, null);
				}
			}
			
			
			var mini_rank_list = json_data.GetField(packet_string.mini_rank);
			if(mini_rank_list != null)
			{
				if(0 < mini_rank_list.Count)
				{
					GuildRanks = new string[mini_rank_list.Count];
				}
				
				for(int i = 0; i < mini_rank_list.Count; ++i)
				{
					long id = 0;
					mini_rank_list[i].GetField(ref id, packet_string.rank, null);

					// The mini rank entries carry member ids; nicknames come from the locally
					// loaded member table, and an id not found there becomes an empty string.
					SGuildMember m = Singleton<AccountInfo>.instance.guild.GetGuildMemberInfo(id);
					
					if(m != null)
					{
						GuildRanks[i] = m.nickName;
					}
					else
					{
						GuildRanks[i] = string.Empty;
					}
				}
			}
		}

		NetDataManager.HistoryDatas = null;

		if(netCallback != null)
		{
			netCallback((ErrorCode) result);
		}

		ClearData();
	}

}
