/*
 * Requests the player's spells and, on success, replaces DicSpellStones with one SpellInfo per
 * received spell index, created with its count and false.
 */
using UnityEngine;

class NetWork_LoadSpell : NetWork_Base
{
	public NetWork_LoadSpell()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOADSPELL;
	}

	public void Send()
	{
		Singleton<NetWorkObject>.instance.Send( this );
	}
	
	public override void Recv(string Packet)
	{
		JSONObject jsonRecv = JSONObject.Create(Packet);

		int nNetResult = 0;
		jsonRecv.GetField( ref nNetResult , packet_string.result );
		if (nNetResult != 0)
		{
			ErrorResult((ErrorCode)nNetResult);
			return;
		}
		
		// Clearing first lets a reload call Add without hitting existing keys. A repeated
		// spell_index within one reply would still make Dictionary.Add throw.
		Singleton<AccountInfo>.instance.DicSpellStones.Clear();
		
		JSONObject jsonData = jsonRecv.GetField ( packet_string.spell );
		
		for(int i = 0; i < jsonData.Count; i++)
		{
			int index = 0;
			int count = 0;
			
			jsonData[i].GetField(ref index, packet_string.spell_index);
			jsonData[i].GetField(ref count, packet_string.spell_count);

			Singleton<AccountInfo>.instance.DicSpellStones.Add(index, new SpellInfo(count, false));
		}

		if(netCallback != null)
		{
			netCallback((ErrorCode)nNetResult);
		}
		ClearData();
	}
}
