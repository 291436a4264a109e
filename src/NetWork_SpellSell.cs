/*
 * Sells spell stones and refreshes the account's spell stone counts and gold from the server's
 * reply. The is_check flag is passed through to the server unchanged.
 */
using UnityEngine;

class NetWork_SpellSell : NetWork_Base
{
	public NetWork_SpellSell()
	{
		packet_code = PacketCode.COMM_PROTOCOL_SPELL_SELL;
	}
	
	public void Send(int spell_index, int is_check)
	{
		packet.Add(packet_string.spell_index, spell_index);
		packet.Add(packet_string.is_check, is_check);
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

		// 현재 보유 중인 스펠정보 갱신
		JSONObject jSpellArray = jsonRecv.GetField(packet_string.spell);
		// Every entry in the reply's spell array sets the held count for its spell index. The
		// array is used without a null check.
		for(int i = 0; i < jSpellArray.Count; ++i)
		{
			int spell_index = 0;
			jSpellArray[i].GetField(ref spell_index, packet_string.spell_index);
			int spell_count = 0;
			jSpellArray[i].GetField(ref spell_count, packet_string.spell_count);
			Singleton<AccountInfo>.instance.SetSpellStone(spell_index, spell_count);
		}
		
		// Gold is replaced with the after-sale amount.
		jsonRecv.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.after_gold);
		
		if(netCallback != null)
			netCallback((ErrorCode)result);
		
		ClearData();
	}
}
