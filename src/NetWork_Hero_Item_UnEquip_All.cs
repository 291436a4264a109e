/*
 * Asks the server to unequip every item a hero wears in one slot group, then applies the server's
 * list of removed items locally. For each entry, the slot is cleared on the hero and the matching
 * account item is marked unequipped. The hero and slot group are taken from the reply rather than
 * from Send's arguments.
 */
using UnityEngine;

internal class NetWork_Hero_Item_UnEquip_All : NetWork_Base
{
    public NetWork_Hero_Item_UnEquip_All()
    {
        packet_code = PacketCode.COMM_PROTOCOL_HERO_ITEM_UNEQUIP_ALL;
    }

    public void Send(long hero_seq, int item_slot_group = 1)
    {
        packet.Add(packet_string.hero_seq, hero_seq);
        packet.Add(packet_string.item_slot_group, item_slot_group);
        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
    {
        var result_info = JSONObject.Create(Packet);
        int res = 0;
        result_info.GetField(ref res, packet_string.result);

        if (res != (int)ErrorCode.ERROR_NONE) {
            ErrorResult((ErrorCode)res, null);
            return;
        }

        long hero_seq = 0;
        result_info.GetField(ref hero_seq, packet_string.hero_seq);

        HeroInfo hero_info = Singleton<AccountInfo>.instance.Heroes[hero_seq];

        int item_slot_group = 0;
        result_info.GetField(ref item_slot_group, packet_string.item_slot_group);

        // A missing info list changes nothing locally, and the callback still fires.
        JSONObject info = result_info.GetField(packet_string.info);
        if (info != null) {
            for (var i = 0; i < info.Count; i++) {
                int slot = 0;
                // Each entry carries both the slot to clear on the hero and the sequence of the
                // item that was in it.
                info[i].GetField(ref slot, packet_string.unequip_slot);
                hero_info.RemoveEquipment((eITEMSLOT)slot, item_slot_group);

                long equip_item_seq = 0;
                info[i].GetField(ref equip_item_seq, packet_string.unequip_item_seq);

                EquipmentInfo equipment_info = Singleton<AccountInfo>.instance.Items[equip_item_seq];
                equipment_info.UnEquip();
            }
        }

        if(netCallback != null)
        {
            netCallback((ErrorCode)res);
        }

        ClearData();
    }
}
