/*
 * Sends the arena defence party to the server: the ban pick index, the formation, one hero seq per
 * array entry and the leader seq. The reply carries only a result code, so on success this class
 * changes no local state and just reports through the callback.
 */
using UnityEngine;

internal class NetWork_DefenceParty_Save : NetWork_Base
{
	public NetWork_DefenceParty_Save()
	{
		packet_code = PacketCode.COMM_PROTOCOL_DEFENCE_PARTY_SAVE;
	}

    public void Send( int banpick_hero_index, int formation, long[] hero_seq, long leader_seq)
    {
	    packet.Add(packet_string.banpick_hero_index, banpick_hero_index);
	    packet.Add(packet_string.formation, formation);
	    
	    // Keys are 1-based, so a three-entry array yields keys formatted with 1, 2 and 3. The
	    // shared sb is emptied on each pass so every key is built fresh.
	    for (int i = 0; i < hero_seq.Length; i++)
	    {
		    sb.Length = 0;
		    sb.AppendFormat(packet_string.array_hero_seq_, i + 1);
		    packet.Add(sb.ToString(), hero_seq[i]);
	    }

	    packet.Add(packet_string.leader_seq, leader_seq);
	    
	    NetWorkObject.instance.Send(this);	   	    
    }

    public override void Recv( string Packet)
    {
	    JSONObject recvData = JSONObject.Create(Packet, -2, false, false);

	    int result = 0;
	    recvData.GetField(ref result, packet_string.result);

	    if (result != (int)ErrorCode.NONE)
	    {
		    ErrorResult((ErrorCode)result);
		    return;
	    }
	    
	    if( netCallback != null )
		    netCallback( (ErrorCode)result );
	    ClearData();
    }
}
