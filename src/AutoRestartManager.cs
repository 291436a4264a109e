/*
 * A scene-persistent singleton that holds the player's auto-repeat switches, the repeat count and
 * the accumulated results of automatic repeated battles. In Awake, four switches are loaded from
 * PlayerPrefs, keyed by the AutoRestart prefix plus the enum name; they are written back on
 * destroy. Each battle mode maps to one switch: story-like modes share StoryMode, and arena picks
 * Instructor or Friendly by enemy party. AutoOnOff turns repeating on or off. Results are recorded
 * only while a run is active. ShowResultPopup asks CheckFinishResult whether the run ends, and if
 * so shows the summary and resets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//---------------------------------------
public class AutoRestartManager : Singleton<AutoRestartManager>
{
	#region  Variable

	/// <summary>
	/// Pairs a PlayerPrefs key with its saved on/off value.
	/// </summary>
	public class SAutoRestartInfo
	{
		public string Key;
		public bool AutoRestart;

		public SAutoRestartInfo(string keys, bool isAuto)
		{
			Key = keys;
			AutoRestart = isAuto;
		}
	}

	// 설정 key
	public enum eAutoContents
	{
		StoryMode,
		Treasure,
		Instructor,
		Friendly,
		/// <summary>
		/// MAX is the count; the list is indexed by these enum values.
		/// </summary>
		MAX
	}
	/// <summary>
	/// Repeat cap applied to continuous modes.
	/// </summary>
	public static int iMaxRestartCount = 10;
	/// <summary>
	/// 0 means no run is active; turning auto on raises it to at least 1.
	/// </summary>
	public int iNowRestartCount = 0;
	private List<SAutoRestartInfo> ListAutoRestartInfo = new List<SAutoRestartInfo>();
	/// <summary>
	/// When true, IsAutoOn reports false whatever the saved switches say.
	/// </summary>
	public bool bForceStop = false;
	IEnumerator CorAfterCallDele = null;
	EmptyDelegate AfterCallDele = null;

	AutoBattleResultData ResultData = null;
	//-------------------------------------------

	#endregion


	#region    ManagerBase
	//-------------------------------------------
	public override void Init()
	{
		base.Init();
		DontDestroyOnLoad(gameObject);
	}
	/// <summary>
	/// Forces the delete.
	/// </summary>
	public static void ForceDelete()
	{
		if (s_Instance != null)
		{
			// DestroyImmediate runs OnDestroy, which saves the switches.
			DestroyImmediate(s_Instance.gameObject);
			s_Instance = null;
		}
	}
	//-------------------------------------------
	protected override void Awake()
	{
		base.Awake();
		SetListData();

	}
	//-------------------------------------------
	private void SetListData()
	{
		ListAutoRestartInfo.Clear();
		for (int i = 0; i < (int)eAutoContents.MAX; ++i)
		{
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append(Utility.PrefKeys.AutoRestart);
			Utility.Game.sharedSB.Append('_');
			Utility.Game.sharedSB.Append(((eAutoContents)i).ToString());

			// A missing key reads as off; a stored value above 0 reads as on.
			bool bAuto = PlayerPrefs.HasKey(Utility.Game.sharedSB.ToString()) ? PlayerPrefs.GetInt(Utility.Game.sharedSB.ToString()) > 0 : false;
			SAutoRestartInfo Info = new SAutoRestartInfo(Utility.Game.sharedSB.ToString(), bAuto);

			ListAutoRestartInfo.Add(Info);
		}
		Utility.Game.sharedSB.Length = 0;
	}
	//-------------------------------------------
	private void SaveRestartInfo()
	{
		for (int i = 0; i < (int)eAutoContents.MAX; ++i)
		{
			// Writes all four switches as 1 or 0 under their keys.
			PlayerPrefs.SetInt(ListAutoRestartInfo[i].Key, ListAutoRestartInfo[i].AutoRestart ? 1 : 0);
		}
		ListAutoRestartInfo.Clear();
	}
	//-------------------------------------------
	protected override void OnDestroy()
	{
		SaveRestartInfo();
	}

	//-------------------------------------------
	private bool GetAutoStatus(eBattleMode Mode)
	{
		switch (Mode)
		{
			case eBattleMode.STORY:
			case eBattleMode.STAR_AWAKEN_DUNGEON:
			case eBattleMode.STAR_HERO_DUNGEON:
			case eBattleMode.BIGBOSS:
			case eBattleMode.PERSONALRAID:
			case eBattleMode.EVENTMAP:
				return ListAutoRestartInfo[(int)eAutoContents.StoryMode].AutoRestart;

			case eBattleMode.TREASURE:
				GameController_Treasure GC_Treasure = GameController.gc as GameController_Treasure;
				// Hell mode treasure runs never repeat automatically.
				if (GC_Treasure != null && GC_Treasure.bIsHellMode)
				{
					return false;
				}
				return ListAutoRestartInfo[(int)eAutoContents.Treasure].AutoRestart;

			case eBattleMode.ARENA:
				switch (AccountInfo.instance.EnemyParty.ePartyKind)
				{
					case EnemyPartyInfo.eEnemyParty.ArenaInstructor:
						return ListAutoRestartInfo[(int)eAutoContents.Instructor].AutoRestart;
					case EnemyPartyInfo.eEnemyParty.ArenaFriendly:
						return ListAutoRestartInfo[(int)eAutoContents.Friendly].AutoRestart;
				}
				break;
		}

		return false;
	}
	private void SetAutoStatus(eBattleMode Mode, bool value)
	{
		// Ignores modes that are neither continuous (story-like and arena friendly) nor auto-next
		// (unlocked treasure and arena instructor).
		if (IsCanBattleMode(Mode) == false && IsAutoNext(Mode) == false)
		{
			return;
		}

		switch (Mode)
		{
			case eBattleMode.STORY:
			case eBattleMode.STAR_AWAKEN_DUNGEON:
			case eBattleMode.STAR_HERO_DUNGEON:
			case eBattleMode.BIGBOSS:
			case eBattleMode.PERSONALRAID:
			case eBattleMode.EVENTMAP:
				ListAutoRestartInfo[(int)eAutoContents.StoryMode].AutoRestart = value;
				break;

			case eBattleMode.TREASURE:
				ListAutoRestartInfo[(int)eAutoContents.Treasure].AutoRestart = value;
				break;

			case eBattleMode.ARENA:
				switch (AccountInfo.instance.EnemyParty.ePartyKind)
				{
					case EnemyPartyInfo.eEnemyParty.ArenaInstructor:
						ListAutoRestartInfo[(int)eAutoContents.Instructor].AutoRestart = value;
						break;
					case EnemyPartyInfo.eEnemyParty.ArenaFriendly:
						ListAutoRestartInfo[(int)eAutoContents.Friendly].AutoRestart = value;
						break;
				}
				break;
		}
	}

	public static bool IsCanBattleMode_Arena(EnemyPartyInfo.eEnemyParty partyType)
	{
		switch (partyType)
		{
			case EnemyPartyInfo.eEnemyParty.ArenaInstructor:
			case EnemyPartyInfo.eEnemyParty.ArenaFriendly:
				return true;

			default:
				return false;
		}
	}
	public static bool IsCanBattleMode(eBattleMode eMode)
	{
		switch (eMode)
		{
			case eBattleMode.STORY:
			case eBattleMode.STAR_AWAKEN_DUNGEON:
			case eBattleMode.STAR_HERO_DUNGEON:
			case eBattleMode.BIGBOSS:
			case eBattleMode.PERSONALRAID:
			case eBattleMode.EVENTMAP:
				return true;

			case eBattleMode.ARENA:
				if (AccountInfo.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaFriendly)
				{
					return true;
				}
				return false;

			default:
				return false;
		}
	}
	public static bool IsAutoNext(eBattleMode eMode)
	{
		switch (eMode)
		{
			case eBattleMode.TREASURE:
				// Treasure counts as auto-next only while the treasure map auto-move content is
				// unlocked.
				if (ResourceManager.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.TREASUREMAP_AUTOMOVE) == false)
				{
					return true;
				}
				return false;

			case eBattleMode.ARENA:
				if (AccountInfo.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaInstructor)
				{
					return true;
				}
				return false;

			default:
				return false;
		}
	}
	//-------------------------------------------
	public void AutoOnOff(bool bOn, bool bReset = false, bool bForceOnOff = false)
	{
		// A forced call sets bForceStop and leaves the saved switch unchanged, so the player's
		// preference survives. Otherwise bOn is stored for the current mode. Turning on starts the
		// count at 1 and creates result data; turning off stops coroutines and releases the input
		// block, and bReset also clears the count and data.
		if (bForceOnOff)
			bForceStop = true;
		else
			SetAutoStatus(SceneController.Mode, (bOn == true));

		if (bOn)
		{
			iNowRestartCount = iNowRestartCount == 0 ? 1 : iNowRestartCount;
			if (ResultData == null)
			{
				ResultData = new AutoBattleResultData();
			}
		}
		else
		{
			StopAllCoroutines();
			ReleaseAfterCallBlock();

			if (bReset)
			{
				iNowRestartCount = 0;
				ResultData = null;
			}
		}
	}
	//-------------------------------------------
	public bool IsAutoOn()
	{
		if (bForceStop)
			return false;

		return GetAutoStatus(SceneController.Mode);
	}
	//-------------------------------------------
	public void AddRestartCount()
	{
		// Counts only while auto is on.
		if (IsAutoOn() == false) return;
		iNowRestartCount++;
	}
	//-------------------------------------------
	public void AutoClosePopupOnOff(bool bOn)
	{
		StopAllCoroutines();
		ReleaseAfterCallBlock();
		if (IsAutoOn() == false) return;

		if (bOn)
		{
			StartCoroutine(CorClosePopupFunc());
		}
	}
	//-------------------------------------------
	IEnumerator CorClosePopupFunc()
	{
		// Every 2 seconds it presses back on the last prefab UI, unless buttons are disabled, the
		// indicator is playing or a tutorial runs. It loops until the coroutines are stopped.
		while (true)
		{
			yield return new WaitForSeconds(2f);

			if (UIButton.DisableAll || WaitingIndicator.PlayIndicator || TutorialManager.isTutorial)
				continue;

			Singleton_PrefabUI_Count.PressBackKeyLastPrefabUI();
		}
	}
	//-------------------------------------------
	public void SetAfterCallDelegete(EmptyDelegate CallDele = null, float fSecond = 2.0f)
	{
		if (IsAutoOn() == false) return;

		// Any pending callback is stopped and its block released first, so at most one callback
		// waits at a time.
		if (CorAfterCallDele != null)
		{
			StopCoroutine(CorAfterCallDele);
			ReleaseAfterCallBlock();
		}

		AfterCallDele = CallDele;

		if (AfterCallDele == null)
			return;

		StartCoroutine(CorAfterCallDele = CorAfterCallDeleFunc(fSecond));
	}
	//-------------------------------------------
	IEnumerator CorAfterCallDeleFunc(float fSecond)
	{
		// Blocks input while waiting. The handle is cleared before the callback runs, so the
		// callback can schedule another one.
		Singleton_AssetUI<WaitingIndicator>.instance.ForceBlock();
		yield return new WaitForSeconds(fSecond);
		Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();
		CorAfterCallDele = null;

		AfterCallDele();
	}
	//-------------------------------------------
	private void ReleaseAfterCallBlock()
	{
		// Releases only when a wait was pending, so each ForceBlock has exactly one ForceRelease.
		if (CorAfterCallDele != null)
		{
			CorAfterCallDele = null;
			Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();
		}
	}
	//-------------------------------------------
	public void OffShowResult()
	{
		// Reads the state first, because the forced stop below makes IsAutoOn return false.
		bool bAuto = IsAutoOn();
		AutoOnOff(false, false, true);
		ShowResultPopup();

		if (bAuto && ConfigManager.instance.GetWantedBool(ConfigType.CT_VibrationAfterBattle))
		{
			Handheld.Vibrate();
		}
	}
	//-------------------------------------------
	private bool CheckFinishResult()
	{
		// Returns true when the run should end. With auto off, continuous modes end only after two
		// or more battles, and all other modes end at once. With auto on, continuous modes end at
		// the cap, personal raid ends when no clears remain, and any hero newly reaching max level
		// ends the run.
		if (IsAutoOn() == false)
		{
			if (IsCanBattleMode(SceneController.Mode) == true)
				return iNowRestartCount >= 2 ? true : false;

			return true;
		}

		if (IsCanBattleMode(SceneController.Mode) == true)
		{
			if (iNowRestartCount >= iMaxRestartCount)
				return true;
		}

		// 자동수행으로 반복진행하는 던던은 던전 입장권을 한번에 소모하기 때문에
		// 트레져맵, 아레나와는 조건이 다르다.
		// 반복진행할 던전 입장권 개수를 못채우면 자동진행을 종료한다.
		if (SceneController.Mode == eBattleMode.PERSONALRAID && !AccountInfo.instance.PersonalRaid.HasRemainClearCount())
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty,
								NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_PersonalRaid_shortage)
								, null, null, false);
			return true;
		}

		if (ResultData.DicBeforeHeroInfo != null)
		{
			// 유닛 레벨업으로 인한 자동진행 중단
			foreach (KeyValuePair<long, BattleGainInfo.HeroInfoBackup> pair in ResultData.DicBeforeHeroInfo)
			{
				long uid = pair.Key;

				if (AccountInfo.instance.Heroes.ContainsKey(uid) == false)
					continue;

				HeroInfo hero = AccountInfo.instance.Heroes[uid];
				int iPreLevel = pair.Value.iLevel;
				int iNewLevel = hero.level;
				// grade is 1-based. Example: with a max level of 30, a hero that was level 29 and
				// is now 30 stops the run.
				int iMaxLevel = Utility.Game.HeroMaxLevel[hero.grade - 1];
				if (iPreLevel < iMaxLevel && iNewLevel >= iMaxLevel)
				{
					Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty,
						Localization.Get(LocKeys.AutoRestartStop_MaxLevel) //"레벨업으로 반복전투가 종료되었습니다."
						, null, null, false);
					return true;
				}
			}
		}

		return false;
	}

	//-------------------------------------------
	public bool ShowResultPopup()
	{
		if (ResultData == null)
			return false;

		if (CheckFinishResult() == false)
		{
			// When the run goes on but auto is already off, the data is reset quietly with no
			// popup.
			if (IsAutoOn() == false)
			{
				AutoOnOff(false, true, true);
			}
			return false;
		}

		// The popup type is chosen in this order: personal raid, arena party, auto-next mode, then
		// continuous.
		if (SceneController.Mode == eBattleMode.PERSONALRAID)
		{
			Popup_AutoBattleResult.instance.OpenResult_PersonalRaid(Popup_AutoBattleResult.eType.ContinuousBattleResult, iNowRestartCount, ResultData);
		}
		else if (IsCanBattleMode_Arena(AccountInfo.instance.EnemyParty.ePartyKind))
		{
			Popup_AutoBattleResult.instance.OpenResult(Popup_AutoBattleResult.eType.AutoNextBattleResult_Arena, iNowRestartCount, ResultData);
		}
		else if (IsAutoNext(SceneController.Mode))
		{
			Popup_AutoBattleResult.instance.OpenResult(Popup_AutoBattleResult.eType.AutoNextBattleResult, iNowRestartCount, ResultData);
		}
		else
		{
			Popup_AutoBattleResult.instance.OpenResult(Popup_AutoBattleResult.eType.ContinuousBattleResult, iNowRestartCount, ResultData);
		}

		// 화면에 보여주기 전에 직접 꺼버린다. (자동수행 비활성화)
		// 취소버튼을 누른것 처럼 모두 리셋시킨다.
		if (IsAutoOn() && ConfigManager.instance.GetWantedBool(ConfigType.CT_VibrationAfterBattle))
		{
			Handheld.Vibrate();
		}
		// Forced off with reset after the popup, just as if the player had cancelled.
		AutoOnOff(false, true, true);
		return true;
	}
	//-------------------------------------------
	private bool NeedRecordData()
	{
		// 처음 전투는 무시
		if (iNowRestartCount == 0)
			return false;

		if (ResultData == null)
			return false;

		return true;
	}
	//-------------------------------------------
	public void AddGetItemData(ItemInfo GetItem, int iGetItemMail, float fTime = 0.0f, bool bNew = false)
	{
		if (NeedRecordData() == false)
			return;

		ResultData.AddGetItemData(GetItem, iGetItemMail, fTime, bNew);
	}
	//-------------------------------------------
	public void SetBeforeHeroData(Dictionary<long, BattleGainInfo.HeroInfoBackup> DicPreHero)
	{
		if (NeedRecordData() == false)
			return;

		ResultData.SetBeforeHeroData(DicPreHero);
	}
	//-------------------------------------------
	public void AddGoodsData(int InGold, int InKey, int InCrystal, int InTrophy = 0, int InWinnersPoint = 0)
	{
		if (NeedRecordData() == false)
			return;

		ResultData.AddGoodsData(InGold, InKey, InCrystal, InTrophy, InWinnersPoint);
	}
	//-------------------------------------------
	public void SetBigBoss()
	{
		if (NeedRecordData() == false)
			return;
		ResultData.SetBigBoss();
	}
	//-------------------------------------------
	public void SetPersonalRaid()
	{
		if (NeedRecordData() == false)
		{
			return;
		}
		ResultData.SetPersonalRaid();
	}
	//-------------------------------------------
	#endregion
}
