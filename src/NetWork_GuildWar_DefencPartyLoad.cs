/*
 * Loads the guild war defence party into ten-slot hero and bot arrays plus a leader uid. When
 * is_loaded_data is set, Send answers at once with SUCCESS and sends no request. Otherwise Recv
 * fills the arrays from the reply's party list.
 */
using UnityEngine;

class NetWork_GuildWar_DefencPartyLoad : NetWork_Base
{
	private bool is_loaded_data;

	public long leader_uid;

	public long[] heros = new long[10];

	public bool[] is_bots = new bool[10];

	public NetWork_GuildWar_DefencPartyLoad()
	{
		this.packet_code = PacketCode.COMM_PROTOCOL_GUILDWAR_DEFENCEPARTY_LOAD;
	}

	public void Send()
	{
		if (this.is_loaded_data)
		{
			if (this.netCallback != null)
			{
				this.netCallback(ErrorCode.SUCCESS);
			}
			return;
		}
		Singleton<NetWorkObject>.instance.Send(this);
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
		JSONObject field = root.GetField(packet_string.party);
		if (field != null)
		{
			// Slots missing from the reply keep whatever the arrays held before.
			for (int i = 0; i < field.Count; i++)
			{
				int slot = 0;
				long heroSeq = 0L;
				int isLeader = 0;
				int isBot = 0;
				field[i].GetField(ref slot, packet_string.party_slot, null);
				field[i].GetField(ref heroSeq, packet_string.hero_seq, null);
				field[i].GetField(ref isLeader, packet_string.is_leader, null);
				field[i].GetField(ref isBot, packet_string.is_bot, null);
				// Server slots are 1-based, so slot 1 fills index 0; a slot past the array, such
				// as 11, is skipped.
				slot--;
				if (this.heros.Length > slot)
				{
					if (isLeader > 0)
					{
						// If several entries are flagged as leader, the last one read wins.
						this.leader_uid = heroSeq;
					}
					this.heros[slot] = heroSeq;
					this.is_bots[slot] = (isBot > 0);
				}
			}
		}
		if (this.netCallback != null)
		{
			this.netCallback((ErrorCode)result);
		}
		this.ClearData();
	}
}
