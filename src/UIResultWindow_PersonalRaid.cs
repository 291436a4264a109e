/*
 * Shows the result of a personal raid or a treasure dungeon run. Each OpenUI overload sets up the
 * titles and stage buttons for its mode, hides the reward parts and sends its end packet.
 * NetAck_Result reads the reply that matches SceneController.Mode, then activates the window and
 * starts ResultProcess. ResultProcess counts up the gains and steps through the reward and
 * level-up popups by polling bNextProcess, then reveals the remaining UI and may queue an
 * automatic next or retry. The stage buttons store a target map and its cost mark in shared
 * fields, which CheckEnterMap and StartMap read before the start packet, fade and scene load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utility;
using UnityEngine.SceneManagement;

public class UIResultWindow_PersonalRaid : MonoBehaviour
{
	#region InInspector 변수
	protected GameObject mGo = null;

	public GameObject 	VictoryTitle;
	public GameObject	DefeatTitle;
	public GameObject 	BottomButtons;
	public UIGrid 		BottomBtGrid;
	public UIGrid		LeftGrid;

	public GameObject BtStage_Next;
	public GameObject BtStage_Prev;
	public GameObject BtStage_Retry;

	public GlobalBuffMark Buff_StageNext;
	public GlobalBuffMark Buff_StagePrev;
	public GlobalBuffMark Buff_StageRetry;

	public GameObject	SpLucky;
	public NumLabelStepChanger LbTakeGold;
	public NumLabelStepChanger LbTakeKey;
	public NumLabelStepChanger LbTakeCrystal;

	public ButtonGoods KeyInfo;

	public UIButton BtMail;

	public UILabel LbClearTime;
	public UISprite SpNewRecord;

	public UIBattleGuildBuffInfo GuildBuffInfo;


	ResMap 		CurResMap = null;
	ResMap 		NextMap = null;
	ResMap		PrevMap = null;

	/// <summary>
	/// The stage button handlers set these just before CheckEnterMap and StartMap read them. The
	/// buff mark supplies the key cost.
	/// </summary>
	ResMap 		TryEnterMap = null;
	GlobalBuffMark	 TryEnterMap_BuffKey = null;
	
	public UILabel LbMapName;

	/// <summary>
	/// Reward item, or mail count, taken from the reply. ResultProcess opens a popup for each in
	/// turn.
	/// </summary>
	ItemInfo	GetItem = null;
	int 		iGetItemMail;
	ItemInfo	FirstClearItem = null;
	int 		iFirstItemMail;

	bool		IsCleared = false;
	bool		IsLucky = false;
	int			IncGold = 0;
	int			IncKey = 0;
	int			IncCrystal = 0;

    /// <summary>
    /// Popup callbacks set this flag. ResultProcess polls it every 0.3 seconds before moving to the
    /// next step.
    /// </summary>
    bool        bNextProcess = false;

    float		fClearTime = 0;
    #endregion

	#region 일반 변수
	[HideInInspector]
	public new GameObject cachedGameObject
	{
		get { if (mGo == null) mGo = gameObject; return mGo; }
	}
	#endregion

	#region Public 멤버함수
	/// <summary>
	/// Used for personal raids. Retry is always shown, Prev only after a defeat and Next only after
	/// a clear.
	/// </summary>
	public void OpenUI(ResMap resMap, bool bVictory, float fBattleTime)
	{
		bool _ExitAndJump = true;

		Time.timeScale = 1;

		CurResMap = resMap;
		IsCleared = bVictory;
		fClearTime = fBattleTime;

		// Neighbouring maps are found by index plus or minus one. The null checks below hide their
		// buttons when a lookup gives null.
		PrevMap = Singleton<ResourceManager>.instance.GetResMap(CurResMap.Index - 1);
		NextMap = Singleton<ResourceManager>.instance.GetResMap(CurResMap.Index + 1);

		GuildBuffInfo.cachedGameObject.SetActive(false);

		//Part1. 버튼 표기
		VictoryTitle.SetActive(IsCleared == _ExitAndJump);
		DefeatTitle.SetActive(!IsCleared);

		BtStage_Next.SetActive(IsCleared && NextMap != null);
		BtStage_Prev.SetActive(!IsCleared && PrevMap != null);

		//개척하는 길 버튼은 개방 개수에 따라 표기가 변동된다.
		if (PrevMap != null) { Buff_StagePrev.SetOriginalValue(ResGlobalBuff.eClass.Secretkey_Dec, PrevMap.AdmissionKey); }
		if (NextMap != null) { Buff_StageNext.SetOriginalValue(ResGlobalBuff.eClass.Secretkey_Dec, NextMap.AdmissionKey); }
		Buff_StageRetry.SetOriginalValue(ResGlobalBuff.eClass.Secretkey_Dec, CurResMap.AdmissionKey);

		//PA-494
		BottomButtons.SetActive(false);

		//Part2. 보유 재화량 갱신
		KeyInfo.cachedGameObject.SetActive(false);

		if (!BtStage_Retry.activeSelf)
			BtStage_Retry.SetActive(true);

		BtMail.cachedGameObject.SetActive(false);

		//Part3. 연출 파트.
		LeftGrid.gameObject.SetActive(false);
		// The left grid and the bottom buttons stay hidden until ResultProcess has finished the
		// popups.
		BottomBtGrid.repositionNow = true;
		SpLucky.SetActive(false);

		if( IsCleared )
		{
			// The time is truncated to whole seconds. For example, 125.7 becomes 125, shown as 2
			// minutes 5 seconds.
			int Sec = (int)fClearTime;
			LbClearTime.text = Game.GetTimeFormat(Sec / 60, Sec % 60);
		}
		else
		{
			LbClearTime.cachedGameObject.SetActive(false);
		}

		// Cleared so that only the reply handled in NetAck_Result sets the reward items.
		GetItem = FirstClearItem = null;

		//네트워크 전송
		NetWork_PersonalRaidEnd PersonalRaidEnd = (NetWork_PersonalRaidEnd)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_PERSONALRAID_END, NetAck_Result);
		PersonalRaidEnd.Send(CurResMap.Index, bVictory, fClearTime);

		LbMapName.text = Game.GetMapName(resMap);
	}

	/// <summary>
	/// Treasure dungeon variant. A clear needs every area, for example 3 of 3. A result of 2 of 3
	/// counts as a defeat and shows Retry instead of Next. Prev is never shown.
	/// </summary>
	public void OpenUI(ResMap resMap, float fBattleTime, int clear_area, int max_area, long[] heroSeqs)
	{
		bool _ExitAndJump = true;

		Time.timeScale = 1;

		CurResMap   = resMap;
		IsCleared   = clear_area >= max_area;
		fClearTime  = fBattleTime;
		
		PrevMap     = Singleton<ResourceManager>.instance.GetResMap(CurResMap.Index - 1);
		NextMap     = Singleton<ResourceManager>.instance.GetResMap(CurResMap.Index + 1);

		GuildBuffInfo.cachedGameObject.SetActive(false);

		//Part1. 버튼 표기
		VictoryTitle.SetActive(IsCleared == _ExitAndJump);
		DefeatTitle.SetActive(!IsCleared);

		BtStage_Next.SetActive(IsCleared && NextMap != null);
		BtStage_Prev.SetActive(false);
		BtStage_Retry.SetActive(!IsCleared);

		//개척하는 길 버튼은 개방 개수에 따라 표기가 변동된다.
		if (PrevMap != null) { Buff_StagePrev.SetOriginalValue(ResGlobalBuff.eClass.Secretkey_Dec, PrevMap.AdmissionKey); }
		if (NextMap != null) { Buff_StageNext.SetOriginalValue(ResGlobalBuff.eClass.Secretkey_Dec, NextMap.AdmissionKey); }
		Buff_StageRetry.SetOriginalValue(ResGlobalBuff.eClass.Secretkey_Dec, CurResMap.AdmissionKey);

		//PA-494
		BottomButtons.SetActive(false);

		//Part2. 보유 재화량 갱신
		KeyInfo.cachedGameObject.SetActive(false);
		BtMail.cachedGameObject.SetActive(false);

		//Part3. 연출 파트.
		LeftGrid.gameObject.SetActive(false);
		BottomBtGrid.repositionNow = true;
		SpLucky.SetActive(false);

		//PA-494
		if ( IsCleared )
		{
			int Sec = (int)fClearTime;
			LbClearTime.text = Game.GetTimeFormat(Sec / 60, Sec % 60);
		}
		else
		{
			LbClearTime.cachedGameObject.SetActive(false);
		}

		GetItem = FirstClearItem = null;

		NetWork_TreasureDungeonEnd TreasureDungeonEnd = (NetWork_TreasureDungeonEnd)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_TREASUREDUNGEON_END, NetAck_Result);
		TreasureDungeonEnd.Send(CurResMap.Index, clear_area, max_area, heroSeqs, fClearTime);

		LbMapName.text = Game.GetMapName(resMap);
	}
	#endregion

	#region Private 멤버함수
	/// <summary>
	/// Reads the reply for the current battle mode. In any other mode, the reward fields keep their
	/// earlier values.
	/// </summary>
	void NetAck_Result(ErrorCode Code)
	{
        // Global buffs resume even when the reply fails.
        Singleton<AccountInfo>.instance.PauseGlobalBuff(false);

        if (Code != ErrorCode.SUCCESS) { return; }

		//개인 공략
		if ( SceneController.Mode == eBattleMode.PERSONALRAID )
		{
			NetWork_PersonalRaidEnd PersonalRaidEnd = (NetWork_PersonalRaidEnd)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_PERSONALRAID_END, NetAck_Result);

			IsLucky = PersonalRaidEnd.IsLucky;
			IncGold = PersonalRaidEnd.IncGold;
			IncKey = PersonalRaidEnd.IncKey;
			IncCrystal = PersonalRaidEnd.IncCrystal;

			GetItem = PersonalRaidEnd.GetItem;
			iGetItemMail = PersonalRaidEnd.iGetItemMail;
			FirstClearItem = PersonalRaidEnd.FirstClearItem;
			iFirstItemMail = PersonalRaidEnd.iFirstItemMail;

			if( IsCleared )
			{
				SpNewRecord.cachedGameObject.SetActive(PersonalRaidEnd.bNewRecord);
			}
		}
		//보물 던전
		else if ( SceneController.Mode == eBattleMode.TREASURE )
		{
			NetWork_TreasureDungeonEnd TreasureEnd = (NetWork_TreasureDungeonEnd)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_TREASUREDUNGEON_END, NetAck_Result);

			IsLucky = TreasureEnd.IsLucky;
			IncGold = TreasureEnd.IncGold;
			IncKey = TreasureEnd.IncKey;
			IncCrystal = TreasureEnd.IncCrystal;

			GetItem = TreasureEnd.GetItem;
			iGetItemMail = TreasureEnd.iGetItemMail;
			FirstClearItem = TreasureEnd.FirstClearItem;
			iFirstItemMail = TreasureEnd.iFirstItemMail;

            // Treasure key costs replace the secret key costs set in OpenUI.
            SetBuff_NeedKeyCount(ResGlobalBuff.eClass.Treasurekey_Dec);

            if ( IsCleared )
			{
				SpNewRecord.cachedGameObject.SetActive(TreasureEnd.isNewRecord);
			}
		}

		Singleton<MusicManager>.instance.PlayMusic(IsCleared ? Music.BGM_BattleResult_Victory : Music.BGM_BattleResult_Defeat, 1);

		// The window is activated before StartCoroutine, which cannot run on an inactive
		// GameObject.
		cachedGameObject.SetActive(true);
		StartCoroutine(ResultProcess());

		Time.timeScale = 1;

		// The remaining clear count label is refreshed only in personal raid mode and only when a
		// UIBattleMain parent exists.
		UIBattleMain battleMain = GetComponentInParent<UIBattleMain>();
		if (null != battleMain)
		{
			if ( SceneController.Mode == eBattleMode.PERSONALRAID )
			{
				UIPersonalRaidMng.SetClearCount(battleMain.LbRemainCount);
			}
		}
	}

	/// <summary>
	/// The retry cost here uses SceneController.MapInfo rather than CurResMap.
	/// </summary>
	void SetBuff_NeedKeyCount(ResGlobalBuff.eClass buffType)
	{
		if (PrevMap != null) { Buff_StagePrev.SetOriginalValue(buffType, PrevMap.AdmissionKey); }
		if (NextMap != null) { Buff_StageNext.SetOriginalValue(buffType, NextMap.AdmissionKey); }
		Buff_StageRetry.SetOriginalValue(buffType, SceneController.MapInfo.AdmissionKey);
	}

	IEnumerator ResultProcess()
	{
		//Part1. 승패에 따른 조건식
		float _WaitTime = 2f;
		// A defeat waits 1 second instead of 2 before the gains count up.
		if (DefeatTitle.activeSelf) { _WaitTime = 1f; }
		yield return new WaitForSeconds(_WaitTime);
		TakeProperty(IncGold, IncKey, IncCrystal);

        // The gains are also recorded by the auto restart manager.
        Singleton<AutoRestartManager>.instance.AddGoodsData(IncGold, IncKey, IncCrystal);
		SpLucky.SetActive(IsLucky);
		yield return new WaitForSeconds(1f);

        //아이템 획득 결과 출력.
        Singleton<AutoRestartManager>.instance.AutoClosePopupOnOff(true);

        if (GetItem != null || iGetItemMail > 0)
		{
            bNextProcess = false;

            // The item box opens with the item index, or with the mail count when no item came
            // back. Its callback opens the detail popup, and closing that popup sets bNextProcess.
            int iIndex = GetItem != null ? GetItem.index : iGetItemMail;
            Popup_GetItemBox.instance.OpenUI(iIndex, PopupResult_GetItemBox);

            // Passes the new record mark that NetAck_Result set.
            Singleton<AutoRestartManager>.instance.AddGetItemData(GetItem, iGetItemMail, fClearTime, SpNewRecord.cachedGameObject.activeSelf);

            while (bNextProcess == false)
				yield return new WaitForSeconds(0.3f);
		}

		if(FirstClearItem != null || iFirstItemMail > 0)
		{
            bNextProcess = false;

            // A first-clear item uses the plain item popup; otherwise the mail count uses the full
            // popup. Both continue through PopupResult_NextProcess.
            if (FirstClearItem != null)
            {
                AccountInfo.ShowPopup_GetItem(FirstClearItem, PopupResult_NextProcess, eGetItemLoc.Battle, true);
                
            }
            else
            {
                AccountInfo.ShowPopup_GetItem_Full(iFirstItemMail, PopupResult_NextProcess, eGetItemLoc.Battle);
            }
            
            while (bNextProcess == false)
            yield return new WaitForSeconds(0.3f);
		}

		//계정 레벨업에 따른 변화 App Ver 0.0.1, 계정 레벨업 처리.
		if( Popup_AccountLevelUp.bLevelUp == true )
		{
            // The level-up popup is the last one. Everything below waits until it closes.
            bNextProcess = false;
            Popup_AccountLevelUp.instance.OpenWindow(PopupResult_NextProcess);

			while(bNextProcess == false)
				yield return new WaitForSeconds(0.3f);
		}
		
		GuildBuffInfo.cachedGameObject.SetActive(true);

		//Part2. 보유 재화량 갱신
		KeyInfo.cachedGameObject.SetActive(true);
		BtMail.cachedGameObject.SetActive(true);

		//Part3. 연출 파트.
		BottomButtons.SetActive(true);		//PA-494
		LeftGrid.gameObject.SetActive(true);
		LeftGrid.repositionNow = true;

        //클리어하지 못하면 자동지속체크 바로 해제
        if (IsCleared == false)
        {
            // A failed run turns off the auto result check before the check below reads it.
            Singleton<AutoRestartManager>.instance.OffShowResult();
        }

        // 자동 진행 시에는 패배팝업 바로 닫는다. UI_Battle.ReplayProcess()와 구분짓기 위해 별도로 판단하도록 한다.
        if (false == Singleton<AutoRestartManager>.instance.ShowResultPopup())
        {
            // When no result popup is to be shown, either the next stage or the same stage is
            // queued as the follow-up action, depending on IsAutoNext for the mode.
            if (AutoRestartManager.IsAutoNext(SceneController.Mode))
            {
                Singleton<AutoRestartManager>.instance.SetAfterCallDelegete(OnClick_StageNext);
            }
            else
            {
                Singleton<AutoRestartManager>.instance.SetAfterCallDelegete(OnClick_StageRetry);
            }
        }

        
    }

    /// <summary>
    /// Second step of the reward popup chain. bResult is ignored.
    /// </summary>
    void PopupResult_GetItemBox(bool bResult)
    {
        if (GetItem != null)
        {
            AccountInfo.ShowPopup_GetItem(GetItem, PopupResult_NextProcess, eGetItemLoc.Battle, true);
        }
        else if (iGetItemMail > 0)
        {
            AccountInfo.ShowPopup_GetItem_Full(iGetItemMail, PopupResult_NextProcess, eGetItemLoc.Battle);
        }
    }


    void PopupResult_NextProcess(bool bResult)
    {
        bNextProcess = true;
    }

	void TakeProperty(int iGold, int iKey, int iCrystal)
	{
		// Each counter steps up to its final value.
		LbTakeGold.SetFinalValue(iGold, true);
		LbTakeKey.SetFinalValue(iKey, true);
		LbTakeCrystal.SetFinalValue(iCrystal, true);
    }
    #endregion

    #region Event 함수
    public void OnClick_MoveWorld()
	{
		// Returns to the lobby without changing the UI stack.
		GameController.gc.ReturnLobby();
	}

	public void OnClick_MoveTown()
	{
		// Clearing the stack leaves the lobby with nothing queued to reopen.
		MainLobbyController.StackOpenUI.Clear();
		GameController.gc.ReturnLobby();
	}

	public void OnClick_MoveHero()
	{
		MainLobbyController.StackOpenUI.Clear();

		SUIState curUI = new SUIState(eUI.UI_LOBBY);
		MainLobbyController.StackOpenUI.Push(curUI);

		curUI = new SUIState(eUI.UI_HERO);
		MainLobbyController.StackOpenUI.Push(curUI);

		GameController.gc.ReturnLobby();
	}

	//기본 버튼 기능 - 버튼에서는 이 함수를 Call 한다.
	#region Key3개 소모 버튼[난이도 변경]
	public void OnClick_StagePrev()
	{
		// Prev, Retry and Next differ only in the target map and cost mark they store before the
		// shared check and start.
		TryEnterMap = PrevMap;
		TryEnterMap_BuffKey = Buff_StagePrev;
		if (CheckEnterMap() == false) return;

		StartMap(true);
	}

	public void OnClick_StageRetry()
	{
		TryEnterMap = CurResMap;
		TryEnterMap_BuffKey = Buff_StageRetry;
		// On a failed check, Retry also turns off the auto result check.
		if (CheckEnterMap() == false)
		{
			Singleton<AutoRestartManager>.instance.OffShowResult();
			return;
		}

		StartMap(true);
	}

	public void OnClick_StageNext()
	{
		TryEnterMap = NextMap;
		TryEnterMap_BuffKey = Buff_StageNext;
		if (CheckEnterMap() == false) return;

		StartMap(true);
	}

	/// <summary>
	/// Checks, in order, that a target map and cost mark exist, that there are enough keys for the
	/// mark's applied value, then the mode rules. Any failure returns false.
	/// </summary>
	bool CheckEnterMap()
	{
		if (TryEnterMap == null || TryEnterMap_BuffKey == null) return false;

		if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.Key, TryEnterMap_BuffKey.AppliedValue))
			return false;
	
		if (CheckStartMode() == false) { return false; }

		return true;
	}

	/// <summary>
	/// Only personal raids have rules here, so treasure runs always pass. Each failed rule shows a
	/// confirm box with its error message.
	/// </summary>
	bool CheckStartMode()
	{
		//개인 공략
		if (SceneController.Mode == eBattleMode.PERSONALRAID)
		{
			if (Singleton<AccountInfo>.instance.PersonalRaid.IsCanEnter == false)
			{
				Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_PersonalRaid_CanNotTime_enter));
				return false;
			}
			if (Singleton<AccountInfo>.instance.PersonalRaid.IsExistMap(TryEnterMap.Index) == false)
			{
				//- 바꾸려는 맵이 현재 기간에서 개방되는 맵이 아닐경우
				//- NetError_ERROR_PersonalRaid_not_same_boss 
				Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, 
                                                                        NetWork_Base.GetNetErrorMessage( ErrorCode.ERROR_PersonalRaid_not_same_boss ));
				return false;
			}
			if (Singleton<AccountInfo>.instance.PersonalRaid.HasRemainClearCount() == false)
			{
				Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, 
                                                                        NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_PersonalRaid_shortage));
				return false;
			}
		}

		return true;
	}

	void StartMap(bool bResult)
	{
        // Every caller here passes true.
        if (!bResult) return;

		// Map info is set first so that the start packet and CompletedFadeOut both use the target
		// map.
		SceneController.SetMapInfo(TryEnterMap, SceneController.Mode);

		//개인 공략
		if (SceneController.Mode == eBattleMode.PERSONALRAID)
		{
			NetWork_PersonalRaidStart PersonalRaidStart = (NetWork_PersonalRaidStart)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_PERSONALRAID_START, NetBattleStart);
			PersonalRaidStart.Send(SceneController.MapInfo.Index, Singleton<AccountInfo>.instance.PersonalRaid.iBossIndex);
		}
		//보물 던전
		else if (SceneController.Mode == eBattleMode.TREASURE)
		{
			NetWork_TreasureDungeonStart TreasureStart = (NetWork_TreasureDungeonStart)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_TREASUREDUNGEON_START, NetBattleStart);
			TreasureStart.Send(SceneController.MapInfo.Index);
		}
	}

	void NetBattleStart(ErrorCode Code)
	{
        // Automatic popup closing is turned off whatever the reply.
        Singleton<AutoRestartManager>.instance.AutoClosePopupOnOff(false);

		if (Code == ErrorCode.SUCCESS)
		{
			Singleton<MusicManager>.instance.StopAllMusic();
			ScreenChanger.GetScreenChanger().FadeOut(0.3f, CompletedFadeOut);

            // The restart count grows only on success. A failure turns off the auto result check.
            Singleton<AutoRestartManager>.instance.AddRestartCount();
        }
		else
        {
            Singleton<AutoRestartManager>.instance.OffShowResult();
        }
	}

	void CompletedFadeOut()
	{
		Game.CleanBattlePool();

		LoadingController.SetLoadSceneInfo(SceneController.MapInfo);
		SceneManager.LoadScene(LoadingController.LoadingScene);
	}
	#endregion
	#endregion


    #region Unity 함수
    void Update()
	{
		// Refreshes the key display every frame while the window is active.
		KeyInfo.UpdateGoodsValue();
    }
    public void OnClickMail()
    {
        Popup_MailBox.instance.OpenMailBox();
    }
    #endregion
}
