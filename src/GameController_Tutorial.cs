/*
 * Runs the scripted tutorial battle: it starts at a fixed area, spawns the TutorialManager's
 * heroes and makes every unit a Unit_Tutorial with auto AI and auto skills turned off. Dead units
 * are queued by a callback and revived once a second. While IsEnemyInvincible is true, enemies
 * come back as well and CheckAliveUnits never reports a clear, so areas advance only after
 * something outside this class turns invincibility off. Each stage calls back into
 * TutorialManager: tutorial start, boss cinematic, boss skill end and NPC messages. Mana does not
 * regenerate, so skills depend on FilledMana or on the forced boss fill in Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class GameController_Tutorial : GameController
{
	/// <summary>
	/// Start sets the camera to this area, the hero spawn data uses it, and BattleWaiting spawns
	/// heroes only when the current area equals it.
	/// </summary>
	private const int TutorialStartArea = 2;

	public float		InvincibleHpRate = 0.2f;
	public bool			IsEnemyInvincible = true;

	/// <summary>
	/// The party type is switched before base.Init; afterwards every unit's skills lose auto AI and
	/// auto casting, so the player has to trigger them.
	/// </summary>
	protected override void Init()
	{
		Singleton<AccountInfo>.instance.PartyManager.ChangePartyType(eBattleMode.STORY);
		base.Init();

		for ( int i = 0; i < ListUnit.Count; ++i )
		{
			for ( int j = 0; j < ListUnit[i].Skills.Count; ++j )
			{
				ListUnit[i].Skills[j].SetAutoAI(false);
				ListUnit[i].Skills[j].SetAutoSkill(false);
			}
		}
	}

	protected override void Start()
	{
		// The death callback and the revive loop are attached before base.Start and run for the
		// whole life of this component.
		UnitDiedCallbacks += DiedUnitCallback;
		StartCoroutine(RevieTick());

		CurrentArea = TutorialStartArea;
		cameraMover = UnityEngine.Object.FindObjectOfType<CameraMover>();
		cameraMover.InitCamera();
		cameraMover.ForceCameraIndex(CurrentArea);

		base.Start();
	}

	protected override void SetupMyUnits()
	{
		int iDummyIndex = 0;

		foreach ( KeyValuePair<long, HeroInfo> hero in Singleton<TutorialManager>.instance.TutorialHeros )
		{
			// Each hero in the tutorial list is mapped to a slot. A negative slot skips the hero,
			// but iDummyIndex still advances, so the next hero asks for the next dummy slot.
			int iHeroIndex = Singleton<TutorialManager>.instance.GetDummyHeroSlot(iDummyIndex++);
			if(iHeroIndex<0) continue;

			long uid = hero.Key;
			GameObject obj = GameObject.Instantiate(UnitPrefab) as GameObject;
			obj.name = string.Format(MyUnitNameFormat, iHeroIndex);
			Unit unit = obj.AddComponent<Unit_Tutorial>();
			SpawnDataNonEncrypt data = new SpawnDataNonEncrypt();

			data.AreaIndex = TutorialStartArea;
			data.Wave = 0;
			data.SpawnTime = 0f;
			// The spawn point comes from two hops: the player start point's NextMoveIndex, then
			// that spawn point's NextMoveIndex. That point is tagged with the hero's slot.
			int prevPc = FindPlayerStartPoint(0, iHeroIndex).NextMoveIndex;
			int spawnPoint = GetSpawnPoint(prevPc).NextMoveIndex;
			data.SpawnPointIndex = spawnPoint;
			SpawnPoint sp = GetSpawnPoint(spawnPoint);
			sp.SlotIndex = iHeroIndex;
			unit.Create(this, hero.Value, 0, data);

			MyUnit.Add(unit);
			// Stops adding heroes once MyUnit fills the party's slot count.
			if(MyUnit.Count>=Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount()) break;
		}

		// Effect 25 is precached once per hero; StartSpawnMyUnits plays the same effect as each
		// hero appears.
		Singleton<EffectPool>.instance.ForcePrecache(25, MyUnit.Count);
	}

	/// <summary>
	/// Heroes are not registered with AddUnit until this coroutine runs. Each unspawned hero is
	/// added, spawned, put in the current area and given an effect, with 0.3 s between heroes.
	/// </summary>
	private IEnumerator StartSpawnMyUnits()
	{
		for ( int i = 0; i < MyUnit.Count; ++i )
		{
			if ( MyUnit[i].isSpawn == false )
			{
				AddUnit(MyUnit[i]);
				MyUnit[i].Spawn();

				AddCurrentAreaUnit(MyUnit[i]);

				Effect eff = Singleton<EffectPool>.instance.GetEffect(25, MyUnit[i].thisGameObject, true, true, true);
				eff.PlayEffect(MyUnit[i].tr.position);

				yield return new WaitForSeconds(0.3f);
			}
		}
	}

	protected override void SetupEnemies()
	{
		List<Unit> [] templist = new List<Unit>[(MaxArea + 1)];

		for ( int i = 0; i <= MaxArea; ++i )
		{
			templist[i] = new List<Unit>();

			List<SpawnData> datas = Singleton<SpawnManager>.instance.GetAreaSpawnData(i);
			for ( int j = 0; j < datas.Count; ++j )
			{
				
				GameObject obj = GameObject.Instantiate(UnitPrefab) as GameObject;
				Unit unit = obj.AddComponent<Unit_Tutorial>();
				obj.name = string.Format(EnemyNameFormat, i, j);
				NPCInfo info = new NPCInfo(1L, datas[j].UnitIndex);
				info.level = datas[j].UnitLevel;
				info.grade = datas[j].UnitGrade;
				info.allSkillLevel = datas[j].UnitSkillLevel;
				unit.Create(this, info, 1, datas[j]);
				AddUnit(unit);
				if ( datas[j].AreaIndex > CurrentArea || datas[j].Wave > 0 || datas[j].SpawnTime > 0.0f )
				{
					unit.Spawn(false);
				}
				else
				{
					unit.Spawn();
				}

				templist[i].Add(unit);
			}
		}

		SetupEnemiesDropInfo(templist);
	}
	

	protected override void CheckBossCinemaShow()
	{
		bSpawnBossBeforeCinema = false;
	}

	protected override IEnumerator BattleWaiting()
	{
		Singleton<TutorialManager>.instance.StartTutorial();
		
		ChangeArea(currentArea);
		currentTrigger.bCheckStart = true;


		// In the start area it waits 3 s and then spawns the heroes; yielding the nested coroutine
		// holds BattleWaiting until every hero has appeared.
		if ( currentArea == TutorialStartArea )
		{
			yield return new WaitForSeconds(3.0f);
			yield return StartSpawnMyUnits();
		}

		while ( CheckStateAIControllers(AIController.State.Wait, false) == false )
		{
			yield return new WaitForSeconds(0.5f);
		}

		cameraMover.speed = 1.0f;
		yield return new WaitForSeconds(0.1f);

		int iStartCount = GetAliveMyUnitNum();
		// Sets the threshold to half the living heroes, rounded down and at least 1. Example: 5
		// alive gives 2, and 1 alive gives 1.
		iStartCount = Mathf.Max( 1, iStartCount / 2 );

		while ( true )
		{
			// 현재 구역으로 이동했고, 준비 완료라면 다음으로.
			if ( cameraMover.IsReachedTarget(currentArea) == true &&
				 CheckStateAIControllers(AIController.State.Wait, false) == true )
			{
				battleState = BattleState.BattleReady;
				break;
			}

			// 이동중일때 어느정도 모였다면 미리 이동을 시켜놓는다.
			if ( currentTrigger.UnitCount >= iStartCount )
			{
				if ( cameraMover.NextIndex != currentArea )
				{
					cameraMover.NextIndex = currentArea;
				}
			}

			yield return new WaitForSeconds(0.1f);
		}

		currentTrigger.bCheckStart = false;
		CompletedMoveArea();
	}

	protected override IEnumerator BattleReady()
	{
		float OldTimeScale = Time.timeScale;

		bEndCinematicEvent = false;

		// The boss cinematic plays at time scale 1; the previous scale is restored after
		// bEndCinematicEvent is set.
		if ( unitBoss != null )
		{
			Time.timeScale = 1.0f;
			cinematicEventController.Play(CompletedCinematicEvent, unitBoss, 0);
		}
		else
		{
			bEndCinematicEvent = true;
		}

		// 보스전 이후 모두 소멸하기때문에 예외 처리
		AddCurrentAreaUnit(unitBoss);

		while ( bEndCinematicEvent == false )
		{
			yield return new WaitForSeconds(0.1f);
		}

		BattleUI.SetBoss(unitBoss);

		Time.timeScale = OldTimeScale;

		// The start effect plays only in area 1, for the longest clip's length plus 0.3 s.
		// Example: clips of 1.2 s and 2.0 s give a 2.3 s wait.
		if ( BattleUI.FxStart != null && CurrentArea == 1 )
		{
			BattleUI.FxStart.gameObject.SetActive(true);

			RuntimeAnimatorController ac = BattleUI.FxStart.runtimeAnimatorController;
			float animLength = 0.0f;

			for ( int i = 0; i < ac.animationClips.Length; ++i )
			{
				if ( animLength < ac.animationClips[i].length )
				{
					animLength = ac.animationClips[i].length;
				}
			}

			yield return new WaitForSeconds(animLength + 0.3f);
			BattleUI.FxStart.gameObject.SetActive(false);
		}

		cameraMover.enableDrag = true;
		yield return new WaitForSeconds(0.2f);

		ChangeStateAIControllers(AIController.State.Ready);
		battleState = BattleState.BattleBegin;

		Singleton<TutorialManager>.instance.BossCinematicComplete();
	}

	protected override IEnumerator BattleBegin()
	{
		cameraMover.enableDrag = true;
		areaClearType = AreaClearType.None;
		BattleBeginStartTime = Time.time;

		if ( BattleStartTime <= 0.0f )
		{
			BattleStartTime = Time.time;
		}

		// 버프 시간 초기화.
		for ( int i = 0; i < CurrentAreaUnits.Count; ++i )
		{
			for ( int j = 0; j < CurrentAreaUnits[i].Buffer.Count; ++j )
			{
				CurrentAreaUnits[i].Buffer[j].StartBattleState(GameController.BattleState.BattleBegin);
			}
		}

		// Invincibility is turned back on at every area start. The loop below ends only when
		// CheckAliveUnits returns something other than None.
		IsEnemyInvincible = true;

		while ( true )
		{
			areaClearType = CheckAliveUnits();
			if ( areaClearType != AreaClearType.None )
			{
				break;
			}

			UpdateCurrentAreaUnits();
			yield return new WaitForSeconds(0.1f);
		}

		// 전투 취합 시간을 날림.
		BattleBeginStartTime = 0.0f;

		battleState = BattleState.BattleEnd;
		cameraMover.enableDrag = false;
	}

	protected override IEnumerator BattleEnd()
	{
		if ( areaClearType == AreaClearType.Clear && currentArea >= MaxArea )
		{
			StartCoroutine(CinematicVictory());
		}

		// Real time is used for the 3 s timeout, so time-scale changes do not stretch it. After
		// the timeout, every poll forces all AI back to Wait.
		float fTime = Time.realtimeSinceStartup;
		while ( CheckStateAIControllers(AIController.State.Wait, false) == false )
		{
			if ( Time.realtimeSinceStartup - fTime > 3.0f )
			{
				ChangeStateAIControllers(AIController.State.Wait, 0, false);
			}

			// 클리어시
			if ( currentArea >= MaxArea )
			{
				for ( int i = 0; i < GetCurrentAreaUnitNum(); ++i )
				{
					Unit u = GetCurrentAreaUnit(i);
					// The exact type comparison matches subclasses such as Unit_Tutorial, so in
					// the final area those units are killed even inside the current area.
					if ( u.area != currentArea || u.GetType() != typeof(Unit) )
					{
						if (u.isDied == false )
						{
							u.Died();
						}
					}
				}
			}

			yield return new WaitForSeconds(0.5f);
		}
		
		// A clear records the area and then moves on, or exits after the last area; any other
		// result exits.
		if ( areaClearType == AreaClearType.Clear )
		{
			clearArea = CurrentArea;
			LocalClearAreaProc();

			if ( currentArea >= MaxArea )
			{
				battleState = BattleState.BattleExit;
			}
			else
			{
				battleState = BattleState.BattleMoving;
			}
		}
		else
		{
			battleState = BattleState.BattleExit;
		}
	}

	// Tutorial Update
	private void Update()
	{
		// The screen fade starts on the first Update only.
		if ( bIsStartedFadeIn == false )
		{
			if ( screenChanger != null )
			{
				screenChanger.StartScreenChanger(null);
			}
			
			bIsStartedFadeIn = true;
		}
		else
		{
			if ( unitBoss != null )
			{
				if ( CurrentArea == MaxArea )
				{
					// In the final area, from 10 s after the battle began, the boss's mana is
					// refilled every frame. Its ultimate fires once, and nulling UltimateSkill
					// stops it firing again.
					if ( BattleBeginStartTime + 10.0f < Time.time )
					{
						// 궁극이 준비되었다면 스킬을 사용한다.
						unitBoss.SetMana(unitBoss.GetMaxMana());

						if ( unitBoss.UltimateSkill != null && unitBoss.UltimateSkill.IsUsable() )
						{
							unitBoss.UltimateSkill.Action();
							unitBoss.UltimateSkill = null;
						}
					}
				}
			}
		}
	}

	public override void ReturnLobby()
	{
		// Returning to the lobby waits 3 s, calls the base return and then advances the tutorial's
		// NPC message.
		StartCoroutine(WaitMoveToLobby());
	}

	IEnumerator WaitMoveToLobby()
	{
		yield return new WaitForSeconds(3.0f);

		base.ReturnLobby();
		Singleton<TutorialManager>.instance.Callback_NpcMessage(true);
	}

	/// <summary>
	/// Zero regeneration means mana comes only from FilledMana or the boss fill in Update.
	/// </summary>
	public override float GetManaRegenRate()
	{
		return 0.0f;
	}

	/// <summary>
	/// An index out of range skips the mana fill but still advances the NPC message.
	/// </summary>
	public void FilledMana(int iMyUnit)
	{
		if ( MyUnit.Count > iMyUnit )
		{
			MyUnit[iMyUnit].SetMana(MyUnit[iMyUnit].GetMaxMana());
		}

		Singleton<TutorialManager>.instance.Callback_NpcMessage(true);
	}
	
	/// <summary>
	/// Two entries, filled by InitBattleUI only when the battle UI has at least two skill buttons.
	/// </summary>
	private TutorialObject_UseSKill[] TouchSkillObjs = new TutorialObject_UseSKill[2];
	public override void ActionSkillCallback(Unit ut, Skill.ESkillType type, Skill skill)
	{
		base.ActionSkillCallback(ut, type, skill);

		if ( type == Skill.ESkillType.Ultimate )
		{
			if ( ut == unitBoss )
			{
				StartCoroutine(WaitBossSkillEnd());
			}
			else
			{
				// Looks up the caster's position in MyUnit; a caster that is not found leaves i
				// equal to MyUnit.Count, which is then checked against the array length.
				int i=0;
				for( ; i<MyUnit.Count; i++ )
					if( MyUnit[i]==ut )
						break;

				if( TouchSkillObjs.Length>i )
					TouchSkillObjs[i].UsingSkillComplete();
			}
		}
	}

	IEnumerator WaitBossSkillEnd()
	{
		yield return Utility.Game.WaitSeconds_1;

		for ( int i = 0; i < MyUnit.Count; ++i )
		{
			// 사망 연출이 남아 있을 수 있기때문에 높을때만!
			double maxHalfHP = MyUnit[i].GetMaxHP() * 0.5f;
			double curHP = MyUnit[i].GetHP();
			if ( maxHalfHP < curHP )
			{
				MyUnit[i].SetHP(maxHalfHP);
			}
		}

		yield return new WaitForSeconds(4.0f);

		Singleton<TutorialManager>.instance.BossSkillEnd();
	}

	protected override AreaClearType CheckAliveUnits()
	{
		// 몬스터는 죽질 않습니다.
		if ( IsEnemyInvincible == false && GetAliveEnemyNum() == 0 )
		{
			return AreaClearType.Clear;
		}
		else if ( GetAliveMyUnitNum() == 0 )
		{
			return AreaClearType.None;
		}

		return AreaClearType.None;
	}

	public override bool IsExistEnemy(Unit ut)
	{
		// 몬스터는 죽질 않습니다.
		for ( int i = 0; i < GetCurrentAreaUnitNum(); ++i )
		{
			Unit utArea = GetCurrentAreaUnit(i);

			if ( utArea.GetTeamIndex() == ut.GetTeamIndex() || utArea.isDied )
			{
				continue;
			}

			return true;
		}

		return IsEnemyInvincible;
	}

	/// <summary>
	/// Filled by DiedUnitCallback and emptied by RevieTick once a second.
	/// </summary>
	List<Unit> DiedUnitList = new List<Unit>();
	void DiedUnitCallback(Unit ut)
	{
		DiedUnitList.Add(ut);
	}

	// 1초마다 한번씩 죽은 유닛들을 부활시키기 위한 코드.
	IEnumerator RevieTick()
	{
		while ( true )
		{
			if ( DiedUnitList.Count > 0 )
			{
				for ( int i = 0; i < DiedUnitList.Count; ++i )
				{
					// Units whose real team index is 0 are always revived; other units are revived
					// only while IsEnemyInvincible is true. Units that are not revived are still
					// removed from the list.
					if ( DiedUnitList[i].GetRealTeamIndex() == 0 || IsEnemyInvincible == true )
					{
						DiedUnitList[i].Revive(0.5f);
					}
				}

				DiedUnitList.Clear();
			}

			yield return Utility.Game.WaitSeconds_1;
		}
	}

	// 선택 고정.
	public void ForceSelectUnit(int iMyUnit)
	{
		// An out-of-range index is ignored.
		if ( MyUnit.Count <= iMyUnit )
		{
			return;
		}
		else
		{
			PlayerController.pc.SetSelectUnit(MyUnit[iMyUnit], true);
		}
	}

	protected override void InitBattleUI()
	{
		// Before the base UI is built, the STORY party is rebuilt so its slots match MyUnit in
		// order, and each hero is registered in the account's Heroes.
		SetUnitPartyForBattleSkill();

		base.InitBattleUI();

		// The round indicator is hidden during the tutorial.
		BattleUI.BattleRound.gameObject.SetActive(false);

		if( BattleUI.Skills.Length>1 ){
			TouchSkillObjs[0] = TutorialManager.CreateTutorialObject<TutorialObject_UseSKill>(BattleUI.Skills[0].gameObject, 70001);
			TouchSkillObjs[1] = TutorialManager.CreateTutorialObject<TutorialObject_UseSKill>(BattleUI.Skills[1].gameObject, 70002);
		}
	}

	private void SetUnitPartyForBattleSkill()
	{
		Singleton<AccountInfo>.instance.PartyManager.ChangePartyType(eBattleMode.STORY);
		Singleton<AccountInfo>.instance.PartyManager.party.RemoveAllSlot();

		for ( int i = 0; i < GameController.gc.MyUnit.Count; ++i )
		{
			Singleton<AccountInfo>.instance.Heroes.Add(GameController.gc.MyUnit[i].heroInfo.uid, GameController.gc.MyUnit[i].heroInfo);
			Singleton<AccountInfo>.instance.PartyManager.party.AddPartySlot(i, GameController.gc.MyUnit[i].heroInfo.uid);
		}
	}

}
