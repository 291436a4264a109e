/*
 * Spawns a pool of iMaxCount minions ahead of time, then on activation places them beside the
 * owner one per second and sends each to hunt an enemy ranked by a configured stat. SetParameters
 * fills utSummonList, and Active runs the DelaySpawn coroutine, which ranks the enemies, places
 * each summon and registers it through AddTarget. Tick expires summons after
 * GetSummonTime(fForSeconds), or removes them all once the owner is dead. LeaveUnit then hides
 * each summon at once, or after a shrink when the skill object is active. GetSpawnPosition reads
 * Targets.Count to choose a side.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Data

// Param1 = iMaxCount  --
// Param2 = fForSeconds --
// Param3 = eStatType
// Param4 = bIsTargetStatHighFlag
// Param5 = iSummonIndex
// Param6 = iEffIndex_Spawn
// Param7 = iEffIndex_Disappear
// Param8 = iEffIndex_Summon

public class Skill_DashSummon : Skill
{
    private static readonly string name_MaxCount = "DashSummon_MaxCount";
    private static readonly string name_ForSeconds = "DashSummon_FS";

    protected int iMaxCount
    {
        get { return (int)encryptedMaxCount.value; }
        set { encryptedMaxCount.value = value; }
    }
    /// <summary>
    /// The count is stored as a float and truncated to an int on read.
    /// </summary>
    private CryptoFloat encryptedMaxCount = new CryptoFloat(name_MaxCount, 0);

    protected float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }
    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);

    private ResSkill.eStatType eTargetStatType;
    private bool bIsTargetStatHighFlag;

    private int iSummonIndex;

    private int iEffIndex_Spawn;
    private int iEffIndex_Disappear;
    private int iEffIndex_Summon;

    private List<Unit> utSummonList = new List<Unit>();

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

        // Param3
        eTargetStatType = Utility.Game.ParseToEnum<ResSkill.eStatType>(Res_Skill.Param3, true);

        // Param4
        int iVal = 0;
        if (int.TryParse(Res_Skill.Param4, out iVal))
        {
            // A Param4 of 0 or more ranks enemies from the highest stat down, and a negative value
            // ranks from the lowest up. If Param4 does not parse, the flag is left unchanged.
            bIsTargetStatHighFlag = (iVal >= 0) ? true : false;
        }

        // Param5
        if (int.TryParse(Res_Skill.Param5, out iVal))
            iSummonIndex = iVal;

        // Param6
        if (int.TryParse(Res_Skill.Param6, out iVal))
            iEffIndex_Spawn = iVal;

        // Param7
        if (int.TryParse(Res_Skill.Param7, out iVal))
            iEffIndex_Disappear = iVal;

        // Param8
        if (int.TryParse(Res_Skill.Param8, out iVal))
            iEffIndex_Summon = iVal;

        if (iEffIndex_Spawn > 0) Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Spawn);
        if (iEffIndex_Disappear > 0) Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Disappear);
        if (iEffIndex_Summon > 0) Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Summon);

        // summon 생성

        for (int i = 0; i < iMaxCount; ++i)
        {
            // Each summon is created at the origin and put through Spawn(false), the same call
            // LeaveUnit uses to take a summon out. Until DelaySpawn places it, it waits in that
            // state.
            Unit tmp = GC.Spawn(iSummonIndex, Owner.GetTeamIndex(), ResCreature.eType.Minion, Vector3.zero, Quaternion.identity, Owner, this);	// this damature == skill
            tmp.Spawn(false);

            utSummonList.Add(tmp);
        }
    }

    private Vector3 GetSpawnPosition()
    {
        Vector3 vecTarget = Owner.GetFeetPosition();
        Vector3 vecOut = Vector3.zero;
        float fSearchRange = 10.0f;
        Vector3 vecDir = Vector3.zero;

        // The side follows the parity of Targets.Count, which the spawn loop reads before each
        // AddTarget. With no targets the summon goes to the owner's right, and with one target it
        // goes to the left.
        if (Targets.Count % 2 == 0)
        {
            vecDir = Owner.tr.right;            
        }
        else
        {
            vecDir = -Owner.tr.right;            
        }

        vecTarget += vecDir * Owner.GetRadius();

        // A nearby valid position within 10 units is used if found. Otherwise the summon goes at
        // the owner's radius to the chosen side.
        if (Owner.GetNearestPositionTarget(vecTarget, ref vecOut, fSearchRange, true, true))
        {
            vecTarget = vecOut;
        }
        else
        {            
            vecTarget = Owner.GetFeetPosition() + vecDir * Owner.GetRadius();
        }

        // The spawn point is lifted 0.2 above the found point.
        vecTarget.y += 0.2f;
        return vecTarget;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        // Spawning runs as a coroutine so that summons can appear one second apart.
        IEnumerator iter = DelaySpawn();
        StopCoroutine(iter);
        StartCoroutine(iter);

        return true;
    }

    private IEnumerator DelaySpawn()
    {
        List<Unit> targetEnemyList = new List<Unit>();
        {
            int Num = GC.GetCurrentAreaUnitNum();
            for (int i = 0; i < Num; ++i)
            {
                Unit tmpEnemy = GC.GetCurrentAreaUnit(i);
                if (Owner.IsCanTarget(tmpEnemy, false, true, true, true))
                {
                    targetEnemyList.Add(tmpEnemy);
                }
            }
        }

        // Each comparer sorts ascending. Any other stat type leaves the enemies in area order.
        switch (eTargetStatType)
        {
            case ResSkill.eStatType.Atk:
                targetEnemyList.Sort(CompareLowAtkPower);
                break;
            case ResSkill.eStatType.Def:
                targetEnemyList.Sort(CompareLowDefPower);
                break;
            case ResSkill.eStatType.MaxHP:
                targetEnemyList.Sort(CompareLowMaxHP);
                break;
        }

        if (bIsTargetStatHighFlag)
        {
            targetEnemyList.Reverse();
        }

        // When no enemy passes the targeting check, any living unit of another team becomes a
        // candidate, unsorted.
        if (targetEnemyList.Count <= 0)
        {
            int Num = GC.GetCurrentAreaUnitNum();
            for (int i = 0; i < Num; ++i)
            {
                Unit tmpEnemy = GC.GetCurrentAreaUnit(i);
                if (tmpEnemy.GetTeamIndex() != Owner.GetTeamIndex() &&
                    !tmpEnemy.isDied)
                {
                    targetEnemyList.Add(tmpEnemy);
                }
            }
        }

        yield return null;

        // With no candidates at all, no summon is placed.
        if (targetEnemyList.Count > 0)
        {
            if (iEffIndex_Summon > 0)
            {
                Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Summon, Owner.thisGameObject);
                if (eff != null)
                    eff.PlayEffect(Owner.GetFeetPosition());
            }

            for (int i = 0; i < iMaxCount; ++i)
            {
                utSummonList[i].SetPosition(GetSpawnPosition());
                utSummonList[i].ResetScale();
                utSummonList[i].Spawn(true);
                utSummonList[i].SetHP(utSummonList[i].GetMaxHP());

                if (iEffIndex_Spawn > 0)
                {
                    Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Spawn, utSummonList[i].thisGameObject);
                    if (eff != null)
                        eff.PlayEffect(utSummonList[i].GetFeetPosition());
                }
                AddTarget(utSummonList[i], null, EPlayEffectPosition.Feet, true);

                // Each summon waits one second after being placed before it gets its hunt target,
                // and that wait also delays the next summon.
                yield return new WaitForSeconds(1.0f);

                // Enemies are handed out round-robin, so 3 summons against 2 enemies hunt indices
                // 0, 1 and 0.
                int index = i % targetEnemyList.Count;

                utSummonList[i].HuntTarget(targetEnemyList[index], true);
            }
        }

        targetEnemyList.Clear();
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        // Unity cannot start a coroutine on an inactive GameObject, so in that case the summon is
        // taken out at once with no shrink.
        if (!gameObject.activeSelf)
        {
            ut.Spawn(false);
        }
        else
        {
            IEnumerator iter = DelayDisappear(ut);
            StopCoroutine(iter);
            StartCoroutine(iter);
        }
    }

    private IEnumerator DelayDisappear(Unit ut)
    {
        if (iEffIndex_Disappear > 0)
        {
            Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Disappear, ut.thisGameObject);
            if (eff != null)
                eff.PlayEffect(ut.GetFeetPosition());
        }
        // The summon shrinks to 0.01 scale and is taken out only after Unit.BlendScaleLength has
        // passed.
        ut.TransformScale(0.01f);

        yield return new WaitForSeconds(Unit.BlendScaleLength);

        ut.Spawn(false);
    }

    protected override void Tick()
    {
        // When the owner is dead and summons remain, all are removed and the lifetime check is
        // skipped.
        if (Owner.isDied)
        {
            if (Targets.Count > 0)
            {
                RemoveAllTargets();
                return;
            }
        }

        // The index advances only when nothing was removed, because a removal shifts the next
        // entry into slot i. A failed removal still advances, which keeps the loop from spinning.
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + GetSummonTime(fForSeconds) < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }

            ++i;
        }
    }

    // 현재체력이 낮은 순
    static int CompareLowMaxHP(Unit ut1, Unit ut2)
    {
        // Despite the name, this compares current HP as a share of maximum HP. A unit at 30 of 100
        // (0.3) sorts before one at 80 of 200 (0.4).
        float fVal1 = (float)ut1.GetHP() / (float)ut1.GetMaxHP();
        float fVal2 = (float)ut2.GetHP() / (float)ut2.GetMaxHP();
        if (fVal1 < fVal2)
            return -1;
        else if (fVal1 > fVal2)
            return 1;
        else
            return 0;
    }

    // 공격력 낮은 순
    static int CompareLowAtkPower(Unit ut1, Unit ut2)
    {
        float fVal1 = ut1.GetAttackPower();
        float fVal2 = ut2.GetAttackPower();
        if (fVal1 < fVal2)
            return -1;
        else if (fVal1 > fVal2)
            return 1;
        else
            return 0;
    }

    // 방어력 낮은 순
    static int CompareLowDefPower(Unit ut1, Unit ut2)
    {
        float fVal1 = ut1.GetDefense();
        float fVal2 = ut2.GetDefense();
        if (fVal1 < fVal2)
            return -1;
        else if (fVal1 > fVal2)
            return 1;
        else
            return 0;
    }
}
