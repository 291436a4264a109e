/*
 * Unequips the item in one slot of a hero's slot group. Recv clears that slot on the hero from the
 * echoed slot key and group, then marks the item the reply names as unequipped. Both the hero and
 * the item are read by indexer, so both must already be in the account.
 */
using UnityEngine;

class NetWork_HeroItemUnEquip : NetWork_Base
{
	public NetWork_HeroItemUnEquip()
	{
		// 프로토콜 코드 설정
		packet_code = PacketCode.COMM_PROTOCOL_HERO_ITEM_UNEQUIP;
	}

	public void Send(long hero_seq,long unequip_slot,int item_slot_group = 1)
	{
		// 패킷 데이터 추가
		packet.Add(packet_string.hero_seq, hero_seq);
		packet.Add(packet_string.unequip_slot, unequip_slot);
		packet.Add(packet_string.item_slot_group, item_slot_group);

		// 넷워크 전송
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject rv = JSONObject.Create(Packet);

		int iResult = 0;
		// 결과값 처리
		rv.GetField(ref iResult, packet_string.result);

		if (iResult != (int)ErrorCode.ERROR_CODE_SUCCESS)
		{
			ErrorResult((ErrorCode)iResult);
			return;
		}

		long target = 0;
		rv.GetField(ref target, packet_string.hero_seq);
		HeroInfo hInfo = Singleton<AccountInfo>.instance.Heroes[target];

        int itemSgroup = 0;
		rv.GetField (ref itemSgroup, packet_string.item_slot_group);

		int uslot_key = 0;
		rv.GetField(ref uslot_key, packet_string.unequip_slot);
		// The slot is cleared from the echoed key, not from the item's own slot field.
		hInfo.RemoveEquipment ((eITEMSLOT)uslot_key, itemSgroup);

		long BeforeItem = 0;
		rv.GetField(ref BeforeItem, packet_string.unequip_item_seq);	

		// The item stays in Items; only its equip state changes.
		EquipmentInfo equip = Singleton<AccountInfo>.instance.Items[BeforeItem];
		equip.UnEquip ();

		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
        ClearData();
	}
}
