using UnityEngine;

/// <summary>
/// Arena cup tournament board: MoveToRoundInfo loads one round's group of the current league and
/// shows it.
/// </summary>
public class UIArenaCup_Battle : MonoBehaviour
{
	public UILabel LbRoundName;

	ArenaCupInfo.ERoundState round;
	int group;

	public void MoveToRoundInfo(ArenaCupInfo.ERoundState InRound, int InGroup)
	{
		round = InRound;
		group = InGroup;
		ArenaCupDatas cup = Singleton<ArenaCupDatas>.instance;
		NetWork_WinnersCup_Round_Info packet = (NetWork_WinnersCup_Round_Info)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_WINNERSCUP_ROUND_INFO, NetAck_RoundInfo);
		packet.Send((int)cup.eLeagueRank, cup.iLeagueGrade, (int)round, group);
	}

	void NetAck_RoundInfo(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS) return;
		Singleton<ArenaCupDatas>.instance.eCurRoundState = round;
		Singleton<ArenaCupDatas>.instance.iGroupNum = group;
		LbRoundName.text = Singleton<ArenaCupDatas>.instance.GetLocRoundName(round, group);
		gameObject.SetActive(true);
	}
}
