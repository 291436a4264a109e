/// <summary>Loads the winners cup defence party (seven slots, bots marked) into the account's cup info, as the arena defence party load does.</summary>
internal class NetWork_WinnersCup_DefenceParty_Load : NetWork_Base
{
	public NetWork_WinnersCup_DefenceParty_Load() { packet_code = PacketCode.COMM_PROTOCOL_WINNERSCUP_DEFENCEPARTY_LOAD; }

	public void Send()
	{
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject recvData = JSONObject.Create(Packet, -2, false, false);
		int result = 0;
		recvData.GetField(ref result, packet_string.result);
		if (result != (int)ErrorCode.NONE)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		ArenaCupInfo cup = AccountInfo.instance.ArenaCup;
		JSONObject party = recvData.GetField(packet_string.party);
		// Without a party object, the formation, leader and slots keep their earlier values.
		if (party != null)
		{
			int formation = 0;
			party.GetField(ref formation, packet_string.formation);
			cup.eFormation = (PartyInfo.Formation)formation;
			party.GetField(ref cup.lLeaderHeroSeq, packet_string.leader_hero_seq);
			// The slot count is the length of cup.HeroSeq, and slot i is read, together with its
			// bot flag, from the keys with suffix i + 1.
			for (int i = 0; i < cup.HeroSeq.Length; ++i)
			{
				party.GetField(ref cup.HeroSeq[i], Utility.Game.AppendForamtString(packet_string.array_hero_seq_, i + 1));
				party.GetField(ref cup.HeroIsBot[i], Utility.Game.AppendForamtString(packet_string.array_is_bot_, i + 1));
			}
		}
		// Recomputed even when no party came back: a first-slot seq of 0 or less, such as 0, makes
		// bSetDefParty false.
		cup.bSetDefParty = 0 < cup.HeroSeq[0];

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
