/*
 * Requests the defence party for the user seq and db index held by NetWorkObject. On success it
 * writes the formation, ban pick, leader and per-slot hero seqs into the arena state, then marks
 * whether a defence party exists and syncs the server copy into the client for arena defence mode.
 */
using UnityEngine;

internal class NetWork_DefenceParty_Load : NetWork_Base
{
	public NetWork_DefenceParty_Load()
	{
		packet_code = PacketCode.COMM_PROTOCOL_DEFENCE_PARTY_LOAD;
	}

    public void Send( )
    {
	    packet.Add(packet_string.select_user_seq, NetWorkObject.instance.m_UserSeq);
	    packet.Add(packet_string.select_db_index, NetWorkObject.instance.m_db_index);
	    
	    NetWorkObject.instance.Send( this );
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

	    JSONObject json_party = recvData.GetField(packet_string.party);
	    if (json_party != null)
	    {
		    int formation = 0;
		    json_party.GetField(ref formation, packet_string.formation);
		    AccountInfo.instance.Arena.eFormation = (PartyInfo.Formation)formation;

		    json_party.GetField(ref AccountInfo.instance.Arena.iBanHeroIndex, packet_string.ban_pick);
		    json_party.GetField(ref AccountInfo.instance.Arena.lLeaderHeroSeq, packet_string.leader_hero_seq);

		    // Slot keys are 1-based: slot index 0 reads the key formatted with 1, and so on up to
		    // ePartySlot.MAX slots.
		    for (int index = 0; index < (int)ePartySlot.MAX; ++index)
			    json_party.GetField(ref AccountInfo.instance.Arena.HeroSeq[index], Utility.Game.AppendForamtString(packet_string.array_hero_seq_, index + 1));
	    }

	    // A party counts as set when the first slot holds a positive hero seq. This line runs even
	    // when the party section is missing, in which case it uses whatever HeroSeq held before.
	    AccountInfo.instance.Arena.bSetDefParty = 0 < AccountInfo.instance.Arena.HeroSeq[(int)ePartySlot.Index1];
	    AccountInfo.instance.Arena.SyncMyDefPartyServerToClient( eBattleMode.ARENA_DEFENSEPARTY);
	    
	    if(netCallback != null )
		    netCallback((ErrorCode)result );
	    ClearData();
    }
}
