/*
 * Requests the spell book and, on success, clears it and sets each received type's count before
 * firing the callback.
 */
using UnityEngine;

public class NetWork_LoadSpellsBook : NetWork_Base
{
	public NetWork_LoadSpellsBook()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOADSPELLSBOOK;
	}

	public void Send()
	{
		Singleton<NetWorkObject>.instance.Send( this );
	}
	
	public override void Recv(string Packet)
	{
		JSONObject jsonRecv = JSONObject.Create(Packet);
		
		// The spellsbook field is fetched before the result check but is used only when the result
		// is 0.
		JSONObject jsonData = jsonRecv.GetField(packet_string.spellsbook);
		
		int nResult = 0;
		jsonRecv.GetField( ref nResult , packet_string.result );
		
		if (nResult != 0)
		{
			ErrorResult((ErrorCode)nResult);
			return;
		}
		
		// Types absent from the reply stay cleared rather than keeping old counts.
		Singleton<AccountInfo>.instance.ClearSpellBook();

		for(int i = 0; i < jsonData.Count; i++)
		{
			int nType = 0;
			int nCount = 0;
			
			jsonData[i].GetField(ref nType, packet_string.spellsbook_type);
			jsonData[i].GetField(ref nCount, packet_string.spellsbook_count);
			
			Singleton<AccountInfo>.instance.SetSpellbookCount(nType, nCount);
		}
		
		if(netCallback != null)
		{
			netCallback((ErrorCode)nResult);
		}
		ClearData();
	}
}
