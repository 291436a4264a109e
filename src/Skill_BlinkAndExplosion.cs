/*
 * Teleports the owner near a chosen enemy and, after a fixed delay, deals area damage around that
 * enemy. FindTarget gives each targetable enemy a score: its summed, weighted distance to the
 * other units that pass its own IsCanTarget check. It picks the lowest score, falling back to the
 * owner's current target and then GC.FindBestTarget. Active moves the owner instantly to a point
 * just inside attack range, plays the effect at the target's feet, and starts DelayAttack, which
 * hits everything within fExplosionRadius.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class Skill_BlinkAndExplosion : Skill
{
    private static readonly string name_DamageRate = "Skill_BlinkAndExplosion";

    private CryptoFloat     encryptedDamageRate1     = new CryptoFloat(name_DamageRate,  0);
    
    private float fDamageRate1
    {
        get
        {
            return encryptedDamageRate1.value;
        }

        set
        {
            encryptedDamageRate1.value = value;
        }
    }

    float                   fExplosionRadius;

    Unit                    TargetUnit = null;
    int                     EffectIndex1 = 0;

    /// <summary>
    /// 근접공격 관련 가중치
    /// </summary>
    float                   fMeleeWeight = 1f;  

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRate1 = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
        fExplosionRadius = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel));
        
        int iEffIndex = 0;
        if (int.TryParse(Res_Skill.Param3, out iEffIndex))
        {
            EffectIndex1 = iEffIndex;
        }

        if (EffectIndex1 > 0)
        {
            Singleton<EffectPool>.instance.ForcePrecache(EffectIndex1, 1);
        }

        fMeleeWeight = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel));
        // A Param4 of zero or less falls back to 1, which weights melee units like any other.
        if (fMeleeWeight <= 0f) { fMeleeWeight = 1f; }
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI()) return false;

        // Returns true as soon as any targetable unit passes IsNoneOrSameProperty; the 0.9 roll is
        // used only when none does.
        for( int i = 0; i < GC.GetCurrentAreaUnitNum(); i++ )
        {
            Unit pUnit = GC.GetCurrentAreaUnit(i);

            if( owner.IsCanTarget(pUnit) && IsNoneOrSameProperty(pUnit) )
                return true;
        }

        float fProb = 0.9f;
        return Utility.Math.IsInRandom(fProb, 1f);
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable()) return false;

        return true;
    }

    public override Unit GetLookatTarget()
    {
        return TargetUnit;
    }

    /// <summary>
    /// Pairs a candidate enemy with the distance score that FindTarget accumulates for it.
    /// </summary>
    struct sEnemyTarget
    {
        public Unit ut;
        public float fLength;
        public sEnemyTarget(Unit inUt, float InLen = 0f)
        {
            ut = inUt;
            fLength = InLen;
        }
    }

    List<sEnemyTarget> enemies = new List<sEnemyTarget>();

    private void FindTarget()
    {
        TargetUnit = null;

        enemies.Clear();

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit pUnit = GC.GetCurrentAreaUnit(i);

            if (owner.IsCanTarget(pUnit, false, true, true, true, true))
            {
                enemies.Add(new sEnemyTarget(pUnit));
            }
        }

        // With only one candidate no scoring happens and TargetUnit stays null, so the fallbacks
        // below choose the target.
        if (enemies.Count > 1)
        {
            for (int i = 0; i < enemies.Count; i++)
            {
                // sEnemyTarget is a struct, so this copy is updated and then written back into the
                // list; changing et alone would not alter enemies[i].
                sEnemyTarget et = enemies[i];
                for (int k = 0; k < GC.GetCurrentAreaUnitNum(); k++)
                {
                    Unit pUnit = GC.GetCurrentAreaUnit(k);
                    if (et.ut == pUnit) continue;

                    if (et.ut.IsCanTarget(pUnit, true, true, false, true, true))
                    {
                        float fWeight = 1f;
                        if (et.ut.isMeleeType)
                        {
                            fWeight = fMeleeWeight;
                        }

                        // For melee candidates each distance is multiplied by fMeleeWeight. E.g.
                        // neighbours at 3 and 5 units with weight 2 score 16, against 8 for a
                        // ranged candidate.
                        et.fLength += Vector3.Distance(et.ut.GetFeetPosition(), pUnit.GetFeetPosition()) * fWeight;
                    }
                }

                enemies[i] = et;
            }

            float fMaxValue = float.MaxValue;
            Unit pBestUnit = null;
            for (int i = 0; i < enemies.Count; i++)
            {
                // The lowest score wins; strict less-than keeps the earlier unit on ties.
                if (enemies[i].fLength < fMaxValue)
                {
                    pBestUnit = enemies[i].ut;
                    fMaxValue = enemies[i].fLength;
                }
            }

            TargetUnit = pBestUnit;

        }

        if (TargetUnit == null)
        {
            TargetUnit = Owner.unitTarget;
        }

        if( TargetUnit == null )
        {
            TargetUnit = GC.FindBestTarget(Owner);
        }
    }

    /// <summary>
    /// The target is chosen fresh on every cast.
    /// </summary>
    public override void Action()
    {
        FindTarget();

        if (TargetUnit == null) return;

        base.Action();
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        if (TargetUnit == null)
            return false;

        Owner.UnLockTarget();
        Owner.unitTarget = TargetUnit;

        //타겟유닛의 중심좌표와 사거리를 고려한 위치
        Vector3 vStart = TargetUnit.GetFeetPosition() - Owner.GetFeetPosition();

        //타겟의 중심값부터 나의 사거리의 최대값까지 남는 거리
        float fDist = vStart.magnitude - (Owner.GetAttackRange() * 0.5f + Owner.GetRadius() + TargetUnit.GetRadius());

        // Stops short of the target by half the attack range plus both radii, then snaps to a
        // nearby position found within 5 units.
        Vector3 vDest1 = Owner.GetFeetPosition() + vStart.normalized * fDist;

        Vector3 vNearPos = Vector3.zero;
        float fInterval = 5f;
        if (Owner.GetNearestPositionTarget(vDest1, ref vNearPos, fInterval))
        {
            vDest1 = vNearPos;
        }

        // 높이는 고려하지 않는다.
        vDest1.y = Owner.tr.position.y;

        // 바로 이동시킨다.
        Owner.tr.position = vDest1;

        // 바로 폭발 효과
        if (EffectIndex1 > 0)
        {
            // The effect spawns unparented at the target's feet as they are at cast time.
            Effect eff = Singleton<EffectPool>.instance.GetEffect(EffectIndex1, null, false, false, false, 0f, 0f);
            if (eff != null)
                eff.PlayEffect(TargetUnit.GetFeetPosition());
        }

        // 지연 후 타격
        StartCoroutine( DelayAttack(TargetUnit) );

        // The coroutine holds its own reference to the target, so TargetUnit can be cleared right
        // away.
        TargetUnit = null;
        return true;
    }

    IEnumerator DelayAttack( Unit Target )
    {
        // The area hit lands 1.15 seconds after the blink, centred on where the target is at that
        // moment rather than where the effect played.
        yield return new WaitForSeconds(1.15f);

        // 타겟 위치에 폭발 공격.
        GC.AttackRadius(Owner, this, Target.GetCenterPosition(), fExplosionRadius);
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // fDamageRate1 is Param1 as a percent; e.g. 150 turns a hit of 100 into 150 before
        // property adjustments.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate1, out iStep);
        return true;
    }
}
