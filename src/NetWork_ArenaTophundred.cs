/*
 * Requests the top arena ranking and rebuilds Arena.ListTopRanking in the order the server sends
 * it, assigning ranks as each entry is added. Unlike the friend ranking, the list is not sorted,
 * so equal trophy counts share a rank only when they are adjacent in server order. Errors go to
 * ErrorResult; otherwise netCallback runs and then ClearData.
 */
using UnityEngine;

internal class NetWork_ArenaTophundred : NetWork_Base
{
	public NetWork_ArenaTophundred() : base()
	{
		packet_code = PacketCode.COMM_PROTOCOL_ARENA_HUNDRED;
	}

	public void Send()
	{
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject jso = JSONObject.Create(Packet, -2, false, false);
		int iResult = 0;

		jso.GetField(ref iResult, NetWork_Base.packet_string.result);
		if (iResult != 0)
		{
			ErrorResult((ErrorCode)iResult);
			return;
		}
		
		// Clearing first keeps list index i aligned with reply index i, and the rank loop below
		// relies on that.
		Singleton<AccountInfo>.instance.Arena.ListTopRanking.Clear();

		
		JSONObject infos = jso.GetField(NetWork_Base.packet_string.info);
		if (infos != null)
		{
			// Sentinels for the previous entry. With trophies 900, 900, 850 the ranks come out as
			// 1, 1, 3: the second entry reuses rank 1 and the third takes its position plus one.
			int	trophy = -1;
			int rank = -1;
			for (int i = 0; i < infos.Count; i++)
			{
				SArenaRankInfo stInfo = new SArenaRankInfo();
				infos[i].GetField(ref stInfo.UserSeq, NetWork_Base.packet_string.user_seq);
				infos[i].GetField(ref stInfo.DbIndex, NetWork_Base.packet_string.db_index);
				infos[i].GetField(ref stInfo.iHeroIndex, NetWork_Base.packet_string.hero_index); 
				infos[i].GetField(ref stInfo.iHeroGrade, NetWork_Base.packet_string.hero_grade);
				infos[i].GetField(ref stInfo.iHeroLevel, NetWork_Base.packet_string.hero_level);
				int trans = 0;
				infos[i].GetField(ref trans, NetWork_Base.packet_string.trans);
				infos[i].GetField(ref stInfo.iLevel, NetWork_Base.packet_string.level);
                infos[i].GetField(ref stInfo.strNickName, NetWork_Base.packet_string.nickname);
				infos[i].GetField(ref stInfo.strGuildName, NetWork_Base.packet_string.guildname);

				
				int iTmpLeague = 0;
				infos[i].GetField(ref iTmpLeague,NetWork_Base.packet_string.league_grade);
				stInfo.eLeague  = (ResArenaLeague.eLeague)(byte)iTmpLeague;
				
				infos[i].GetField(ref stInfo.iTrophyCount,NetWork_Base.packet_string.league_point);
				infos[i].GetField(ref stInfo.iAtkCount, NetWork_Base.packet_string.attack_point);
				infos[i].GetField(ref stInfo.iDefCount, NetWork_Base.packet_string.defence_point);
                infos[i].GetField(ref stInfo.iHeroDeathKnightLevel, NetWork_Base.packet_string.deathknight_floor);

				Singleton<AccountInfo>.instance.Arena.ListTopRanking.Add(stInfo);

				// Reads back the entry just added at index i, which is valid only because the list
				// was empty when the loop started.
				if( Singleton<AccountInfo>.instance.Arena.ListTopRanking[i].iTrophyCount == trophy )
				{
					Singleton<AccountInfo>.instance.Arena.ListTopRanking[i].iRank = rank;
				}
				else
				{
					Singleton<AccountInfo>.instance.Arena.ListTopRanking[i].iRank = i+1;				
				}
				
				trophy = Singleton<AccountInfo>.instance.Arena.ListTopRanking[i].iTrophyCount;
				rank = Singleton<AccountInfo>.instance.Arena.ListTopRanking[i].iRank;
				
			}
		}

		
		// The callback runs after the list is complete. A missing info array leaves the list
		// empty.
		if (netCallback != null)
			netCallback((ErrorCode)iResult);
		
		ClearData();
	}
}
