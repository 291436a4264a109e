/*
 * Fetches another guild's summary and raid member list by guild id and shows them in the guild
 * info popup. Recv reads the guild_info fields into locals and builds a fresh member list, sorted
 * and ranked with NetWork_LoadGuildRaidMain.CompareGuildMember. Popup_GuildInfo opens only when a
 * positive guild_seq came back; the callback runs either way.
 */
using UnityEngine;
using System.Collections.Generic;

internal class NetWork_LoadGuildRaidVisit : NetWork_Base
{
	public NetWork_LoadGuildRaidVisit()
	{
		packet_code = PacketCode.COMM_PROTOCOL_GUILDRAID_VISIT;
	}
	
	public void Send( long guild_seq )
	{
		// The given guild's id is sent, not necessarily the player's own.
		packet.Add( packet_string.guild_seq, guild_seq);
		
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
		
		/////////////////////////////////
		
		
		long guild_seq = 0;
		// These keep their initial values for any field absent from guild_info, and a guild_seq
		// left at 0 keeps the popup closed.
		string guild_name = string.Empty;
		int mark_pattern = 0;
		int mark_bg = 0;
		int mark_outline = 0;
		int mark_color = 0;
		long raid_point = 0;
		int rank = 0;
		
		JSONObject guild_info = Jsonpcaket.GetField( packet_string.guild_info );
		if( null != guild_info )
		{
			guild_info.GetField(ref guild_seq			, packet_string.guild_seq);
			guild_info.GetField(ref guild_name			, packet_string.guild_name);
			guild_info.GetField(ref mark_pattern		, packet_string.mark_pattern);
			guild_info.GetField(ref mark_bg				, packet_string.mark_bg);
			guild_info.GetField(ref mark_outline		, packet_string.mark_outline);
			guild_info.GetField(ref mark_color			, packet_string.mark_color);
			guild_info.GetField(ref raid_point			, packet_string.raid_point);
			guild_info.GetField(ref rank				, packet_string.rank);
		}
		
		// A new list is built for each response instead of using the shared NetDataManager member
		// list.
		List<UIGuildMember_Raid.SGuildMemberRaid> list = new List<UIGuildMember_Raid.SGuildMemberRaid>();
		
		JSONObject JsonGuildMemberInfo = Jsonpcaket.GetField( packet_string.info );
		if( null != JsonGuildMemberInfo )
		{
			for( int i = 0; i < JsonGuildMemberInfo.Count; i++ )
			{
				long guild_rank_value 						= 0;
				int guild_raid_played 						= 0;
				UIGuildMember_Raid.SGuildMemberRaid item 	= new UIGuildMember_Raid.SGuildMemberRaid();
				
				JsonGuildMemberInfo[i].GetField( ref item.uid			, packet_string.user_seq );
				JsonGuildMemberInfo[i].GetField( ref item.name			, packet_string.nickname );
				JsonGuildMemberInfo[i].GetField( ref guild_rank_value	, packet_string.guild_rank );
				JsonGuildMemberInfo[i].GetField( ref item.raidScore		, packet_string.guild_raid_point );
				JsonGuildMemberInfo[i].GetField( ref guild_raid_played	, packet_string.guild_raid_played );
				
				// guild_rank selects the raid mark, while guild_raid_point is the score used for
				// sorting.
				item.raidRank = Singleton<ResourceManager>.instance.GetResRaidMarkInfo(guild_rank_value);
				item.raidPlayed = (byte)guild_raid_played;
				
				list.Add(item);
			}

			long inPrevScore = -1;
			int iPrevRank = -1;
			// Members are sorted highest score first, then tie-ranked: scores 120, 90, 90, 40 get
			// ranks 1, 2, 2, 4.
			list.Sort(NetWork_LoadGuildRaidMain.CompareGuildMember);
			for( int i = 0; i < list.Count; i++ )
			{
				if( list[i].raidScore == inPrevScore )
				{
					list[i].iRank = iPrevRank;
				}
				else
				{
					list[i].iRank = (i+1);
				}

				inPrevScore = list[i].raidScore;
				iPrevRank = list[i].iRank;
			}
		}
		
		// A missing guild_info or a non-positive guild_seq skips the popup, and the member list
		// built above is then dropped.
		if( 0 < guild_seq )
		{
			//길드 방문 팝업
			Popup_GuildInfo.instance.OpenPopup( guild_name, 
			                                   mark_pattern, mark_bg, mark_outline, mark_color, 
			                                   raid_point, rank, 
			                                   list );
		}
		

		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
		
		ClearData();
	}
}
