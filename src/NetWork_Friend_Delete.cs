/*
 * Removes a friend by user seq, keeping the target seq in a field because the reply does not echo
 * it back. A successful top-level result can still carry a sub result. When the sub result is not
 * NONE, a localized message with the wait time is shown and that sub result becomes the callback's
 * result. Only when the sub result is NONE is the friend removed from DicFriends.
 */
using UnityEngine;
using System;

internal class NetWork_Friend_Delete : NetWork_Base
{
	private long TargetUID = 0;
	
	public NetWork_Friend_Delete()
	{
		packet_code = PacketCode.COMM_PROTOCOL_DELETE_FRIEND;
	}

    public void Send( long target_user_seq )
    {
	    TargetUID = target_user_seq;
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
	    int processResult = 0;
	    recvData.GetField(ref processResult, packet_string.sub_result );

	    if ( processResult != (int)ErrorCode.NONE ) {
		    int waitTime = 0;
		    recvData.GetField( ref waitTime, packet_string.wait_time );

		    Utility.Game.sharedSB.Length = 0;
		    // The wait time fills the placeholder in the localized text. The shared builder is
		    // emptied before and after use so no other caller sees the message left in it.
		    Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.FriendDeleteError ), waitTime );

		    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Confirm, null, null, Utility.Game.sharedSB.ToString( ), null, null, false );

			Utility.Game.sharedSB.Length = 0;

		    // The callback gets the sub result, so callers see the failure even though the
		    // top-level result was NONE.
		    result = processResult;
	    } else {
		    // Dictionary.Remove returns false for a key that is not present, so an unknown target
		    // just leaves the dictionary unchanged.
		    if ( 0 < AccountInfo.instance.DicFriends.Count )
			    AccountInfo.instance.DicFriends.Remove( TargetUID );
			
	    }

	    if( netCallback != null )
		    netCallback((ErrorCode)result );
	    ClearData();
    }
}
