/*
 * Starts a guild raid practice run and loads the helpers' heroes. Send sends the map, then each
 * guild-member party friend's user sequence, DB index and hero sequence, then one hero sequence
 * per party slot. Recv stores the practice play count and pairs helper entries in order with those
 * same friends, replacing their hero info and equipment. On a rental price or leader hero
 * mismatch, HandlingError refreshes the cached helper data of guild members.
 */
using UnityEngine;
using System.Collections.Generic;

class NetWork_GuildRaidExerciseStart : NetWork_Base
{
    public NetWork_GuildRaidExerciseStart() : base()
    {
        packet_code = PacketCode.COMM_PROTOCOL_GUILDRAID_EXERCISE_START;
    }
    
    public void Send(int map_index)
    {
        packet.Add(packet_string.map_index, map_index);

        // 이하 파티원 관련
        {
            // 파티원 중에서 서버에 보내는 헬퍼의 경우 길드가입 무관이라 하지만
            // 실제 길드 insert가 길드매니저의 멤버멥 기반이라 길드멤버기반으로 검색
            Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Sort(FriendHeroInfo.CompareSlot);
            sb.Length = 0;
            // Numbering uses i + 1 over the sorted friend list, so a skipped non-member leaves a
            // gap. Recv relies on this same order to pair replies with friends.
            for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Count; ++i)
            {
                long user_seq = Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[i].ownerUID;
                if (!Singleton<AccountInfo>.instance.guild.members.ContainsKey(user_seq))
                    continue;

                sb.AppendFormat(packet_string.array_helper_seq_, i + 1);
                packet.Add(sb.ToString(), user_seq);
                sb.Length = 0;

                sb.AppendFormat(packet_string.array_helper_db_index_, i + 1);
                packet.Add(sb.ToString(), Singleton<AccountInfo>.instance.guild.members[user_seq].DbIndex);
                sb.Length = 0;

                sb.AppendFormat(packet_string.array_helper_hero_seq_, i + 1);
                packet.Add(sb.ToString(), Singleton<AccountInfo>.instance.guild.members[user_seq].heroSeq);
                sb.Length = 0;
            }
        }

        // hero_seqs has one entry per party slot, filled from GetPartySlotUID(i, true) and sent as
        // keys numbered from 1.
        int nSlotCount = Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount();
        long[] hero_seqs = new long[nSlotCount];
        for (int i = 0; i < hero_seqs.Length; i++)
            hero_seqs[i] = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, true);

        Utility.Game.sharedSB.Length = 0;
        for (int i = 0; i < hero_seqs.Length; i++)
        {
            Utility.Game.sharedSB.AppendFormat(packet_string.array_hero_seq_, i + 1);
            packet.Add(Utility.Game.sharedSB.ToString(), hero_seqs[i]);
            Utility.Game.sharedSB.Length = 0;
        }
        
        Singleton<NetWorkObject>.instance.Send(this);
    }

    override public void Recv(string Packet)
    {
        JSONObject json = JSONObject.Create(Packet);

        int result = 0;
        json.GetField(ref result, packet_string.result);
        if (result != (int)ErrorCode.ERROR_SUCCESS)
        {
            // The raw packet is passed on here because HandlingError reads helper_info from it.
            ErrorResult((ErrorCode)result, Packet);
            return;
        }

        int now_played_count = 0;
        json.GetField(ref now_played_count, packet_string.now_played_count);
        // Cast to byte, so only counts 0 to 255 are kept exactly; a count of 256 would wrap to 0.
        Singleton<AccountInfo>.instance.guild.RaidExercisePlayCount = (byte)now_played_count;


        // 이하 전투 관련
        {
            {
                JSONObject json_helper = json.GetField(packet_string.helper);
                if (json_helper != null)
                {
                    // A fresh dictionary is made for each helper, so each helper's DicItems
                    // holds only that helper's items.
                    Dictionary<long, EquipmentInfo> allHelperItems = new Dictionary<long, EquipmentInfo>();
                    // nFriend indexes PartyFriend and advances separately from i, stepping over
                    // non-members.
                    int nFriend = 0;
                    for (int i = 0; i < json_helper.Count; i++)
                    {
                        // Helpers are matched in order to the PartyFriend entries that were sent
                        // (guild members only); extra reply entries beyond them are ignored.
                        while (nFriend < Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Count &&
                            !Singleton<AccountInfo>.instance.guild.members.ContainsKey(Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[nFriend].ownerUID))
                        {
                            ++nFriend;
                        }
                        if (Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Count <= nFriend)
                            break;

                        HeroInfo helperHeroInfo = RecvNetData.ReadHeroData(json_helper[i].GetField(packet_string.HeroInfo));
                        // The reply's hero replaces the friend's hInfo. nFriend then moves past
                        // this friend, so the next helper entry pairs with the next guild member.
                        Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[nFriend].hInfo = helperHeroInfo;
                        ++nFriend;
                        allHelperItems = new Dictionary<long, EquipmentInfo>();

                        JSONObject json_items = json_helper[i].GetField(packet_string.ItemInfo);
                        // A null ItemInfo leaves this helper's dictionary empty rather than
                        // skipping the assignment below.
                        if (!json_items.IsNull)
                        {
                            for (int j = 0; j < json_items.Count; j++)
                            {
                                EquipmentInfo info = RecvNetData.ReadItemData(json_items[j]);
                                // Dictionary.Add throws on a duplicate key, so two items with the
                                // same uid in one helper's list would throw here.
                                allHelperItems.Add(info.uid, info);
                            }
                        }
                        helperHeroInfo.DicItems = allHelperItems;
                    }
                }
            }
        }

        if (netCallback != null)
            netCallback((ErrorCode)result);

        ClearData();
    }
    public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
    {
        // For these two codes the reply carries helper_info. Each entry updates the cached hero
        // fields of the matching guild member before the base handler runs.
        if (_code == ErrorCode.ERROR_Not_Same_Rental_Price ||
            _code == ErrorCode.ERROR_Not_Same_Leader_hero)
        {
            JSONObject json = JSONObject.Create(Packet);

            JSONObject helper_info = json.GetField(packet_string.helper_info);
            if (helper_info != null)
            {
                for (int i = 0; i < helper_info.Count; i++)
                {
                    long user_seq = 0;
                    helper_info[i].GetField(ref user_seq, packet_string.user_seq);

                    SGuildMember member = Singleton<AccountInfo>.instance.guild.GetGuildMemberInfo(user_seq);
                    // An entry for a user missing from the member list stops the loop and returns
                    // Restart without the base handler. Members already updated keep their new
                    // values.
                    if (member == null)
                        return eErrorAction.Restart;

                    helper_info[i].GetField(ref member.heroSeq, packet_string.hero_seq);
                    helper_info[i].GetField(ref member.heroGrade, packet_string.grade);
                    helper_info[i].GetField(ref member.heroLevel, packet_string.level);
                    helper_info[i].GetField(ref member.heroRentalCost, packet_string.check_point);

                    helper_info[i].GetField(ref member.heroIndex, packet_string.hero_index);

                    int trans = 0;
                    helper_info[i].GetField(ref trans, packet_string.trans);
                }
            }
        }

        return base.HandlingError(_code, Packet);
    }
};
