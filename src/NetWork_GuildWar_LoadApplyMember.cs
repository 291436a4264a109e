/*
 * Loads the guild members who applied to guild war into a list the caller owns. Send keeps the
 * caller's list reference. Recv clears that list and fills one GuildWarRequestMember per info
 * entry, with its defence heroes sorted by slot. It then sorts the members by power from highest
 * to lowest and drops the reference before running netCallback. The caller sees the results
 * through its own list, and an error result leaves that list untouched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NetWork_GuildWar_LoadApplyMember : NetWork_Base
{
	private List<GuildWarRequestMember> ListMembers;

	public NetWork_GuildWar_LoadApplyMember()
	{
		this.packet_code = PacketCode.COMM_PROTOCOL_GUILDWAR_LOADAPPLY_MEMBER;
	}

	public void Send(long guild_seq, List<GuildWarRequestMember> InListMembers)
	{
		this.ListMembers = InListMembers;
        packet.Add(packet_string.guild_seq, guild_seq);

		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject root = JSONObject.Create(Packet, -2, false, false);
        
        int result = 0;
		root.GetField(ref result, packet_string.result, null);
		if (result != 0)
		{
			this.ListMembers = null;
			this.ErrorResult((ErrorCode)result, Packet);
			return;
		}
		this.ListMembers.Clear();
		JSONObject members = root.GetField(packet_string.info);
		if (members != null)
		{
			for (int i = 0; i < members.Count; i++)
			{
				GuildWarRequestMember guildWarRequestMember = new GuildWarRequestMember();
				members[i].GetField(ref guildWarRequestMember.uid, packet_string.user_seq, null);
				members[i].GetField(ref guildWarRequestMember.name, packet_string.nickname, null);
				members[i].GetField(ref guildWarRequestMember.account_level, packet_string.level, null);
				members[i].GetField(ref guildWarRequestMember.last_atk_count, packet_string.last_att_count, null);
				members[i].GetField(ref guildWarRequestMember.power, packet_string.power_guage, null);
				members[i].GetField(ref guildWarRequestMember.hero_index, packet_string.leader_hero_index, null);
				int leaderDeathKnightFloor = 0;
				members[i].GetField(ref leaderDeathKnightFloor, packet_string.leader_deathknight_floor, null);
				JSONObject heroes = members[i].GetField(packet_string.hero);
				// Members with no hero entries keep DefenceParty as GuildWarRequestMember leaves
				// it.
				if (heroes != null && heroes.Count > 0)
				{
					guildWarRequestMember.DefenceParty = new GuildWarRequestMember.DefenceHeroInfo[heroes.Count];
					for (int j = 0; j < heroes.Count; j++)
					{
						heroes[j].GetField(ref guildWarRequestMember.DefenceParty[j].slot, packet_string.party_slot, null);
						heroes[j].GetField(ref guildWarRequestMember.DefenceParty[j].index, packet_string.hero_index, null);
						heroes[j].GetField(ref guildWarRequestMember.DefenceParty[j].grade, packet_string.grade, null);
						heroes[j].GetField(ref guildWarRequestMember.DefenceParty[j].level, packet_string.level, null);
						heroes[j].GetField(ref guildWarRequestMember.DefenceParty[j].is_leader, packet_string.is_leader, null);
						heroes[j].GetField(ref guildWarRequestMember.DefenceParty[j].deathknightLevel, packet_string.deathknight_floor, null);
					}
					// Heroes are ordered by ascending party_slot, e.g. slots 3, 1, 2 become 1, 2,
					// 3.
					Array.Sort<GuildWarRequestMember.DefenceHeroInfo>(guildWarRequestMember.DefenceParty, (GuildWarRequestMember.DefenceHeroInfo h1, GuildWarRequestMember.DefenceHeroInfo h2) => h1.slot - h2.slot);
				}
				this.ListMembers.Add(guildWarRequestMember);
			}
			// Power is compared explicitly to give descending order: powers 300, 500, 100 become
			// 500, 300, 100. List.Sort is unstable, so members with equal power may come out in
			// any order.
			this.ListMembers.Sort(delegate(GuildWarRequestMember m1, GuildWarRequestMember m2)
			{
				if (m1.power > m2.power)
				{
					return -1;
				}
				if (m1.power < m2.power)
				{
					return 1;
				}
				return 0;
			});
		}
		// Clearing the field before the callback means the stored reference does not outlive this
		// reply.
		this.ListMembers = null;
		if (this.netCallback != null)
		{
			this.netCallback((ErrorCode)result);
		}
		this.ClearData();
	}
}
