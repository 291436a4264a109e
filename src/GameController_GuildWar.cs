/*
 * Runs a guild-war battle in which each side starts with one hero on the field and keeps the rest
 * of its party in a ready list, bringing them in by spending summon mana. Setup builds both
 * parties and a hidden enemy tower. The inherited state coroutines then run from the versus intro,
 * through a server start request, to the timed fight and cleanup. During the fight, coroutines
 * regenerate mana and auto-summon for both sides, and the player can also drag a ready hero onto
 * the map with a touch, handled by StartSummon, then UpdateSummonUnitPos each frame, then DoSummon
 * or CancelSummon. Deaths feed back through SommonUnitDied, which refunds mana, recounts active
 * units, awards stars and reveals the tower.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ClientNet;
using ErrorCode = PD.Common.ErrorCode;
using PD.Common;

public class GameController_GuildWar : GameController
{
    /// <summary>
    /// Prefix joined with the constellation enum name to form the map effect's asset path in
    /// AttachMapConstellationEffect.
    /// </summary>
    const string strMapConstellationEff = "FX_GuildWar_FxSet_";

    /// <summary>
    /// Seconds an auto-summon waits after all its checks pass, before it calls DoSummon.
    /// </summary>
    public static float fAutoSummonDelay = 1.5f;
    /// <summary>
    /// Interval in seconds between each +1 mana tick for both sides in RegenSummonMana.
    /// </summary>
    public static float fRegenManaTime = 2.0f;
    /// <summary>
    /// Scale handed to SimpleSlow.SlowStart while the player drags a hero to summon it.
    /// </summary>
    public static float fSummonSlowScale = 0.1f;
	/// <summary>
	/// Mana refunded to a side when one of its non-summon units dies, capped at iMaxSummonMana;
	/// with mana at 15 the refund gives 22, which is clipped to 20.
	/// </summary>
	public static int iDieRegenMana = 7;

    /// <summary>
    /// Seconds left in the fight, recomputed on each 0.1 s tick of BattleBegin; zero or less ends
    /// the fight as a Fail.
    /// </summary>
    public float fReaminBattleTime;

    /// <summary>
    /// Enemy heroes that have died at least once, plus one if the spawned tower has died; rebuilt
    /// from scratch in UpdateGetStar and shown in the result window on Exit.
    /// </summary>
    private int iKillCount;

    /// <summary>
    /// Hero currently being dragged for a manual summon; null when no drag is active.
    /// </summary>
    Unit SummoningUnit;
    /// <summary>
    /// Spawned, living units per side, as counted by CalcMySummonCount and CalcEnemySummonCount;
    /// auto-summon compares them against iMaxSummonCount.
    /// </summary>
    public int iMySummonCount;
    public int iEnemySummonCount;
    public readonly int iMaxSummonMana = 20; // 소환 마나
    public readonly int iMaxSummonCount = 5; // 동시 소환 가능 최대 인원
    public readonly int iGetStarDieCount = 5; // 적 소환인원을 몇명 잡아야 별을 얻는지
    /// <summary>
    /// Mana and stars are held in CryptoFloat as floats and exposed through the int properties
    /// below, which truncate on read.
    /// </summary>
    private CryptoFloat encryptedMySummonMana = new CryptoFloat("MySummonMana", 0f);
    private CryptoFloat encryptedGetStar = new CryptoFloat("MyGetStar", 0f);
    /// <summary>
    /// Touch id driving the drag; -100 means no touch, and UpdateSummonUnitPos does nothing while
    /// it holds that value.
    /// </summary>
    private int iSummonTouchID = -100;
    /// <summary>
    /// Player heroes not yet on the field, in party order; auto-summon always takes index 0, and a
    /// hero leaves this list only through a successful DoSummon.
    /// </summary>
    [HideInInspector]
    public List<Unit> MySummonReady = new List<Unit>();
    private CryptoFloat encryptedEnemySummonMana = new CryptoFloat("EnemySummonMana", 0f);
    /// <summary>
    /// Every enemy hero whatever its state, used for star counting and active-unit counts;
    /// EnemySummonReady holds only those still waiting.
    /// </summary>
    [HideInInspector]
    public List<Unit> EnemyHeros = new List<Unit>();
    [HideInInspector]
    public List<Unit> EnemySummonReady = new List<Unit>();

    /// <summary>
    /// Guild tower taken from the map's spawn data; it is created as a ghost and only spawned into
    /// the area after an enemy death.
    /// </summary>
    private Unit_GuildTower EnemyTower;
    public SimpleSlowMotion SimpleSlow;
    protected UIBattleMain_GuildWar BattleUI_GuildWar;

    public override bool isCheck
    {
        get
        {
            return true;
        }
    }

    public int MySummonMana
    {
        get
        {
            return (int)encryptedMySummonMana.value;
        }
        set
        {
            encryptedMySummonMana.value = (float)value;
        }
    }

    public int GetStarCount
    {
        get
        {
            return (int)encryptedGetStar.value;
        }
        set
        {
            encryptedGetStar.value = (float)value;
        }
    }

    public int EnemySummonMana
    {
        get
        {
            return (int)encryptedEnemySummonMana.value;
        }
        set
        {
            encryptedEnemySummonMana.value = (float)value;
        }
    }

    protected override void Init()
    {
        base.Init();

        // Effect 25 is precached because both summons and the tower reveal play it from the pool.
        Singleton<EffectPool>.instance.ForcePrecache(25, 3);

        // Death hook that drives mana refunds, star updates and the tower reveal.
        UnitDiedCallbacks += SommonUnitDied;

        AttachMapConstellationEffect();
    }

    void AttachMapConstellationEffect()
    {
        ResMap resMap = Singleton<ResourceManager>.instance.GetResMap(SceneController.MapInfo.Index);
        if (resMap == null)
            return;

        // The map's Continent value is cast to the constellation enum; values at or below Notting
        // or at or above Max get no effect.
        ResCreature.eConstellation Constellation = (ResCreature.eConstellation)resMap.Continent;
        if (Constellation <= ResCreature.eConstellation.Notting || Constellation >= ResCreature.eConstellation.Max)
            return;

        string strEffPath = Utility.Game.AppendString(strMapConstellationEff, Constellation.ToString());

        GameObject eff = ResourceManager.LoadData<GameObject>(AssetBundleNames.Effect, strEffPath, ResourceManager.StringKeys.ext, true);
        if (eff == null)
            return;

        // The instance is placed at the world origin and its reference is not stored, so nothing
        // here removes it later.
        GameObject.Instantiate(eff, Vector3.zero, Quaternion.identity);
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void InitSpawnPoints()
    {
        // Spawn points are found by tag and then disabled, but stay reachable through
        // ListSpawnPoints and DictSpawnPoints; Dictionary.Add throws if two points share an Index.
        GameObject[] ListSpawnPointObj = GameObject.FindGameObjectsWithTag("SpawnPoint");
        ListSpawnPoints.Clear();
        DictSpawnPoints.Clear();

        // SpawnPoint 활성화 스크립트 사용 안함
        for (int i = 0; i < ListSpawnPointObj.Length; i++)
        {
            SpawnPoint sp = ListSpawnPointObj[i].GetComponent<SpawnPoint>();
            ListSpawnPointObj[i].SetActive(false);
            ListSpawnPoints.Add(sp);
            DictSpawnPoints.Add(sp.Index, sp);
        }

        ResMap rm = SceneController.MapInfo;
        Singleton<SpawnManager>.instance.SetSpawnData(rm.SpawnIndex);

        // Limits SetupEnemies to scanning areas 0 and 1 for tower spawn data.
        MaxArea = 1;
    }

    protected override void SetupMyUnits()
    {
        Unit defaultUnit = null;

        // Each party slot with a hero uid above zero gets one unit, built at team 0's start point
        // with full unit mana.
        for (int index = 0; index < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); index++)
        {
            long uid = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(index, true);

            if (uid <= 0)
                continue;

            GameObject unitObj = Instantiate(UnitPrefab) as GameObject;
            unitObj.name = string.Format(GameController.MyUnitNameFormat, index);

            Unit ut = unitObj.AddComponent<Unit>();
            HeroInfo heroInfo = Singleton<AccountInfo>.instance.Heroes[uid];
            SpawnDataNonEncrypt SpawnData = new SpawnDataNonEncrypt();
            SpawnData.AreaIndex = 0;
            SpawnData.Wave = 0;
            SpawnData.SpawnTime = 0.0f;
            SpawnData.SpawnPointIndex = FindPlayerStartPoint(0, 0).Index;
            ut.Create(this, heroInfo, 0, SpawnData);
            ut.SetMana(ut.GetMaxMana());
            ut.area = currentArea;
            AddUnit(ut);
            MyUnit.Add(ut);
            ut.Spawn(index == 0);

            if (index == 0)
            {
                // 예전 방식 그대로
                AddCurrentAreaUnit(ut);
            }
            else
            {
                // 전투 대기 영역에서 대기 시킨다.
                MySummonReady.Add(ut);
            }

            // The party leader becomes the versus-screen model; if no slot holds the leader, the
            // first unit built is used.
            if (defaultUnit == null || heroInfo.uid == Singleton<AccountInfo>.instance.PartyManager.party.GetLeaderHeroUID())
            {
                defaultUnit = ut;
            }
        }

        UIGuildWarVS.instance.SetLeftModel(defaultUnit.model);

        // At this point only the index 0 hero is spawned, so the count starts at one when that
        // slot is filled.
        CalcMySummonCount();
    }

    protected override void SetupFriends()
    {
    }

    protected override void SetupEnemies()
    {
        Unit defaultUnit = null;

        // Mirrors SetupMyUnits for team 1, using the enemy party's hero sequence and leader
        // sequence.
        for (int index = 0; index < (int)Singleton<AccountInfo>.instance.EnemyParty.iMaxPartyCount; ++index)
        {
            long uid = Singleton<AccountInfo>.instance.EnemyParty.HeroSeq[index];

            if (uid <= 0)
                continue;

            GameObject unitObj = Instantiate(UnitPrefab) as GameObject;
            unitObj.name = string.Format(GameController.EnemyNameFormat, index, 0);

            Unit ut = unitObj.AddComponent<Unit>();
            HeroInfo heroInfo = Singleton<AccountInfo>.instance.EnemyParty.Heroes[uid];
            SpawnDataNonEncrypt SpawnData = new SpawnDataNonEncrypt();
            SpawnData.AreaIndex = 0;
            SpawnData.Wave = 0;
            SpawnData.SpawnTime = 0.0f;
            SpawnData.SpawnPointIndex = FindPlayerStartPoint(1, 0).Index;
            ut.Create(this, heroInfo, 1, SpawnData);
            ut.SetMana(ut.GetMaxMana());
            ut.area = currentArea;
            AddUnit(ut);
            EnemyHeros.Add(ut);
            ut.Spawn(index == 0);

            if (index == 0)
            {
                AddCurrentAreaUnit(ut);
                // 상대방은 위치 보낼 일이 없으므로 여기에서 초기 포지션을 잡아준다.
                ApplyDefaultSpawnPoint(ut);
            }
            else
            {
                // 전투 대기 영역에서 대기 시킨다.
                EnemySummonReady.Add(ut);
            }

            if (defaultUnit == null || heroInfo.uid == Singleton<AccountInfo>.instance.EnemyParty.lLeaderHeroSeq)
            {
                defaultUnit = ut;
            }
        }

        UIGuildWarVS.instance.SetRightModel(defaultUnit.model);

        // Scans area 0 through MaxArea inclusive; only entries whose creature type is Guildtower
        // become a unit, and if several exist EnemyTower ends up as the last one.
        for (int Area = 0; Area <= MaxArea; ++Area)
        {
            List<SpawnData> ListSpawnData = Singleton<SpawnManager>.instance.GetAreaSpawnData(Area);

            if (ListSpawnData == null)
                continue;

            for (int index = 0; index < ListSpawnData.Count; ++index)
            {
                GameObject unitObj = Instantiate(UnitPrefab) as GameObject;

                // 타워 구분을 위해서 res_Creature의 Type을 확인해서 Tower 인지 체크
                ResCreature res_creature = Singleton<ResourceManager>.instance.GetResCreature(ListSpawnData[index].UnitIndex);

                if (res_creature.Type != ResCreature.eType.Guildtower)
                    continue;

                EnemyTower = unitObj.AddComponent<Unit_GuildTower>();
                // Tower names put 100 + index in the second slot of the enemy name format.
                unitObj.name = string.Format(GameController.EnemyNameFormat, Area, 100 + index);
                NPCInfo npcInfo = new NPCInfo(1, ListSpawnData[index].UnitIndex);
                npcInfo.level = ListSpawnData[index].UnitLevel;
                npcInfo.grade = ListSpawnData[index].UnitGrade;
                npcInfo.allSkillLevel = ListSpawnData[index].UnitSkillLevel;
                EnemyTower.Create(this, npcInfo, 1, ListSpawnData[index]);
                AddUnit(EnemyTower);
                // Spawned with Spawn(false) and flagged as a ghost; SommonUnitDied brings it into
                // play later, and UpdateGetStar clears the ghost flag.
                EnemyTower.Spawn(false);
                EnemyTower.isGhost = true;
            }
        }

        CalcEnemySummonCount();
    }

    public override void Exit()
    {
        Singleton<MusicManager>.instance.StopAllMusic(1.0f);

        // The result window gets the stars and kill count as they stand when the battle ends;
        // battle gains are cleared afterwards.
        BattleUI_GuildWar.OpenResultWindow(GetStarCount, iKillCount);

        Singleton<AccountInfo>.instance.BattleGain.ClearAll();

        AlarmManager.instance.BattleEnd();
    }

    protected override void InitBattleUI()
    {
        // The UI is built with a reset transform, initialised, then closed so it stays hidden
        // until BattleWaiting opens it.
        GameObject BattleUIObj = Instantiate(Singleton<ResourceManager>.instance.GetBattleRoot_GuildWarPrefab()) as GameObject;
        Transform BattleUITr = BattleUIObj.transform;
        BattleUITr.localPosition = Vector3.zero;
        BattleUITr.localRotation = Quaternion.identity;
        BattleUITr.localScale = Vector3.one;

        BattleUI_GuildWar = BattleUIObj.GetComponent<UIBattleMain_GuildWar>();

        BattleUI_GuildWar.Init();

        BattleUI_GuildWar.CloseUI();
    }

    public override void ActionSkillCallback(Unit ut, Skill.ESkillType type, Skill skill)
    {
    }

    public override SpawnPoint FindSpawnPointAreaBySlot(int iTeamIndex, int AreaIndex, int iSlot)
    {
        // Worked example: slot 2 on team 0 gives point 7, and on team 1 gives 107.
        int iSpawnPointIndex = 5 + iSlot;   // 5부터 시작

        // 적군 소환 위치 추가
        if (iTeamIndex == 1)
            iSpawnPointIndex += 100;

        SpawnPoint sp = GetSpawnPoint(iSpawnPointIndex);

        return sp;
    }

    protected override IEnumerator BattleWaiting()
    {
        // The unit HUD is hidden during the intro; its previous setting is restored once units are
        // in place.
        bool bSaveHidden = Singleton<UnitInfoHUDManager>.instance.isHidden;
        Singleton<UnitInfoHUDManager>.instance.isHidden = true;

        // Show returns the intro's length, and each half-second poll below is subtracted from it
        // so only the rest is waited afterwards; a 3.0 s intro with two polls leaves 2.0 s.
        float fShowTime = UIGuildWarVS.instance.Show();

        while (CheckStateAIControllers(AIController.State.Wait, false) == false)
        {
            yield return new WaitForSeconds(0.5f);
            fShowTime -= 0.5f;
        }

        if (fShowTime > 0.0f)
            yield return new WaitForSeconds(fShowTime);

        ChangeStateAIControllers(AIController.State.MoveNextArea, 0, false);     // .. 자기 위치로 가세요
        cameraMover.speed = 1.0f;
        cameraMover.ForceCameraIndex(1);    // 짧은 곳이므로 바로 이동
        cameraMover.CloseAreaControlInfo();

        yield return new WaitForSeconds(1.0f);       // 내 진형 보여주기

        BattleUI_GuildWar.OpenUI();

        while (true)
        {
            // Moves on only when the camera has reached the area and every AI is back in Wait,
            // then restores the HUD and switches to BattleReady.
            if ((cameraMover.IsReachedTarget(currentArea) == true) && (CheckStateAIControllers(AIController.State.Wait, false) == true))
            {
                Singleton<UnitInfoHUDManager>.instance.isHidden = bSaveHidden;

                battleState = GameController.BattleState.BattleReady;

                break;
            }

            yield return new WaitForSeconds(0.1f);
        }

        SetActiveCurrentTrigger();
        cameraMover.OpenAreaControlInfo(-1);    // 카메라 정보 열기
    }

    protected override IEnumerator BattleReady()
    {
        // 전투 대기 상태에서는 맵을 드래그해 볼 수 있다.
        cameraMover.enableDrag = true;

        // 게임 맵 초기화가 불려지고 실제 카메라의 가동이 되기 전까지는 본진으로 인식이 안됨
        yield return new WaitForSeconds(0.2f);

        // Units are put in Ready before the start request is sent.
        ChangeStateAIControllers(AIController.State.Ready, -1, false);

        // The request carries the map index and the enemy's user sequence; NetAck_BattleStart
        // handles the reply.
        NetWork_GuildWarBattleStart BattleBegin = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_BATTLE_START, NetAck_BattleStart) as NetWork_GuildWarBattleStart;
        BattleBegin.Send(SceneController.MapInfo.Index, Singleton<AccountInfo>.instance.EnemyParty.UserSeq);

        // This waits until NetAck_BattleStart moves the state on. If the server returns an error,
        // the battle returns to the lobby.
        while (battleState == GameController.BattleState.BattleReady)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    private void NetAck_BattleStart(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
        {
            // These two return to the lobby from the packet's own message.
            if (Code != ErrorCode.ERROR_GUILDWAR_NOT_ING && Code != ErrorCode.ERROR_GUILDWAR_BATTLETIME_OVER)
            {
                ReturnLobby();
            }
            return;
        }
						
    	// Moving to BattleBegin is what ends the wait loop in BattleReady.
    	battleState = GameController.BattleState.BattleBegin;
    }

    protected override IEnumerator BattleBegin()
    {
        cameraMover.enableDrag = true;
        areaClearType = AreaClearType.None;

        // The countdown is measured with RealTime.time, while BattleBeginStartTime uses Time.time;
        // BattleStartTime is only set when it has no value yet.
        float RealBeginStartTime = RealTime.time;
        BattleBeginStartTime = Time.time;
        if (BattleStartTime <= 0.0f)
        {
            BattleStartTime = Time.time;
        }

        // All three coroutines loop only while battleState is BattleBegin, so they stop once this
        // method switches to BattleEnd.
        StartCoroutine(MyUnitAutoSummon());

        // 적의 카운트 시작
        StartCoroutine(EnemyAutoSummon());

        StartCoroutine(RegenSummonMana());

        // buff skill
        for (int i = 0; i < CurrentAreaUnits.Count; i++)
        {
            // Buffs of units already in the area are told the battle began; heroes summoned later
            // are not in this list yet.
            for (int j = 0; j < CurrentAreaUnits[i].Buffer.Count; j++)
            {
                CurrentAreaUnits[i].Buffer[j].StartBattleState(GameController.BattleState.BattleBegin);
            }
        }

        NetWork_GuildWarBattleStart BattleBegin = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_GUILDWAR_BATTLE_START , NetAck_BattleStart) as NetWork_GuildWarBattleStart;
        // Total fight length in seconds, read from the battle-start packet object returned for
        // this code.
        float fTotalTime = BattleBegin.fBattleTime;
        while (true)
        {
            // Units are checked before the timer, so a wipe on the last tick ends as Clear or Fail
            // by units; with 180 s total and 180.05 s elapsed, the remaining time is -0.05 and the
            // result is Fail.
            areaClearType = CheckAliveUnits();

            if (areaClearType != AreaClearType.None)
                break;

            fReaminBattleTime = fTotalTime - (RealTime.time - RealBeginStartTime);

            // 시간초과로 인한 Fail
            if (fReaminBattleTime <= 0)
            {
                areaClearType = AreaClearType.Fail;
                break;
            }

            UpdateCurrentAreaUnits();

            yield return new WaitForSeconds(0.1f);
        }

        BattleBeginStartTime = 0.0f;
        battleState = GameController.BattleState.BattleEnd;
        cameraMover.enableDrag = false;
    }

    protected override GameController.AreaClearType CheckAliveUnits()
    {
        // A side is out only when it has no living units and none waiting; Clear is tested first,
        // so if both sides are out at once the result is Clear.
        if (GetAliveEnemyNum() == 0 && EnemySummonReady.Count <= 0)
        {
            return AreaClearType.Clear;
        }

        if (GetAliveMyUnitNum() == 0 && MySummonReady.Count <= 0)
        {
            return AreaClearType.Fail;
        }

        return AreaClearType.None;
    }

    protected override void UpdateCurrentAreaUnits()
    {
        // Any area unit sitting in Wait is pushed to FindTarget on each tick, so idle units resume
        // looking for targets.
        for (int i = 0; i < GameController.GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit unit = GameController.GC.GetCurrentAreaUnit(i);
            {
                if (unit.GetAIState() == AIController.State.Wait)
                    unit.ChangeAIState(AIController.State.FindTarget, false);
            }
        }
    }

    protected override IEnumerator BattleEnd()
    {
        // Keeps ordering every AI to Wait, every half second, until all of them report Wait.
        while (CheckStateAIControllers(AIController.State.Wait, false) == false)
        {
            ChangeStateAIControllers(AIController.State.Wait, -1, false);

            yield return new WaitForSeconds(0.5f);
        }

        if (areaClearType == AreaClearType.Clear)
        {
            battleState = BattleState.BattleExit;
        }
        else
        {
            battleState = BattleState.BattleExit;
        }

        BattleUI_GuildWar.ClearBattleUI();

        if (battleState == BattleState.BattleExit)
        {
            // Units whose objects are inactive, such as a hero whose summon was cancelled, release
            // their resources; unused meshes and assets are then freed and a garbage collection
            // forced.
            for (int i = 0; i < GetUnitNum(); ++i)
            {
                Unit hero = GetUnit(i);
                if (hero.thisGameObject.activeSelf == false)
                {
                    hero.ClearResource();
                }
            }

            MeshPool.instance.DestroyUnused();

            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }

    protected override void ApplyUnitGlobalBuff()
    {
    }

    protected override void Update()
    {
        base.Update();
        // Runs every frame so the dragged hero follows the touch.
        UpdateSummonUnitPos();
    }

    IEnumerator RegenSummonMana() // 코루틴으로 처리할만한 게 없을 거 같기는 하다.
    {
        // The loop ends once the player's ready list is empty, and that also ends the enemy's mana
        // ticks; at 19 mana one tick gives 20, and it then stays there.
        while (battleState == BattleState.BattleBegin && MySummonReady.Count > 0)
        {
            yield return new WaitForSeconds(GameController_GuildWar.fRegenManaTime);

            if (MySummonMana < iMaxSummonMana)
                ++MySummonMana;

            if (EnemySummonMana < iMaxSummonMana)
                ++EnemySummonMana;
        }
    }

    private void SommonUnitDied(Unit UtDied)
    {
        if (UtDied.isSummon == true)
            return;			// 소환수사망 무시

        // Team 0 deaths recount the player's active units and refund mana; every other death goes
        // to the enemy branch.
        if (UtDied.GetRealTeamIndex() == 0)
        {
            CalcMySummonCount();
            MySummonMana += iDieRegenMana;
            if (MySummonMana > iMaxSummonMana)
                MySummonMana = iMaxSummonMana;
        }
        else
        {
            // Stars are recomputed before the tower check, so the death that first reveals the
            // tower cannot count the tower's own death.
            UpdateGetStar();
            CalcEnemySummonCount();
            EnemySummonMana += iDieRegenMana;
            if (EnemySummonMana > iMaxSummonMana)
                EnemySummonMana = iMaxSummonMana;

            // The first enemy death spawns the tower, sets it to Ready, adds it to the area and
            // plays effect 25 at its position.
            if (EnemyTower.isSpawn == false)
            {
                EnemyTower.Spawn(true);
                EnemyTower.ChangeAIState(AIController.State.Ready, true);
                AddCurrentAreaUnit(EnemyTower);

                Effect effect = Singleton<EffectPool>.instance.GetEffect(25, null, false, false, true);
                effect.PlayEffect(EnemyTower.tr.position);
            }
        }
    }

    private void UpdateGetStar()
    {
        // Worked example with 10 enemy heroes: 4 kills returns early, 6 gives 1 star, 10 gives 2
        // stars, and 10 plus a dead tower gives 11, which is above 10, so 3 stars.
        int Star = 0;
        iKillCount = 0;
        
        // 몇명을 잡았는지 체크
        for (int n = 0; n < EnemyHeros.Count; ++n)
        {
            Unit ut = EnemyHeros[n];
            
            if (ut.iDiedCount < 1)
                continue;

            ++iKillCount;
        }

        // 타워도 scale이 줄어드니까 이걸로 체크
        if (EnemyTower.isGhost && iKillCount >= EnemyHeros.Count)
        {
            EnemyTower.isGhost = false;
        }

        // 타워도 체크
        if (EnemyTower.isSpawn && EnemyTower.isDied)
        {
            ++iKillCount;
        }

        // 별을 얻을 만큼 잡지 못했으면,
        if (iKillCount < iGetStarDieCount)
        {
            return;
        }

        if (iKillCount > EnemyHeros.Count)           // 타워를 파괴한 경우
        {
            Star = 3;
        }
        else if (iKillCount >= (2 * iGetStarDieCount))    // 2/3 이상 잡음
        {
            Star = 2;
        }
        else if (iKillCount >= (1 * iGetStarDieCount))    // 1/3 이상 잡음
        {
            Star = 1;
        }

        // Stars only ever rise; a higher value is pushed to the UI and, for 1 or 2 stars, reported
        // mid-battle with the map index, star count and enemy user sequence, while 3 stars sends
        // nothing here.
        if (GetStarCount < Star)
        {
            GetStarCount = Star;
            BattleUI_GuildWar.SetGetStarCount(Star);


            if (Star < 3)
            {
                NetWork_GuildWarMiddle GuildWarMiddle = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_MIDDLE, null) as NetWork_GuildWarMiddle;
                GuildWarMiddle.Send(SceneController.MapInfo.Index, GetStarCount , Singleton<AccountInfo>.instance.EnemyParty.UserSeq);
            }
        }
    }


    public int GetSummonManaCost(Unit Hero)
    {
		// Every hero costs the same 7 mana; the Hero argument is not read.
		return 7;
    }

    void ApplyDefaultSpawnPoint(Unit Hero)
    {

        int iSpawnPointIndex = 5;   // 본진 한개와 적소환 위치 10개 제외 

        // 이게 팀별 시작위치가 달라서 어쩔 수 없이 지원 타입별 위치 값을 가질 수 밖에 없다.
        // 기존의 Id 계산식으로 했을 때 무조건 적 소환 위치는 +100 해야 하니까...
        if (Hero.res_Creature.Class == ResCreature.eClass.RangeDeal ||
            Hero.res_Creature.Class == ResCreature.eClass.Support)
            ++iSpawnPointIndex;

        // 적군 소환 위치 추가
        if (Hero.GetRealTeamIndex() == 1)
            iSpawnPointIndex += 100;

        // Example: a Support hero on team 1 gets 5 + 1 + 100 = 106, and a hero of any other class
        // on team 0 gets 5; both position and rotation are copied.
        SpawnPoint sp = GetSpawnPoint(iSpawnPointIndex);

        Hero.tr.position = sp.transform.position;
        Hero.tr.rotation = sp.transform.rotation;
    }

    /// <summary>
    /// The hero is placed at its default point, activated, held in Wait and drawn with the Hidden
    /// shader while slow motion runs; DoSummon or CancelSummon must follow to end slow motion and
    /// clear the touch id.
    /// </summary>
    public void StartSummon(int iTouchID, Unit Hero)
    {
        if (Hero == null)
            return;

        iSummonTouchID = iTouchID;

        SummoningUnit = Hero;
        ApplyDefaultSpawnPoint(SummoningUnit);

        SummoningUnit.thisGameObject.SetActive(true);
        SummoningUnit.ChangeAIState(AIController.State.Wait, true);
        SummoningUnit.AddShaderType(Unit.ShaderType.Hidden);

        SimpleSlow.SlowStart(GameController_GuildWar.fSummonSlowScale);
    }

    void UpdateSummonUnitPos()
    {
        if (SummoningUnit == null || iSummonTouchID == -100)
            return;

        UICamera.MouseOrTouch targetTouch = UICamera.GetTouch(iSummonTouchID, false);
        if (targetTouch == null)
            return;

        Vector3 ScreenPos;

        // The touch position is cast as a ray from the main camera; the hero moves only when the
        // pick hits, so it stays at the last valid point otherwise.
        Ray ray = UnityEngine.Camera.main.ScreenPointToRay(targetTouch.pos);

        if (PlayerController.pc.GetPickPoint(ref ray, out ScreenPos) == true)
        {
            SummoningUnit.tr.position = ScreenPos;
        }
    }

    public void DoSummon(Unit Hero)
    {
        // Does nothing outside BattleBegin, which also covers an auto-summon that resumes after
        // its delay once the fight is over.
        if (battleState != BattleState.BattleBegin)
            return;

        int ManaCost = GetSummonManaCost(Hero);

        int iMana = 0;
        if (Hero.GetRealTeamIndex() == 0)
            iMana = MySummonMana;
        else
            iMana = EnemySummonMana;

        // CancelSummon only acts on the dragged hero, so a short-mana auto-summon just returns and
        // is tried again on a later poll.
        if (iMana < ManaCost)
        {
            // 마나가 부족함.
            CancelSummon(Hero);
            return;
        }

        if (Hero == SummoningUnit)
        {
            SummoningUnit.RemoveShaderType(Unit.ShaderType.Hidden);
        }

        Hero.Spawn(true);
        Hero.ChangeAIState(AIController.State.Ready, true);
        AddCurrentAreaUnit(Hero);

        Hero.CheckPenetrateAndMove();

        Effect effect = Singleton<EffectPool>.instance.GetEffect(25, null, false, false, true);
        effect.PlayEffect(Hero.tr.position);

        // Recounting after Spawn includes the new hero; with mana 9 and cost 7, 2 remains. Drag
        // state is cleared only when this was the dragged hero.
        if (Hero.GetRealTeamIndex() == 0)
        {
            CalcMySummonCount();
            MySummonMana -= ManaCost;
            MySummonReady.Remove(Hero);
            BattleUI_GuildWar.UpdateSummonUnits();
            if (Hero == SummoningUnit)
            {
                SimpleSlow.SlowEnd();
                iSummonTouchID = -100;
                SummoningUnit = null;
            }
        }
        else
        {
            CalcEnemySummonCount();
            EnemySummonMana -= ManaCost;
            EnemySummonReady.Remove(Hero);
        }
    }

    public void CancelSummon(Unit Hero)
    {
        // Only the dragged hero can be cancelled; it is hidden but stays in MySummonReady for
        // another try.
        if (SummoningUnit != Hero)
            return;

        SummoningUnit.RemoveShaderType(Unit.ShaderType.Hidden);
        SummoningUnit.thisGameObject.SetActive(false);
        iSummonTouchID = -100;
        SummoningUnit = null;

        SimpleSlow.SlowEnd();
    }

    void CalcMySummonCount()
    {
        iMySummonCount = 0;

        // Counts only spawned, living heroes, including the index 0 hero placed at setup.
        for (int n = 0; n < MyUnit.Count; ++n)
        {
            Unit ut = MyUnit[n];

            // 자리를 차지 하지 않은 소환전에는 1,2,3, ... 5 까지만 가능하다
            if (ut.isSpawn == false)
                continue;

            if (ut.isDied == true)
                continue;

            iMySummonCount++;
        }
    }

    void CalcEnemySummonCount()
    {
        iEnemySummonCount = 0;
        for (int n = 0; n < EnemyHeros.Count; ++n)
        {
            Unit ut = EnemyHeros[n];

            // 자리를 차지 하지 않은 소환전에는 1,2,3, ... 5 까지만 가능하다
            if (ut.isSpawn == false)
                continue;

            if (ut.isDied == true)
                continue;

            iEnemySummonCount++;
        }
    }

    /// <summary>
    /// Acts only while the player's auto-summon toggle is on; after the cap, list and mana checks
    /// pass, it waits fAutoSummonDelay and summons the front hero, and DoSummon rechecks the state
    /// and mana.
    /// </summary>
    IEnumerator MyUnitAutoSummon()
    {
        while (battleState == BattleState.BattleBegin)
        {
            yield return new WaitForSeconds(0.1f);

            if (PlayerController.pc.GuildWarAutoSummon == false)
                continue;
            
            if (iMySummonCount >= iMaxSummonCount)
                continue;

            if (MySummonReady.Count <= 0)
                continue;
                        
            int iManaCost = GetSummonManaCost(MySummonReady[0]);
            if (MySummonMana < iManaCost)
                continue;

            if (GameController_GuildWar.fAutoSummonDelay > 0.0f)
                yield return new WaitForSeconds(GameController_GuildWar.fAutoSummonDelay);

            Unit Hero = MySummonReady[0];

            ApplyDefaultSpawnPoint(Hero);

            DoSummon(Hero);
        }
    }

    /// <summary>
    /// Runs the same checks for the enemy with no toggle, so the enemy side always summons on its
    /// own whenever it has mana and a free place.
    /// </summary>
    IEnumerator EnemyAutoSummon()
    {
        while (battleState == BattleState.BattleBegin)
        {
            yield return new WaitForSeconds(0.1f);

            if (EnemySummonReady.Count <= 0)
                continue;
            
            if (iEnemySummonCount >= iMaxSummonCount)
                continue;

            int iManaCost = GetSummonManaCost(EnemySummonReady[0]);
            if (EnemySummonMana < iManaCost)
                continue;

            if (GameController_GuildWar.fAutoSummonDelay > 0.0f)
                yield return new WaitForSeconds(GameController_GuildWar.fAutoSummonDelay);

            Unit Hero = EnemySummonReady[0];

            ApplyDefaultSpawnPoint(Hero);

            DoSummon(Hero);
        }
    }

}
