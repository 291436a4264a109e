/*
 * Shows the result of an arena, instructor or friendly arena battle. OpenUI reports the match to
 * the server with a packet chosen by the enemy party kind. The shared reply handler
 * NetAck_ArenaEnd copies the reply's trophy, currency and league values into fields, shows the
 * window and starts the ResultProcess coroutine. That coroutine animates the labels, then waits
 * for an optional first-clear item popup and a league-change banner. It then reveals the bottom
 * buttons and may schedule another battle through AutoRestartManager. The button handlers either
 * return to the lobby with a rebuilt UI stack or start another instructor or friendly battle,
 * whose start reply fades out and loads the loading scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 투기장 경기 결과를  처리 한다..
/// </summary>
public class UIResultWindow_Arena : MonoBehaviour  
{
	/// <summary>
	/// Backing field for cachedGameObject, filled on the first read so later reads reuse the stored
	/// reference.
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

	/// <summary>
	/// ResultProcess activates exactly one of these two titles, chosen by IsVictory.
	/// </summary>
	public GameObject		ResultTitle_Win;
	public GameObject		ResultTitle_Defeat;

	/// <summary>
	/// Counts from the trophy total before the battle up to the new total returned by the server.
	/// </summary>
	public NumLabelStepChanger	LbTrophyScore;
	/// <summary>
	/// Signed trophy delta text; it is hidden when the delta is zero.
	/// </summary>
	public UILabel			LbTrophyChange;

	public NumLabelStepChanger	LbMoney;
	public NumLabelStepChanger	LbKey;
	public NumLabelStepChanger	LbCrystal;

	/// <summary>
	/// Shows the trophy delta iAddTrophy, not a total, tinted cyan for a gain and red for a loss.
	/// </summary>
	public NumLabelStepChanger LbTrophy;
	public NumLabelStepChanger LbArenaPoint;
	/// <summary>
	/// Shown only when the multi-kill count is 2 or more; its text comes from a localization key
	/// built from KillBonusKey.
	/// </summary>
	public UILabel			LbBonusMoneyMsg;
	/// <summary>
	/// Shown only when the server reply carries a first-clear item, which only the instructor reply
	/// sets.
	/// </summary>
	public UILabel      LbBonusCrystalMsg;

	/// <summary>
	/// League-change banner, shown for one wait step when the old and new leagues differ.
	/// </summary>
	public GameObject		GoChangeLeague;
	public UILabel			LbLeagueChange;
	public UISprite			SpNewLeague;
	public UISprite			SpSubLeague;
	public UILabel			LbNewLeague;    
	/// <summary>
	/// Bottom buttons stay hidden until ResultProcess has finished its animations and popups.
	/// </summary>
	public UIGrid			GridBottomBtns;

	/// <summary>
	/// Visible only when CheckNextInstructor passes: an instructor battle, a win and a level below
	/// the maximum instructor level.
	/// </summary>
	public UIButton         BtNextNextInstructor;
	/// <summary>
	/// Visible after any friendly battle, and after an instructor battle only on a loss.
	/// </summary>
	public UIButton         BtRetryInstructor;

	public UIBattleGuildBuffInfo	GuildBuffInfo;

	/// <summary>
	/// Set in OpenUI before the server reply arrives; it drives the titles, music, button checks
	/// and auto-restart handling.
	/// </summary>
	private bool			IsVictory;
	/// <summary>
	/// Multi-kill count passed to OpenUI; a value of 2 or more selects a bonus message.
	/// </summary>
	private int				iMultiKillBonus;

	// net
	private int				iNowTrophy;
	/// <summary>
	/// Filled from the server reply in NetAck_ArenaEnd; the trophy count before the battle is
	/// derived as iNowTrophy minus this delta.
	/// </summary>
	private int				iAddTrophy;
	private int				iAddGold;
	private int				iAddKey;
    private int             iAddCrystal;
	private int             iAddArenaPoint;
	
	/// <summary>
	/// Only the plain arena reply sets these two; the instructor and friendly replies leave them as
	/// they were.
	/// </summary>
	private ResArenaLeague.eLeague				eOldLeague;
	private ResArenaLeague.eLeague				eNewLeague;
	/// <summary>
	/// Reset to null in OpenUI and set only from the instructor reply; when non-null it shows the
	/// bonus crystal message and the item popup.
	/// </summary>
	private ItemInfo		FirstClearItem;

	/// <summary>
	/// Polled by ResultProcess while the item popup is open; PopupResult_NextProcess sets it to
	/// true.
	/// </summary>
	private bool			bNextProcess;

	/// <summary>
	/// Instructor level of the battle just fought; retry reuses it and the next-instructor button
	/// uses it plus one.
	/// </summary>
	private int iInstructorLevel;
	/// <summary>
	/// Prefix of the multi-kill localization key: a count of 3 gives KillBonusKey followed by "3".
	/// The cup result window uses it as well.
	/// </summary>
	public static readonly string KillBonusKey = "ArenaKillBonus";

	//friends
	private EnemyPartyInfo  FriendlyParty;

	/// <summary>
	/// Deactivates the window only if it is currently active.
	/// </summary>
	public void CloseUI()
	{
		if (cachedGameObject.activeSelf) 
		{
			cachedGameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Hides every optional element and decides whether the next and retry buttons show. It then
	/// sends the end packet that matches the enemy party kind. The window itself is shown later, by
	/// NetAck_ArenaEnd. For any other party kind nothing is sent, so this path never opens the
	/// window.
	/// </summary>
	public void OpenUI(int iMultiKill, int iTotalKill, bool bVictory, int iDiedCount, long[] heroSeqs)
	{
		// WaitForSeconds in ResultProcess runs on scaled time, so a zero time scale would stall
		// the result sequence.
		Time.timeScale = 1.0f;

		IsVictory = bVictory;
		iMultiKillBonus = iMultiKill;

		// Cleared so an item from an earlier instructor result cannot show the popup again.
		FirstClearItem = null;
		LbBonusMoneyMsg.cachedGameObject.SetActive(false);
        LbBonusCrystalMsg.cachedGameObject.SetActive(false);
		GoChangeLeague.SetActive(false);
		GridBottomBtns.gameObject.SetActive(false);
		BtNextNextInstructor.cachedGameObject.SetActive(CheckNextInstructor());

		GuildBuffInfo.cachedGameObject.SetActive(false);

		// Retry is offered after every friendly battle, after an instructor battle only on a loss,
		// and never after a plain arena battle.
		bool bNextBattle = (Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaFriendly);
		if (Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaInstructor)
			bNextBattle = !IsVictory;
		BtRetryInstructor.cachedGameObject.SetActive( bNextBattle );

		if (Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.Arena)
		{
			// All three end packets send their reply to NetAck_ArenaEnd, which branches again on
			// the same party kind.
			NetWork_ArenaEnd kNetWork = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_ARENA_END, NetAck_ArenaEnd, 0f ) as NetWork_ArenaEnd;
			kNetWork.Send(iMultiKill, iTotalKill, bVictory, iDiedCount, heroSeqs);
		}
		else if (Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaInstructor)
		{
			// Stored here so that OnClick_NextInstructor and OnClick_RetryInstructor know which
			// level was fought.
			iInstructorLevel = Singleton<AccountInfo>.instance.EnemyParty.iLevel;

			NetWork_InstructorEnd kNetWork = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_INSTRUCTOR_END, NetAck_ArenaEnd, 0f ) as NetWork_InstructorEnd;
			kNetWork.Send(iMultiKill, iTotalKill, bVictory, iDiedCount, heroSeqs);
		}
		else if (Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaFriendly)
		{
			NetWork_FriendsWarEnd kNetWork = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_FRIENDSWAR_END, NetAck_ArenaEnd, 0f ) as NetWork_FriendsWarEnd;
			kNetWork.Send(iMultiKill, iTotalKill, bVictory, iDiedCount, heroSeqs);
		}
	}

	/// <summary>
	/// Resumes the global buff whatever the outcome. On any error code it returns before filling
	/// fields, playing music or showing the window.
	/// </summary>
	private void NetAck_ArenaEnd( ErrorCode Code )
	{
		Singleton<AccountInfo>.instance.PauseGlobalBuff(false);

		if( Code != ErrorCode.OK)
			return;

		// Reads the reply values from the packet object that GetPacket returns for the same
		// protocol code.
		if (Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.Arena)
		{
			NetWork_ArenaEnd kNetWork = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_ARENA_END, NetAck_ArenaEnd, 0f ) as NetWork_ArenaEnd;

			iNowTrophy = kNetWork.iNowTrophy;
			iAddTrophy = kNetWork.iAddTrophy;
			iAddGold = kNetWork.iAddGold;
			iAddKey = kNetWork.iAddKey;
            iAddCrystal = kNetWork.iAddCrystal;
			iAddArenaPoint = kNetWork.iAddArenaPoint;
			eOldLeague = kNetWork.eOldLeague;
			eNewLeague = kNetWork.eNewLeague;
		}
		else if (Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaInstructor)
		{
			NetWork_InstructorEnd kNetWork = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_INSTRUCTOR_END, NetAck_ArenaEnd, 0f ) as NetWork_InstructorEnd;

			iNowTrophy = kNetWork.iNowTrophy;
			iAddTrophy = kNetWork.iAddTrophy;
			iAddGold = kNetWork.iAddGold;
			iAddKey = kNetWork.iAddKey;
            iAddCrystal = kNetWork.iAddCrystal;
			iAddArenaPoint = kNetWork.iAddArenaPoint;
			FirstClearItem = kNetWork.FirstClearItem;
		}
		else if (Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaFriendly)
		{
			NetWork_FriendsWarEnd kNetWork = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_FRIENDSWAR_END, NetAck_ArenaEnd, 0f ) as NetWork_FriendsWarEnd;

			iNowTrophy = kNetWork.iNowTrophy;
			iAddTrophy = kNetWork.iAddTrophy;
			iAddGold = kNetWork.iAddGold;
			iAddKey = kNetWork.iAddKey;
			iAddCrystal = kNetWork.iAddCrystal;
			iAddArenaPoint = kNetWork.iAddArenaPoint;
		}

		Singleton<MusicManager>.instance.PlayMusic(((IsVictory) ? Music.BGM_BattleResult_Victory : Music.BGM_BattleResult_Defeat), 1.0f);

		// The window is activated only here, once the reply values are stored. StartCoroutine
		// needs an active GameObject.
		if (!cachedGameObject.activeSelf)
		{
			cachedGameObject.SetActive(true);
		}
		
		StartCoroutine(ResultProcess());
		Time.timeScale = 1.0f;
	}
	
	/// <summary>
	/// Sets all labels at once, waits 1.5 seconds, then handles the first-clear popup and the
	/// league banner in that order. Only after both does it show the buttons and apply the
	/// auto-restart rules.
	/// </summary>
	private IEnumerator ResultProcess()
	{
		ResultTitle_Win.SetActive(IsVictory);
		ResultTitle_Defeat.SetActive(!IsVictory);

		// 트로피
		LbTrophyScore.fCurValue = iNowTrophy - iAddTrophy;
		// The label starts at the count before the battle: with iNowTrophy 1200 and iAddTrophy -30
		// it counts from 1230 down to 1200. The account's own trophy count is also updated here.
		LbTrophyScore.SetFinalValue(iNowTrophy, true, 1.0f);
		Singleton<AccountInfo>.instance.Arena.CurMyInfo.iTrophyCount = iNowTrophy;
		if (0 == iAddTrophy)
		{
			LbTrophyChange.cachedGameObject.SetActive(false);
		}
		else
		{
			// A positive delta gets the Utility.Game.stringPlus prefix and cyan color. A negative
			// delta already carries its minus sign from ToString and shows in red.
			LbTrophyChange.text = (0 < iAddTrophy) ? Utility.Game.AppendString(Utility.Game.stringPlus, iAddTrophy.ToString()) : iAddTrophy.ToString();
			LbTrophyChange.color = (0 < iAddTrophy) ? Color.cyan : Color.red;
		}

		// 골드
		LbMoney.SetFinalValue(iAddGold, true, 1.0f);
		if (2 <= iMultiKillBonus)
		{
			string strKey = Utility.Game.AppendString(KillBonusKey, iMultiKillBonus.ToString());
			LbBonusMoneyMsg.text = Localization.Get(strKey);
			LbBonusMoneyMsg.cachedGameObject.SetActive(true);
		}

		LbKey.SetFinalValue(iAddKey, true, 1.0f);

		LbCrystal.SetFinalValue(iAddCrystal, true, 1.0f);
		if( FirstClearItem != null )
		    LbBonusCrystalMsg.cachedGameObject.SetActive( true );

		// 투기장 포인트
		LbTrophy.SetFinalValue(iAddTrophy, true, 1.0f);
		// With a zero delta the tint is left as it was.
		if (0 != iAddTrophy)
		{
			LbTrophy.SetTintColor((0 < iAddTrophy) ? Color.cyan : Color.red);
		}

		LbArenaPoint.SetFinalValue(iAddArenaPoint, true, 1.0f);
		
		yield return new WaitForSeconds(1.5f);

		// Enabled here before any popup opens; NetAck_ArenaStart turns it off again.
		Singleton<AutoRestartManager>.instance.AutoClosePopupOnOff(true);

		//처음 클리어 한경우
		if( FirstClearItem != null )
		{
			// Cleared before the popup opens; the loop checks every 0.3 seconds until the popup
			// callback sets it.
			bNextProcess = false;
			AccountInfo.ShowPopup_GetItem(FirstClearItem, PopupResult_NextProcess, eGetItemLoc.Battle,true);

			//팝업 결과 대기.
			while( bNextProcess == false)
				yield return new WaitForSeconds(0.3f);
		}

		if (eOldLeague != eNewLeague)
		{
			GoChangeLeague.SetActive(true);

			// Compares the enum values: a higher new league counts as a grade up, a lower one as a
			// grade down.
			LbLeagueChange.text = Localization.Get( (eNewLeague > eOldLeague) ? LocKeys.LeagueGradeUp : LocKeys.LeagueGradeDown );

			SpNewLeague.spriteName = Utility.Game.GetArenaLeagueMarkSprite(eNewLeague);
			string strSubName = Utility.Game.GetArenaLeagueSubMarkSprite(eNewLeague);
			// The sub-league mark is hidden when the new league has no sub-mark sprite name.
			if (string.IsNullOrEmpty(strSubName) && SpSubLeague.cachedGameObject.activeSelf)
			{
				SpSubLeague.cachedGameObject.SetActive(false);
			}
			else
			{
				if (!SpSubLeague.cachedGameObject.activeSelf) SpSubLeague.cachedGameObject.SetActive(true);
				SpSubLeague.spriteName = strSubName;
			}

			LbNewLeague.text = Utility.Game.GetArenaLeagueName(eNewLeague);

			// The banner stays up for one WaitSeconds_1 wait and is then hidden.
			yield return Utility.Game.WaitSeconds_1;

			GoChangeLeague.SetActive(false);
		}

		GridBottomBtns.gameObject.SetActive(true);
		// Asks the grid to lay out the buttons that have just become visible.
		GridBottomBtns.repositionNow = true;
		GuildBuffInfo.cachedGameObject.SetActive(true);

		// 자동 재화 던전 수정
		if( AutoRestartManager.IsCanBattleMode_Arena(Singleton<AccountInfo>.instance.EnemyParty.ePartyKind) )
		{
			Singleton<AutoRestartManager>.instance.AddGoodsData(iAddGold, iAddKey, iAddCrystal, iAddTrophy, iAddArenaPoint);
			
			if( !IsVictory)
				Singleton<AutoRestartManager>.instance.OffShowResult();

			if( !Singleton<AutoRestartManager>.instance.ShowResultPopup() )
			{
				if( Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaInstructor )
					Singleton<AutoRestartManager>.instance.SetAfterCallDelegete(OnClick_NextInstructor, 2f);

				else if (Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaFriendly )
					Singleton<AutoRestartManager>.instance.SetAfterCallDelegete(OnClick_RetryInstructor, 2f);
			}
		}
	}

	//팝업이 닫혔을때.
	private void PopupResult_NextProcess( bool bResult )
	{
		bNextProcess = true;
	}

	// -- =========================================================================================
	// -- 
	// -- Command process
	// -- 
	// -- =========================================================================================
	private bool CheckNextInstructor()
	{
		// True only for an instructor battle that was won below the maximum instructor level.
		if( Singleton<AccountInfo>.instance.EnemyParty.ePartyKind != EnemyPartyInfo.eEnemyParty.ArenaInstructor )
			return false;

		//승리가 아님.
		if (IsVictory == false )
			return false;

		if( iInstructorLevel >= Singleton<ResourceManager>.instance.GetMaxArenaInstructorLevel())
			return false;

		return true;
	}

	/// <summary>
	/// Every battle kind needs one BattleStone. For an instructor it also needs a level below the
	/// maximum, an expired cooldown and a successfully built enemy party. A level missing from
	/// DicBattleCoolTime keeps DateTime.MinValue, which is never later than server time, so it has
	/// no cooldown.
	/// </summary>
	private bool CheckArenaStart(int instructorLevel)
	{
		// 필요 투기장 재료 소비 타입인데 재료가 부족할 경우
		if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.BattleStone, 1))
		{
			return false;
		};

		if( Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaInstructor)
		{
			// 새로운 최대 레벨
			if( instructorLevel >= Singleton<ResourceManager>.instance.GetMaxArenaInstructorLevel())
				return false;

			// 쿨타임 체크
			System.DateTime dt = System.DateTime.MinValue;
			if( Singleton<AccountInfo>.instance.Arena.DicBattleCoolTime.ContainsKey(instructorLevel))
				dt = Singleton<AccountInfo>.instance.Arena.DicBattleCoolTime[instructorLevel];

			if( dt > AccountInfo.ServerTime)
			{
				// 강사 이름.
				ResArenaInstructor resInstructor = Singleton<ResourceManager>.instance.GetArenaInstructor(instructorLevel);
				if( resInstructor == null ) return false;
				string strInstructorName = Utility.Game.GetLvNameFormat( resInstructor.iLevel, resInstructor.strName);

				// Shows a confirm box naming the instructor that is still cooling down.
				Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Utility.Game.AppendForamtString(Localization.Get(LocKeys.Msg_ArenaInstructorCooltime), strInstructorName ) );
				return false;
			}

			// 몹 준비.
			if( Singleton<AccountInfo>.instance.EnemyParty.MakeArenaInstructorParty(instructorLevel) == false)
				return false;
		}

		return true;
	}
	
	/// <summary>
	/// Rebuilds the open-UI stack with the lobby at the bottom and the world map on top, then
	/// returns to the lobby.
	/// </summary>
	public void OnClick_WorldMap()
	{
		// 기존에 끊어진 스택 정보를 날린다.
		MainLobbyController.StackOpenUI.Clear();

		SUIState kStartUIState = new SUIState(eUI.UI_LOBBY, null, false);
		MainLobbyController.StackOpenUI.Push(kStartUIState);

		SUIState kSUIState = new SUIState(eUI.UI_WORLD_MAP, null, false);
		MainLobbyController.StackOpenUI.Push(kSUIState);

		GameController.gc.ReturnLobby();
	}
	/// <summary>
	/// Clears the UI stack only, so nothing is pushed on top of the lobby.
	/// </summary>
	public void OnClick_MainLobby()
	{
		// 기존에 끊어진 스택 정보를 날린다.
		MainLobbyController.StackOpenUI.Clear();
		GameController.gc.ReturnLobby();
	}

	/// <summary>
	/// Leaves the UI stack as it is.
	/// </summary>
	public void OnClick_BattleMenu()
	{
		GameController.gc.ReturnLobby();
	}

	/// <summary>
	/// Checks against the level after the one just fought. On failure it turns off auto-restart
	/// result showing. On success it sends EnemyParty.iLevel, which is read after CheckArenaStart
	/// has rebuilt the instructor party.
	/// </summary>
	public void OnClick_NextInstructor()
	{
		int iNextInstructorLevel = iInstructorLevel+1;
		if (CheckArenaStart(iNextInstructorLevel) == false)
		{
			Singleton<AutoRestartManager>.instance.OffShowResult();
			return;
		}
		
		NetWork_InstructorStart kNetWork = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_INSTRUCTOR_START, NetAck_ArenaStart, 0f ) as NetWork_InstructorStart;
		kNetWork.Send( Singleton<AccountInfo>.instance.EnemyParty.iLevel );
	}

	/// <summary>
	/// Retries the same level. Instructor battles start directly. Friendly battles first request
	/// the opponent's lobby data and start in NetAck_FriendlyLobby.
	/// </summary>
	public void OnClick_RetryInstructor()
	{
		if (CheckArenaStart(iInstructorLevel) == false)
		{
			if( Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaFriendly )
				Singleton<AutoRestartManager>.instance.OffShowResult();

			return;
		}

		if (Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaInstructor)
		{
			NetWork_InstructorStart kNetWork = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_INSTRUCTOR_START, NetAck_ArenaStart, 0f ) as NetWork_InstructorStart;
			kNetWork.Send( Singleton<AccountInfo>.instance.EnemyParty.iLevel );
		}
		else if (Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaFriendly)
		{
			// 파티 데이터를 백업한다.
			if( FriendlyParty == null ) FriendlyParty = new EnemyPartyInfo();
			// Copies these four values so that NetAck_FriendlyLobby can write them back into
			// EnemyParty after the lobby reply. The backup object is created once and reused on
			// later retries.
			FriendlyParty.iLevel = Singleton<AccountInfo>.instance.EnemyParty.iLevel;
			FriendlyParty.strUserName = Singleton<AccountInfo>.instance.EnemyParty.strUserName;
			FriendlyParty.iTrophy = Singleton<AccountInfo>.instance.EnemyParty.iTrophy;
			FriendlyParty.eLeague = Singleton<AccountInfo>.instance.EnemyParty.eLeague;

			// 파티 데이터를 다시 가져온다.
			NetWork_ArenaLobby kNetWork = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_ARENA_LOBBY, NetAck_FriendlyLobby, 0f ) as NetWork_ArenaLobby;
			kNetWork.Send(Singleton<AccountInfo>.instance.EnemyParty.UserSeq, Singleton<AccountInfo>.instance.EnemyParty.UserDbIndex, true);
        }
	}

	/// <summary>
	/// On an error code nothing is restored and no friendly battle starts.
	/// </summary>
	private void NetAck_FriendlyLobby(ErrorCode Code)
	{
		if( Code != ErrorCode.OK)
			return;

		// 파티 데이터를 복구한다.
		Singleton<AccountInfo>.instance.EnemyParty.iLevel = FriendlyParty.iLevel;
		Singleton<AccountInfo>.instance.EnemyParty.strUserName = FriendlyParty.strUserName;
		Singleton<AccountInfo>.instance.EnemyParty.iTrophy = FriendlyParty.iTrophy;
		Singleton<AccountInfo>.instance.EnemyParty.eLeague = FriendlyParty.eLeague;

		NetWork_FriendsWarStart kNetWork = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_FRIENDSWAR_START, NetAck_ArenaStart, 0f ) as NetWork_FriendsWarStart;
		kNetWork.Send();
	}

	/// <summary>
	/// Turns auto-close off whatever the result. On OK it stops the music, fades out over 0.3
	/// seconds and counts a restart, and the scene load happens in CompletedFadeOut. On an error it
	/// turns off result showing.
	/// </summary>
	private void NetAck_ArenaStart(ErrorCode Code)
	{
		Singleton<AutoRestartManager>.instance.AutoClosePopupOnOff(false);

		if (Code == ErrorCode.OK)
		{
			Singleton<MusicManager>.instance.StopAllMusic(1.0f);
			ScreenChanger.GetScreenChanger().FadeOut(0.3f, CompletedFadeOut);
			Singleton<AutoRestartManager>.instance.AddRestartCount();
		}
		else
		{
			Singleton<AutoRestartManager>.instance.OffShowResult();
		}
	}
	
	/// <summary>
	/// Clears the battle pool, sets the loading target to the current map and loads the loading
	/// scene.
	/// </summary>
	private void CompletedFadeOut()
	{
		Utility.Game.CleanBattlePool();
		LoadingController.SetLoadSceneInfo(SceneController.MapInfo);
		UnityEngine.SceneManagement.SceneManager.LoadScene(LoadingController.LoadingScene);
	}
}
