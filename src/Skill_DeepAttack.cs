/*
 * Fires a burst of attacks at enemies near the owner, and makes each victim take extra damage for
 * a while. Active starts the Attacking coroutine, which spreads AttackCount shots over enemies
 * within AttackRange, one every AttackSeconds. Each hit goes through CalcSkillDamage, which scales
 * the damage and tags the victim. TakeDamage adds a share of the original damage, and Tick
 * releases tags after fWeekSeconds.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Skill_DeepAttack : Skill
{
    static readonly string name_AtkCount = "Skill_DeepAttack_Count";
    CryptoFloat encryptedAttackCount = new CryptoFloat(name_AtkCount, 0f);
    int AttackCount
    {
        get { return (int)encryptedAttackCount.value; }
        set { encryptedAttackCount.value = value; }
    }
    static readonly string name_DamageRate = "Skill_DeepAttack";
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    float	fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    static readonly string name_WeekRate = "Skill_DeepAttack_Week";
    CryptoFloat encryptedWeekRate = new CryptoFloat(name_WeekRate, 0f);
    float	fWeekRate
    {
        get { return encryptedWeekRate.value; }
        set { encryptedWeekRate.value = value; }
    }

    float AttackRange;
    float AttackSeconds;
    float fWeekSeconds;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        this.AttackRange = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel);
        this.AttackSeconds = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param2, fSkillLevel);
        // The count is truncated to a whole number, stored in a CryptoFloat and cast back to int
        // on each read.
        AttackCount = (int)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param3, fSkillLevel);

        // Param4 and Param6 are percentages: 150 becomes a 1.5 damage rate, and 20 becomes a 0.2
        // extra-damage share.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;

        this.fWeekSeconds = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param5, fSkillLevel);
        fWeekRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel) * 0.01f;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        int cntEnemy = 0;
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (ut.isDied) continue;
            if (ut.GetTeamIndex() == Owner.GetTeamIndex()) continue;

            if (Vector3.Distance(ut.tr.position, Owner.tr.position) <= AttackRange)
            {
                ++cntEnemy;
            }
        }

        // Living enemies within AttackRange decide the result. Three or more always pass, two or
        // one fall to a random check with 0.7 or 0.3, and none never passes.
        if (3 <= cntEnemy)
            return true;
        else if (2 <= cntEnemy)
            return Utility.Math.IsInRandom(0.7f, 1f);
        else if (1 <= cntEnemy)
            return Utility.Math.IsInRandom(0.3f, 1f);

        return false;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        StartCoroutine(Attacking());
        return true;
    }

    IEnumerator Attacking()
    {
        int Count = 0;
        List<Unit> VictimUnits = new List<Unit>();

        // Each pass picks the first in-range living enemy not yet in VictimUnits, so successive
        // shots spread over different enemies.
        while (true)
        {
            Unit ut = null;
            Unit SavedUt = null;
            for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
            {
                Unit utTemp = GC.GetCurrentAreaUnit(i);

                if (utTemp.isDied) continue;
                if (utTemp.GetTeamIndex() == Owner.GetTeamIndex()) continue;

                if (Vector3.Distance(utTemp.tr.position, Owner.tr.position) <= AttackRange)
                {
                    // SavedUt ends up as the last in-range enemy scanned. It is used only when
                    // every in-range enemy has already been hit.
                    SavedUt = utTemp;

                    bool bSameTarget = false;
                    for (int j = 0; j < VictimUnits.Count; j++)
                    {
                        if (VictimUnits[j] == utTemp)
                        {
                            bSameTarget = true;
                            break;
                        }
                    }

                    if (!bSameTarget)
                    {
                        ut = utTemp;
                        VictimUnits.Add(ut);
                        break;
                    }
                }
            }

            // Falling back to SavedUt and clearing VictimUnits starts a new round. With enemies A
            // then B in range and four shots, the targets are A, B, B, A, because the fallback
            // target is not added to the cleared list.
            if (ut == null)
            {
                ut = SavedUt;
                VictimUnits.Clear();
            }

            if (ut != null)
            {
                if (Res_Skill.BulletResID > 0)
                {
                    ProjectilePool.instance.GetProjectile(Res_Skill.BulletResID).Play(
                        Owner, ut, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage);
                }
                else
                {
                    GC.Attack(Owner, ut, this);
                }
            }

            // The count rises even when no enemy was in range, and the check comes before the
            // wait. So AttackCount 3 gives three passes and two waits, and a count below 1 still
            // gives one pass.
            ++Count;
            if (AttackCount <= Count)
                break;

            yield return new WaitForSeconds(AttackSeconds);
        }
    }
    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // The rate, for example 1.5, goes to GetSkillDamageRate_AddedProperty, and its result
        // multiplies the damage.
        fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
        
        // Tagging the victim starts its window, which Tick measures against fWeekSeconds.
        AddTarget(Victim, null, EPlayEffectPosition.Feet, true);

        return true;
    }

    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        // 100 original damage with fWeekRate 0.2 adds 20 on top of the current damage.
        fDamage += (fOriDamage * fWeekRate);
        return true;
    }
    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; ++i)
        {
            // A tag older than fWeekSeconds is released. Stepping i back after a removal avoids
            // skipping the entry that moves into slot i.
            if ((Targets[i].StartTime + fWeekSeconds) < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    --i;
            }
        }
    }
}
