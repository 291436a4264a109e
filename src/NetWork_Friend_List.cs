/*
 * Reloads the whole friend list. On success it clears DicFriends, stamps the load time with the
 * server time, and adds each entry that RecvNetData turns into a friend, keyed by uid. An error
 * result keeps the old dictionary and time.
 */
using UnityEngine;
using System;

internal class NetWork_Friend_List : NetWork_Base
{
	public NetWork_Friend_List()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOAD_FRIEND_LIST;
	}

    public void Send(  )
    {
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
		
		    AccountInfo.instance.DicFriends.Clear();
		    AccountInfo.instance.LoadFriendTime = AccountInfo.ServerTime;
		    JSONObject jsonFriendList = recvData.GetField(packet_string.friend_list);
		    
		    // The friend_list array has to be present in a success reply, because its Count is
		    // read without a check.
		    for (var i = 0; i < jsonFriendList.Count; i++)
		    {
				var tempInfo = RecvNetData.ReadFriendList(jsonFriendList[i]);
				
				if( tempInfo != null )
					AccountInfo.instance.DicFriends.Add( tempInfo.uid, tempInfo );
			}		    

	    if( netCallback != null )
		    netCallback((ErrorCode)result );
	    ClearData();
    }
}
