/*
 * Fetches recommended friends into a RecycleList supplied by the caller. Send stores that list in
 * NetDataManager.RecommendList. Recv sizes it to the reply's count, fills its entries in place,
 * then sets the slot back to null, so only the caller's own reference keeps the result. On an
 * error result the slot stays set and the list is untouched.
 */
using UnityEngine;
using System;

internal class NetWork_FriendRecommend_List : NetWork_Base
{
	public NetWork_FriendRecommend_List()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOAD_FRIEND_RECOMMEND_LIST;
	}

    public void Send( RecycleList<FriendInfo_Other> InRecommendList)
    {
		NetDataManager.RecommendList = InRecommendList;
	    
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
	    
	    JSONObject jsonRecommendList = recvData.GetField(packet_string.recommend_list);
	    
	    if (jsonRecommendList.IsNull == false && jsonRecommendList.Count >= 0)
	    {
		    // After resizing to the reply's count, the loop reads back each index below it and
		    // overwrites that existing entry, instead of allocating new ones.
		    NetDataManager.RecommendList.AdjustListSize(jsonRecommendList.Count);

		    for (int i = 0; i < jsonRecommendList.Count; i++)
		    {
			    FriendInfo_Other tempInfo = NetDataManager.RecommendList[i];
			    RecvNetData.ReadFriendInfo_Other(jsonRecommendList[i], ref tempInfo);
		    }
	    }
	    else
		    NetDataManager.RecommendList.Clear();

		// Setting the slot to null hands the list back solely to the caller, so a later request
		// has to park a list again through Send.
		NetDataManager.RecommendList = null;

		if (netCallback != null)
			netCallback((ErrorCode)result );
		ClearData();
    }
}
