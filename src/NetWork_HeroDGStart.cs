/*
 * Starts a hero-dungeon run. Send adds the OS type, the table MD5 version, the map index and one
 * numbered hero key per party slot. On success, Recv reads the big-boss notice and writes exp,
 * gold, lucky gold, crystal and key gains for seven areas from heromode into BattleGain. It also
 * stores the dungeon ticket count. The end packet later clears these BattleGain values, or rolls
 * them back when the result is 48.
 */
using UnityEngine;
using System.Collections.Generic;

using StringPacketList	= System.Collections.Generic.Dictionary<int, string>;
using StringPacketArray = System.Collections.Generic.List< System.Collections.Generic.Dictionary<int, string> >;

using ItemPocket		= System.Collections.Generic.Dictionary<long, EquipmentInfo>;	// Equipment.uid가 Key 값
using SetRewards		= System.Collections.Generic.Dictionary<ETypeRewards, System.Collections.Generic.List<ItemInfo>>;
using HeroPocket		= System.Collections.Generic.Dictionary<long, HeroInfo>;	// HeroInfo.uid 가 Key 값

internal class NetWork_HeroDGStart : NetWork_Base
{
	// =========================================================================
	// Init/Close
	// =========================================================================
	public NetWork_HeroDGStart() { packet_code = PacketCode.COMM_PROTOCOL_HERODUNGEON_START; }


	// =========================================================================
	// Packet/Response
	// =========================================================================
	public void Send(int map_index)
    {
		string tableVersion = AssetBundlePatcher.tableMD5;
		packet.Add(packet_string.os_type, DeviceInfo.osType);
		packet.Add(packet_string.table_version, tableVersion);
		packet.Add(packet_string.map_index, map_index);

		// The slot heroes are encoded the same way as in the guild-raid start: keys start at 1,
		// with one per slot from GetPartySlotUID(i, true).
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
		recv_json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		RecvNetData.ReadBigBossBattleNoti(recv_json);


		JSONObject jsonHeroMode = recv_json.GetField(packet_string.heromode);

		// SetMaxArea(7) and the loop bound must match, because GetAreaInfo(i) is called for i from
		// 0 to 6.
		Singleton<AccountInfo>.instance.BattleGain.SetMaxArea(7);
		for (int i = 0; i < 7; ++i)
		{
			// Area keys are numbered from 1, so i = 0 reads array_area_ followed by "1".
			JSONObject jsonBattleGain = jsonHeroMode.GetField(Utility.Game.AppendForamtString(packet_string.array_area_, (i + 1).ToString()));
			BattleGainInfo.AreaInfo info = Singleton<AccountInfo>.instance.BattleGain.GetAreaInfo(i);
			jsonBattleGain.GetField(ref info.iExp, packet_string.exp);

			jsonBattleGain.GetField(ref info.iGold, packet_string.gold);
			jsonBattleGain.GetField(ref info.iLuckyGold, packet_string.lucky_gold);

			jsonBattleGain.GetField(ref info.iCrystal, packet_string.crystal);
			jsonBattleGain.GetField(ref info.iKey, packet_string.key);
		}

		// hero_dg_enter replaces the ticket count with the server's value.
		recv_json.GetField(ref Singleton<AccountInfo>.instance.account.HeroDungeonTicket, packet_string.hero_dg_enter);
        
		if (netCallback != null)
			netCallback((ErrorCode)result);
        
		ClearData();
    }
}
