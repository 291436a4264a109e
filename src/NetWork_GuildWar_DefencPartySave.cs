/*
 * Saves the guild war defence party by sending, for each hero, a 1-based array_hero_seq_N and
 * array_is_bot_N pair plus the leader seq.
 */
using UnityEngine;

public class NetWork_GuildWar_DefencPartySave : NetWork_Base
{
	public NetWork_GuildWar_DefencPartySave()
	{
		this.packet_code = PacketCode.COMM_PROTOCOL_GUILDWAR_DEFENCEPARTY_SAVE;
	}

	public void Send(long leader_seq, long[] hero_seq, int[] is_bot)
	{
		// is_bot is read at the same index as hero_seq, so it needs at least as many entries.
		for (int i = 0; i < hero_seq.Length; i++)
		{
			// The shared builder is emptied before each key so that one formatted index never
			// carries into the next.
			NetWork_Base.sb.Length = 0;
			NetWork_Base.sb.AppendFormat(packet_string.array_hero_seq_, i + 1);
			base.packet.Add(NetWork_Base.sb.ToString(), hero_seq[i]);
			NetWork_Base.sb.Length = 0;
			NetWork_Base.sb.AppendFormat(packet_string.array_is_bot_, i + 1);
			base.packet.Add(NetWork_Base.sb.ToString(), is_bot[i]);
		}
		base.packet.Add(packet_string.leader_seq, leader_seq);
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
		if (this.netCallback != null)
		{
			this.netCallback((ErrorCode)result);
		}
		this.ClearData();
	}
}
