/*
 * Pre-spawns a set of hidden clones of the owner and, on use, strikes the owner's target and then
 * places each clone beside a randomly ordered targetable unit. Action stores the target and resets
 * a step counter; the first Active call attacks and the second calls SpawnSummons. When the last
 * clone's anchor is an enemy, the owner and that clone trade places. Clones are registered through
 * AddTarget, Tick removes them after the summon time or on death, and LeaveUnit hides each one and
 * lets the owner try to taunt once none is left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Skill_Disturb : Skill
{
    static readonly string name_ForSeconds = "Disturb_Seconds";
    static readonly string name_DamageRate = "Disturb_DamageRate";

    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    bool bNeedTaunt = false;
    /// <summary>
    /// Counts Active calls since the last Action: 0 runs the attack, 1 spawns the clones, and later
    /// calls only count.
    /// </summary>
    int iActiveCount = 0;
    /// <summary>
    /// Number of clones kept in utSummons, set from Param3; it is also the number of placement
    /// slots used in SpawnSummons.
    /// </summary>
    int MaxCount = 1;
    Unit TargetEnemy = null;
    int iEffectDamage = 0;

    /// <summary>
    /// Created once in SetParameters and reused on every cast; clone i is always paired with
    /// enemies[i] in SpawnSummons.
    /// </summary>
    List<Unit> utSummons = new List<Unit>();
    /// <summary>
    /// Rebuilt on each SpawnSummons call: targetable units, shuffled, then padded by repetition to
    /// MaxCount entries.
    /// </summary>
    List<Unit> enemies = new List<Unit>();
    /// <summary>
    /// Number of clones already placed around each unit in this cast, used to pick the next side
    /// from 1 to 4.
    /// </summary>
    Dictionary<Unit, int> dictSpawnCount = new Dictionary<Unit, int>();

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel); //기본 파라메터 + property

        // Param1 is a percentage, so a table value of 150 becomes a multiplier of 1.5.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        // int.Parse throws when Param3 is not an integer, unlike the TryParse for Param4, which
        // leaves the effect index at 0.
        MaxCount = int.Parse(Res_Skill.Param3);

        int iTempIndex = 0;
        if (int.TryParse(Res_Skill.Param4, out iTempIndex))
        {
            iEffectDamage = iTempIndex;
        }

        PrecacheEffect(iEffectDamage, 1);
        Singleton<EffectPool>.instance.ForcePrecache(3108, MaxCount);

        // Clones are built from the owner's creature index and team and start hidden, so
        // SpawnSummons only has to position and show them.
        for (int i = 0; i < MaxCount; i++)
        {
            Unit ut = GC.Spawn(Owner.res_Creature.Index, Owner.GetTeamIndex(), ResCreature.eType.Clone, Vector3.zero, Quaternion.identity, Owner, this);
            ut.Spawn(false);
            utSummons.Add(ut);
        }
    }

    /// <summary>
    /// Sort comparison that ignores both units and returns -1, 0 or 1 at random, so the enemy order
    /// differs between casts.
    /// </summary>
    private static int Compare(Unit ut1, Unit ut2)
    {
        return UnityEngine.Random.Range(-1, 2);
    }
    void SpawnSummons()
    {
        enemies.Clear();
        dictSpawnCount.Clear();

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if (!Owner.IsCanTarget(ut))
                continue;

            enemies.Add(ut);
        }

        enemies.Sort(Compare);

        int iEnemyCount = enemies.Count;
        // With no targetable units, the owner becomes the only anchor; it shares the owner's team,
        // so the swap block below is skipped.
        if (iEnemyCount == 0)
        {
            enemies.Add(Owner);
        }

        // Cycles over the first iEnemyCount entries until the list reaches MaxCount: A, B with
        // MaxCount 5 becomes A, B, A, B, A. With no enemies, iEnemyCount is 0, the index resets
        // every step and the owner is repeated.
        int iIndexEnemy = 0;
        while (enemies.Count < MaxCount)
        {
            enemies.Add(enemies[iIndexEnemy++]);

            if (iIndexEnemy >= iEnemyCount)
                iIndexEnemy = 0;
        }

        for (int i = 0; i < MaxCount; i++)
        {
            Unit utInit = enemies[i];
            int iDirection = 1;
            // Each further clone on the same unit moves to the next side and wraps after 4; in the
            // example, A gets sides 1, 2, 3 and B gets 1, 2.
            if (dictSpawnCount.ContainsKey(utInit))
            {
                iDirection = dictSpawnCount[utInit];
                iDirection++;
                if (iDirection > 4)
                    iDirection = 1;
                dictSpawnCount[utInit] = iDirection;
            }
            else
            {
                dictSpawnCount.Add(utInit, iDirection);
            }

            Vector3 vDir = utInit.GetFeetPosition();
            Vector3 pos = Vector3.zero;
            // Sides are taken from the anchor's transform, 2 units out: 1 is left, 2 behind, 3
            // right, and 4 (the default) in front.
            switch (iDirection)
            {
                case 1: vDir -= utInit.tr.right * 2.0f; break;
                case 2: vDir -= utInit.tr.forward * 2.0f; break;
                case 3: vDir += utInit.tr.right * 2.0f; break;
                default: vDir += utInit.tr.forward * 2.0f; break;
            }

            // Snaps to the nearest valid spot within 10 units; if none is found, the clone falls
            // back to half a unit to the anchor's right.
            if (Owner.GetNearestPositionTarget(vDir, ref pos, 10f))
            {
                vDir = pos;
            }
            else
            {
                vDir = utInit.GetFeetPosition() + utInit.tr.right * 0.5f;
            }

            vDir.y += 0.2f;
            Unit utRealTarget = utInit;
            // Only for the last clone whose anchor is an enemy: the owner moves to the computed
            // spot and locks onto the anchor. The clone takes the owner's old feet position and
            // keeps the owner's previous target, or the anchor when there was none.
            if (i == MaxCount - 1 && utInit.GetTeamIndex() != Owner.GetTeamIndex())
            {
                if (Owner.unitTarget != null)
                    utRealTarget = Owner.unitTarget;

                Vector3 vTemp = Owner.GetFeetPosition();
                Owner.SetPosition(vDir);
                Owner.UnLockTarget();
                Owner.unitTarget = utInit;

                vDir = vTemp;

                // Living units of other teams that were targeting the owner are redirected to this
                // clone.
                for (int j = 0; j < GC.GetCurrentAreaUnitNum(); j++)
                {
                    Unit ut = GC.GetCurrentAreaUnit(j);
                    if (ut.isDied)
                        continue;

                    if (ut.GetTeamIndex() == Owner.GetTeamIndex())
                        continue;

                    if (ut.unitTarget == null)
                        continue;

                    if (ut.unitTarget == Owner)
                    {
                        ut.UnLockTarget();
                        ut.unitTarget = utSummons[i];
                    }
                }
            }

            utSummons[i].SetPosition(vDir);
            // Only hidden clones get their scale reset and are shown; clones still out from an
            // earlier cast are just moved.
            if (!utSummons[i].isSpawn)
            {
                utSummons[i].ResetScale();
                utSummons[i].Spawn(true);
            }
            // A clone gets the owner's current health fraction: an owner at 300 of 1000 HP puts a
            // clone with 2000 max HP at 600.
            double fHpRatio = (float)(Owner.GetHP() / Owner.GetMaxHP());
            utSummons[i].SetHP(utSummons[i].GetMaxHP() * fHpRatio);
            utSummons[i].UnLockTarget();
            utSummons[i].unitTarget = utRealTarget;

            // Registers the clone as a skill target with no effect, so Tick and LeaveUnit handle
            // its lifetime.
            AddTarget(utSummons[i], null, EPlayEffectPosition.Feet, false, true);
        }
    }

    void AttackTarget()
    {
        GC.Attack(Owner, TargetEnemy, this);
    }

    public override void Action()
    {
        // Without a target the call returns before base.Action, so iActiveCount and TargetEnemy
        // keep their old values.
        if (Owner.unitTarget == null)
            return;
        base.Action();
        iActiveCount = 0;
        TargetEnemy = Owner.unitTarget;
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    public override bool Active()
    {
        if (!base.Active()) return false;


        if (iActiveCount == 0)
            AttackTarget();
        else if (iActiveCount == 1)
            SpawnSummons();

        iActiveCount++;

        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if (iEffectDamage > 0)
        {
            Effect effect = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false);
            if (effect != null)
            {
                effect.PlayEffect(Victim.GetCenterPosition());
            }
        }

        return true;
    }

    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut))
            return false;

        return true;
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        // The leave effect plays only if the clone was still shown; the clone is hidden either
        // way.
        if (ut.isSpawn)
        {
            Effect effect = Singleton<EffectPool>.instance.GetEffect(3108, null, false);
            if (effect != null)
            {
                effect.PlayEffect(ut.GetFeetPosition());
            }
        }

        ut.Spawn(false);
        // The owner tries a taunt only once every clone is hidden, the owner is alive and spawned,
        // and no targets remain.
        for (int i = 0; i < utSummons.Count; i++)
        {
            if (utSummons[i].isSpawn)
                return;
        }

        if (Owner.isDied || !Owner.isSpawn)
            return;

        if (Targets.Count == 0)
        {
            Owner.TryTaunt();
        }
    }

    //----------------------------------------------------------------------------------------------
    protected override void Tick()
    {
        // When the owner is dead and clones remain, they are all removed at once and this tick
        // ends.
        if (Owner.isDied)
        {
            if (Targets.Count > 0)
            {
                RemoveAllTargets();
                return;
            }
        }
        // i is not advanced after a successful RemoveTarget, so slot i is checked again; after a
        // failed removal, i moves on so the loop cannot repeat forever.
        for (int i = 0; i < Targets.Count; )
        {
            // A clone expires GetSummonTime(fForSeconds) seconds after its StartTime, or as soon
            // as it dies.
            if (Targets[i].StartTime + GetSummonTime(fForSeconds) < Time.time || Targets[i].Target.isDied)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }

            i++;
        }
    }
    //----------------------------------------------------------------------------------------------
}
