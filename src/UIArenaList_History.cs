/*
 * One row of the arena defence history. SetData fills the row from a SArenaHistoryInfo record and
 * keeps the record for the revenge button. OnClick_Revenge asks the server for the attacker's
 * party using the record's user and database keys. On a success ack, the record's level, name,
 * trophies, league and history index are copied into the shared enemy party and party setup opens.
 * Row tints are borrowed from UIArenaList_NormalBattle.
 */
using UnityEngine;
using System;

public class UIArenaList_History : MonoBehaviour
{
	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null) mGo = gameObject;
			return mGo;
		}
	}
	protected GameObject mGo;

	public UISprite SpBackGround;

	public UISprite SpResultIcon;
	public UILabel LbGetTrophyCount;

	public UIHeroInfo uiHeroInfo;
	public UISprite SpGrade;
	public UILabel LbName;
	public UILabel LbGuildName;
	public UILabel LbTrophyCount;
	public UILabel LbRecordTime;
	
	public UILabel LbAtkCount;
	public UILabel LbDefCount;
	
	public GameObject GoRevenge;
	public GameObject GoRevengeSuccess;
	public UISprite SpBanHero;

	// initialized data
	private SArenaHistoryInfo HistoryInfo;

	/// <summary>
	/// Result icons for a defence that held and a defence that failed.
	/// </summary>
	private static readonly string ResultSuccessSpr = "arena_15";
	private static readonly string ResultFailSpr = "arena_16";

	/// <summary>
	/// 복수하기 
	/// </summary>
	public void OnClick_Revenge()
	{
		// 상대파티 받아오기
		NetWork_ArenaLobby NetPacket = (NetWork_ArenaLobby)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_ARENA_LOBBY, this.NetAck_EnemyParty);
		NetPacket.Send(HistoryInfo.UserSeq, HistoryInfo.DbIndex);
	}

	/// <summary>
	/// 상대편성정보 받아오기 결과
	/// </summary>
	private void NetAck_EnemyParty(ErrorCode Code)
	{
		// 편성정보 받아오기 실패시
		if(Code != ErrorCode.Success)
			return;

		Singleton<AccountInfo>.instance.EnemyParty.iLevel = HistoryInfo.iLevel;
		Singleton<AccountInfo>.instance.EnemyParty.strUserName = HistoryInfo.strNickName;
		Singleton<AccountInfo>.instance.EnemyParty.iTrophy = HistoryInfo.iTrophyCount;
		Singleton<AccountInfo>.instance.EnemyParty.eLeague = HistoryInfo.eLeague;
		// Only the revenge path sets HistoryIndex; the normal battle row leaves it untouched.
		Singleton<AccountInfo>.instance.EnemyParty.HistoryIndex = HistoryInfo.HistoryIndex;
		
		MainLobbyController.mc.OpenBattlePartyMng(Singleton<ResourceManager>.instance.GetResMap (9001), eBattleMode.ARENA, eUI.UI_PARTY);
	}

	public void SetData(SArenaHistoryInfo Info)
	{
		HistoryInfo = Info;

		// Result
		SpBackGround.color = HistoryInfo.bDefenceSuccess ? UIArenaList_NormalBattle.VictoryColor : UIArenaList_NormalBattle.NormalColor;
		SpResultIcon.spriteName = HistoryInfo.bDefenceSuccess ? ResultSuccessSpr : ResultFailSpr;

		Utility.Game.sharedSB.Length = 0;
		// A sign is added only for a non-zero change: plus when the defence held, minus when it
		// failed. Example: 12 after a lost defence shows -12, and 0 gets no sign.
		if(HistoryInfo.iGetTrophyCount != 0)
		{
			if(HistoryInfo.bDefenceSuccess)
				Utility.Game.sharedSB.Append(Utility.MathEvaluator.str_plus);
			else
				Utility.Game.sharedSB.Append(Utility.MathEvaluator.str_minus);
		}
		Utility.Game.sharedSB.Append(Utility.Game.GetMoneyFormatString(HistoryInfo.iGetTrophyCount));
		LbGetTrophyCount.text = Utility.Game.sharedSB.ToString();		
		// The builder is shared across the game, so each use starts and ends at length zero.
		Utility.Game.sharedSB.Length = 0;
		
		// Grade
		SpGrade.spriteName = Utility.Game.GetArenaLeagueMarkSprite(HistoryInfo.eLeague);
		LbName.text = Utility.Game.GetLvNameFormat(HistoryInfo.iLevel,HistoryInfo.strNickName);
		LbGuildName.text = HistoryInfo.strGuildName;
		LbTrophyCount.text = Utility.Game.GetMoneyFormatString(HistoryInfo.iTrophyCount);

		string sTextKey = LocKeys.DefenseSuccessTime;
		if(!HistoryInfo.bDefenceSuccess)
			sTextKey = LocKeys.DefenseFailTime;
		
		// Elapsed time since the record; TotalHours keeps full days in the hour count. Example: 26
		// h 5 min is shown as 26 and 5.
		TimeSpan Remain = AccountInfo.ServerTime.Subtract(HistoryInfo.DtRecordTime);
		Utility.Game.sharedSB.AppendFormat(Localization.Get(sTextKey), (int)Remain.TotalHours, Remain.Minutes );
		LbRecordTime.text = Utility.Game.sharedSB.ToString();
		LbRecordTime.color = HistoryInfo.bDefenceSuccess ? Color.yellow : Color.red;
		Utility.Game.sharedSB.Length = 0;

		// Atk/Def
		LbAtkCount.text = Utility.Game.GetMoneyFormatString(HistoryInfo.iAtkCount);
		LbDefCount.text = Utility.Game.GetMoneyFormatString(HistoryInfo.iDefCount);
		
		// Revenge
		if(GoRevenge.activeSelf == HistoryInfo.bRevengeSuccess)
			GoRevenge.SetActive(!HistoryInfo.bRevengeSuccess);
		if(GoRevengeSuccess.activeSelf != HistoryInfo.bRevengeSuccess)
			GoRevengeSuccess.SetActive(HistoryInfo.bRevengeSuccess);

		// Ban Hero
		if(HistoryInfo.iBanHeroIndex > 0)
		{
			ResCreature resCre = Singleton<ResourceManager>.instance.GetResCreature(HistoryInfo.iBanHeroIndex);
			SpBanHero.spriteName = resCre.IconName;
			if(!SpBanHero.cachedGameObject.activeSelf)
				SpBanHero.cachedGameObject.SetActive(true);
		}
		else if(SpBanHero.cachedGameObject.activeSelf)
			SpBanHero.cachedGameObject.SetActive(false);
	}
}
