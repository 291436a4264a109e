/*
 * Answers a friend request by sending a decision value and the target user seq. The decision is
 * kept in a field because Recv branches on it. Only decide 1 reads friend info back and stores it
 * in DicFriends; any other value just reports the result.
 */
using UnityEngine;
using System;

internal class NetWork_Friend_Decide : NetWork_Base
{
	private int Decide = 0;
	
	public NetWork_Friend_Decide()
	{
		packet_code = PacketCode.COMM_PROTOCOL_FRIEND_DECIDE;
	}

    public void Send( int decide, long target_user_seq )
    {
	    Decide = decide;
	    packet.Add(packet_string.decide, decide);
	    packet.Add(packet_string.target_user_seq, target_user_seq);
	    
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
	    
	    if (Decide == 1)
	    {
		    var json_friend_info = recvData.GetField(packet_string.friend_info);

		    if ( !json_friend_info.IsNull )
		    {
			    var tempInfo = RecvNetData.ReadFriendList(json_friend_info);

			    if ( tempInfo != null )
				    AccountInfo.instance.DicFriends[ tempInfo.uid ] = tempInfo;
		    }
	    }
		
	    if(netCallback != null )
		    netCallback((ErrorCode)result );
	    ClearData();
    }
}
