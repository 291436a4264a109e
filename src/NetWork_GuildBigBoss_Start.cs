/*
 * Builds the start request from the device, the table version, the map, the current big boss
 * index, the optional helper and every party slot. On success it refreshes the game keys, hands
 * the bigboss block to NetWork_AwakenDGStart.ReadAreas and attaches the returned helper heroes to
 * the party's friend entries before the callback runs.
 */
using System.Collections.Generic;

/// <summary>
/// Starts a fight with the guild's big boss, with an online guild member's hero as helper when
/// one is chosen (sent and read as NetWork_StoryModeStart's guild-helper form).
/// </summary>
internal class NetWork_GuildBigBoss_Start : NetWork_Base
{
	public NetWork_GuildBigBoss_Start() { packet_code = PacketCode.COMM_PROTOCOL_GUILDBIGBOSS_START; }

	public void Send(int map_index, SGuildMember helper)
	{
		packet.Add(packet_string.os_type, DeviceInfo.osType);
		packet.Add(packet_string.table_version, AssetBundlePatcher.tableMD5);
		packet.Add(packet_string.map_index, map_index);
		packet.Add(packet_string.boss_index, AccountInfo.instance.guild.BigBossInfo.iBossIndex);
		// Without a helper, none of the helper fields are sent.
		if (helper != null)
		{
			packet.Add(packet_string.helper_type, 2);
			packet.Add(packet_string.helper_seq, helper.uid);
			packet.Add(packet_string.helper_db_index, helper.DbIndex);
			packet.Add(packet_string.helper_hero_seq, helper.heroSeq);
			// The helper's hero rental cost goes under helper_check_point.
			packet.Add(packet_string.helper_check_point, helper.heroRentalCost);
		}
		PartyInfo party = AccountInfo.instance.PartyManager.party;
		for (int i = 0; i < party.GetSlotCount(); ++i)
			packet.Add(Utility.Game.AppendForamtString(packet_string.array_hero_seq_, i + 1), party.GetPartySlotUID(i, true));
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet, -2, false, false);
		int result = 0;
		json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result, Packet);
			return;
		}

		RecvNetData.ReadGameKeyInfo(json);
		JSONObject mode = json.GetField(packet_string.bigboss);
		NetWork_AwakenDGStart.ReadAreas(mode);

		// The helper heroes come back in party-friend order, their items in one shared pocket.
		JSONObject helper = mode != null ? mode.GetField(packet_string.helper) : null;
		List<FriendHeroInfo> friends = AccountInfo.instance.PartyManager.party.PartyFriend;
		if (helper != null)
		{
			Dictionary<long, EquipmentInfo> items = new Dictionary<long, EquipmentInfo>();
			// Pairing stops at the shorter list: two helper entries and one party friend fill only
			// the first friend.
			for (int i = 0; i < helper.Count && i < friends.Count; ++i)
			{
				SGuildMember member = AccountInfo.instance.guild.GetGuildMemberInfo(friends[i].ownerUID);
				// The member gets bBigBossCool when found in the guild list; an unknown owner is
				// skipped here, but its hero is still attached.
				if (member != null)
					member.bBigBossCool = true;
				HeroInfo hero = RecvNetData.ReadHeroData(helper[i].GetField(packet_string.HeroInfo));
				friends[i].hInfo = hero;
				// Each hero is given the same dictionary, so every helper sees the items of all
				// helpers; an item uid seen twice keeps the later entry.
				hero.DicItems = items;
				JSONObject helperItems = helper[i].GetField(packet_string.ItemInfo);
				for (int j = 0; helperItems != null && j < helperItems.Count; ++j)
				{
					EquipmentInfo item = RecvNetData.ReadItemData(helperItems[j]);
					items[item.uid] = item;
				}
			}
		}

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
