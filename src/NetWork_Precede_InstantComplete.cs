/// <summary>
/// Instantly clears a cleared map from the world map (clear tickets, no battle), with the current
/// party; the reply is read into the result data as NetWork_InstantComplete reads it.
/// </summary>
internal class NetWork_Precede_InstantComplete : NetWork_InstantComplete
{
	public NetWork_Precede_InstantComplete() { packet_code = PacketCode.COMM_PROTOCOL_PRECEDE_INSTANTCOMPLETE; }

	public void Send(int mode_type, int map_index, int repeat_count, AutoBattleResultData InResultData)
	{
		PartyInfo party = Singleton<AccountInfo>.instance.PartyManager.party;
		long[] heroSeqs = new long[party.GetSlotCount()];
		for (int i = 0; i < heroSeqs.Length; ++i)
			heroSeqs[i] = party.GetPartySlotUID(i, true);
		Send(mode_type, map_index, 0, repeat_count, heroSeqs, InResultData);
	}
}
