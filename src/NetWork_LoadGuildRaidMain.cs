/*
 * Loads the guild raid main screen. Join limits and the practice switch go into the guild resource
 * info, and the practice play count goes onto the account's guild. Boss rotation, the own guild's
 * mini rank and the boss kill list go onto the raid UI's MainPage, and raid members go into
 * NetDataManager.ListRaidMembers. BossKilledCount and BossMaxHP stay on this object for the caller
 * to read after the callback. CompareGuildMember orders members highest score first and is also
 * used by the guild visit request.
 */
using UnityEngine;
using System.Collections.Generic;

internal class NetWork_LoadGuildRaidMain : NetWork_Base
{
	/// <summary>
	/// The highest boss_kill_count among the kill_rank entries; it is reset to 0 on each successful
	/// receive.
	/// </summary>
	public int BossKilledCount = 0;
	/// <summary>
	/// Read from max_boss_hp as a long and widened to double.
	/// </summary>
	public double BossMaxHP = 0;

	public NetWork_LoadGuildRaidMain()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOAD_GUILDRAID_MAIN;
	}

	public void Send()
	{
		// Only the player's own guild id is sent.
		packet.Add( packet_string.guild_seq,	Singleton<AccountInfo>.instance.guild.uid);
		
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

		Jsonpcaket.GetField( ref Singleton<ResourceManager>.instance.GetResGuildInfo().RaidJoinMax			, packet_string.guild_raid_maxplay);
		Jsonpcaket.GetField( ref Singleton<ResourceManager>.instance.GetResGuildInfo().PracticeRaidJoinMax	, packet_string.guild_raid_exercise_maxplay);

		int InIsOpen = 0;
		Jsonpcaket.GetField(ref InIsOpen, packet_string.guild_raid_exercise_open);
		// Any value of 1 or more enables practice raids; 0 or a missing field leaves them
		// disabled.
		Singleton<ResourceManager>.instance.GetResGuildInfo().isEnabledOpenPratice = (InIsOpen >= 1 ? true : false);
		
		int InTeamationCount = 0;
		Jsonpcaket.GetField(ref InTeamationCount, packet_string.guild_raid_exercise_played);
		Singleton<AccountInfo>.instance.guild.RaidExercisePlayCount = (byte)InTeamationCount;
		
		
		// The raid UI must already be registered: its MainPage receives the boss, rank and kill
		// data below, and its kill list is cleared even when those fields are absent.
		UIGuildRaidMng Raid = (UIGuildRaidMng)MainLobbyController.mc.GetUI(eUI.UI_GUILDRAID);
		
		JSONObject JsonBossInfo = Jsonpcaket.GetField( packet_string.bossinfo );
		if(null != JsonBossInfo)
		{
			int 	now_rotation_map	= 0;
			string	leftTime			= string.Empty;
			
			JsonBossInfo.GetField( ref now_rotation_map	,	packet_string.now_rotation_map	);
			JsonBossInfo.GetField( ref Raid.MainPage.fBossHp			,	packet_string.hp				);

			long inMaxBossHP = 0;

			JsonBossInfo.GetField( ref inMaxBossHP			,	packet_string.max_boss_hp				);

			BossMaxHP = inMaxBossHP;

			JSONObject JsonRotationInfo = JsonBossInfo.GetField( packet_string.rotation );
			if(null != JsonRotationInfo)
			{
				for( int i = 0; i < JsonRotationInfo.Count; i++ )
				{
					int rotation	= 0;
					int map_index	= 0;
					
					JsonRotationInfo[i].GetField( ref rotation	,	packet_string.rotation	);
					JsonRotationInfo[i].GetField( ref map_index	,	packet_string.map_index	);
					
					// Maps are appended in server order, and CurrentBossIndex becomes the position
					// of the map that matches now_rotation_map. For example, rotation [3, 7, 5]
					// with current map 7 gives index 1 if the list started empty.
					Raid.MainPage.BossMapList.Add(map_index);
					
					if( now_rotation_map == map_index )
					{
						Raid.MainPage.CurrentBossIndex = Raid.MainPage.BossMapList.Count - 1;
					}
				}
			}
		}

		
		JSONObject JsonResultInfo = Jsonpcaket.GetField( packet_string.mini_rank );
		if(null != JsonResultInfo)
		{
			for( int i = 0; i < JsonResultInfo.Count; i++ )
			{
				int rank	= 0;
				long point	= 0;
				long guild	= 0;

				
				JsonResultInfo[i].GetField( ref rank 	, packet_string.rank				);
				JsonResultInfo[i].GetField( ref point	, packet_string.week_raid_point		);
				JsonResultInfo[i].GetField( ref guild	, packet_string.guild_seq			);
				
				// Only the entry for the player's own guild is used, and the scan stops at the
				// first match. MyGuildRank and MyGuildScore stay unchanged if no entry matches.
				if(Singleton<AccountInfo>.instance.guild.uid == guild )
				{
					Raid.MainPage.MyGuildRank		= rank;
					Raid.MainPage.MyGuildScore	= point;
					break;
				}
			}
		}
		
		// Both are reset before parsing, so they reflect only this response.
		BossKilledCount = 0;
		Raid.MainPage.ListBossKillInfos.Clear();
		JSONObject JsonKillRankInfo = Jsonpcaket.GetField( packet_string.kill_rank );
		if(null != JsonKillRankInfo)
		{
			for( int i = 0; i < JsonKillRankInfo.Count; i++ )
			{
				int 	inKillCount	= 0;
				string 	userName	= string.Empty;
				string	maketime	= string.Empty;
				
				int inArenaRank		= 0;
				int inGuildRank		= 0;
				
				JsonKillRankInfo[i].GetField( ref inKillCount		, packet_string.boss_kill_count		);
				JsonKillRankInfo[i].GetField( ref userName			, packet_string.user_name			);
				JsonKillRankInfo[i].GetField( ref maketime			, packet_string.make_time			);
				JsonKillRankInfo[i].GetField( ref inArenaRank		, packet_string.arena_rank);
				JsonKillRankInfo[i].GetField( ref inGuildRank		, packet_string.guild_rank);
				
				UIBossKlllMember.SBossKillInfo inInfo = new UIBossKlllMember.SBossKillInfo();
				inInfo.userName		= userName;
				inInfo.makeTime		= maketime;
				inInfo.arenaRank	= (byte)inArenaRank;
				inInfo.guildRank	= (byte)inGuildRank;
				Raid.MainPage.ListBossKillInfos.Add(inInfo);
				
				// Keeps the largest kill count seen; with counts 2, 5, 3, BossKilledCount ends at
				// 5.
				if( inKillCount > BossKilledCount )
				{
					BossKilledCount = inKillCount;
				}
			}
		}
		
		// The shared member list is created once and then reused, cleared on every successful
		// receive.
		if( null == NetDataManager.ListRaidMembers )
		{
			NetDataManager.ListRaidMembers = new List<UIGuildMember_Raid.SGuildMemberRaid>();
		}
		else
		{
			NetDataManager.ListRaidMembers.Clear();
		}
		
		JSONObject JsonMemberInfo = Jsonpcaket.GetField( packet_string.member );
		if(null != JsonMemberInfo)
		{
			for( int i = 0; i < JsonMemberInfo.Count; i++ )
			{
				UIGuildMember_Raid.SGuildMemberRaid item = new UIGuildMember_Raid.SGuildMemberRaid();
				
				JsonMemberInfo[i].GetField( ref item.uid			, packet_string.user_seq					);
				JsonMemberInfo[i].GetField( ref item.name			, packet_string.nickname					);
				JsonMemberInfo[i].GetField( ref item.raidScore		, packet_string.guild_raid_point			);
				
				int iPlayCount = 0;
				JsonMemberInfo[i].GetField( ref iPlayCount		 , packet_string.guild_raid_played			);
				item.raidPlayed = (byte)iPlayCount;
				
				long guild_rank_value = 0;
				JsonMemberInfo[i].GetField( ref guild_rank_value	, packet_string.guild_rank				);
				item.raidRank = Singleton<ResourceManager>.instance.GetResRaidMarkInfo(guild_rank_value);
				
				// Each member is added before the cache sync, so it lands in the list even if no
				// cached guild member has that uid.
				NetDataManager.ListRaidMembers.Add(item);
				
				//길드멤버 데이터를 참조하여 정보를 갱신.
				if( null != Singleton<AccountInfo>.instance.guild.members &&
				   Singleton<AccountInfo>.instance.guild.members.ContainsKey(item.uid) )
				{
					Singleton<AccountInfo>.instance.guild.members[item.uid].RaidPlayCount = item.raidPlayed;
				}
			}
			
			// Members are sorted by CompareGuildMember, highest score first, then ranked with ties
			// sharing a rank: scores 80, 80, 50 become ranks 1, 1, 3.
			long inPrevScore = -1;
			int iPrevRank = -1;
			NetDataManager.ListRaidMembers.Sort(NetWork_LoadGuildRaidMain.CompareGuildMember);
			for( int i = 0; i < NetDataManager.ListRaidMembers.Count; i++ )
			{
				if( NetDataManager.ListRaidMembers[i].raidScore == inPrevScore )
				{
					NetDataManager.ListRaidMembers[i].iRank = iPrevRank;
				}
				else
				{
					NetDataManager.ListRaidMembers[i].iRank = (i+1);
				}
				
				inPrevScore = NetDataManager.ListRaidMembers[i].raidScore;
				iPrevRank = NetDataManager.ListRaidMembers[i].iRank;
			}
		}
		
		
		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
		
		ClearData();
	}

	/// <summary>
	/// Sorts in descending raidScore order for List.Sort: a higher score returns -1 so it comes
	/// first. Equal scores return 0 and keep no defined order relative to each other.
	/// </summary>
	public static int CompareGuildMember( UIGuildMember_Raid.SGuildMemberRaid m1, UIGuildMember_Raid.SGuildMemberRaid m2 )
	{
		if( m1.raidScore > m2.raidScore )
		{
			return -1;	
		}
		else if( m1.raidScore < m2.raidScore )
		{
			return 1;	
		}
		
		return 0;
	}
}
