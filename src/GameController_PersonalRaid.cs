/*
 * Runs a boss fight in which the account's parties fight one at a time. Each party is tied to an
 * area number, which is its party index plus one. When the active party is wiped out, the next
 * party with heroes takes over against the same boss instead of the battle ending. Each coroutine
 * step sets battleState to hand control on: waiting spawns heroes and plays or skips the boss
 * cinematic, ready releases the AI, begin polls every 0.1 s, and end either exits or moves to the
 * next party. The fields unitBoss, currentArea and fBattleTime carry the fight across parties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameController_PersonalRaid : GameController
{
    /// <summary>
    /// Mirrors cameraMover.enableDrag, which BattleReady sets to true, so this reports true from
    /// the first ready phase on.
    /// </summary>
    public override bool IsChangeCameraMode
    {
        get { return cameraMover.enableDrag; }
    }

    //Boss Wraith를 발사하는 스킬이 결정이 되면 스킬에 맞춰서 타이머를 변경해야 한다.
    private Skill_Bosscry2 SkillWraith = null;

    /// <summary>
    /// Added to this GameObject on first use by InitSpawnPointByFormation and reused afterwards, so
    /// the component is never added twice.
    /// </summary>
    private SpawnFormationChanger FomationChanger = null;

    /// <summary>
    /// Elapsed seconds from BattleStartTime to the point where BattleEnd settles the outcome. Exit
    /// passes it to the result window.
    /// </summary>
    private float fBattleTime;

    protected override void Init()
    {
        base.Init();
        // Precaches pooled effect 25, the one this file requests for every spawn and despawn
        // flash.
        Singleton<EffectPool>.instance.ForcePrecache(25, 5);
    }

    protected override void InitBattleUI()
    {
        base.InitBattleUI();
        // Waves are reset to zero and the fight advances by party, so the round counter is hidden.
        BattleUI.BattleRound.gameObject.SetActive(false);
        UIBattleAddon_PersonalRaid.instance.Create(SkillWraith != null ? SkillWraith.fTickSeconds : 30f);
    }

    protected override void Start()
    {
        // cameraMover is found and initialized before base.Start runs. The rest of this class uses
        // it without a null check.
        cameraMover = UnityEngine.Object.FindObjectOfType<CameraMover>();
        cameraMover.InitCamera();

        base.Start();
    }

    protected override void InitSpawnPoints()
    {
        base.InitSpawnPoints();

        // One area per party: BattleEnd exits once currentArea passes MaxArea. For example, with 3
        // parties, areas 1 to 3 are playable.
        MaxArea = Singleton<AccountInfo>.instance.PartyManager.GetMaxPartyCount();
    }

    protected override void InitSpawnPointByFormation()
    {
        // Formation changes apply only in modes that let the player pick a formation.
        if (!Utility.Game.IsSelectFormationMode(SceneController.Mode))
            return;

        if (FomationChanger == null)
        {
            FomationChanger = gameObject.AddComponent<SpawnFormationChanger>();
        }

        FomationChanger.ChangeFormation();
    }

    /// <summary>
    /// Resets the wave counters on every call but searches for the boss only while unitBoss is
    /// null. Later parties therefore keep fighting the same boss object.
    /// </summary>
    protected override void ResetWaveAndCheckBoss()
    {
        CurrentWave = 0;
        CurrentWaveStartTime = Time.time;
        MaxWave = 0;

        if (unitBoss != null)
            return;

        for (int i = 0; i < GetUnitNum(); ++i)
        {
            Unit ut = GetUnit(i);

            if (ut.GetRealTeamIndex() == 0)
                continue;

            if (ut.area != currentArea)
                continue;

            // Every boss found runs CheckBossCinemaShow, and the last match in unit order becomes
            // unitBoss.
            if (ut.res_Creature.Type == ResCreature.eType.Boss)
            {
                unitBoss = ut;

                CheckBossCinemaShow();
            }
        }
    }

    /// <summary>
    /// The cinematic is skipped only when the CT_DoNotBossShow setting is on and the auto-restart
    /// count is above 1. For example, count 2 skips it and count 1 plays it.
    /// </summary>
    protected override void CheckBossCinemaShow()
    {
        bSpawnBossBeforeCinema = false;

        if (ConfigManager.instance.GetWantedBool(ConfigType.CT_DoNotBossShow) == false)
            return;

        if(Singleton<AutoRestartManager>.instance.iNowRestartCount <= 1)
            return;

        //시작할 때 Boss를 바로 세운다
        bSpawnBossBeforeCinema = true;
    }

    /// <summary>
    /// Runs after a party fails while another party remains. BattleEnd has already advanced
    /// currentArea to the new party's area.
    /// </summary>
    protected override IEnumerator BattleMoving()
    {
        ResetWaveAndCheckBoss();

        BattleUI.AllClearUnitSkill();

        // 기존 유닛 점멸 효과
        for (int i = 0; i < GetUnitNum(); ++i)
        {
            Unit ut = GetUnit(i);

            if (ut == unitBoss)
                continue;

            if (ut.GetRealTeamIndex() == 1)
            {
                if (ut.isSpawn == true && ut.isDied == false)
                {
                    Effect eff = Singleton<EffectPool>.instance.GetEffect(25);
                    eff.PlayEffect(ut.tr.position);
                }
            }

            // Despawns every unit except the boss, including the failed party's heroes. Enemies
            // that were still alive get a flash first.
            ut.Spawn(false);
        }

        // Clears crowd control so the boss starts its walk back free of effects left by the
        // previous party.
        unitBoss.ResetCrowdControl();

        // The first repath check comes 0.1 s from now, and later checks come every 1 s.
        float fRepathTime = Time.time + 0.1f;

        // 보스가 가야하는 위치..
        SpawnPoint sp = GetSpawnPoint(unitBoss.spawnPointIndex);
        Vector3 vDest = sp.transform.position;
        // The destination takes the boss's own feet height, so the arrival distance check is not
        // thrown off by the marker's height.
        vDest.y = unitBoss.GetFeetPosition().y;
        unitBoss.MoveTo(vDest);

        // 기다리기 시간
        float fWaitSecond = Time.time + 3.5f;
        // fWaitSecond, set just above, is a 3.5 s minimum for this whole phase; the wait after
        // spawning only makes up the remainder. For example, if walking, turning and spawning take
        // 2.9 s, the later wait lasts 0.6 s; if they take longer, there is no wait.
        UIBattleAddon_PersonalRaid.instance.ShowWaitSecond();

        // 보스가 이동하면서 뭐라고 합니다.
        UltimateSkillMessage_Boss.instance.PlayBossSay(unitBoss, Localization.Get(LocKeys.PersonalRaidResetBossSay));

        // 보스 소환하는 스킬 초기화
        UIBattleAddon_PersonalRaid.instance.ResetBossWraith();

        // The 2 s turn limit starts counting before the walk, so after a long walk the rotation is
        // snapped as soon as the boss arrives.
        float fRotateTime = Time.time + 2.0f;

        //보스가 자리에 온 후
        while (true)
        {
            // Arrival needs both the path target reached and a distance under 1.0. The boss then
            // turns until it is within 10 degrees of the marker's facing.
            if (unitBoss.isTargetReached && Vector3.Distance(unitBoss.GetFeetPosition(), vDest) < 1.0f)
            {
                unitBoss.RotateTowards(sp.transform.forward);
                float fAngle = Vector3.Angle(unitBoss.tr.forward, sp.transform.forward);

                //적당한 각도까지만 회전한다.
                if (fAngle <= 10.0f)
                    break;

                //최대 2초를 제한 다음 보정한다
                if (fRotateTime < Time.time)
                {
                    unitBoss.tr.rotation = sp.transform.rotation;
                    break;
                }
            }
            else
            {
                // Until arrival, MoveTo is reissued at most once per second and skipped while a
                // path search is still running.
                if (fRepathTime <= Time.time)
                {
                    if (unitBoss.isFindingPath == false)
                        unitBoss.MoveTo(vDest);

                    fRepathTime = Time.time + 1.0f;
                }
            }

            yield return null;
        }

        yield return new WaitForSeconds(1);

        // Party number is area minus one, matching the area p + 1 assigned in SetupMyUnits.
        Singleton<AccountInfo>.instance.PartyManager.SetCurPartyNumber(currentArea - 1);

        // 여기서 친구들 생성 들어가고
        yield return MyUnitSpawn();

        // The constellation buff is applied only when that content is unlocked.
        if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.CONSTALLATIONPARTY_BUFF) == false)
            ApplyUnitConstellationBuff();

        yield return new WaitForSeconds(1);

        //드디어 Wait가 된다. 타이머가 끝날 때까지..
        if (fWaitSecond > Time.time)
            yield return new WaitForSeconds(fWaitSecond - Time.time);

        while (true)
        {
            // Moves to BattleReady only once every AI controller reports Wait, checking every 0.1
            // s.
            if (CheckStateAIControllers(AIController.State.Wait))
            {
                battleState = BattleState.BattleReady;
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }

        CompletedMoveArea();
    }

    /// <summary>
    /// Stamps every unit whose team index is not 0 with the current area, so the area filters in
    /// UpdateCurrentAreaUnits pick them up for the new party.
    /// </summary>
    protected override void CompletedMoveArea()
    {
        for (int i = 0; i < GetUnitNum(); ++i)
        {
            Unit ut = GetUnit(i);

            if (ut.GetTeamIndex() == 0)
                continue;

            ut.area = currentArea;
        }
    }

    /// <summary>
    /// Runs for the first party. It spawns heroes, shows or skips the boss cinematic, then waits
    /// for the camera and the AI to settle.
    /// </summary>
    protected override IEnumerator BattleWaiting()
    {
        ResetWaveAndCheckBoss();

        BattleUI.AllClearUnitSkill();

        cameraMover.speed = 1.0f;
		cameraMover.NextIndex = 1;
        yield return new WaitForSeconds(1);

        // Selects party 0 on the first entry, since currentArea starts at area 1.
        Singleton<AccountInfo>.instance.PartyManager.SetCurPartyNumber(currentArea - 1);

        yield return MyUnitSpawn();

        yield return new WaitForSeconds(1);

        // Time 텀 전용 작업 - TimeSpeed 때문에 Scale을 연출전에 1로 놓고 CineMatic을 적용하도록 한다.
        float OldTimeScale = Time.timeScale;
        // Time scale is forced to 1 for the cinematic and restored from OldTimeScale 1 s after the
        // boss is registered.
        bEndCinematicEvent = false;

        if (unitBoss != null)
        {
			Time.timeScale = 1;
			
            // When bSpawnBossBeforeCinema is true, the cinematic is skipped and the boss is
            // spawned directly below.
            if (bSpawnBossBeforeCinema == false)
                cinematicEventController.Play(CompletedCinematicEvent, unitBoss, Singleton<SpawnManager>.instance.iCurBossCinemaData);
            else
                bEndCinematicEvent = true;
        }
        else
        {
            bEndCinematicEvent = true;
        }

        // Polls every 0.1 s until bEndCinematicEvent is true. It is already true here whenever the
        // cinematic was not started.
        while (bEndCinematicEvent == false)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // A boss still unspawned at this point appears with the spawn flash.
        if (unitBoss.isSpawn == false)
        {
            Effect eff = Singleton<EffectPool>.instance.GetEffect(25);
            eff.PlayEffect(unitBoss.tr.position);
            unitBoss.Spawn(true);
        }

        BattleUI.SetBoss(unitBoss, 3);

        // Resets the boss-summon timer now that the boss is in play.
        UIBattleAddon_PersonalRaid.instance.ResetBossWraith();

        AddCurrentAreaUnit(unitBoss);

        yield return new WaitForSeconds(1);

        Time.timeScale = OldTimeScale;
		
        while (true)
        {
            // Needs both the camera at this area's target and every AI controller in Wait before
            // moving to BattleReady.
            if (cameraMover.IsReachedTarget(currentArea) && CheckStateAIControllers(AIController.State.Wait))
            {
                battleState = BattleState.BattleReady;
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }

        SetActiveCurrentTrigger();
        CompletedMoveArea();
    }

    /// <summary>
    /// Spawns only heroes of the current area that are not yet spawned, each placed on its spawn
    /// point, 0.3 s apart. For example, a party of 4 takes 1.2 s.
    /// </summary>
    private IEnumerator MyUnitSpawn()
    {
        InitSpawnPointByFormation();

        //시작 전용 MyUnit Spawn
        for (int i = 0; i < MyUnit.Count; ++i)
        {
            Unit Hero = MyUnit[i];

            if (Hero.isSpawn == true) continue;
            // Heroes of other parties stay hidden until their area becomes current.
            if (Hero.area != currentArea) continue;

            SpawnPoint sp = GetSpawnPoint(Hero.spawnPointIndex);
            Hero.tr.position = sp.transform.position;
            Hero.tr.rotation = sp.transform.rotation;

            Hero.Spawn(true);

            AddCurrentAreaUnit(Hero);

            Effect eff = Singleton<EffectPool>.instance.GetEffect(25);
            eff.PlayEffect(Hero.tr.position);

            yield return new WaitForSeconds(0.3f);
        }

        // 파티원이 로드된 후 스킬의 쿨타임, 변신상태를 확인하여 UI에 적용합니다.
        BattleUI.UpdateUnitSkill(true);
        // Skill UI is refreshed after the loop, so it reflects all heroes of the new party.
        BattleUI.UpdateAutoSkill();
    }

	//Wave의 등장 신호.
    protected override IEnumerator BattleReady()
    {
        // Dragging is enabled here, which also turns IsChangeCameraMode on.
        cameraMover.enableDrag = true;
        yield return new WaitForSeconds(0);
        yield return new WaitForSeconds(0.2f);

        ChangeStateAIControllers(AIController.State.Ready, -1, false);

        // The wave clock restarts here, so enemy spawn delays count from this point.
        CurrentWaveStartTime = Time.time;

        battleState = BattleState.BattleBegin;
    }

    protected override IEnumerator BattleBegin()
    {
        areaClearType = AreaClearType.None;

        BattleBeginStartTime = Time.time;
        // BattleStartTime is set only on the first party's BattleBegin. Later parties keep it, so
        // fBattleTime spans all parties, including the moving phases between them.
        if (BattleStartTime <= 0.0f)
        {
            BattleStartTime = Time.time;

            UIBattleAddon_PersonalRaid.instance.BattleStart();
        }

        for (int i = 0; i < CurrentAreaUnits.Count; ++i)
        {
            for (int p = 0; p < CurrentAreaUnits[i].Buffer.Count; ++p)
                CurrentAreaUnits[i].Buffer[p].StartBattleState(BattleState.BattleBegin);
        }

        while (true)
        {
            // Checks every 0.1 s until the area is cleared or failed, spawning and waking enemies
            // between checks.
            areaClearType = CheckAliveUnits();
            if (areaClearType != AreaClearType.None)
            {
                break;
            }

            UpdateCurrentAreaUnits();
            yield return new WaitForSeconds(0.1f);
        }

        BattleBeginStartTime = 0;
        battleState = BattleState.BattleEnd;
    }

    /// <summary>
    /// Boss death is checked first, so it counts as a clear even if the heroes died in the same
    /// tick. When no enemies and no heroes are left, the clear check also wins over the fail check.
    /// </summary>
    protected override AreaClearType CheckAliveUnits()
    {
        if(unitBoss != null && unitBoss.isDied == true)
        {
            for (int i = 0; i < GetCurrentAreaUnitNum(); ++i)
            {
                Unit ut = GetCurrentAreaUnit(i);

                if (ut.GetTeamIndex() == 0)
                    continue;

                // Kills every spawned enemy left in the area when the boss dies.
                if (ut.isDied == false && ut.isSpawn == true)
                    ut.Died();
            }

            return AreaClearType.Clear;
        }

        if (GetAliveEnemyNum() == 0)
        {
            return AreaClearType.Clear;
        }

        if (GetAliveMyUnitNum() == 0)
        {
            return AreaClearType.Fail;
        }

        return AreaClearType.None;
    }

    /// <summary>
    /// The first loop looks for any enemy of the current area and wave that is not dead. Unspawned
    /// enemies count as alive. If none is found, the wave advances and its clock restarts.
    /// </summary>
    protected override void UpdateCurrentAreaUnits()
    {
        int iAliveUnit = 0;
        for (int i = 0; i < ListUnit.Count; ++i)
        {
            Unit ut = ListUnit[i];

            if (ut.GetTeamIndex() == 0)
                continue;

            if (ut.area != currentArea)
                continue;

            if (ut.isSpawn == true && ut.isDied == true)
                continue;

            if (ut.wave != currentWave)
                continue;

            ++iAliveUnit;
            break;
        }

        if (iAliveUnit == 0)
        {
            ++CurrentWave;

            CurrentWaveStartTime = Time.time;
        }

        for (int i = 0; i < ListUnit.Count; ++i)
        {
            Unit ut = ListUnit[i];

            if (ut.GetTeamIndex() == 0)
                continue;

            if (ut.area != currentArea)
                continue;

            if (ut.wave != currentWave)
                continue;

            // Summoned units are left out of the spawn and wake-up handling below.
            if (ut.isSummon == true)
                continue;

            if (ut.isSpawn == true)
            {
                if (ut.isDied == false && ut.GetAIState() == AIController.State.Wait)
                    ut.ChangeAIState(AIController.State.FindTarget, true);
            }
            else
            {
                if (ut.wave == currentWave)
                {
                    // Spawns an enemy once its delay has passed since the wave start. For example,
                    // with shouldSpawnTime 5 and a wave start at 100, it spawns at the first 0.1 s
                    // tick at or after 105.
                    if (CurrentWaveStartTime + ut.shouldSpawnTime <= Time.time)
                    {
                        SpawnPoint sp = GetSpawnPoint(ut.spawnPointIndex);
                        ut.tr.position = sp.transform.position;
                        ut.tr.rotation = sp.transform.rotation;

                        ut.Spawn(true);
                        // HP is refilled to max on every spawn.
                        ut.SetHP(ut.GetMaxHP());

                        AddCurrentAreaUnit(ut);

                        // 소환시 몬스터 등장 이펙트
                        Effect eff = Singleton<EffectPool>.instance.GetEffect(25);
                        eff.PlayEffect(ut.tr.position);
                    }
                }
            }
        }
    }

    //Boss 퀘스트의 경우 모든 몬스터가 사라진 시점에 BattleExit 로 넘어간다.
    protected override IEnumerator BattleEnd()
    {
        // A boss kill records the time, closes the raid UI and starts the victory cinematic in
        // parallel with the AI wait below.
        if(areaClearType == AreaClearType.Clear && unitBoss.isDied == true)
        {
            // 전투 시간은 Cinema 연출 시간을 포함한다.
            fBattleTime = Time.time - BattleStartTime;

            BattleUI.ClearBattleUI();

            UIBattleAddon_PersonalRaid.instance.CloseUI();

            StartCoroutine(CinematicVictory());
        }

        while (!CheckStateAIControllers(AIController.State.Wait))
        {
            // Reissues the Wait order every 0.5 s until every controller complies.
            ChangeStateAIControllers(AIController.State.Wait, -1, false);

            yield return new WaitForSeconds(0.5f);
        }

        if (areaClearType == AreaClearType.Clear)
        {
            clearArea = 1;
            LocalClearAreaProc();
            battleState = BattleState.BattleExit;
        }
        else
        {
            // On failure, skips forward past parties with no filled slots. For example, with 3
            // parties, party 0 failing and parties 1 and 2 empty, currentArea climbs to 4, which
            // is past MaxArea, and the battle exits as a loss.
            int iPartyNumber = Singleton<AccountInfo>.instance.PartyManager.iCurPartyNumber + 1;
            while (iPartyNumber <= Singleton<AccountInfo>.instance.PartyManager.GetMaxPartyCount())
            {
                ++CurrentArea;
                PartyInfo Party = Singleton<AccountInfo>.instance.PartyManager.GetParty(iPartyNumber);

                if (Party == null || Party.GetExistSlotCount() > 0)
                    break;

                ++iPartyNumber;
            }

            if (currentArea > MaxArea)
            {
                // 전투 시간은 Cinema 연출 시간을 포함하지 않는다.
                fBattleTime = Time.time - BattleStartTime;

                BattleUI.ClearBattleUI();

                UIBattleAddon_PersonalRaid.instance.CloseUI();

                battleState = BattleState.BattleExit;
            }
            else
            {
                // Another party remains, so BattleMoving brings the boss back and spawns that
                // party.
                battleState = BattleState.BattleMoving;
            }
        }

        //전투 완료 후 유닛들 다 둠.
        if (battleState == BattleState.BattleExit)
        {
            for (int i = 0; i < GetUnitNum(); ++i)
            {
                Unit ut = GetUnit(i);
                
                // On a clear, despawns every non-boss unit whose real team index is not 0.
                if (areaClearType == AreaClearType.Clear && ut.thisGameObject && ut != unitBoss && ut.GetRealTeamIndex() != 0)
                    ut.Spawn(false);

                // Only inactive units release their resources; active ones, such as a boss still
                // shown, keep them.
                if (ut.thisGameObject.activeSelf == true)
                    continue;
                
                ut.ClearResource();
            }

            // Unused meshes and assets are freed and a collection is forced before leaving the
            // battle.
            MeshPool.instance.DestroyUnused();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }

    public override void Exit()
    {
        // Clears party friends, fades all music over 1 s, then opens the result window with the
        // clear flag and fBattleTime when map info exists.
        Singleton<AccountInfo>.instance.PartyManager.PartyFriendClear();

        Singleton<MusicManager>.instance.StopAllMusic(1.0f);

        ResMap Map = SceneController.MapInfo;
        if (Map != null)
        {
            BattleUI.OpenResultWindow_PersonalRaid(Map, areaClearType == AreaClearType.Clear, fBattleTime);
        }

        Singleton<AccountInfo>.instance.BattleGain.ClearAll();

        //예약된 전투알림 Timer 초기화
        AlarmManager.instance.BattleEnd();
    }

    /// <summary>
    /// Builds a hero unit for every filled slot of every party. All of them are created unspawned
    /// and tagged with area p + 1, so MyUnitSpawn shows only the active party.
    /// </summary>
    protected override void SetupMyUnits()
    {
        //PartyInfo로 받아온 후에 Unit를 생성하지만 기존과 달리 번호체계가 다르다. Remote도 그렇고..;
        for (int p = 0; p < Singleton<AccountInfo>.instance.PartyManager.GetMaxPartyCount(); p++)
        {
            PartyInfo Party = Singleton<AccountInfo>.instance.PartyManager.GetParty(p);

            for (int i = 0; i < Party.GetSlotCount(); i++)
            {
                long Heroes_UID = Party.GetPartySlotUID(i, true);

                if (Heroes_UID <= 0)
                    continue;

                GameObject obj = Instantiate(UnitPrefab) as GameObject;

                //로컬에서 필요하지 않는 name은  team+a+p
                int SlotIndex = p * 10 + i;
                obj.name = string.Format(MyUnitNameFormat, SlotIndex);

                Unit ut = obj.AddComponent<Unit>();

                HeroInfo CharInfo = Singleton<AccountInfo>.instance.Heroes[Heroes_UID];
                SpawnDataNonEncrypt Sd = new SpawnDataNonEncrypt();
                Sd.AreaIndex = 0;
                Sd.Wave = 0;
                Sd.SpawnTime = 0.0f;
                // Each party reuses team 0's start point for its slot number, so every party
                // starts from the same points.
                Sd.SpawnPointIndex = FindPlayerStartPoint(0, i).Index;
                ut.Create(this, CharInfo, 0, Sd);
                ut.area = p + 1;
                // Heroes enter with half of their max mana.
                ut.SetMana(ut.GetMaxMana() * 0.5f);

                AddUnit(ut);
                MyUnit.Add(ut);
                ut.Spawn(false);
            }
        }
    }

    // 별자리 버프가 있는 유닛 체크
    protected override void ApplyUnitConstellationBuff()
    {
        // Only units with real team index 0 receive the account's constellation buff. A max-HP
        // rating buff recomputes stats and refills HP to the new max.
        Singleton<AccountInfo>.instance.PartyManager.party.UpdatePartyBuff();

        for (int i = 0; i < GetUnitNum(); ++i)
        {
            Unit ut = GameController.GC.GetUnit(i);
            ConstellationBuff buffInfo = null;

            //플레이어만 로컬의 정보를 가지도록 한다.
            if (ut.GetRealTeamIndex() == 0)
            {
                buffInfo = Singleton<AccountInfo>.instance.ConstellationBuffInfo;

                if (buffInfo == null)
                    continue;

                ut.ConstellationBuffInfo = buffInfo;

                if(ut.ConstellationBuffInfo != null && ut.ConstellationBuffInfo.Stat.fAdd_MaxHPRating != 0)
                {
                    ut.UpdateBuffer();
                    ut.SetHP(ut.GetMaxHP());
                }
            }
        }
    }

    /// <summary>
    /// Creates enemies from spawn data for areas 0 and 1 only, one list per area, all unspawned.
    /// Tower types get Unit_Tower.
    /// </summary>
    protected override void SetupEnemies()
    {
        //SpawnManager는 GameController 밖에서 LineIndex && Point를 잡아 시작한다.
        int iCurAreaIndex = 1;

        List<Unit>[] aListEnemies = new List<Unit>[iCurAreaIndex + 1];

        for (int i = 0; i <= iCurAreaIndex; ++i)
        {
            aListEnemies[i] = new List<Unit>();

            List<SpawnData> aSpawnData = Singleton<SpawnManager>.instance.GetAreaSpawnData(i);

            for (int j = 0; j < aSpawnData.Count; ++j)
            {
                GameObject obj = Instantiate(UnitPrefab) as GameObject;

                ResCreature Res = Singleton<ResourceManager>.instance.GetResCreature(aSpawnData[j].UnitIndex);

                Unit ut = null;
                if (Res.Type == ResCreature.eType.TowerA || Res.Type == ResCreature.eType.TowerB)
                {
                    ut = obj.AddComponent<Unit_Tower>();
                }
                else
                {
                    ut = obj.AddComponent<Unit>();
                }

                obj.name = string.Format(EnemyNameFormat, i, j);

                NPCInfo CharInfo = new NPCInfo(1, (long)aSpawnData[j].UnitIndex);
                CharInfo.level = aSpawnData[j].UnitLevel;
                CharInfo.grade = aSpawnData[j].UnitGrade;
                CharInfo.allSkillLevel = aSpawnData[j].UnitSkillLevel;
                ut.Create(this, CharInfo, 1, aSpawnData[j]);

                AddUnit(ut);
                ut.Spawn(false);

                aListEnemies[i].Add(ut);

                //For Boss If Exist
                if (Res.Type == ResCreature.eType.Boss)
                {
                    for (int l = 0; l < ut.Skills.Count; l++)
                    {
                        // Each boss rescans its skills, so SkillWraith ends as the last boss's
                        // first Skill_Bosscry2, or null if that boss has none.
                        SkillWraith = ut.Skills[l] as Skill_Bosscry2;

                        if (SkillWraith != null)
                            break;
                    }
                }
            }
        }

        SetupEnemiesDropInfo(aListEnemies);
    }

    //LocalArea Gain
    protected override void SetupEnemiesDropInfo(List<Unit>[] ListEnemies)
    {
        if (ListEnemies == null || ListEnemies.Length <= 0)
            return;

        for (int i = 0; i < ListEnemies.Length; ++i)
        {
            if (ListEnemies[i] == null || ListEnemies[i].Count <= 0)
                continue;

            BattleGainInfo.AreaInfo Area = Singleton<AccountInfo>.instance.BattleGain.GetAreaInfo(i - 1);
            if (Area == null)
                continue;

            for (int j = 0; j < ListEnemies[i].Count; ++j)
            {
                Unit Enemy = ListEnemies[i][j];

                if (Enemy.res_Creature.Type != ResCreature.eType.Boss)
                    continue;

                HeroInfo info = Enemy.heroInfo;

                if (Area.iGold > 0 || Area.iLuckyGold > 0)
                {
                    // Lucky gold takes precedence over plain gold. For example, with iLuckyGold
                    // 200 and iGold 500, only the lucky drop is added and iGold is left as is.
                    if (Area.iLuckyGold > 0)
                    {
                        info.AddDeadDropItem((int)HeroInfo.DROP_TYPE.PQ_LUCKY);
                        Area.iLuckyGold = 0;
                    }
                    else
                    {
                        info.AddDeadDropItem((int)HeroInfo.DROP_TYPE.Gold);
                        // Each counter is zeroed once its drop is attached to the boss.
                        Area.iGold = 0;
                    }
                }

                if (Area.iKey > 0)
                {
                    info.AddDeadDropItem((int)HeroInfo.DROP_TYPE.PQ_KEY);
                    Area.iKey = 0;
                }

                if (Area.iCrystal > 0)
                {
                    info.AddDeadDropItem((int)HeroInfo.DROP_TYPE.PQ_CRYSTAL);
                    Area.iCrystal = 0;
                }

                return;
            }
        }
    }

    /// <summary>
    /// Starts at the slot's start point and follows NextMoveIndex until it reaches a point in
    /// AreaIndex. Returns null if the chain breaks first.
    /// </summary>
    public override SpawnPoint FindSpawnPointAreaBySlot(int iTeamIndex, int AreaIndex, int iSlot)
    {
        SpawnPoint FirstPoint = FindPlayerStartPoint(iTeamIndex, iSlot);
        if (FirstPoint == null)
            return null;

        while (true)
        {
            //원본을 찾아 Point에서 계속 진행합니다.
            if (FirstPoint.AreaIndex == AreaIndex)
                return FirstPoint;

            //원본의 다음 Point를 알아냅니다.
            FirstPoint = GetSpawnPoint(FirstPoint.NextMoveIndex);
            if (FirstPoint == null)
                return null;
        }
    }

    protected override void SetLastDiedEnemy(Unit ut)
    {
        // Always records the boss, whatever unit actually died.
        LastDiedEnemy = unitBoss;
    }

    /// <summary>
    /// Left empty, so this mode applies nothing through this hook.
    /// </summary>
    protected override void ApplyUnitGlobalBuff()
    {
    }

    //This is only for Boss Skill
    public override void ActionSkillCallback(Unit ut, Skill.ESkillType type, Skill skill)
    {
        // When the caster is the boss, the boss skill message is also shown.
        base.ActionSkillCallback(ut, type, skill);

        if (ut == unitBoss)
            UltimateSkillMessage_Boss.instance.Play(ut, skill);
    }
}
