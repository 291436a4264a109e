/*
 * Levels a hero using exp potions. Send posts the target hero and the number of potions to use. On
 * success, Recv sets the account's potion count from the reply and overwrites the target's exp and
 * level with the after values, then adds rewardables. It calls the callback and clears the packet
 * data last.
 */
using UnityEngine;
using System.Collections.Generic;

using StringPacketList	= System.Collections.Generic.Dictionary<int, string>;
using StringPacketArray = System.Collections.Generic.List< System.Collections.Generic.Dictionary<int, string> >;

using ItemPocket		= System.Collections.Generic.Dictionary<long, EquipmentInfo>;	// Equipment.uid가 Key 값
using SetRewards		= System.Collections.Generic.Dictionary<ETypeRewards, System.Collections.Generic.List<ItemInfo>>;
using HeroPocket		= System.Collections.Generic.Dictionary<long, HeroInfo>;	// HeroInfo.uid 가 Key 값


internal class NetWork_HeroEnchantWithExpPotion : NetWork_Base
{
	// =========================================================================
	// Init/Close
	// =========================================================================
	public NetWork_HeroEnchantWithExpPotion() { packet_code = PacketCode.COMM_PROTOCOL_HEROENCHANTWITHEXPPOTION; }


	// =========================================================================
	// Packet/Response
	// =========================================================================
	public void Send(long Target_hero_seq, int exp_potion_cnt)
	{
		packet.Add(packet_string.target_hero, Target_hero_seq);
        // The exp_potion key carries the number of potions to spend on the way out. The reply
        // reuses the same key for the count that remains.
        packet.Add(packet_string.exp_potion, exp_potion_cnt);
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

        long targetUID = 0;
        recv_json.GetField(ref targetUID, packet_string.hero_seq);
		int after_exp = 0, after_level = 0;
        recv_json.GetField(ref after_exp, packet_string.after_exp);
        recv_json.GetField(ref after_level, packet_string.after_level);
        // This replaces the account's ExpPotion total with the server's remaining count rather
        // than subtracting the amount sent.
        recv_json.GetField(ref Singleton<AccountInfo>.instance.account.ExpPotion, packet_string.exp_potion);

        // If the hero is not in Heroes, the exp and level update is skipped without an error. The
        // potion count and rewardables are still applied.
        if (Singleton<AccountInfo>.instance.Heroes.ContainsKey(targetUID))
        {
            HeroInfo info = Singleton<AccountInfo>.instance.Heroes[targetUID];
            info.exp = after_exp;
            info.level = after_level;
        }

		Singleton<AccountInfo>.instance.AddRewardables(recv_json);
		
		if (netCallback != null)
			netCallback((ErrorCode)result);

		ClearData();
	}
}
