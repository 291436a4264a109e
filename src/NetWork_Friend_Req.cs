/*
 * Sends a friend request to the user identified by seq and db index. The reply carries only a
 * result code, which goes to ErrorResult on failure or to the callback on success, and no local
 * state changes.
 */
using UnityEngine;
using System;

internal class NetWork_Friend_Req : NetWork_Base
{
	public NetWork_Friend_Req()
	{
		packet_code = PacketCode.COMM_PROTOCOL_REQUEST_FRIEND;
	}

    public void Send( long target_user_seq, int target_user_db_index )
    {
	    packet.Add(packet_string.target_user_seq, target_user_seq);
	    packet.Add(packet_string.target_user_db_index, target_user_db_index);
	    
	    NetWorkObject.instance.Send( this );
    }

    public override void Recv( string Packet )
    {
        JSONObject recvData = JSONObject.Create(Packet, -2, false, false);

	    Int32 result = 0;
	    recvData.GetField(ref result, packet_string.result);

	    if (result != (int)ErrorCode.NONE)
	    {
		    ErrorResult((ErrorCode)result);
		    return;
	    }

	    if( netCallback != null )
		    netCallback((ErrorCode)result );
	    ClearData();
    }
}
