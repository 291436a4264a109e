/*
 * Grants a spell stone's option to an equipment item. Recv updates gold, applies the granted spell
 * to the item if the account holds it, and records the remaining spell stone count and any
 * rewards.
 */
using UnityEngine;

class NetWork_SpellGrant : NetWork_Base
{
	public NetWork_SpellGrant()
	{
		packet_code = PacketCode.COMM_PROTOCOL_SPELL_GRANT;
	}
	
	public void Send(long item_seq, int material_spell_index)
	{
		packet.Add(packet_string.item_seq, item_seq);
		packet.Add(packet_string.material_spell_index, material_spell_index);
		NetWorkObject.instance.Send(this);
	}
	
	public override void Recv(string Packet)
	{
		JSONObject jsonRecv = JSONObject.Create(Packet);
		
		int result = 0;
		jsonRecv.GetField(ref result, packet_string.result);
		if(result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}
		
		// 골드 갱신.
		jsonRecv.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.after_gold);
		
		long item_seq = 0;
		jsonRecv.GetField(ref item_seq, packet_string.item_seq);

		int grant_spell_index = 0;
		jsonRecv.GetField(ref grant_spell_index, packet_string.grant_spell_index);
		// The spell option is applied only when the item sequence is in the account's item table;
		// otherwise it is skipped, but the stone count and rewards are still updated.
		if(Singleton<AccountInfo>.instance.Items.ContainsKey(item_seq) == true)
		{
			EquipmentInfo item = Singleton<AccountInfo>.instance.Items[item_seq];
			double spell_value = 0.0d;
			jsonRecv.GetField(ref spell_value, packet_string.spell_value);

			// The granted spell uses the item's main option type, and the reply's double value is
			// narrowed to float.
			item.SetSpellOption(grant_spell_index, (int)item.GetMainOption().option, (float)spell_value);
		}
		
		int spell_count = 0;
		jsonRecv.GetField(ref spell_count, packet_string.grant_spell_count);
		// The spell stone count from the reply replaces the stored count for the granted spell
		// index.
		Singleton<AccountInfo>.instance.SetSpellStone(grant_spell_index, spell_count);

        //획득 재화 분리
        Singleton<AccountInfo>.instance.AddRewardables(jsonRecv);
        // Rewards parsed from the reply are added first, then shown in the reward popup.
        Singleton<AccountInfo>.instance.ShowPopupRewardable();

		if(netCallback != null)
			netCallback((ErrorCode)result);
		
		ClearData();
	}
}
