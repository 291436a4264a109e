/*
 * Runs a guild raid fight against a boss in which the score is the damage dealt to it. The boss's
 * starting HP comes from the guild-raid start packet, or 1e8 in practice mode. It is applied with
 * a max HP from the main packet whenever ResetWaveAndCheckBoss finds the boss. Each damage event
 * that is not an evasion then adds to the score and updates the score panel. HP and score are held
 * in crypto wrappers, and their setters keep plain Display copies in step.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameController_Raid : GameController
{
    // 보스 HP의 시작 수치 (보스 max hp가 아닙니다)
    [HideInInspector]
    public double DisplayStartHP = 0;
    CryptoBigDoubleWithString encryptedHP = new CryptoBigDoubleWithString(UnitStat.StringKey.HP);
    
    /// <summary>
    /// The setter writes the crypto value and DisplayStartHP together, so assign through this
    /// property rather than to either field.
    /// </summary>
    public double StartHP
    {
        get { return encryptedHP.value; }
        set 
        { 
            encryptedHP.value = value;
            DisplayStartHP = value;
        }
    }

    // 보스 Score (Displayed)
    [HideInInspector]
    public double DisplayScore = 0;
    CryptoBigDoubleWithString encryptedScore = new CryptoBigDoubleWithString(UnitStat.StringKey.HP);
    /// <summary>
    /// Running damage total; the setter updates DisplayScore along with the crypto value.
    /// </summary>
    public double fScore 
    {
        get { return encryptedScore.value; }
        set 
        { 
            encryptedScore.value = value;
            DisplayScore = value;
        }
    }
    [HideInInspector]
    public UIBattleRaid_Score ScoreUI;

    public override bool isCheck
    {
        get { return true; }
    }

    protected override void Init()
    {
		base.Init();

        // The score is reset before the start HP is chosen.
        fScore = 0;

        // StartHP 초기화.
        if (SceneController.Mode == eBattleMode.GUILDRAID_PRACTICE)
        {
            StartHP = 1e8;
        }
        else
        {
            // Outside practice, the start packet must already be stored, because BossHP is read
            // from it without a null check.
            NetWork_GuildRaidStart packet = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDRAID_START) as NetWork_GuildRaidStart;
            StartHP = packet.BossHP;
        }
    }

    protected override void InitBattleUI()
    {
        base.InitBattleUI();

        // Score.
        GameObject obj = Instantiate(UIBattleRaid_Score.GetPrefab_UIBattleRaid_Score()) as GameObject;
        Transform trans = obj.transform;
		// Parents the score panel under BattleUI.Anchor_TR and resets its local transform so it
		// sits exactly on the anchor.
		trans.parent = BattleUI.Anchor_TR;
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
        ScoreUI = obj.GetComponent<UIBattleRaid_Score>();
        ScoreUI.InitUI(NetDataManager.ListRaidMembers);
    }

    /// <summary>
    /// Creates heroes only from the current party, with full mana, and spawns them immediately.
    /// </summary>
    protected override void SetupMyUnits()
    {
        // PartyInfo로 받아온 후에 Unit를 생성하지만 기존과 달리 번호체계가 다르다. Remote도 그렇고..;
        // (PQT 소스를 RaidMode에서 강제로 사용하다보니..)

        for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); i++)
        {
			long Heroes_UID = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, true);

            if (Heroes_UID <= 0)
                continue;

            GameObject obj = Instantiate(UnitPrefab) as GameObject;

            // 로컬에서 필요하지 않는 name은  team+a+p
            obj.name = string.Format(MyUnitNameFormat, i);

            Unit ut = obj.AddComponent<Unit>();
            
            HeroInfo CharInfo = Singleton<AccountInfo>.instance.Heroes[Heroes_UID];
            SpawnDataNonEncrypt Sd = new SpawnDataNonEncrypt();
            Sd.AreaIndex = 0;
            Sd.Wave = 0;
            Sd.SpawnTime = 0.0f;
            Sd.SpawnPointIndex = FindPlayerStartPoint(0, i).Index;
            ut.Create(this, CharInfo, 0, Sd);
            ut.SetMana(ut.GetMaxMana());

            AddUnit(ut);
            MyUnit.Add(ut);
            ut.Spawn(true);
        }
    }

    /// <summary>
    /// Builds MaxArea + 1 enemy lists, for areas 0 through MaxArea, all created unspawned.
    /// </summary>
    protected override void SetupEnemies()
    {
        // SpawnManager는 GameController 밖에서 LineIndex && Point를 잡아 시작한다.
        List<Unit>[] aListEnemies = new List<Unit>[MaxArea + 1];

        for (int i = 0; i <= MaxArea; ++i)
        {
            aListEnemies[i] = new List<Unit>();

            List<SpawnData> aSpawnData = Singleton<SpawnManager>.instance.GetAreaSpawnData(i);

            for (int j = 0; j < aSpawnData.Count; ++j)
            {
                GameObject obj = Instantiate(UnitPrefab) as GameObject;
                Unit ut = obj.AddComponent<Unit>();

                obj.name = string.Format(EnemyNameFormat, i, j); 

                NPCInfo CharInfo = new NPCInfo(1, (long)aSpawnData[j].UnitIndex);
                CharInfo.level = aSpawnData[j].UnitLevel;
                CharInfo.grade = aSpawnData[j].UnitGrade;
                CharInfo.allSkillLevel = aSpawnData[j].UnitSkillLevel;
                ut.Create(this, CharInfo, 1, aSpawnData[j]);

                AddUnit(ut);
                ut.Spawn(false);

                aListEnemies[i].Add(ut);
            }
        }

        SetupEnemiesDropInfo(aListEnemies);
    }

    protected override void ResetWaveAndCheckBoss()
    {
        base.ResetWaveAndCheckBoss();

        if (unitBoss != null)
        {
            NetWork_LoadGuildRaidMain packet = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_GUILDRAID_MAIN) as NetWork_LoadGuildRaidMain;
            // StartHP 초기화.
            if (SceneController.Mode == eBattleMode.GUILDRAID_PRACTICE)
            {
                unitBoss.stat.MaxHP = 1e8;
            }
            else
            {
                // Max HP is set before current HP, so SetHP(StartHP) applies against the raid's
                // max.
                unitBoss.stat.MaxHP = packet.BossMaxHP;
            }

            unitBoss.SetHP(StartHP);
            // Reads HP back so StartHP matches what the unit holds after SetHP.
            StartHP = unitBoss.GetHP();

            // Routes every damage event on the boss to TakeDamage_Boss for scoring.
            unitBoss.delegate_TakeDamage += TakeDamage_Boss;
        }
    }

    protected override void CheckBossCinemaShow()
    {
        // Always clears bSpawnBossBeforeCinema, without checking settings or the restart count.
        bSpawnBossBeforeCinema = false;
    }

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

            // The boss is left out of the alive count, so waves keep advancing while it lives.
            if (ut == unitBoss)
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

            if (ut.area != CurrentArea)
                continue;

            // Units with no positive spawn delay are skipped, as is the boss.
            if (ut.shouldSpawnTime <= 0)
                continue;

            if (ut == unitBoss)
                continue;

            if (ut.isSpawn == true)
            {
                if (ut.isDied == false && ut.GetAIState() == AIController.State.Wait)
                    ut.ChangeAIState(AIController.State.MoveToBattleArea, true);
            }
            else
            {
                if (ut.wave == currentWave)
                {
                    if (CurrentWaveStartTime + ut.shouldSpawnTime <= Time.time)
                    {
                        // Spawns the unit once its delay has elapsed, without moving it or
                        // refilling HP.
                        ut.Spawn(true);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Same rule order as the personal raid: a boss death kills the remaining enemies and counts as
    /// a clear, then all enemies dead means clear, then all heroes dead means fail.
    /// </summary>
    protected override AreaClearType CheckAliveUnits()
    {
        // 보스가 죽는 순간을 체크한다.
        if (unitBoss != null && unitBoss.isDied == true)
		{
			for (int i = 0; i < GetCurrentAreaUnitNum(); ++i)
			{
				Unit ut = GetCurrentAreaUnit(i);
				
                if (ut.GetTeamIndex() == 0)
                    continue;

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

    protected override void SetLastDiedEnemy(Unit ut)
    {
        LastDiedEnemy = unitBoss;
    }

    //////////////////////////////////////////////////
	//  RaidMode only
	/////////////////////////////////////////////////    
    public void TakeDamage_Boss(Unit Attacker, Unit Victim, float fDamage, bool bCrit, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        // 회피 무시
		if (bEvasion == true)
			return;
		
        fScore += fDamage;

        ScoreUI.SetScore(fScore);
    }

    public override void Exit()
    {
        Singleton<MusicManager>.instance.StopAllMusic(1.0f);

        PlayerController.SelectedUnit = null;

        // Member uids follow MyUnit order.
        long[] aMemberUID = new long[MyUnit.Count];
        for (int i = 0; i < aMemberUID.Length; ++i)
            aMemberUID[i] = MyUnit[i].heroInfo.uid;

        ResMap Map = SceneController.MapInfo;
        if(Map != null)
        {
            BattleUI.OpenResultWindow_Raid(this, unitBoss, aMemberUID);
        }

        Singleton<AccountInfo>.instance.BattleGain.ClearAll();

        //예약된 전투알림 Timer 초기화
        AlarmManager.instance.BattleEnd();
    }

    protected override void ApplyUnitGlobalBuff()
    {
    }

    //This is only for Boss Skill
    public override void ActionSkillCallback(Unit ut, Skill.ESkillType type, Skill skill)
    {
        base.ActionSkillCallback(ut, type, skill);

        if (ut == unitBoss)
            UltimateSkillMessage_Boss.instance.Play(ut, skill);
    }

    public override void AfterSummonFriend(Unit_Friend friend)
    {
        base.AfterSummonFriend(friend);

        // disable에는 mana 를쌓을 수 없으니 강제로 수치 변경.
        // 친구 소환을 막을 수 없게 한다. (편법..)
        friend.SetMana(1e10f);
    }
}
