/*
 * Loads a guild's member list. For the player's own guild, it also rebuilds the account's member
 * dictionary and works out a master/elder connection notice. Send decides IsMyGuild by comparing
 * the requested guild with the player's guild uid, and registers an optional caller list, which it
 * clears up front. Recv parses each member, adds it to the dictionary only for the own guild, and
 * to the caller list when one was given. The player's heart donation time is taken from whichever
 * entry matches the logged-in user.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

class NetWork_LoadGuildMember : NetWork_Base
{
	private bool IsMyGuild = false;

	public NetWork_LoadGuildMember()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOADGUILD_MEMBER;
	}

    //-- Client To Server
    public void Send(long GuildSeq, List<SGuildMember> InMemberLists = null)
	{
		// Computed at send time and reused in Recv; it is also sent to the server as 1 or 0.
		IsMyGuild = Singleton<AccountInfo>.instance.guild.uid == GuildSeq;

		NetDataManager.MemberLists = InMemberLists;
		if(NetDataManager.MemberLists != null)
		{
			NetDataManager.MemberLists.Clear();
		}

		packet.Add(packet_string.guild_seq, GuildSeq);
		packet.Add(packet_string.is_myguild, IsMyGuild ? 1 : 0);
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
		
		JSONObject member_list = json_data.GetField(packet_string.member_info);
		
		// The dictionary is created or emptied only for the own guild; viewing another guild
		// leaves it intact.
		if(IsMyGuild)
		{
			if(Singleton<AccountInfo>.instance.guild.members == null)
			{
				Singleton<AccountInfo>.instance.guild.members = new System.Collections.Generic.Dictionary<long, SGuildMember>();
			}
			else
			{
				Singleton<AccountInfo>.instance.guild.members.Clear();
			}

            AccountInfo.instance.DTLoadMemberTime = AccountInfo.ServerTime;
		}
		
		// Reset on every load, including other guilds, and changed below only when the own guild's
		// master passes the connection check.
		Singleton<AccountInfo>.instance.guild.ConnectionState = GuildInfo.eConnectionState.None;
		
		// onMaster turns true if the master passes CheckConnection(7); isAdminOn stays true unless
		// some elder fails that same check.
		bool onMaster = false;
		bool isAdminOn = true;
		
		for(int i = 0; i < member_list.Count; i++)
		{
			var gMember = new SGuildMember();
			
			int iGrade = 0;
			int iRank = 0;
			int iRaidPlayCount = 0;
			int weekDonateHeartCount = 0;
			
			member_list [i].GetField(ref iGrade, packet_string.grade, null);
			gMember.GuildGrade = (GuildInfo.eMemberGrade)iGrade;
			member_list [i].GetField(ref gMember.uid, packet_string.user_seq, null);
			member_list [i].GetField(ref gMember.heroSeq, packet_string.leader_hero_seq, null);
			member_list [i].GetField(ref gMember.heroGrade, packet_string.leader_hero_grade, null);
			member_list [i].GetField(ref gMember.heroLevel, packet_string.leader_hero_level, null);
			member_list [i].GetField(ref gMember.heroTranscendLevel, packet_string.leader_hero_trans, null);
			member_list [i].GetField(ref gMember.heroDeathKnightLevel, packet_string.leader_deathknight_floor, null);
			member_list [i].GetField(ref gMember.heroRentalCost, packet_string.rental_hero_price, null);
			member_list [i].GetField(ref gMember.heroIndex, packet_string.leader_hero_index, null);
			member_list [i].GetField(ref gMember.nickName, packet_string.nickname, null);
			member_list [i].GetField(ref iRank, packet_string.arena_rank, null);
			member_list [i].GetField(ref gMember.RaidScore, packet_string.guild_raid_point, null);
			member_list [i].GetField(ref gMember.AccountLevel, packet_string.level, null);
			member_list [i].GetField(ref gMember.DonateHeart, packet_string.week_heart, null);
			member_list [i].GetField(ref iRaidPlayCount, packet_string.guild_raid_played, null);
			member_list[i].GetField(ref gMember.ConnectTime, packet_string.last_login_time, null);
			member_list [i].GetField(ref gMember.DbIndex, packet_string.db_index, null);

            member_list [i].GetField(ref gMember.bBigBossCool, packet_string.colltime_bigboss, null);
            member_list[i].GetField(ref gMember.bGuildRaidCool, packet_string.colltime_guildraid, null);

            string timeText = string.Empty;
            member_list[i].GetField(ref timeText, packet_string.storymode_cooltime, null);
            // A missing or unreadable value falls back to DateTime.MinValue.
            System.DateTime storyTime;
            if(false == System.DateTime.TryParse(timeText, out storyTime))
            {
                storyTime = DateTime.MinValue;
            }
            gMember.CallTime_Story = storyTime;


            // Both values are narrowed to byte, so anything above 255 wraps, e.g. an arena rank of
            // 300 becomes 44.
            gMember.ArenaRank = (byte)iRank;
			gMember.RaidPlayCount = (byte)iRaidPlayCount;
			
			int iLeaveCount = 0;
			member_list [i].GetField(ref iLeaveCount, packet_string.guild_leave_count, null);
			
			long guildTopRank = 0;
			member_list [i].GetField(ref guildTopRank, packet_string.guild_rank, null);
			gMember.RaidRank = Singleton<ResourceManager>.instance.GetResRaidMarkInfo(guildTopRank);
			
			// Only the entry for the logged-in user sets MyHeartDonateTime, and unreadable text
			// gives DateTime.MinValue; this also runs when loading another guild that lists the
			// user.
			if(gMember.uid == Singleton<NetWorkObject>.instance.m_UserSeq)
			{
				string heartTime = string.Empty;
				member_list [i].GetField(ref heartTime, packet_string.heart_cooltime, null);
				if(false == System.DateTime.TryParse(heartTime, out Singleton<AccountInfo>.instance.guild.MyHeartDonateTime))
				{
					Singleton<AccountInfo>.instance.guild.MyHeartDonateTime = DateTime.MinValue;
				}
			}
			
			if(IsMyGuild && gMember.GuildGrade == GuildInfo.eMemberGrade.MASTER)
			{
				// MasterSeq is set only for the player's own guild.
				Singleton<AccountInfo>.instance.guild.MasterSeq = gMember.uid;
			}
			
			if(IsMyGuild)
			{
				if(gMember.GuildGrade == GuildInfo.eMemberGrade.MASTER)
				{
					if(gMember.CheckConnection(7))
					{
						onMaster = true;
					}
				}
				else if(gMember.GuildGrade == GuildInfo.eMemberGrade.ELDER)
				{
					if(gMember.CheckConnection(7) == false)
					{
						isAdminOn = false;
					}
				}
				
				// Dictionary.Add throws on a repeated uid, so each member must appear once in the
				// reply.
				Singleton<AccountInfo>.instance.guild.members.Add(gMember.uid, gMember);
			}
			
			if(NetDataManager.MemberLists != null)
			{
				NetDataManager.MemberLists.Add(gMember);
			}
		}
		
		// Example: the master passes and one elder fails, giving BrokerNotice; the master passes
		// with every elder passing or no elders, giving NormalNotice; if the master fails, the
		// state stays None.
		if(onMaster)
		{
			Singleton<AccountInfo>.instance.guild.ConnectionState = isAdminOn ? GuildInfo.eConnectionState.NormalNotice : GuildInfo.eConnectionState.BrokerNotice;
		}
		
		// 길드 멤버 초기화.
		NetDataManager.MemberLists = null;

		if(netCallback != null)
		{
			netCallback((ErrorCode) result);
		}
		
		ClearData();
	}
	
}
