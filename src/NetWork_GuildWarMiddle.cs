/*
 * Sends a mid-battle guild war report of map index, target seq, star count and the party's hero
 * seqs, and on success only runs netCallback and ClearData.
 */
using UnityEngine;

class NetWork_GuildWarMiddle : NetWork_Base
{
	public NetWork_GuildWarMiddle()
	{
		this.packet_code = PacketCode.COMM_PROTOCOL_GUILDWAR_MIDDLE;
	}

	public void Send(int map_index, int star_count, long target_seq)
	{
		base.packet.Add(packet_string.map_index, map_index);
		base.packet.Add(packet_string.target_seq, target_seq);
		base.packet.Add(packet_string.star_count, star_count);
		int slotCount = Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount();
		long[] heroSeqs = new long[slotCount];
		for (int i = 0; i < heroSeqs.Length; i++)
		{
			heroSeqs[i] = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, true);
		}
		Utility.Game.sharedSB.Length = 0;
		for (int j = 0; j < heroSeqs.Length; j++)
		{
			Utility.Game.sharedSB.AppendFormat(packet_string.array_hero_seq_, j + 1);
			base.packet.Add(Utility.Game.sharedSB.ToString(), heroSeqs[j]);
			Utility.Game.sharedSB.Length = 0;
		}
		// Unlike the other guild war requests, this one goes through WebClient with the packet
		// code and packet directly instead of NetWorkObject.Send(this).
		Singleton<NetWork.WebClient>.instance.Send(this.packet_code, base.packet, true);
	}

	public override void Recv(string Packet)
	{
		JSONObject root = JSONObject.Create(Packet, -2, false, false);
		int result = 0;
		root.GetField(ref result, packet_string.result, null);
		if (result != 0)
		{
			this.ErrorResult((ErrorCode)result, Packet);
			return;
		}
		// Nothing from the reply body is read on success, so the callback receives (ErrorCode)0.
		if (this.netCallback != null)
		{
			this.netCallback((ErrorCode)result);
		}
		this.ClearData();
	}
}
