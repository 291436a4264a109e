using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Arena "my league" tab: the player's league, rank and trophies and the league's ranking,
/// loaded from the server on open; its reward button shows the leagues' daily rewards.
/// </summary>
public class UIArena_MyLeague : MonoBehaviour
{
	public UILabel LbLeague;
	public UILabel LbMyRank;
	public UILabel LbMyTrophy;
	public UIScrollView ScrollList;
	public UIGrid Grid;
	public UIButton BtDayReward;

	readonly List<UIArenaList_Rank> rows = new List<UIArenaList_Rank>();

	protected GameObject mGo;
	[HideInInspector]
	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	public void OpenUI()
	{
		cachedGameObject.SetActive(true);
		NetWork_League_Load packet = (NetWork_League_Load)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LEAGUE_LOAD, NetAck_League);
		packet.Send();
	}

	void NetAck_League(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS) return;
		ArenaInfo arena = Singleton<AccountInfo>.instance.Arena;
		SArenaRankInfo me = arena.CurMyInfo;
		LbLeague.text = me != null ? Utility.Game.GetArenaLeagueName(me.eLeague) : string.Empty;
		LbMyRank.text = me != null ? me.iRank.ToString() : "-";
		LbMyTrophy.text = me != null ? Utility.Game.GetMoneyFormatString(me.iTrophyCount) : "0";
		UIArena_Rank.FillRankRows(rows, Grid, arena.ListLeagueRanking, false);
		ScrollList.ResetPosition();
	}

	/// <summary>The daily reward of each league, paid at 21:00.</summary>
	public void OnClick_DayReward()
	{
		Popup_ArenaDayReward.instance.OpenWindow();
	}

	/// <summary>The defence party: the party screen in defence mode, saved with its add-defence button.</summary>
	public void OnClick_DefenceParty()
	{
		MainLobbyController.mc.OpenBattlePartyMng(Singleton<ResourceManager>.instance.GetResMap(9001), eBattleMode.ARENA_DEFENSEPARTY, eUI.UI_PARTY);
	}

	public void CloseUI()
	{
		cachedGameObject.SetActive(false);
	}
}
