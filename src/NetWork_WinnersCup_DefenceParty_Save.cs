/// <summary>Saves the winners cup defence party; bots are sent with their flag. The caller keeps the party on success.</summary>
internal class NetWork_WinnersCup_DefenceParty_Save : NetWork_Base
{
	public NetWork_WinnersCup_DefenceParty_Save() { packet_code = PacketCode.COMM_PROTOCOL_WINNERSCUP_DEFENCEPARTY_SAVE; }

	public void Send(int formation, long[] hero_seq, int[] is_bot, long leader_seq)
	{
		packet.Add(packet_string.formation, formation);
		for (int i = 0; i < hero_seq.Length; i++)
		{
			packet.Add(Utility.Game.AppendForamtString(packet_string.array_hero_seq_, i + 1), hero_seq[i]);
			packet.Add(Utility.Game.AppendForamtString(packet_string.array_is_bot_, i + 1), is_bot[i]);
		}
		packet.Add(packet_string.leader_seq, leader_seq);
		Singleton<NetWorkObject>.instance.Send(this);
	}
}
