/*
 * Sends the db index and auth sequence; the reply is checked only for its result code, and success
 * just fires the callback.
 */
using UnityEngine;
using ClientNet;

class NetWork_LoadState : NetWork_Base
{
	public NetWork_LoadState()
	{
		packet_code = PacketCode.TCP_PROTOCOL_LOADSTATUE;
	}

	public void Send(int db_index, long auth_seq)
	{
		packet.Add( packet_string.db_index,		db_index );
		packet.Add( packet_string.auth_seq,		auth_seq );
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

		if(netCallback != null)
		{
			netCallback((ErrorCode)nNetResult);
		}

		ClearData();
	}
}
