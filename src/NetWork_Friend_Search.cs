/*
 * Searches users by name into a caller-supplied RecycleList, which is held in
 * NetDataManager.RecFriendList while the request is pending. On success Recv empties the list and
 * builds a new FriendInfo_Other for each search entry, appending all but the logged-in user. It
 * then sets the slot back to null so only the caller's reference remains.
 */
using UnityEngine;
using System;

internal class NetWork_Friend_Search : NetWork_Base
{
	public NetWork_Friend_Search()
	{
		packet_code = PacketCode.COMM_PROTOCOL_FRIEND_SEARCH;
	}

    public void Send( string search_name, RecycleList<FriendInfo_Other> InRecFriendList )
    {
		NetDataManager.RecFriendList = InRecFriendList;

	    packet.Add(packet_string.search_name, search_name);
	    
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
	    
	    NetDataManager.RecFriendList.Clear();
	    JSONObject jsonFriendList = recvData.GetField(packet_string.search_list);

	    if ( jsonFriendList.IsNull == false && jsonFriendList.Count >= 0 )
	    {
		    for (var i = 0; i < jsonFriendList.Count; i++)
		    {
			    // A fresh object is made for each entry because the list was just cleared, unlike
			    // the recommend and waiting lists, which reuse entries in place.
			    var tempInfo = new FriendInfo_Other();
				RecvNetData.ReadFriendInfo_Other(jsonFriendList[i], ref tempInfo);

				// This drops the user's own account from the results. For example, with m_UserSeq
				// 42, an entry with uid 42 is skipped and every other entry is kept.
				if (Singleton<NetWorkObject>.instance.m_UserSeq == tempInfo.uid)
				    continue;
				
			    NetDataManager.RecFriendList.Add(tempInfo);
		    }
	    }
	    else
		    NetDataManager.RecFriendList.Clear();

		NetDataManager.RecFriendList = null;

		if( netCallback != null )
			netCallback((ErrorCode)result );
		ClearData();
    }
}
