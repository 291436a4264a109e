/// <summary>Loads a finished winners cup league's final standing (read as the round info is).</summary>
internal class NetWork_WinnersCup_League_Total_Result : NetWork_Base
{
	public NetWork_WinnersCup_League_Total_Result() { packet_code = PacketCode.COMM_PROTOCOL_WINNERSCUP_LEAGUE_TOTAL_RESULT; }

	/// <summary>
	/// Only the league rank and grade are sent; no group or round.
	/// </summary>
	public void Send(int league_rank, int league_grade)
	{
		packet.Add(packet_string.league_rank, league_rank);
		packet.Add(packet_string.league_grade, league_grade);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet, -2, false, false);
		int result = 0;
		json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		// Uses the same reader as the round info, so this reply overwrites ArenaCupDatas' league
		// fields and its user and bracket lists. It also overwrites the player's own ArenaCup info
		// when their row appears.
		NetWork_WinnersCup_Round_Info.ReadLeague(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
