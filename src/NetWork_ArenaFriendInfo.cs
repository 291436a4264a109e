/*
 * Requests the player's arena ranking among friends and, on a successful reply, rebuilds
 * AccountInfo.Arena.ListFriendRanking. The player's own CurMyInfo entry is added first, then one
 * SArenaRankInfo for each server entry. The list is sorted with SArenaRankInfo.SortRank and ranks
 * are assigned so that adjacent equal trophy counts share a rank. Errors go to ErrorResult and
 * stop there; otherwise netCallback runs and then ClearData.
 */
using UnityEngine;

internal class NetWork_ArenaFriendInfo : NetWork_Base
{
	public NetWork_ArenaFriendInfo() : base()
	{
		packet_code = PacketCode.COMM_PROTOCOL_ARENA_FRIENDINFO;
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

        // Clearing first makes each reply replace the previous list instead of adding to it.
        Singleton<AccountInfo>.instance.Arena.ListFriendRanking.Clear();

        // When CurMyInfo is null the list holds only friends. Its ban-pick hero is copied from
        // Arena before it is added, so the own entry shows the current ban choice.
        if (Singleton<AccountInfo>.instance.Arena.CurMyInfo != null)
        {
            Singleton<AccountInfo>.instance.Arena.CurMyInfo.iBanHeroIndex = Singleton<AccountInfo>.instance.Arena.iBanHeroIndex;
            Singleton<AccountInfo>.instance.Arena.ListFriendRanking.Add(Singleton<AccountInfo>.instance.Arena.CurMyInfo);
        }

		JSONObject infos = jso.GetField(NetWork_Base.packet_string.info);
		if (infos != null)
		{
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
				// The cast through byte keeps only the low 8 bits, so a league_grade of 257 would
				// become league value 1.
				stInfo.eLeague  = (ResArenaLeague.eLeague)(byte)iTmpLeague;
				
				infos[i].GetField(ref stInfo.iTrophyCount,NetWork_Base.packet_string.league_point);
				infos[i].GetField(ref stInfo.iAtkCount, NetWork_Base.packet_string.attack_point);
				infos[i].GetField(ref stInfo.iDefCount, NetWork_Base.packet_string.defence_point);
                infos[i].GetField(ref stInfo.iBanHeroIndex, NetWork_Base.packet_string.ban_pick);
                infos[i].GetField(ref stInfo.iHeroDeathKnightLevel, NetWork_Base.packet_string.deathknight_floor);
				Singleton<AccountInfo>.instance.Arena.ListFriendRanking.Add(stInfo);	
			}


			// Ranks are assigned by position, so sorting must come first. With sorted trophies 50,
			// 50, 40: entry 0 gets rank 1, entry 1 matches 50 and reuses rank 1, and entry 2 gets
			// rank 3.
			int	TmpTrophy		= -1;
			int TmpRank			= -1;
			
			Singleton<AccountInfo>.instance.Arena.ListFriendRanking.Sort(SArenaRankInfo.SortRank);
			
			for(int Rank = 0; Rank < Singleton<AccountInfo>.instance.Arena.ListFriendRanking.Count; Rank++)
			{
				if( Singleton<AccountInfo>.instance.Arena.ListFriendRanking[Rank].iTrophyCount == TmpTrophy )
				{
					Singleton<AccountInfo>.instance.Arena.ListFriendRanking[Rank].iRank = TmpRank;
				}
				else
				{
					Singleton<AccountInfo>.instance.Arena.ListFriendRanking[Rank].iRank = Rank+1;				
				}
				
				TmpTrophy = Singleton<AccountInfo>.instance.Arena.ListFriendRanking[Rank].iTrophyCount;
				TmpRank = Singleton<AccountInfo>.instance.Arena.ListFriendRanking[Rank].iRank;
			}
			
		}
		
		// The callback runs only after the list is rebuilt. When the info array is missing, the
		// list holds only the own entry, and that entry is neither sorted nor given a new rank.
		if (netCallback != null)
			netCallback((ErrorCode)iResult);
		
		ClearData();
	}
}
