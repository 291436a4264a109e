/*
 * Equips an item on a hero in a given slot group and applies the server's reply. Recv first
 * handles the item that was previously in the slot. If the reply marks it as sealed, it is removed
 * from the hero, unequipped and deleted from the inventory; otherwise it is only unequipped. The
 * new item is then added to the hero in its own slot and flagged as equipped. Rewardables are
 * added and shown, and netCallback is called.
 */
using UnityEngine;

//------------------------------------------------------------------------
// 아이템 장착 프로토콜
//------------------------------------------------------------------------

class NetWork_HeroItemEquip : NetWork_Base
{
	public NetWork_HeroItemEquip()
	{
		// 프로토콜 코드 설정
		packet_code = PacketCode.COMM_PROTOCOL_HERO_ITEM_EQUIP;
	}

	public void Send(long Target_hero_seq, long Target_item_seq, int item_slot_group = 1)
	{
		// 패킷 데이터 추가
		packet.Add(packet_string.hero_seq, Target_hero_seq);
		packet.Add(packet_string.item_seq, Target_item_seq);
		packet.Add(packet_string.item_slot_group, item_slot_group);
		// 넷워크 전송
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		// 패킷 해석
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

        int itemSlotGroup = 0;
		long before = 0;
        long after = 0;
        int seal = 0;
        rv.GetField(ref itemSlotGroup, packet_string.item_slot_group);

        rv.GetField(ref seal, packet_string.seal);
        rv.GetField(ref before, packet_string.unequip_item_seq);
        // Seal ON means the replaced item is taken out of the inventory entirely; the non-seal
        // branch leaves it in Items.
        if (seal == Global.ON)
        {
            if (Singleton<AccountInfo>.instance.Items.ContainsKey(before))
            {
                EquipmentInfo BeforeItem = Singleton<AccountInfo>.instance.Items[before];
                hInfo.RemoveEquipment(BeforeItem.slot, itemSlotGroup);
                BeforeItem.UnEquip();

                //Reinforcement 데이터 인벤토리에서 지워줌.
                Singleton<AccountInfo>.instance.Items.Remove(before);
            }
        }
        else
        {
	        // The hero's slot is not cleared here; AddEquipment below writes into the same slot.
	        if(Singleton<AccountInfo>.instance.Items.ContainsKey(before))
	        {
	            EquipmentInfo BeforeItem = Singleton<AccountInfo>.instance.Items[before];
	            BeforeItem.UnEquip();
	        }
        }

		rv.GetField(ref after, packet_string.item_seq);
		// Unlike the previous item, the new item is read without a ContainsKey check, so it must
		// be in Items.
		EquipmentInfo AfterItem = Singleton<AccountInfo>.instance.Items[after];
        // The slot comes from the item's own slot field, so the server does not send a slot for
        // the new item.
        hInfo.AddEquipment(AfterItem.slot, after, itemSlotGroup);
		AfterItem.isEquip = true;

		Singleton<AccountInfo>.instance.AddRewardables (rv);
		Singleton<AccountInfo>.instance.ShowPopupRewardable ();

		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}

        ClearData();
	}
}
