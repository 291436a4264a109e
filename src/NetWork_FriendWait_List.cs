/*
 * Loads the pending friend requests into a caller-supplied RecycleList, which is parked in
 * NetDataManager.WaitFriendList for the duration of one request. Recv resizes the list to the
 * waiter count and overwrites each entry in place. A JSON null list empties it, and the slot is
 * set back to null afterward. An error result returns early, leaving both the slot and the list as
 * they were.
 */
using UnityEngine;
using System;

internal class NetWork_FriendWait_List : NetWork_Base
{
	public NetWork_FriendWait_List()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOAD_FRIEND_WAIT_LIST;
	}

    public void Send( RecycleList<FriendInfo_Other> InWaitFriendList)
    {
		NetDataManager.WaitFriendList = InWaitFriendList;
	    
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
	    
	    JSONObject jsonWaitFriendList = recvData.GetField(packet_string.waiter_list);
	    
	    if (jsonWaitFriendList.IsNull == false && jsonWaitFriendList.Count >= 0)
	    {
		    // The list has to be sized first so the indexer below finds an entry to overwrite at
		    // every position up to the waiter count.
		    NetDataManager.WaitFriendList.AdjustListSize(jsonWaitFriendList.Count);

		    for (int i = 0; i < jsonWaitFriendList.Count; i++)
		    {
			    FriendInfo_Other tempInfo = NetDataManager.WaitFriendList[i];
			    RecvNetData.ReadFriendInfo_Other(jsonWaitFriendList[i], ref tempInfo);
		    }
	    }
	    else
			NetDataManager.WaitFriendList.Clear();

		NetDataManager.WaitFriendList = null;

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
    }
}
