using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Arena cup round view, opened from a bracket item (UITournamentItem): MoveToRoundInfo loads that
/// round's group of the shown league and lists its players (a row each, with its fight button).
/// </summary>
public class UIArenaCup_Battle : MonoBehaviour
{
	public UILabel LbRoundName;
	public UIGrid UserGrid;
	public UIButton BtClose;

	readonly List<UIArenaCupUserItem> rows = new List<UIArenaCupUserItem>();

	public void MoveToRoundInfo(ArenaCupInfo.ERoundState InRound, int InGroup)
	{
		ArenaCupDatas cup = Singleton<ArenaCupDatas>.instance;
		NetWork_WinnersCup_Round_Info packet = (NetWork_WinnersCup_Round_Info)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_WINNERSCUP_ROUND_INFO, NetAck_RoundInfo);
		packet.Send((int)cup.eLeagueRank, cup.iLeagueGrade, InGroup, (int)InRound);
	}

	/// <summary>Shows the round the reply gives: its name and its players.</summary>
	void NetAck_RoundInfo(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS) return;
		ArenaCupDatas cup = Singleton<ArenaCupDatas>.instance;
		gameObject.SetActive(true);
		LbRoundName.text = cup.GetLocRoundName(cup.eCurRoundState, cup.iGroupNum);
		FillRows(rows, UserGrid);
	}

	public void OnClickClose()
	{
		gameObject.SetActive(false);
	}

	/// <summary>One row per player of the loaded round (in the round of 16, of its group), made as needed under the grid.</summary>
	public static void FillRows(List<UIArenaCupUserItem> rows, UIGrid grid)
	{
		ArenaCupDatas datas = Singleton<ArenaCupDatas>.instance;
		List<ArenaCupUserInfo> users = datas.ListUserInfo.FindAll(u => u.iRoundOf16GroupNum == datas.iGroupNum || datas.eCurRoundState != ArenaCupInfo.ERoundState.RoundOf16);
		GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UIArenaCup, typeof(UIArenaCupUserItem).Name);
		while (rows.Count < users.Count)
		{
			rows.Add(NGUITools.AddChild(grid.gameObject, prefab).GetComponent<UIArenaCupUserItem>());
			rows[rows.Count - 1].name = prefab.name + (rows.Count - 1);
		}
		for (int i = 0; i < rows.Count; ++i)
		{
			rows[i].gameObject.SetActive(i < users.Count);
			if (i < users.Count) rows[i].SetData(users[i], datas.eCurRoundState);
		}
		grid.Reposition();
	}
}
