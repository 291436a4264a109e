/*
 * Requests an event token and, on success, stores the token and the event page URL on the
 * WebViewHandler singleton before the callback runs. A success reply needs the token info object,
 * because its fields are read directly.
 */
using UnityEngine;
using System;

public class NetWork_EventToken : NetWork_Base
{
	public NetWork_EventToken()
	{
		packet_code = PacketCode.COMM_PROTOCOL_EVENT_TOKEN;
	}

    public void Send( )
    {
	    NetWorkObject.instance.Send(this);	    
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
	    
	    JSONObject json_token_info = recvData.GetField(packet_string.event_token_info);

	    json_token_info.GetField(ref WebViewHandler.instance.token, packet_string.event_token);
	    json_token_info.GetField(ref WebViewHandler.instance.url, packet_string.event_page_url);
	    
	    if(netCallback != null )
		    netCallback((ErrorCode)result );
	    ClearData();
    }
}
