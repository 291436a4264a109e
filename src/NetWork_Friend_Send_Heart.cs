/*
 * Sends hearts and applies the result: the account's heart total, each listed friend's next
 * allowed send time, and rewardables, which are then shown before the callback runs. An error
 * result skips all of it.
 */
using UnityEngine;
using System;

internal class NetWork_Friend_Send_Heart : NetWork_Base
{
	public NetWork_Friend_Send_Heart()
	{
		packet_code = PacketCode.COMM_PROTOCOL_SEND_HEART_FRIEND;
	}

    public void Send( long target_user_seq = 0 )	// 0 은 전체, 이래야 하네
    {
	    packet.Add(packet_string.target_user_seq, target_user_seq);
	    
	    NetWorkObject.instance.Send( this );
    }

    public override void Recv( string Packet)
    {
        JSONObject recvData = JSONObject.Create(Packet, -2, false, false);

	    Int32 result = 0;
	    recvData.GetField(ref result, packet_string.result);

	    if (result != (int)ErrorCode.NONE)
	    {
		    ErrorResult((ErrorCode)result);
		    return;
	    }

	    recvData.GetField(ref AccountInfo.instance.account.Heart, packet_string.after_heart);
	    
	    // The modify_list array has to be present in a success reply, because its Count is read
	    // directly.
	    JSONObject jsonHeartList = recvData.GetField(packet_string.modify_list);
	    
	    for (var i = 0; i < jsonHeartList.Count; i++)
	    {
		    long tempUserSeq = 0;
		    jsonHeartList[i].GetField(ref tempUserSeq, packet_string.user_seq);

			// Only users already in DicFriends get a new cool time. Entries for anyone else are
			// read and skipped.
			if ( Singleton<AccountInfo>.instance.DicFriends.ContainsKey( tempUserSeq ) ) {
			    string tempDT = string.Empty;
			    jsonHeartList[i].GetField(ref tempDT, packet_string.heart_cool_time);

				// Replaces the friend's stored time with the parsed server value, so it reflects
				// the time sent in this reply.
				Singleton<AccountInfo>.instance.DicFriends[ tempUserSeq ].CanSendHeartTime = System.DateTime.Parse( tempDT );
			}
	    }
	    
	    Singleton<AccountInfo>.instance.AddRewardables( recvData );
		Singleton<AccountInfo>.instance.ShowPopupRewardable( );
	    
	    if(netCallback != null )
		    netCallback((ErrorCode)result );
	    ClearData();
    }
}
