/*
 * Starts a guild raid run and applies the server's reply to local account state. Send builds
 * numbered keys for each guild-member helper in the friend party, then numbered keys for every
 * party slot, and submits the packet. On success, Recv stores the boss HP values, records this
 * user's play count, and fills each helper's hero and items. To pair helpers with friends, it
 * walks the same sorted PartyFriend list that Send used. HandlingError catches two helper-mismatch
 * errors and refreshes the cached guild-member hero data before base handling runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using StringPacketList	= System.Collections.Generic.Dictionary<int, string>;
using StringPacketArray = System.Collections.Generic.List< System.Collections.Generic.Dictionary<int, string> >;

using ItemPocket		= System.Collections.Generic.Dictionary<long, EquipmentInfo>;	// Equipment.uid가 Key 값
using SetRewards		= System.Collections.Generic.Dictionary<ETypeRewards, System.Collections.Generic.List<ItemInfo>>;
using HeroPocket		= System.Collections.Generic.Dictionary<long, HeroInfo>;	// HeroInfo.uid 가 Key 값


internal class NetWork_GuildRaidStart : NetWork_Base
{
    public const int max_guildraid_member_hero = 3;
    /// <summary>
    /// Each successful Recv overwrites this with the reply's now_boss_hp, read as a long and
    /// converted to double.
    /// </summary>
    public double BossHP = 25600000000;

    // =========================================================================
	// Init/Close
	// =========================================================================
	public NetWork_GuildRaidStart() { packet_code = PacketCode.COMM_PROTOCOL_GUILDRAID_START; }


	// =========================================================================
	// Packet/Response
	// =========================================================================
    public void Send(int map_index)
    {
        packet.Add(packet_string.map_index, map_index);

		// Sorting by slot fixes the order used both for the numbered helper keys here and for the
		// matching walk in Recv. If PartyFriend is reordered between Send and Recv, the reply's
		// helpers land on the wrong friends.
		Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Sort(FriendHeroInfo.CompareSlot);
		// sb is shared state from the base class, so it is emptied before its first use and after
		// every key.
		sb.Length = 0;
		for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Count; ++i)
		{
			long owner_uid = Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[i].ownerUID;
			// Only friends who are still guild members are sent. Numbering follows list position,
			// so skipped friends leave gaps: friends [member, outsider, member] produce keys _1
			// and _3 only.
			if (!Singleton<AccountInfo>.instance.guild.members.ContainsKey(owner_uid))
				continue;

            // 슬롯 좌표값
            sb.AppendFormat(packet_string.array_helper_seq_, i+1);
			packet.Add(sb.ToString(), owner_uid);
			sb.Length = 0;

			// DB 좌표값
			sb.AppendFormat(packet_string.array_helper_db_index_, i+1);
            // The DB index, hero seq and rental cost come from the local guild-member cache.
            // HandlingError refreshes these same fields when the server reports a price or leader
            // mismatch.
            packet.Add(sb.ToString(), Singleton<AccountInfo>.instance.guild.members[owner_uid].DbIndex);
            sb.Length = 0;

            // hero_seq
            sb.AppendFormat(packet_string.array_helper_hero_seq_, i+1);
            packet.Add(sb.ToString(), Singleton<AccountInfo>.instance.guild.members[owner_uid].heroSeq);
            sb.Length = 0;

            // 용병 대여 금액
            sb.AppendFormat(packet_string.array_helper_check_point_, i + 1);
            packet.Add(sb.ToString(), Singleton<AccountInfo>.instance.guild.members[owner_uid].heroRentalCost);
            sb.Length = 0; 
		}

		// One key is written per party slot, numbered from 1, with each value taken from
		// GetPartySlotUID(i, true).
		int nSlotCount = Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount();
		long[] arrHeroList = new long[nSlotCount];
		for (int i = 0; i < arrHeroList.Length; ++i)
		{
			arrHeroList[i] = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, true);
		}

		Utility.Game.sharedSB.Length = 0;
        for (int i = 0; i < arrHeroList.Length; ++i)
		{
            Utility.Game.sharedSB.AppendFormat(packet_string.array_hero_seq_, i + 1);
            packet.Add(Utility.Game.sharedSB.ToString(), arrHeroList[i]);
			Utility.Game.sharedSB.Length = 0;
		}
		Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
	{
		JSONObject recv_json = JSONObject.Create(Packet);

		int result = 0;
		// A nonzero result goes to ErrorResult together with the raw packet, so HandlingError can
		// read helper_info from it.
		recv_json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result, Packet);
			return;
		}

        int tmp = 0;
        long max_boss_hp = 0;
        long now_boss_hp = 0;
        double now_boss_hp_double = 0;
        recv_json.GetField(ref tmp, packet_string.now_played_count);
        recv_json.GetField(ref now_boss_hp, packet_string.now_boss_hp);

        now_boss_hp_double = System.Convert.ToDouble(now_boss_hp);
        BossHP = now_boss_hp_double;
        recv_json.GetField(ref max_boss_hp, packet_string.max_boss_hp);

        // The max HP is stored on the separate main-load packet object that NetWorkObject returns
        // for that code. The cast requires that object to be a NetWork_LoadGuildRaidMain.
        NetWork_LoadGuildRaidMain load_guildraid = (NetWork_LoadGuildRaidMain)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_GUILDRAID_MAIN);
        load_guildraid.BossMaxHP = max_boss_hp;

        // The members indexer needs this user's own seq to be present. The cast to byte keeps only
        // the low 8 bits of the count, so 300 becomes 44.
        Singleton<AccountInfo>.instance.guild.members[Singleton<NetWorkObject>.instance.m_UserSeq].RaidPlayCount = (byte)tmp;

        JSONObject joHelperInfo = recv_json.GetField(packet_string.helper);
        if (joHelperInfo != null)
        {
			ItemPocket info_ItemMerge = new ItemPocket();
			// Reply helpers are matched in order to the PartyFriend entries that were sent (guild
			// members only). Any entries beyond those friends are ignored.
			int nFriend = 0;
			for (int i = 0; i < joHelperInfo.Count; i++)
			{
				while (nFriend < Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Count &&
					!Singleton<AccountInfo>.instance.guild.members.ContainsKey(Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[nFriend].ownerUID))
					++nFriend;
				if (Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Count <= nFriend)
					break;

				info_ItemMerge = new ItemPocket();
				SGuildMember guildMember_info = Singleton<AccountInfo>.instance.guild.GetGuildMemberInfo(Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[nFriend].ownerUID);
                // Every friend matched to a reply helper has its guild-member record marked with
                // bGuildRaidCool.
                guildMember_info.bGuildRaidCool = true;
				// The decoded hero replaces the friend's hInfo, and the items read below are
				// attached to this new HeroInfo.
				HeroInfo heroInfo = RecvNetData.ReadHeroData(joHelperInfo[i].GetField(packet_string.HeroInfo));
				Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[nFriend].hInfo = heroInfo;
				
				JSONObject joItems = joHelperInfo[i].GetField(packet_string.ItemInfo);
				// A null item list leaves the hero with an empty dictionary rather than skipping
				// the assignment.
				if (joItems.IsNull == false)
				{
					for (int idx = 0; idx < joItems.Count; ++idx)
					{
						EquipmentInfo itemInfo = RecvNetData.ReadItemData(joItems[idx]);
						info_ItemMerge.Add(itemInfo.uid, itemInfo);
					}
				}
                // Each helper's items are collected in its own dictionary and assigned to its hero. Add
                // throws on a duplicate item uid.
                heroInfo.DicItems = info_ItemMerge;
                ++nFriend;
			}
        }

		// The callback runs only after boss HP, play count and helper heroes have all been
		// updated.
		if (netCallback != null)
			netCallback((ErrorCode)result);
        
		ClearData();
    }

	// 매칭 실패 시 전용 처리
	public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
	{
		// For these two codes, the server's current helper data is copied into the cached guild
		// members, so a later Send uses up-to-date seq, grade, level, cost and index. Afterwards
		// the method still falls through to base handling.
		if (_code == ErrorCode.ERROR_Not_Same_Rental_Price || _code == ErrorCode.ERROR_Not_Same_Leader_hero)
		{
			JSONObject recv_json = JSONObject.Create(Packet);
			JSONObject jsonHelperList = recv_json.GetField(packet_string.helper_info);
			if (jsonHelperList != null)
			{
				for (int i = 0; i < jsonHelperList.Count; ++i)
				{
					long user_seq = 0;
					jsonHelperList[i].GetField(ref user_seq, packet_string.user_seq);
					SGuildMember guildMember = Singleton<AccountInfo>.instance.guild.GetGuildMemberInfo(user_seq);
					// An unknown user_seq returns Restart at once, and members updated by earlier
					// iterations keep their new values.
					if (guildMember == null)
						return eErrorAction.Restart;

					jsonHelperList[i].GetField(ref guildMember.heroSeq, packet_string.hero_seq);
					jsonHelperList[i].GetField(ref guildMember.heroGrade, packet_string.grade);
					jsonHelperList[i].GetField(ref guildMember.heroLevel, packet_string.level);
					jsonHelperList[i].GetField(ref guildMember.heroRentalCost, packet_string.check_point);
					jsonHelperList[i].GetField(ref guildMember.heroIndex, packet_string.hero_index);

					int heroOJ = 0;
					jsonHelperList[i].GetField(ref heroOJ, packet_string.trans);
					// The deathknight_floor field fills heroDeathKnightLevel, so it is refreshed
					// with the rest of the helper fields.
					jsonHelperList[i].GetField(ref guildMember.heroDeathKnightLevel, packet_string.deathknight_floor);
				}
			}
		}
		return base.HandlingError(_code, Packet);
	}
}
