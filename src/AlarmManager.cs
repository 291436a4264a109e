/*
 * Keeps one scene-persistent component that schedules and cancels Android local push notifications
 * through the Unity player activity, and that can also quit the game after a delay or after idle
 * time. When the app pauses or the component is destroyed, RegisterAlarm schedules notifications
 * for keys, battle stones, arena cooldowns and research, each gated by a config flag. On Start or
 * resume, UnRegisterAlarm cancels those same alarm IDs. The bRegisterAlarm flag stops a second
 * pause from scheduling again until a resume clears it. Update handles the delayed and idle exits,
 * and a coroutine builds the asmCheck hash from the loaded assemblies.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;

public class AlarmManager : MonoBehaviour {
	
	/// <summary>
	/// Backing field for the instance getter, which fills it on first use.
	/// </summary>
	private static AlarmManager Instance;
	/// <summary>
	/// On first access this creates a new GameObject that survives scene loads and adds the
	/// component to it, so callers never need one placed in a scene.
	/// </summary>
	public static AlarmManager instance{
		get{
			if(Instance == null)
			{
				GameObject obj = new GameObject("AlarmManager");
				DontDestroyOnLoad(obj);
				Instance = obj.AddComponent<AlarmManager>();
			}
			
			return Instance;
		}
	}
	/// <summary>
	/// Set only after RegisterAlarm passes every check; cleared by UnRegisterAlarm.
	/// </summary>
	public bool bRegisterAlarm = false;
	public bool bDelayGameExit = false;
	/// <summary>
	/// Seconds added to every delay given to SendLocalPushAlarm.
	/// </summary>
	private readonly int iOverSecond  = 30;
	private readonly float fDelayGameExitTime = 20f;
	/// <summary>
	/// Value of realtimeSinceStartup when DelayGameExit was called; stays -1 until then.
	/// </summary>
	private float fStartGameExitTime = -1;
	/// <summary>
	/// Last moment that user activity, a level load or a battle end reset the idle timer used by
	/// Update.
	/// </summary>
	private DateTime dtCheckStartTime = DateTime.Now;

	void Start () {
		// Cancels any alarms still scheduled from an earlier run.
		UnRegisterAlarm();
	}

	public void WakeUp(){
	}

	void OnApplicationPause(bool bPause)
	{
		// Alarms are scheduled on pause and cancelled on resume, so notifications only fire while
		// the app is in the background.
		if(bPause == true)
		{
			RegisterAlarm();
			Vungle.onPause();
		}
		else
		{
			UnRegisterAlarm();
			Vungle.onResume();
		}
	}

	void OnDestroy()
	{
		// Also schedules on destroy so that the alarms outlive this component.
		RegisterAlarm();
	}

	public void RegisterBigBossAlarm()
	{
		if(AccountInfo.IsValidate == false) return;
		if(AccountInfo.IsInstantiate() == false) return;

		// Uses alarm ID 19 with a delay of 0, so after padding it fires about 30 seconds later.
		SendLocalPushAlarm(19, Localization.Get(LocKeys.Game_Name), Localization.Get(LocKeys.PushMsg_FoundBigBoss), 0);
	}

	public void UnRegisterBigBossAlarm()
	{
		CancelLocalPushAlarm(19);
	}

	/// <summary>
	/// Config flags are checked one by one. The registered flag is set only after the account
	/// checks pass, so a failed check leaves it false and the next pause tries again.
	/// </summary>
	void RegisterAlarm()
	{
		if(bRegisterAlarm) return;
		if(AccountInfo.IsValidate == false) return;
		if(AccountInfo.IsInstantiate() == false) return;

		if(ConfigManager.instance.GetWantedBool(ConfigType.CT_Push_Key))
			SetMaxKey();

		if(ConfigManager.instance.GetWantedBool(ConfigType.CT_Push_BattleStones))
			SetMaxBattleStone();

		if(ConfigManager.instance.GetWantedBool(ConfigType.CT_Push_Trainer))
			SetArenaInstructor();

		if(ConfigManager.instance.GetWantedBool(ConfigType.CT_Push_Research))
			SetCompleteResearch();

		bRegisterAlarm = true;
	}

	/// <summary>
	/// Cancels IDs 8, 9, 10 and 17, the ones used by the Set methods below. The big boss ID 19 is
	/// left alone.
	/// </summary>
	void UnRegisterAlarm() {
		CancelLocalPushAlarm(8);				//열쇠(ScanSlot) 
		CancelLocalPushAlarm(9);		//전투석
		CancelLocalPushAlarm(10);		//관장
		CancelLocalPushAlarm(17);
		bRegisterAlarm = false;
	}

	/// <summary>
	/// time is a delay in seconds. It is padded and then passed as a string to the activity's Java
	/// method. Any exception from the Java bridge is swallowed, so a failure is silent.
	/// </summary>
	public void SendLocalPushAlarm(int alarmID, string title, string message, int time) {
		time += iOverSecond;
		try
		{
			AndroidJavaClass unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		    if (unityActivity == null) 
				return;
				
			AndroidJavaObject current_activity = unityActivity.GetStatic<AndroidJavaObject>("currentActivity");
			current_activity.Call("SendLocalPushAlarm",alarmID, title, message, time.ToString());
		}
		catch(Exception)
		{
		}
	}

	/// <summary>
	/// Calls the activity method by the name written here. As in the send path, any exception is
	/// swallowed.
	/// </summary>
	public void CancelLocalPushAlarm(int alarmID) {
		try
		{
			AndroidJavaClass unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject current_activity = unityActivity.GetStatic<AndroidJavaObject>("currentActivity");
			current_activity.Call("CancleLocalPushAlarm",alarmID);
		}
		catch(Exception)
		{
		}
	}

	void SetCompleteResearch()
	{
		// Schedules only when research ends between now and two days from now. For example, an end
		// three hours away gives 10800 seconds, plus 30 of padding.
		if(AccountInfo.instance.dtSoonEndResearchTime < AccountInfo.ServerTime)
			return;
		// 2일 까지만
		if(AccountInfo.instance.dtSoonEndResearchTime > AccountInfo.ServerTime.AddDays(2d))
			return;

		TimeSpan ts = AccountInfo.instance.dtSoonEndResearchTime.Subtract(AccountInfo.ServerTime);
		SendLocalPushAlarm(17, Localization.Get(LocKeys.Game_Name), Localization.Get(LocKeys.PushMsg_Research), (int)ts.TotalSeconds);
	}

	void SetMaxKey()
	{
		if(AccountInfo.instance.account.GameKey >= AccountInfo.instance.account.GameKeyMax)
			return;
		
		// Example: a max of 5 keys with 2 held gives 3 needed. A KeyChargeTime of 10 and a buff
		// value of -60 give 600 - 60 = 540 seconds per key, so the delay is 1620.
		int iNeedKeyCount = AccountInfo.instance.account.GameKeyMax - AccountInfo.instance.account.GameKey;
		int iCoolTimeMin = AccountInfo.instance.KeyChargeTime * 60 + (int)AccountInfo.instance.AccountEnchant.GetValue(ResGlobalBuff.eClass.Keycool_Down);

		SendLocalPushAlarm(8, Localization.Get(LocKeys.Game_Name), Localization.Get(LocKeys.PushMsg_Key), iNeedKeyCount * iCoolTimeMin);
	}

	void SetMaxBattleStone()
	{
		if(AccountInfo.instance.account.BattleStone >= AccountInfo.instance.account.BattleStoneMax)
			return;
		
		// Example: a max of 10 with 7 held and a charge time of 5 gives 3 × 300 = 900 seconds.
		int iNeedBattleStone = AccountInfo.instance.account.BattleStoneMax - AccountInfo.instance.account.BattleStone;
		int iCoolTime = AccountInfo.instance.BattleStoneChargeTime * 60;

		SendLocalPushAlarm(9, Localization.Get(LocKeys.Game_Name), Localization.Get(LocKeys.PushMsg_BattleStone), iNeedBattleStone * iCoolTime);
	}

	void SetArenaInstructor()
	{
		if(AccountInfo.instance.Arena.DicBattleCoolTime.Count <= 0) return;

		// DateTime.MaxValue acts as the "none found" marker. Only cooldowns still in the future
		// can replace it, and the earliest one wins.
		DateTime EarlyTime = DateTime.MaxValue;
		foreach(KeyValuePair<int, DateTime> pair in AccountInfo.instance.Arena.DicBattleCoolTime)
		{
			DateTime dt = pair.Value;
			if(dt <= AccountInfo.ServerTime) continue;
			if(dt >= EarlyTime) continue;

			EarlyTime = dt;
		}

		if(EarlyTime == DateTime.MaxValue)
			return;

		TimeSpan time = EarlyTime.Subtract(AccountInfo.ServerTime);
		SendLocalPushAlarm(10, Localization.Get(LocKeys.Game_Name), Localization.Get(LocKeys.PushMsg_Trainer), (int)time.TotalSeconds);
	}
	#region	Crack

	public void DelayGameExit()
	{
		// Starts a 20-second countdown that Update checks before anything else.
		fStartGameExitTime = Time.realtimeSinceStartup;
		bDelayGameExit = true;
	}
	private StringBuilder sb = new StringBuilder();
	private StringBuilder text = new StringBuilder();
	private string AsmCheck = string.Empty;
	public string asmCheck{
		get{
			return AsmCheck;
		}
	}
	/// <summary>
	/// One MD5 instance is reused for every assembly hashed in CoCheck.
	/// </summary>
	System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
	private DateTime dtASMCheckStartTime = DateTime.Now;
	/// <summary>
	/// For each loaded assembly, appends its module version id to the combined text. Unless the
	/// module matches the expected one, it downloads the assembly's bytes via WWW and appends their
	/// MD5 as well. The combined text is then SHA1-hashed into AsmCheck. Each download yields, so
	/// the check spans several frames.
	/// </summary>
	IEnumerator CoCheck()
	{
		AsmCheck = string.Empty;
		System.Reflection.Assembly[] arr = AppDomain.CurrentDomain.GetAssemblies();
		string url = string.Empty;
		string[] jarstrs = VersionChecker.instance.replaceStrings;
		sb.Length = 0;
		text.Length = 0;
		bool bMyClassCheck = false;
		for(int i = 0; i < arr.Length; i++)
		{
			sb.Length = 0;
			System.Reflection.Module module = arr[i].ManifestModule;
			sb.Append(module.ModuleVersionId.ToString());
			// A module whose version id equals CalculateGameManager.lastest, and whose code base
			// and scope name match entries of replaceStrings, contributes only its id and is not
			// downloaded.
			if(module.ModuleVersionId == CalculateGameManager.lastest &&
				arr[i].CodeBase.StartsWith(jarstrs[3]) &&
				string.Equals(module.ScopeName, jarstrs[4]))
			{
				text.Append(sb.ToString());
				continue;
			}
			if(arr[i].CodeBase.Contains(jarstrs[1]))
			{
				url = Utility.Game.AppendString(jarstrs[0], arr[i].CodeBase);
				url = url.Replace(jarstrs[1], jarstrs[2]);
			}
			WWW www = new WWW(url);
			yield return www;

			byte[] hash = md5.ComputeHash(www.bytes);
			www.Dispose();
			
			// The "x2" format writes two lowercase hex digits per byte, so a 16-byte MD5 becomes
			// 32 characters.
			for (int j = 0; j < hash.Length; j++)
			{
				sb.Append(hash[j].ToString("x2"));
			}
			text.Append(sb.ToString());
		}
		AsmCheck = Utility.Game.GetSHA1(text.ToString());
		VersionChecker.instance.PrintLog("fff : " + AsmCheck);
		bChecking = false;
		
		yield return null;
	}
	bool bChecking = false;
	public void CheckStart()
	{
		// While a check runs, later calls are ignored, so only one CoCheck is active at a time.
		if(bChecking)
		{
			return;
		}

		bChecking = true;
		StartCoroutine(CoCheck());
	}

	#endregion

	#region SleepMode

	/// <summary>
	/// Index of the most recently loaded level; idle auto-quit never applies at level 0.
	/// </summary>
	int LoadedLevel = 0;
	bool bBattle = false;
	void Update()
	{
		// The delayed exit takes priority and skips the idle check entirely.
		if(bDelayGameExit)
		{
			if(fStartGameExitTime + fDelayGameExitTime < Time.realtimeSinceStartup)
			{
				Utility.Game.GameExit();
			}
			return;
		}

		// With auto-quit on and off level 0, any touch resets the timer. With no touch and no
		// battle, the game exits once more than 30 minutes have passed. In every other case the
		// timer is kept at now, so enabling auto-quit later starts a fresh 30 minutes.
		if(ConfigManager.instance.GetWantedBool(ConfigType.CT_AutoQuit)
			&& LoadedLevel != 0)
		{
			if(Input.touchCount > 0)
			{
				dtCheckStartTime = DateTime.Now;
			}
			else if(bBattle == false
				&& (DateTime.Now - dtCheckStartTime).TotalMinutes > 30)

			{
				Utility.Game.GameExit();
			}
		}
		else
		{
			dtCheckStartTime = DateTime.Now;
		}
	}

	void OnLevelWasLoaded(int level)
	{
		dtCheckStartTime = DateTime.Now;
		LoadedLevel = level;
	}

	public void BattleStart()
	{
		bBattle = true;
	}

	/// <summary>
	/// Restarts the idle timer from the end of the battle. It vibrates only when the config flag is
	/// on and auto-restart is not running.
	/// </summary>
	public void BattleEnd()
	{
		dtCheckStartTime = DateTime.Now;
		bBattle = false;

		if (ConfigManager.instance.GetWantedBool (ConfigType.CT_VibrationAfterBattle)) {
			if(AutoRestartManager.instance.IsAutoOn())
				return;
			Handheld.Vibrate ();
		}
	}
	#endregion
}
