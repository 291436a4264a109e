/*
 * Awakens one hero and applies the server's result locally. Send posts only the target hero seq.
 * On success, Recv sets the gold to after_gold and replaces the hero's index with the awakened
 * index. It then looks up the creature resource for that new index and sets three awaken-stone
 * counts for its constellation. Finally it stores the new skill points, adds rewardables, updates
 * the pictorial entry for the creature group, invokes the callback and clears the packet data.
 */
using UnityEngine;
using System.Collections.Generic;

using StringPacketList	= System.Collections.Generic.Dictionary<int, string>;
using StringPacketArray = System.Collections.Generic.List< System.Collections.Generic.Dictionary<int, string> >;

using ItemPocket		= System.Collections.Generic.Dictionary<long, EquipmentInfo>;	// Equipment.uid가 Key 값
using SetRewards		= System.Collections.Generic.Dictionary<ETypeRewards, System.Collections.Generic.List<ItemInfo>>;
using HeroPocket		= System.Collections.Generic.Dictionary<long, HeroInfo>;	// HeroInfo.uid 가 Key 값


internal class NetWork_HeroAwaken : NetWork_Base
{
	// =========================================================================
	// Init/Close
	// =========================================================================
	public NetWork_HeroAwaken() { packet_code = PacketCode.COMM_PROTOCOL_HERO_AWAKEN; }


	// =========================================================================
	// Packet/Response
	// =========================================================================
	public void Send(long Target_hero_seq)
	{
        packet.Add(packet_string.hero_seq, Target_hero_seq);

		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject recv_json = JSONObject.Create(Packet);

		int result = 0;
		recv_json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		long hero_seq = -1;
		recv_json.GetField(ref hero_seq, packet_string.hero_seq);
        // The hero is looked up by the seq the server returns, not the one sent, and it must
        // already be in Heroes.
        HeroInfo targetInfo = Singleton<AccountInfo>.instance.Heroes[hero_seq];

		recv_json.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.after_gold);

		int _awaken = 0;
		recv_json.GetField(ref _awaken, packet_string.after_hero_index);
        // The index has to change before GetResCreature, so that rc describes the awakened
        // creature and its constellation and group.
        targetInfo.index = _awaken;

		ResCreature rc = Singleton<ResourceManager>.instance.GetResCreature(targetInfo.index);

		int st0 = 0;
		int st1 = 0;
		int st2 = 0;
		recv_json.GetField(ref st0, packet_string.after_stone_l);
		recv_json.GetField(ref st1, packet_string.after_stone_m);
		recv_json.GetField(ref st2, packet_string.after_stone_h);

		// Tiers 1, 2 and 3 correspond to after_stone_l, after_stone_m and after_stone_h. Each
		// value is the absolute count after awakening, not a change.
		Singleton<AccountInfo>.instance.SetAwakenStone(rc.Constellation, 1, st0);
		Singleton<AccountInfo>.instance.SetAwakenStone(rc.Constellation, 2, st1);
		Singleton<AccountInfo>.instance.SetAwakenStone(rc.Constellation, 3, st2);

		int hero_skill_point = 0;
		recv_json.GetField(ref hero_skill_point, packet_string.after_hero_skill_point);
        targetInfo.skillPoint = hero_skill_point;

		Singleton<AccountInfo>.instance.AddRewardables(recv_json);

		// The group ID comes from the post-awakening creature resource, and the awakening value is
		// read from the updated hero.
		Singleton<AccountInfo>.instance.Pictorial.SetAwaken(rc.GroupID, targetInfo.awakening);


		if (netCallback != null)
			netCallback((ErrorCode)result);
        
		ClearData();
	}
}
