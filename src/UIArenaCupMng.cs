using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Arena cup (winners cup) screen: loads the player's league round (its group's players and the
/// bracket), lists the group with a fight button per player, and opens the defence party, battle
/// log, reward and league select from the command menu; a bracket item opens that round (Battle).
/// </summary>
public class UIArenaCupMng : MonoBehaviour, IManagerUI
{
	public UILabel LbLeagueName;
	public UILabel LbRoundName;
	public UIArenaCup_Battle Battle;
	public UIArenaCupCommandMenu CommandMenu;
	public UIArenaCupListOfMatches ListOfMatches;
	public UIArenaCupLeagueMover LeagueMover;
	public UIGrid UserGrid;
	public UIButton BtBanHero;

	readonly List<UIArenaCupUserItem> rows = new List<UIArenaCupUserItem>();

	public void OpenUI()
	{
		gameObject.SetActive(true);
		Battle.gameObject.SetActive(false);
		ArenaCupInfo cup = Singleton<AccountInfo>.instance.ArenaCup;
		LeagueMover.SetData(cup.eLeagueRank, cup.iLeagueGrade, Refresh);
		LeagueMover.OnClickLeagueMove();
	}

	public void CloseUI(bool bDontDestroy)
	{
		gameObject.SetActive(false);
	}

	/// <summary>Shows the loaded league: its name and round, the group's players and the bracket.</summary>
	public void Refresh()
	{
		ArenaCupDatas datas = Singleton<ArenaCupDatas>.instance;
		ArenaCupInfo cup = Singleton<AccountInfo>.instance.ArenaCup;
		// The player's own league is known once a reply has listed the player.
		LeagueMover.SetData(cup.eLeagueRank, cup.iLeagueGrade, Refresh);
		LbLeagueName.text = datas.GetLocLeagueName(datas.eLeagueRank, datas.iLeagueGrade, false);
		LbRoundName.text = datas.GetLocRoundName(datas.eCurRoundState, datas.iGroupNum);
		CommandMenu.Refresh();

		UIArenaCup_Battle.FillRows(rows, UserGrid);

		// The bracket reads the cup data when it is enabled.
		ListOfMatches.gameObject.SetActive(false);
		ListOfMatches.gameObject.SetActive(true);
	}

	public void OnClick_DefParty()
	{
		MainLobbyController.mc.OpenBattlePartyMng(Singleton<ResourceManager>.instance.GetResMap(9002), eBattleMode.ARENACUP_DEFENSEPARTY, eUI.UI_ARENA_CUP_PARTY);
	}

	public void OnClick_BanHero()
	{
		Popup_ArenaCupBanHero.instance.OpenPopup();
	}

	/// <summary>Loads the battles of the shown round and group; the log popup opens on the reply and reads its round and group.</summary>
	public void OnClick_BattleLog()
	{
		ArenaCupDatas datas = Singleton<ArenaCupDatas>.instance;
		NetWork_WinnersCup_Battle_Log packet = (NetWork_WinnersCup_Battle_Log)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_WINNERSCUP_BATTLE_LOG, NetAck_BattleLog);
		packet.Send((int)datas.eLeagueRank, datas.iLeagueGrade, datas.iGroupNum, (int)datas.eCurRoundState);
	}

	void NetAck_BattleLog(ErrorCode Code)
	{
		if (Code == ErrorCode.SUCCESS)
		{
			Popup_ArenaCupBattleLog.instance.OpenUI();
		}
	}

	public void OnClick_Reward()
	{
		Popup_ArenaCupReward.instance.OpenUI();
	}

	public void OnClick_LeagueOfGod()
	{
		Popup_ArenaCupLeagueSelect.instance.OpenUI(delegate (bool bResult) { if (bResult) Refresh(); });
	}

	public void ReturnMenu()
	{
		if (MainLobbyController.mc != null)
			MainLobbyController.mc.PopUIStack();
	}
}
