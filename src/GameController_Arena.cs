/*
 * Runs an arena battle. InitBattleUI loads the arena screen and SetupEnemies spawns the enemy
 * party on team 1's spawn points. BattleReady plays the versus intro, readies the AI, resets the
 * timer and enters BattleBegin. From then on Update counts the timer down and CheckAliveUnits
 * turns deaths or the timeout into the result. BattleEnd waits briefly for the AI to stop, and
 * Exit tallies kills for the result window. The UI calls go through virtual hooks so a subclass
 * can swap the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Arena: the party against another player's party (EnemyParty) in one area, within a time limit;
/// the side that still stands when the other falls wins, and running out of time loses. The
/// versus intro (UIArenaVS) opens the battle.
/// </summary>
public class GameController_Arena : GameController
{
	/// <summary>
	/// Three minutes, in seconds.
	/// </summary>
	public const float ArenaBattleTime = 180f;

	[HideInInspector]
	public List<Unit> EnemyHeros = new List<Unit>();
	[HideInInspector]
	public float fReaminBattleTime = ArenaBattleTime;

	UIBattleMain_Arena BattleUI_Arena;

	public override bool isCheck { get { return true; } }

	protected override void InitBattleUI()
	{
		GameObject root = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIArena, typeof(UIBattleMain_Arena).Name)) as GameObject;
		BattleUI_Arena = root.GetComponent<UIBattleMain_Arena>();
		BattleUI_Arena.Init();
	}

	/// <summary>
	/// A subclass that loads a different screen never sets BattleUI_Arena, so every screen call
	/// must go through these hooks.
	/// </summary>
	protected virtual void OpenBattleUI() { BattleUI_Arena.OpenUI(); }
	protected virtual void ClearBattleUI() { BattleUI_Arena.ClearBattleUI(); }
	protected virtual void OpenResultWindow(int iMultiKill, int iTotalKill, bool bVictory, int iDiedCount, long[] heroSeqs)
	{
		BattleUI_Arena.OpenResultWindow(iMultiKill, iTotalKill, bVictory, iDiedCount, heroSeqs);
	}

	protected override void SetupFriends() { }

	protected override void SetupEnemies()
	{
		EnemyPartyInfo enemy = Singleton<AccountInfo>.instance.EnemyParty;
		// A null HeroSeq spawns no enemies. Skipped slots still advance i, so each hero keeps the
		// spawn point of its own slot.
		for (int i = 0; enemy.HeroSeq != null && i < enemy.HeroSeq.Length; ++i)
		{
			HeroInfo info;
			SpawnPoint sp = FindPlayerStartPoint(1, i);
			if (enemy.HeroSeq[i] <= 0 || sp == null || !enemy.Heroes.TryGetValue(enemy.HeroSeq[i], out info)) continue;
			GameObject unitObject = Instantiate(UnitPrefab) as GameObject;
			unitObject.name = string.Format(EnemyNameFormat, 0, i);
			Unit ut = unitObject.AddComponent<Unit>();
			SpawnDataNonEncrypt data = new SpawnDataNonEncrypt();
			data.SpawnPointIndex = sp.Index;
			data.AreaIndex = sp.AreaIndex;
			ut.Create(this, info, 1, data);
			// Enemies start at half mana, e.g. a maximum of 1000 gives 500.
			ut.SetMana(ut.GetMaxMana() * 0.5f);
			AddUnit(ut);
			EnemyHeros.Add(ut);
			ut.Spawn(true);
		}
	}

	protected override IEnumerator BattleReady()
	{
		OpenBattleUI();
		cameraMover.enableDrag = true;
		// ShowVersus returns 0 when a leader or model is missing, so the wait is then 0.2 seconds.
		yield return new WaitForSeconds(Mathf.Max(0.2f, ShowVersus()));
		ChangeStateAIControllers(AIController.State.Ready, -1, false);
		// Reset just before BattleBegin so the countdown always starts full.
		fReaminBattleTime = ArenaBattleTime;
		battleState = BattleState.BattleBegin;
	}

	/// <summary>The versus intro: both leaders' models side by side with the two names; returns its length in seconds.</summary>
	float ShowVersus()
	{
		// Picks the leader by uid and falls back to the first unit. With no units it is null and
		// the intro is skipped.
		Unit mine = MyUnit.Find(u => u.heroInfo.uid == Singleton<AccountInfo>.instance.PartyManager.party.GetLeaderHeroUID()) ?? (MyUnit.Count > 0 ? MyUnit[0] : null);
		Unit enemy = EnemyHeros.Find(u => u.heroInfo.uid == Singleton<AccountInfo>.instance.EnemyParty.lLeaderHeroSeq) ?? (EnemyHeros.Count > 0 ? EnemyHeros[0] : null);
		if (mine == null || enemy == null || mine.model == null || enemy.model == null) return 0f;
		UIArenaVS.instance.SetLeftModel(mine.model);
		UIArenaVS.instance.SetRightModel(enemy.model);
		return UIArenaVS.instance.Show();
	}

	protected override AreaClearType CheckAliveUnits()
	{
		// Loss is checked before win, so if both sides fall in the same check, or time runs out as
		// the last enemy dies, the result is Fail.
		if (GetAliveMyUnitNum() == 0 || fReaminBattleTime <= 0f) return AreaClearType.Fail;
		if (GetAliveEnemyNum() == 0) return AreaClearType.Clear;
		return AreaClearType.None;
	}

	protected override IEnumerator BattleEnd()
	{
		ClearBattleUI();
		float fTime = Time.realtimeSinceStartup;
		// Asks again every 0.5 seconds and gives up after more than 3 real seconds, so the exit is
		// reached even if a controller never reports Wait.
		while (!CheckStateAIControllers(AIController.State.Wait, false))
		{
			if (Time.realtimeSinceStartup - fTime > 3f) break;
			ChangeStateAIControllers(AIController.State.Wait, -1, false);
			yield return new WaitForSeconds(0.5f);
		}
		battleState = BattleState.BattleExit;
	}

	public override void Exit()
	{
		Singleton<MusicManager>.instance.StopAllMusic(1.0f);
		int iMultiKill = 0, iTotalKill = 0, iDiedCount = 0;
		// iMultiKill is the best single unit's kill count. For example, kills of 2, 5 and 1 give a
		// total of 8 and a multi-kill of 5.
		long[] heroSeqs = new long[MyUnit.Count];
		for (int i = 0; i < MyUnit.Count; ++i)
		{
			heroSeqs[i] = MyUnit[i].heroInfo.uid;
			iTotalKill += MyUnit[i].iKillCount;
			iMultiKill = Mathf.Max(iMultiKill, MyUnit[i].iKillCount);
			if (MyUnit[i].isDied) ++iDiedCount;
		}
		OpenResultWindow(iMultiKill, iTotalKill, areaClearType == AreaClearType.Clear, iDiedCount, heroSeqs);
		Singleton<AccountInfo>.instance.BattleGain.ClearAll();
		AlarmManager.instance.BattleEnd();
	}

	public override void ActionSkillCallback(Unit ut, Skill.ESkillType type, Skill skill)
	{
		if (type == Skill.ESkillType.Ultimate) cameraMover.ActionUltimateSkill(ut);
	}

	protected override void Update()
	{
		base.Update();
		if (battleState == BattleState.BattleBegin && fReaminBattleTime > 0f)
			fReaminBattleTime = Mathf.Max(0f, fReaminBattleTime - Time.deltaTime);
	}
}
