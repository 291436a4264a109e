/*
 * Enchants a target hero by consuming material heroes. Send adds the target and the material seqs,
 * then resets iPretranscendLevel. On success, Recv sets the gold, and the target's exp, level,
 * transcend level and skill points, to their after values. Before overwriting, it saves the
 * previous transcend level in iPretranscendLevel. It then removes the deleted heroes and items
 * named in the reply and adds rewardables before the callback runs.
 */
using UnityEngine;
using System.Collections.Generic;

using StringPacketList	= System.Collections.Generic.Dictionary<int, string>;
using StringPacketArray = System.Collections.Generic.List< System.Collections.Generic.Dictionary<int, string> >;

using ItemPocket		= System.Collections.Generic.Dictionary<long, EquipmentInfo>;	// Equipment.uid가 Key 값
using SetRewards		= System.Collections.Generic.Dictionary<ETypeRewards, System.Collections.Generic.List<ItemInfo>>;
using HeroPocket		= System.Collections.Generic.Dictionary<long, HeroInfo>;	// HeroInfo.uid 가 Key 값


internal class NetWork_HeroEnchant : NetWork_Base
{
    /// <summary>
    /// This lets the callback compare old and new transcend levels. It is 0 after Send and holds
    /// the pre-enchant level after a successful Recv.
    /// </summary>
    public int iPretranscendLevel = 0;
	
	// =========================================================================
	// Init/Close
	// =========================================================================
	public NetWork_HeroEnchant() { packet_code = PacketCode.COMM_PROTOCOL_HEROENCHANT; }


	// =========================================================================
	// Packet/Response
	// =========================================================================
	public void Send(long Target_hero_seq, long[] Material_Seq)
	{
		packet.Add(packet_string.target_hero, Target_hero_seq);

		Utility.Game.sharedSB.Length = 0;
        for (int i = 0; i < Material_Seq.Length; i++)
		{
			// Empty material slots are skipped, but numbering follows array position, so {11, 0,
			// 13} sends hero_seq_1 = 11 and hero_seq_3 = 13.
			if (Material_Seq[i] > 0)
			{
				Utility.Game.sharedSB.AppendFormat(packet_string.array_hero_seq_, i+1);
				packet.Add(Utility.Game.sharedSB.ToString(), Material_Seq[i]);
				Utility.Game.sharedSB.Length = 0;
			}
		}
		Utility.Game.sharedSB.Length = 0;

		Singleton<NetWorkObject>.instance.Send(this);
        iPretranscendLevel = 0;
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

		recv_json.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.after_gold);

        long targetUID = 0;
        recv_json.GetField(ref targetUID, packet_string.hero_seq);

		int after_exp = 0, after_level = 0;
		int after_trans_level = 0, after_skill_point = 0;
        recv_json.GetField(ref after_exp, packet_string.after_exp);
        recv_json.GetField(ref after_level, packet_string.after_level);
        recv_json.GetField(ref after_trans_level, packet_string.after_trans_level);
        recv_json.GetField(ref after_skill_point, packet_string.after_skill_point);

        // The returned hero seq must already be in Heroes.
        HeroInfo info = Singleton<AccountInfo>.instance.Heroes[targetUID];
        info.exp        = after_exp;
        info.level      = after_level;
        // The previous level has to be captured before the next line overwrites it.
        iPretranscendLevel = info.transcendLevel;
        info.transcendLevel = after_trans_level;
        info.skillPoint = after_skill_point;

        System.Text.StringBuilder sb = NetWork_Base.sb;

		// 지우는 경우는 무조건 Erase
		for (int i = 0; i < 5; ++i)
		{
			// Exactly five deleted-hero keys are checked. A missing key leaves the value at 0, and
			// a hero is removed only when its seq is present.
			sb.Length = 0;
			sb.AppendFormat(packet_string.array_del_hero_seq_, i + 1);

			long del_heroSeq = 0;
			recv_json.GetField(ref del_heroSeq, sb.ToString());

			if(Singleton<AccountInfo>.instance.Heroes.ContainsKey(del_heroSeq))
				Singleton<AccountInfo>.instance.Heroes.Remove(del_heroSeq);
		}

		int nDelCount = 0;
		recv_json.GetField(ref nDelCount, packet_string.delete_item_num);
		// delete_item_num gives the number of numbered deleted-item keys to read, starting at 1.
		// An item is removed only if its uid is present.
		for (int i = 0; i < nDelCount; ++i)
		{
			sb.Length = 0;
			sb.AppendFormat(packet_string.array_del_item_seq_, i + 1);

			long del_uid = 0;
			recv_json.GetField(ref del_uid, sb.ToString());

			if (Singleton<AccountInfo>.instance.Items.ContainsKey(del_uid))
				Singleton<AccountInfo>.instance.Items.Remove(del_uid);
		}

		// Rewardables are added after the deletions and before the callback.
		Singleton<AccountInfo>.instance.AddRewardables(recv_json);

		if (netCallback != null)
			netCallback((ErrorCode)result);

		ClearData();
	}
}
