/*
 * Runs a hero-dungeon battle as a chain of coroutine states on top of GameController, moving
 * through the areas of one map. SetupMyUnits and SetupEnemies create every unit up front: party
 * heroes on team 0, and every enemy of every area from the spawn data. BattleWaiting brings in the
 * party and any boss cinema. BattleReady spawns the current area's untimed enemies. BattleBegin
 * polls every 0.1 s while UpdateCurrentAreaUnits advances waves, until CheckAliveUnits reports
 * clear or fail. BattleEnd then routes to BattleMoving for the next area or to BattleExit, with
 * currentArea, currentWave, MaxWave, CurrentWaveStartTime and unitBoss shared across these states.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameController_HeroDungeon : GameController {
	#region Monster Power

	/// <summary>
	/// Prefix joined with the map continent's constellation enum name to form the effect asset name
	/// loaded in AttachMapConstellationEffect.
	/// </summary>
	private const string strMapConstellationEff = "FX_HeroDG_FxSet_";

	private readonly int iMonsterPowerSkill = 900003;
	private static readonly string strMonsterPowerTick = "HeroDungeon_MonsterPowerTick";
	/// <summary>
	/// Static, so the tick interval is shared by every instance; it starts at 0 and the property
	/// reads and writes through the CryptoFloat keyed by strMonsterPowerTick.
	/// </summary>
	private static CryptoFloat encryptedPowerTickSecond = new CryptoFloat(strMonsterPowerTick, 0F);
	public static float fPowerTickSecond {
		get { return encryptedPowerTickSecond.value; }
		set { encryptedPowerTickSecond.value = value; }
	}

	#endregion

	/// <summary>
	/// The camera mode counts as changeable only while drag is enabled, which BattleReady turns on
	/// once the first round starts.
	/// </summary>
	public override bool IsChangeCameraMode {
		get { return this.cameraMover.enableDrag; }
	}

	protected override void Init() {
		base.Init();

		// Effect Precache
		Singleton<EffectPool>.instance.ForcePrecache(25, 5);

        AttachMapConstellationEffect();
	}

	/// <summary>
	/// Returns without effect when the map is missing, when its continent falls outside the open
	/// range between None and End, or when the asset fails to load.
	/// </summary>
	private void AttachMapConstellationEffect() {
		ResMap map = Singleton<ResourceManager>.instance.GetResMap(SceneController.MapInfo.Index);
		if (map == null) {
			return;
		}

		ResCreature.eConstellation constellation = (ResCreature.eConstellation)map.Continent;
		if (constellation <= ResCreature.eConstellation.None || constellation >= ResCreature.eConstellation.End) {
			return;
		}
		
		// For example, a continent value cast to a constellation gives the prefix followed by that
		// enum member's name.
		string szConstellationEff = Utility.Game.AppendString(strMapConstellationEff, constellation.ToString());

		GameObject obj = ResourceManager.LoadData<GameObject>(AssetBundleNames.Effect, szConstellationEff, ResourceManager.StringKeys.ext, true);
		if (obj == null) {
			return;
		}

		// The instance is not stored anywhere; it simply stays in the scene at the world origin.
		GameObject.Instantiate(obj, Vector3.zero, Quaternion.identity);
	}

	protected override void InitBattleUI () {
		base.InitBattleUI();
		UIBattleAddon_HeroDungeon.instance.Create();
	}

	protected override void Start() {
		// The CameraMover is found and initialised before base.Start, so the field is already set
		// for the battle states that drive the camera.
		this.cameraMover = GameObject.FindObjectOfType<CameraMover>();
		cameraMover.InitCamera();

		base.Start();
	}

	protected override void InitSpawnPoints() {
		base.InitSpawnPoints();
		// MaxArea sizes the per-area enemy lists in SetupEnemies and is the bound BattleMoving and
		// BattleEnd test currentArea against.
		this.MaxArea = Singleton<SpawnManager>.instance.GetMaxArea();
	}

	/// <summary>
	/// Recomputes MaxWave as the highest wave among non-team-0 units in the current area. The boss
	/// test runs before the area filter, so a boss in any area becomes unitBoss, and the last one
	/// found wins.
	/// </summary>
	protected override void ResetWaveAndCheckBoss() {
		this.CurrentWave = 0;
		CurrentWaveStartTime = Time.time;

		this.MaxWave = 0;
		for (int i = 0; i < GetUnitNum(); i ++) {
			Unit ut = GetUnit(i);
			if (ut.GetRealTeamIndex() == 0) {
				continue;
			}

			if (ut.res_Creature.Type == ResCreature.eType.Boss) {
				this.unitBoss = ut;

				CheckBossCinemaShow();
			}

			if (ut.area != this.currentArea) {
				continue;
			}

			if (ut.wave > this.MaxWave) {
				this.MaxWave = ut.wave;
			}
		}
	}

	/// <summary>
	/// The flag ends up true only when CT_DoNotBossShow is set and the auto-restart count is above
	/// 1. For example, a count of 2 with the option on makes BattleWaiting skip the cinema.
	/// </summary>
	protected override void CheckBossCinemaShow() {
		this.bSpawnBossBeforeCinema = false;

		if (!ConfigManager.instance.GetWantedBool(ConfigType.CT_DoNotBossShow)) { return; }
		if (Singleton<AutoRestartManager>.instance.iNowRestartCount <= 1) { return; }

		this.bSpawnBossBeforeCinema = true;
	}

    protected override IEnumerator BattleMoving()
    {
        // Reached only after BattleEnd clears a non-final area, so equality here ends the battle
        // instead of advancing.
        if (this.currentArea == this.MaxArea) {
            // End Battle
            this.battleState = BattleState.BattleExit;
            this.ChangeStateAIControllers(AIController.State.Exit);
            yield break;
        }

        this.CurrentArea++;

        this.ResetWaveAndCheckBoss();

		// Polls every 0.1 s until every AI controller is in Wait, then marks the battle ready and
		// reassigns the party to the new area.
		while (true) {
			if (CheckStateAIControllers(AIController.State.Wait)) {
				this.battleState = BattleState.BattleReady;
				break;
			}
			yield return new WaitForSeconds(0.1F);
		}


		// end
		this.CompletedMoveArea();
    }

    protected override IEnumerator BattleWaiting() {
		this.ResetWaveAndCheckBoss();

		// Show Boss Cinema Event
		cameraMover.speed = 1F;
		// The camera is pointed at index 1 before the party spawns, and the final loop waits for
		// it to reach the current area.
		cameraMover.NextIndex = 1;

		yield return new WaitForSeconds(1F);

		// Set Unit. spawn
		yield return MyUnitSpawn();

		yield return new WaitForSeconds(1F);

		// Time scale is forced to 1 while the boss cinema plays and restored afterwards, so
		// playback runs at normal speed whatever speed the battle uses.
		float OldTimeScale = Time.timeScale;
		bEndCinematicEvent = false;
		if (this.unitBoss != null) {
			Time.timeScale = 1.0F;

			if (!this.bSpawnBossBeforeCinema) {
				cinematicEventController.Play(CompletedCinematicEvent, this.unitBoss, Singleton<SpawnManager>.instance.iCurBossCinemaData);
			} else {
				bEndCinematicEvent = true;
			}
		} else {
			bEndCinematicEvent = true;
		}

		// On the cinema path the flag stays false here, so this loop depends on the completion
		// callback handed to Play to set it.
		while (!bEndCinematicEvent) {
			yield return new WaitForSeconds(0.1F);
		}

		Time.timeScale = OldTimeScale;


		if (this.unitBoss != null && this.unitBoss.isSpawn == true) {
			Effect eff = Singleton<EffectPool>.instance.GetEffect(25, null);
            eff.PlayEffect(this.unitBoss.tr.position);

			yield return new WaitForSeconds(1F);

			this.unitBoss.Spawn(false);
		}
        
        yield return new WaitForSeconds(1F);

		while(true) {
			// Both conditions must hold in the same poll: the camera has reached the current area
			// and all AI controllers are waiting.
			if (cameraMover.IsReachedTarget(this.currentArea) == true && CheckStateAIControllers(AIController.State.Wait)) {
				this.battleState = BattleState.BattleReady;
				break;
			}
			yield return new WaitForSeconds(0.1F);
		}

		SetActiveCurrentTrigger();

		// end
		this.CompletedMoveArea();
	}

    /// <summary>
    /// Rebuilds the current-area list from team-0 units, skipping dead summons, and stamps each
    /// with currentArea so area-filtered checks include them.
    /// </summary>
    protected override void CompletedMoveArea()
    {
        this.CurrentAreaUnits.Clear();

        for (int i = 0; i < this.GetUnitNum(); i++)
        {
            Unit ut = this.GetUnit(i);
            if (ut.GetRealTeamIndex() != 0)
            {
                continue;
            }

            if (ut.isSummon == true && ut.isDied == true) {
                continue;
            }

			ut.area = this.currentArea;
            this.AddCurrentAreaUnit(ut);
        }
    }

    /// <summary>
    /// Spawns each party member not yet marked spawned, with a spawn effect and a 0.3 s gap between
    /// heroes.
    /// </summary>
    private IEnumerator MyUnitSpawn()
    {
        for (int i = 0; i < MyUnit.Count; i++)
        {
            Unit Hero = MyUnit[i];
			if (Hero.isSpawn) { continue; }
            Hero.Spawn(true);

            Effect eff = Singleton<EffectPool>.instance.GetEffect(25, null);
            eff.PlayEffect(Hero.tr.position);

            yield return new WaitForSeconds(0.3F);
        }
    }

	protected override IEnumerator BattleReady() {
		this.cameraMover.enableDrag = true;

		// Round Tile Start.
		UIBattleAddon_HeroDungeon.instance.SetRound(currentArea);
		// Only the first round gets the extra 3 s pause after the round title.
		if (currentArea == 1) { yield return new WaitForSeconds(3F); }

		// spawn
		yield return CurrentAreaSpawn();

		yield return new WaitForSeconds(0.2F);

		this.ChangeStateAIControllers(AIController.State.Ready);

		CurrentWaveStartTime = Time.time;
		this.battleState = BattleState.BattleBegin;
	}

    /// <summary>
    /// Spawns only untimed enemies (shouldSpawnTime at or below 0) of the current area and wave
    /// that are neither spawned nor summons. Timed ones are left to UpdateCurrentAreaUnits.
    /// </summary>
    private IEnumerator CurrentAreaSpawn()
    {
        for (int i = 0; i < this.GetUnitNum(); i++)
        {
            Unit ut = this.GetUnit(i);

        	if (ut.GetRealTeamIndex() == 0) continue;
            if (ut.isSpawn) continue;
            if (ut.isSummon) continue;
            if (ut.area != this.currentArea) continue;
            if (ut.wave != this.currentWave) continue;
            if (ut.shouldSpawnTime > 0F) continue;

            ut.Spawn(true);
            AddCurrentAreaUnit(ut);
			// Spawning the boss here also registers it with both battle UIs;
			// UpdateCurrentAreaUnits does the same for a timed boss.
			if (ut == unitBoss) {
				BattleUI.SetBoss(this.unitBoss, 1);
				UIBattleAddon_HeroDungeon.instance.SetBoss();
			}

            Effect eff = Singleton<EffectPool>.instance.GetEffect(25, null);
            eff.PlayEffect(ut.tr.position);

            yield return new WaitForSeconds(0.3F);
        }

        yield return null;
    }

    protected override IEnumerator BattleBegin()
    {
        this.areaClearType = AreaClearType.None;

        this.BattleBeginStartTime = Time.time;

		// For Loading Timeout Fail Check
		if (BattleStartTime <= 0F) {
			BattleStartTime = Time.time;

			UIBattleAddon_HeroDungeon.instance.BattleStart();
		}

        // Every buffer on every current-area unit is told the battle has begun before the polling
        // loop starts.
        for (int i = 0; i < this.CurrentAreaUnits.Count; i++)
        {
            for (int j = 0; j < this.CurrentAreaUnits[i].Buffer.Count; j++)
            {
                this.CurrentAreaUnits[i].Buffer[j].StartBattleState(BattleState.BattleBegin);
            }
        }

        while (true)
        {
            this.areaClearType = this.CheckAliveUnits();
            if (this.areaClearType != AreaClearType.None)
            {
                break;
            }

            this.UpdateCurrentAreaUnits();

            yield return new WaitForSeconds(0.1F);
        }

        this.BattleBeginStartTime = 0F;
        this.battleState = BattleState.BattleEnd;
    }

    protected override AreaClearType CheckAliveUnits()
    {
		// check clear any area
        if (this.GetAliveEnemyNum() == 0 && CheckRemainWaveEnemy() == false) { return AreaClearType.Clear; }

		// check whole mine unit is dead
        if (this.GetAliveMyUnitNum() == 0) { return AreaClearType.Fail; }

        return AreaClearType.None;
    }

    /// <summary>
    /// Returns true without scanning while later waves remain. For example, with MaxWave 2 and
    /// currentWave 1 it returns true at once.
    /// </summary>
    private bool CheckRemainWaveEnemy()
    {
        if (this.currentWave < this.MaxWave)
        {
            return true;
        }
        else
        {
            for (int i = 0; i < this.GetUnitNum(); i++)
            {
                Unit ut = this.GetUnit(i);
                if (ut.GetRealTeamIndex() == 0)
                {
                    continue;
                }

                if (ut.area != this.currentArea)
                {
                    continue;
                }

                if (ut.wave != this.currentWave)
                {
                    continue;
                }

                if (ut.isSummon == true) {
                    continue;
                }

                // Only units that are both spawned and dead are skipped, so an enemy still waiting
                // on its spawn time keeps the area open.
                if (ut.isSpawn == true && ut.isDied == true)
                {
                    continue;
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs on each BattleBegin poll. The first pass advances the wave once the current wave has no
    /// pending or living enemy left. The second pass wakes idle spawned enemies and spawns those
    /// whose delay has elapsed.
    /// </summary>
    protected override void UpdateCurrentAreaUnits()
    {

		// Check AvaliableEnemy Num
		int iAliveEnemyCnt = 0;
		for (int i = 0; i < ListUnit.Count; ++i) {
			Unit unit = ListUnit[i];
			if (unit.GetTeamIndex() == 0) { continue; }
			if (unit.area != currentArea) { continue; }
			if (unit.isSpawn == true && unit.isDied == true) { continue; }
			if (unit.wave != currentWave) { continue; }
			iAliveEnemyCnt++;
			// One match is enough to keep the wave going, so the scan stops at the first.
			break;
		}
		if (iAliveEnemyCnt == 0) {
			this.CurrentWave++;
			CurrentWaveStartTime = Time.time;
		}

		// Checking Wave
		bool bWaveNextSpawn = false;
		for (int i = 0; i < ListUnit.Count; i ++) {
			Unit ut = ListUnit[i];

			if (ut.GetTeamIndex() == 0) continue;

			if (ut.area != this.CurrentArea) continue;

			if (ut.wave != this.currentWave) continue;

			if (ut.isSummon == true) continue;

			if (ut.isSpawn == true) {
				if (ut.isDied == false && ut.GetAIState() == AIController.State.Wait) {
					ut.ChangeAIState(AIController.State.FindTarget, true);
				}
				continue;
			}

			if (ut.wave != this.currentWave) {
				continue;
			}

			// The delay is measured from the wave's start. For example, if wave 0 empties at t=12,
			// wave 1 starts at 12, and a wave-1 unit with shouldSpawnTime 3 spawns on the first
			// poll at or after t=15.
			if (CurrentWaveStartTime + ut.shouldSpawnTime > Time.time) { continue; }

			ut.Spawn(true);
			AddCurrentAreaUnit(ut);

			if (ut == unitBoss) {
				BattleUI.SetBoss(this.unitBoss, 1);
				UIBattleAddon_HeroDungeon.instance.SetBoss();
			}

			Effect eff = Singleton<EffectPool>.instance.GetEffect(25, null);
			eff.PlayEffect(ut.tr.position);

			bWaveNextSpawn = true;
		}

		// WaitUnit Update
		if (bWaveNextSpawn == true) {
			for (int i = 0; i < GameController.GC.GetCurrentAreaUnitNum(); ++i) {
				Unit unit = GameController.GC.GetCurrentAreaUnit(i);
				if (unit.GetAIState() == AIController.State.Wait) {
					unit.ChangeAIState(AIController.State.FindTarget, false);
				}
			}
		}
    }

	protected override IEnumerator BattleEnd() {
		// On the final clear the UI is torn down and the victory cinematic runs alongside the rest
		// of this coroutine.
		if (this.areaClearType == AreaClearType.Clear && this.currentArea >= MaxArea) {
			BattleUI.ClearBattleUI();
			UIBattleAddon_HeroDungeon.instance.CloseUI();
			StartCoroutine(CinematicVictory());
		}
		
		// Real time is used for the 3 s limit, so it holds regardless of Time.timeScale; after
		// that, each loop forces every controller to Wait.
		float fTime = Time.realtimeSinceStartup;

		while (!CheckStateAIControllers(AIController.State.Wait)) {
			if (Time.realtimeSinceStartup - fTime > 3F) {
				ChangeStateAIControllers(AIController.State.Wait);
			}

			// if end Area
			if (this.currentArea >= this.MaxArea) {
				for (int i = 0; i < GetCurrentAreaUnitNum(); ++i) {
					Unit ut = GetCurrentAreaUnit(i);
					// In the final area, living current-area units whose area differs or whose
					// exact type is not Unit, such as Unit_Tower, are killed on each loop.
					if (ut.area != currentArea || ut.GetType() != typeof(Unit)) {
						if (ut.isDied == false) {
							ut.Died();
						}
					}
				}
			}

			yield return new WaitForSeconds(0.5F);
		}

		// clearArea and LocalClearAreaProc run only on a clear. A fail closes the UI and exits
		// directly.
		if(this.areaClearType == AreaClearType.Clear) {
			clearArea = CurrentArea;
			this.LocalClearAreaProc();

			if (this.currentArea >= this.MaxArea) {
				this.battleState = BattleState.BattleExit;
			} else {
				this.battleState = BattleState.BattleMoving;
			}

		}
        else {
			BattleUI.ClearBattleUI();
			UIBattleAddon_HeroDungeon.instance.CloseUI();
			this.battleState = BattleState.BattleExit;
		}
	}

    protected override void SetupMyUnits()
    {
        // One hero is built per party slot whose uid is positive, on team 0, area 0, wave 0, with
        // no spawn delay.
        for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); i++)
        {
			long uid = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, true);
			if (uid <= 0) continue;

            GameObject obj = Instantiate(this.UnitPrefab) as GameObject;
            obj.name = string.Format(GameController.MyUnitNameFormat, i);
            Unit Hero = obj.AddComponent<Unit>();

            HeroInfo heroinfo = Singleton<AccountInfo>.instance.Heroes[uid];
            SpawnDataNonEncrypt spawnData = new SpawnDataNonEncrypt();
            spawnData.AreaIndex = 0;
            spawnData.Wave = 0;
            spawnData.SpawnTime = 0;
            // Each slot index i picks its own player start point for team 0.
            spawnData.SpawnPointIndex = this.FindPlayerStartPoint(0, i).Index;
            Hero.Create(this, heroinfo, 0, spawnData);
			// Heroes enter with half of their maximum mana.
			Hero.SetMana(Hero.GetMaxMana() * 0.5F);
            this.AddUnit(Hero);
            MyUnit.Add(Hero);

            Hero.Spawn(false);
        }
    }

    protected override void SetupEnemies()
    {
		bool bSetupPower = false;

        // The array has MaxArea + 1 entries so an area index can be used directly; for example,
        // MaxArea 3 gives lists 0 through 3.
        List<Unit>[] lists = new List<Unit>[MaxArea + 1];

        for (int i = 0; i <= MaxArea; i++)
        {
            lists[i] = new List<Unit>();
            List<SpawnData> AreadSpawnData = Singleton<SpawnManager>.instance.GetAreaSpawnData(i);
            for (int j = 0; j < AreadSpawnData.Count; j++)
            {
				GameObject obj = Instantiate(this.UnitPrefab) as GameObject;
				ResCreature res_Creature = Singleton<ResourceManager>.instance.GetResCreature(AreadSpawnData[j].UnitIndex);
				Unit Enemy = null;
				
				// Both tower types get the Unit_Tower component and every other creature gets a
				// plain Unit.
				if (res_Creature.Type == ResCreature.eType.TowerA || res_Creature.Type == ResCreature.eType.TowerB) {
					Enemy = obj.AddComponent<Unit_Tower>();
				} else {
					Enemy = obj.AddComponent<Unit>();
				}

				obj.name = string.Format(GameController.EnemyNameFormat, i, j);

				NPCInfo npcInfo = new NPCInfo(1, AreadSpawnData[j].UnitIndex);
				npcInfo.level = AreadSpawnData[j].UnitLevel;
				npcInfo.grade = AreadSpawnData[j].UnitGrade;
				npcInfo.allSkillLevel = AreadSpawnData[j].UnitSkillLevel;

                Enemy.Create(this, npcInfo, 1, AreadSpawnData[j]);
                this.AddUnit(Enemy);

                Enemy.Spawn(false);

                lists[i].Add(Enemy);

				// Monster Power Setting
				if (bSetupPower == false) {
					if (i == 1 && AreadSpawnData[j].Wave <= 0F && AreadSpawnData[j].SpawnTime <= 0F) {
						bSetupPower = true;

						ResSkill res_Skill = Singleton<ResourceManager>.instance.GetResSkill(iMonsterPowerSkill);
						GameObject objSkill = new GameObject(Utility.Game.AppendString(Skill.name, res_Skill.Index.ToString()));
						
						// The component type is resolved from the ResSkill class name at run time,
						// so the skill class comes from data rather than code.
						Skill skill = objSkill.AddComponent(System.Type.GetType(res_Skill.ClassName)) as Skill;
						skill.Init(res_Skill, Skill.ESkillType.Hero, string.Empty, Enemy, this, 1F);
					}
				}
            }
        }

        this.SetupEnemiesDropInfo(lists);
    }

	/// <summary>
	/// Follows the NextMoveIndex chain from the slot's start point until a point in AreaIndex
	/// appears, returning null if the start or any link is missing. For example, with points in
	/// areas 0, 1 and 2 and AreaIndex 2, it returns the third point.
	/// </summary>
	public override SpawnPoint FindSpawnPointAreaBySlot(int iTeamIndex, int AreaIndex, int iSlot) {
		SpawnPoint sp = FindPlayerStartPoint(iTeamIndex, iSlot);
		if (sp == null) { return null; }
		while (true) {
			if (sp.AreaIndex == AreaIndex) { return sp; }
			sp = GetSpawnPoint(sp.NextMoveIndex);
			if (sp == null) { return null; }
		}
	}
}
