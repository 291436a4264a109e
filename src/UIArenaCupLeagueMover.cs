/*
 * Shows one league's name and, on click, asks the server for that league's cup data. Then it runs
 * an optional callback. SetData stores the league rank, the grade and the callback, and fills the
 * label. OnClickLeagueMove later sends a request for those stored values.
 */
using UnityEngine;

public class UIArenaCupLeagueMover : MonoBehaviour
{
    public UIArenaCupLeagueMover() { }

    public UILabel LbLeagueName;

    private ArenaCupInfo.ELeagueRank eLeagueRank;
    private int iLeagueGrade;
    private EmptyDelegate OnLeagueMoveCompled;

    public void SetData(ArenaCupInfo.ELeagueRank InLeagueRank,
                        int InLeagueGrade,
                        EmptyDelegate InOnLeagueMoveCompled = null)
    {
        eLeagueRank = InLeagueRank;
        iLeagueGrade = InLeagueGrade;
        OnLeagueMoveCompled = InOnLeagueMoveCompled;
        Refresh();
    }

    /// <summary>
    /// If the last round state is Winner, asks for the league's total result. Otherwise it asks for
    /// round info, with the two extra arguments set to 0. Both packets report back to
    /// NetAck_RoundInfo.
    /// </summary>
    public void OnClickLeagueMove()
    {
        if (Singleton<ArenaCupDatas>.instance.eLastRoundState == ArenaCupInfo.ERoundState.Winner)
        {
            NetWork_WinnersCup_League_Total_Result packet =
                (NetWork_WinnersCup_League_Total_Result)Singleton<NetWorkObject>.instance.GetPacket(
                    PacketCode.COMM_PROTOCOL_WINNERSCUP_LEAGUE_TOTAL_RESULT, NetAck_RoundInfo);
            packet.Send((int)eLeagueRank, iLeagueGrade);
        }
        else
        {
            NetWork_WinnersCup_Round_Info packet =
                (NetWork_WinnersCup_Round_Info)Singleton<NetWorkObject>.instance.GetPacket(
                    PacketCode.COMM_PROTOCOL_WINNERSCUP_ROUND_INFO, NetAck_RoundInfo);
            packet.Send((int)eLeagueRank, iLeagueGrade, 0, 0);
        }
    }

    /// <summary>
    /// The stored callback runs only on DEF_SUCCESS and only if one was given. A failed request
    /// does nothing here.
    /// </summary>
    private void NetAck_RoundInfo(ErrorCode Code)
    {
        if (Code == ErrorCode.DEF_SUCCESS && OnLeagueMoveCompled != null)
            OnLeagueMoveCompled();
    }

    /// <summary>
    /// The label is optional; without it SetData only stores the values.
    /// </summary>
    private void Refresh()
    {
        if (LbLeagueName != null)
            LbLeagueName.text = Singleton<ArenaCupDatas>.instance.GetLocLeagueName(eLeagueRank, iLeagueGrade, false);
    }
}
