/*
 * Loads the individual guild raid ranking into a caller-supplied RecycleList<GuildUserRank>
 * through the shared NetDataManager.UserDatas slot. Recv follows the same fill, sort, tie-rank and
 * release steps as the cumulative ranking. Here RaidScore comes from guild_raid_point, and point
 * is used only for the raid mark.
 */
using UnityEngine;

//개인 랭킹 리스트
internal class NetWork_LoadGuildRaidIndividual : NetWork_Base
{
	public NetWork_LoadGuildRaidIndividual()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOADGUILDRAID_INDIVIDUAL;
	}

	public void Send( RecycleList<GuildUserRank> InUserDatas )
	{
		NetDataManager.UserDatas = InUserDatas;

		Singleton<NetWorkObject>.instance.Send (this);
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

		JSONObject JsonInfo = Jsonpcaket.GetField(packet_string.info);

		if(null != JsonInfo)
		{
			// Entries up to JsonInfo.Count are read back and overwritten in place, so the list
			// must be at least that long after this call.
			NetDataManager.UserDatas.AdjustListSize( JsonInfo.Count );
			
			for( int i = 0; i < JsonInfo.Count; i++ )
			{
				GuildUserRank DataInfo = NetDataManager.UserDatas[i];
				
				JsonInfo[i].GetField( ref DataInfo.uid			,	packet_string.user_seq	 );
				JsonInfo[i].GetField( ref DataInfo.DbIndex		,	packet_string.db_index	 );
				JsonInfo[i].GetField( ref DataInfo.userLevel		,	packet_string.level		 );
				JsonInfo[i].GetField( ref DataInfo.nickName		,	packet_string.nickname	 );
				JsonInfo[i].GetField( ref DataInfo.guildName		,	packet_string.guild_name );
				// RaidScore, which drives sorting and ranking, is read from guild_raid_point here,
				// not from point.
				JsonInfo[i].GetField( ref DataInfo.RaidScore		,	packet_string.guild_raid_point);
				JsonInfo[i].GetField( ref DataInfo.heroIndex		,	packet_string.hero_index );
				JsonInfo[i].GetField( ref DataInfo.heroGrade		,	packet_string.hero_grade );
				JsonInfo[i].GetField( ref DataInfo.heroLevel		,	packet_string.hero_level );
				JsonInfo[i].GetField( ref DataInfo.heroTranscendLevel	,	packet_string.trans		);
				JsonInfo[i].GetField( ref DataInfo.heroDeathKnightLevel	,	packet_string.deathknight_floor		);
				
				long inRaidScore = 0;
				JsonInfo[i].GetField( ref inRaidScore			,	packet_string.point	 );
				
				// point only selects the raid mark; it is not stored on the entry.
				DataInfo.RaidRank = Singleton<ResourceManager>.instance.GetResRaidMarkInfo( inRaidScore );
			}
		}
		else
		{
			// Without an info field the list is emptied, so no entries from an earlier load keep
			// their ranks.
			NetDataManager.UserDatas.Clear();
		}
		
		NetDataManager.UserDatas.Sort( GuildUserRank.ComparePointFunc );
		
		// Competition ranking after the sort: equal RaidScore values share a rank and the next
		// distinct value takes its 1-based position, so scores 900, 900, 400 get ranks 1, 1, 3.
		long inPrevScore = -1;
		int iPrevRank = -1;
		for( int i = 0; i < NetDataManager.UserDatas.Count; i++ )
		{
			if( NetDataManager.UserDatas[i].RaidScore == inPrevScore )
			{
				NetDataManager.UserDatas[i].iRank = iPrevRank;
			}
			else
			{
				NetDataManager.UserDatas[i].iRank = (i+1);
			}

			inPrevScore = NetDataManager.UserDatas[i].RaidScore;
			iPrevRank = NetDataManager.UserDatas[i].iRank;
		}
		
		NetDataManager.UserDatas = null;
		
		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
		
		ClearData();
	}
}
