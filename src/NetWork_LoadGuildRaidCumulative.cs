/*
 * Requests the cumulative guild raid ranking and writes it into a caller-supplied
 * RecycleList<GuildUserRank>. Send parks the list in the shared NetDataManager.UserDatas slot, and
 * Recv fills, sorts and ranks it there. Recv then clears the slot before the callback runs.
 */
using UnityEngine;

//누적(전체) 랭킹 리스트
internal class NetWork_LoadGuildRaidCumulative : NetWork_Base
{
	public NetWork_LoadGuildRaidCumulative()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOADGUILDRAID_CUMULATIVE;
	}

	public void Send( RecycleList<GuildUserRank> InUserDatas )
	{
		NetDataManager.UserDatas = InUserDatas;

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

		JSONObject JsonInfo = Jsonpcaket.GetField(packet_string.info);

		if(null != JsonInfo)
		{
			// The loop below indexes UserDatas[i] up to JsonInfo.Count, so the list must hold at
			// least that many entries after this call; those entries are overwritten in place.
			NetDataManager.UserDatas.AdjustListSize( JsonInfo.Count );

			for( int i = 0; i < JsonInfo.Count; i++ )
			{
				GuildUserRank DataInfo = NetDataManager.UserDatas[i];
				
				JsonInfo[i].GetField( ref DataInfo.uid,	packet_string.user_seq		);
				JsonInfo[i].GetField( ref DataInfo.DbIndex,		 packet_string.db_index 	);
				JsonInfo[i].GetField( ref DataInfo.userLevel,	 packet_string.level 		);
				JsonInfo[i].GetField( ref DataInfo.nickName,	 packet_string.nickname 	);
				JsonInfo[i].GetField( ref DataInfo.guildName,	 packet_string.guild_name 	);
				JsonInfo[i].GetField( ref DataInfo.heroIndex,	 packet_string.hero_index 	);
				JsonInfo[i].GetField( ref DataInfo.heroGrade,	 packet_string.hero_grade 	);
				JsonInfo[i].GetField( ref DataInfo.heroLevel,	 packet_string.hero_level		);
				JsonInfo[i].GetField( ref DataInfo.heroTranscendLevel,	 packet_string.trans		);
				JsonInfo[i].GetField( ref DataInfo.heroDeathKnightLevel,	 packet_string.deathknight_floor 	);
				
				// point feeds both the raid mark lookup and RaidScore, and RaidScore is what the
				// sort and the ranking use.
				long inRaidScore = 0;
				JsonInfo[i].GetField( ref inRaidScore,			 packet_string.point 		);
				
				DataInfo.RaidRank = Singleton<ResourceManager>.instance.GetResRaidMarkInfo( inRaidScore );
				DataInfo.RaidScore = inRaidScore;
			}
		}
		else
		{
			NetDataManager.UserDatas.Clear();
		}
		
		NetDataManager.UserDatas.Sort( GuildUserRank.ComparePointFunc );
		
		// Tied scores share a rank and the next score skips ahead: scores 500, 300, 300, 100
		// become ranks 1, 2, 2, 4.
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
		
		// The caller keeps its own reference from Send; only the shared slot is cleared.
		NetDataManager.UserDatas = null;
		
		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
		
		ClearData();
	}
}
