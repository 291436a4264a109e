/*
 * Requests storage info and, on success, reads storage_id and storage_pw from the first row of
 * storage_info into local strings, then fires the callback.
 */
using UnityEngine;

class NetWork_LoadStorageInfo : NetWork_Base
{
	public NetWork_LoadStorageInfo()
	{
		packet_code = PacketCode.COMM_PROTOCOL_AZURE_STORAGE_INFO;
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

		JSONObject jsonStorageInfo = jsonRecv.GetField( packet_string.storage_info );
		string storageId = "";
		string storagePw = "";
		
		if(jsonStorageInfo.IsNull == false)
		{
			// The loop body reads only index 0, so any further rows are ignored.
			for(int i=0; i<1; i++)		//리스트로 날라오나 테이블에 1개 row만 존재.
			{
				jsonStorageInfo[0].GetField( ref storageId , packet_string.storage_id );
				jsonStorageInfo[0].GetField( ref storagePw , packet_string.storage_pw );
			}
		}

		if(netCallback != null)
		{
			netCallback((ErrorCode)nNetResult);
		}
		ClearData();
	}
}
