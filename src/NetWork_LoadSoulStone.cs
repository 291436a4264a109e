/*
 * Requests the player's soul stones and, on success, sets each received hero group's count through
 * ChangeSoulStoneCount before firing the callback.
 */
using UnityEngine;

class NetWork_LoadSoulStone : NetWork_Base
{
	public NetWork_LoadSoulStone()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOAD_SOULSTONE;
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
		JSONObject jsonData = jsonRecv.GetField( packet_string.soulstone );
		for(int i=0; i<jsonData.Count; i++)
		{
			int nIndex = 0, nCount = 0;
			
			jsonData[i].GetField(ref nIndex, packet_string.hero_group_id);
			jsonData[i].GetField(ref nCount, packet_string.soulstone_cnt);
			
			// Nothing is cleared first, so hero groups missing from the reply keep their previous
			// counts.
			Singleton<AccountInfo>.instance.ChangeSoulStoneCount(nIndex, nCount);
		}

		if(netCallback != null)
		{
			netCallback((ErrorCode)nNetResult);
		}
		ClearData();
	}
}
