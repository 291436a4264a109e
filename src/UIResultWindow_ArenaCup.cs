/*
 * Shows the result of an arena cup battle. OpenUI fills the kill/death line and sends the cup
 * battle-end packet. NetAck_ArenaCupEnd stores the reply's rewards and new-record flag, shows the
 * window and starts ResultProcess. That coroutine sets the reward labels and the best score, waits
 * one step, then reveals the guild buff info and the bottom buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 투기장 경기 결과를  처리 한다..
/// </summary>
public class UIResultWindow_ArenaCup : MonoBehaviour  
{
	/// <summary>
	/// Backing field for cachedGameObject, filled on the first read and reused afterwards.
	/// </summary>
	protected GameObject mGo;
	[UnityEngine.HideInInspector]
	public GameObject cachedGameObject
	{
		get 
		{
			if (mGo == null) 
			{
				mGo = gameObject;
			}
			return mGo;
		}
	}

	public GameObject		ResultTitle_Win;
	public GameObject		ResultTitle_Defeat;
	
	public NumLabelStepChanger	LbMoney;
	public NumLabelStepChanger	LbKey;
	public NumLabelStepChanger	LbCrystal;
	public NumLabelStepChanger	LbArenaPoint;
	public UILabel				LbRecord;
	public GameObject			NewRecord;

    public UILabel              LbBonusCrystalMsg;
	public UILabel				LbBonusMoneyMsg;
	public UILabel				LbKDRecord;
	public UIGrid				GridBottomBtns;
	public UIBattleGuildBuffInfo	GuildBuffInfo;

	private bool			IsVictory;
	private int				iMultiKillBonus;

	private int				iAddGold;
	private int				iAddKey;
    private int             iAddCrystal;
	private int             iAddArenaPoint;	
	
	/// <summary>
	/// Set from the reply's isNewArenaCupPoint; it toggles the NewRecord marker.
	/// </summary>
	private bool			IsNewRecord;


	public void CloseUI()
	{
		if (cachedGameObject.activeSelf) 
		{
			cachedGameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Hides the optional elements and sends the end packet only when the enemy party kind is
	/// ArenaCup. For any other kind the window is never opened from here.
	/// </summary>
	public void OpenUI(int iMultiKill, int iTotalKill, bool bVictory, int iDiedCount, long[] heroSeqs)
	{
		Time.timeScale = 1.0f;
		
		IsVictory = bVictory;
		iMultiKillBonus = iMultiKill;

		LbBonusMoneyMsg.cachedGameObject.SetActive(false);
        LbBonusCrystalMsg.cachedGameObject.SetActive(false);
		GridBottomBtns.gameObject.SetActive(false);
		GuildBuffInfo.cachedGameObject.SetActive(false);

		//킬데스
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat( Localization.Get(LocKeys.LOC_KDRecord), iTotalKill, iDiedCount );
		LbKDRecord.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

        if (Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaCup)
        {
            NetWork_WinnersCup_Battle_End kNetWork = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_WINNERSCUP_BATTLE_END, NetAck_ArenaCupEnd, 0f) as NetWork_WinnersCup_Battle_End;
            // Sends the opponent's UserSeq and the last cup round as an int, together with the
            // battle statistics.
            kNetWork.Send (Singleton<AccountInfo>.instance.EnemyParty.UserSeq, (int)Singleton<AccountInfo>.instance.ArenaCup.eLastRound,9002, iMultiKill, iTotalKill, bVictory, iDiedCount, heroSeqs );
		}
	}

	/// <summary>
	/// Resumes the global buff whatever the outcome. On any error code it returns without showing
	/// the window.
	/// </summary>
	private void NetAck_ArenaCupEnd( ErrorCode Code )
	{
		Singleton<AccountInfo>.instance.PauseGlobalBuff(false);

		if( Code != ErrorCode.OK)
			return;

		if (Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaCup)
		{
			// Reads the reply values from the packet object that GetPacket returns for the same
			// protocol code.
			NetWork_WinnersCup_Battle_End kNetWork = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_WINNERSCUP_BATTLE_END, NetAck_ArenaCupEnd, 0f ) as NetWork_WinnersCup_Battle_End;
			iAddGold = kNetWork.iAddGold;
			iAddKey = kNetWork.iAddKey;
			iAddCrystal = kNetWork.iAddCrystal;
			iAddArenaPoint = kNetWork.iAddArenaPoint;
            IsNewRecord = kNetWork.isNewArenaCupPoint;
        }
		
		Singleton<MusicManager>.instance.PlayMusic(((IsVictory) ? Music.BGM_BattleResult_Victory : Music.BGM_BattleResult_Defeat), 1.0f);
		
		if (!cachedGameObject.activeSelf)
		{
			// The window is activated before StartCoroutine, which needs an active GameObject.
			cachedGameObject.SetActive(true);
		}
		
		StartCoroutine(ResultProcess());
		Time.timeScale = 1.0f;
	}
	
	private IEnumerator ResultProcess()
	{
		ResultTitle_Win.SetActive(IsVictory);
		ResultTitle_Defeat.SetActive(!IsVictory);
		
		// 골드
		LbMoney.SetFinalValue(iAddGold, true, 1.0f);
		// Uses the same multi-kill rule and key prefix as the arena result window.
		if (2 <= iMultiKillBonus)
		{
			string strKey = Utility.Game.AppendString(UIResultWindow_Arena.KillBonusKey, iMultiKillBonus.ToString());
			LbBonusMoneyMsg.text = Localization.Get(strKey);
			LbBonusMoneyMsg.cachedGameObject.SetActive(true);
		}
		
		LbKey.SetFinalValue(iAddKey, true, 1.0f);
		
		LbCrystal.SetFinalValue(iAddCrystal, true, 1.0f);
		
		// 투기장 포인트
		LbArenaPoint.SetFinalValue(iAddArenaPoint, true, 1.0f);

		NewRecord.SetActive( IsNewRecord );

		// Formats the best cup score into the shared StringBuilder, which OpenUI left empty, and
		// empties it again afterwards.
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.ScoreFormat), Singleton<AccountInfo>.instance.ArenaCup.iHitBestArenaCupPoint);
		LbRecord.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		// The buttons and guild buff info stay hidden for one WaitSeconds_1 wait.
		yield return Utility.Game.WaitSeconds_1;
		
		GuildBuffInfo.cachedGameObject.SetActive(true);

		GridBottomBtns.gameObject.SetActive(true);
		GridBottomBtns.repositionNow = true;
	}
	
	public void OnClick_WorldMap()
	{
		// 기존에 끊어진 스택 정보를 날린다.
		MainLobbyController.StackOpenUI.Clear();
		
		SUIState kStartUIState = new SUIState(eUI.UI_LOBBY, null, false);
		MainLobbyController.StackOpenUI.Push(kStartUIState);
		
		// Unlike the arena window, the arena cup UI is placed on top of the lobby in the UI stack.
		SUIState kSUIState = new SUIState(eUI.UI_ARENA_CUP, null, false);
		MainLobbyController.StackOpenUI.Push(kSUIState);
		
		GameController.gc.ReturnLobby();
	}
	
	/// <summary>
	/// Leaves the UI stack as it is.
	/// </summary>
	public void OnClick_BattleMenu()
	{
		GameController.gc.ReturnLobby();
	}
}
