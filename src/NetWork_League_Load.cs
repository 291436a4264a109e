/// <summary>The league request; the screens use its league-change status (ArenaInfo.eLeagueChange).</summary>
public class NetWork_League_Load : NetWork_Base
{
	public enum eLeagueStatus { LEAGUE_NONE = 0, LEAGUE_UP = 1, LEAGUE_DOWN = 2 }

	public NetWork_League_Load() { packet_code = PacketCode.COMM_PROTOCOL_LEAGUE_LOAD; }
}
