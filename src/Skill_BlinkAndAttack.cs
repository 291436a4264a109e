/*
 * Dashes the owner toward a chosen enemy and strikes it once on arrival. FindTarget picks the
 * target by the AIType read from Param4: the owner's current target within DashRange, the
 * lowest-defense enemy in range, or the farthest enemy in range. IsUsableAI or Action caches that
 * pick in TargetUnit. Active either dashes to a point just inside attack range or, if already in
 * range, calls DashEnd_Callback directly. That callback attacks, clears TargetUnit and ends the
 * skill.
 */
using UnityEngine;

public class Skill_BlinkAndAttack : Skill
{
    private static readonly string name_DamageRate = "Skill_BlinkAndAttack";

    private CryptoFloat     encryptedDamageRate     = new CryptoFloat(name_DamageRate,  0);

    private float fDamageRate
    {
        get
        {
            return encryptedDamageRate.value;
        }

        set
        {
            encryptedDamageRate.value = value;
        }
    }

    int                     AIType;
    int                     iEffectDamage       = 0;

    float                   DashRange;
    float                   DashSpeed;

    Unit                    TargetUnit = null;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRate = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
        DashRange = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel));
        DashSpeed = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel));
        // int.Parse throws if Param4 is not an integer, unlike the TryParse used for the effect
        // index.
        AIType = int.Parse(Res_Skill.Param4);

        int iEffIndex = 0;
        if (int.TryParse(Res_Skill.Param5, out iEffIndex))
        {
            iEffectDamage = iEffIndex;
        }
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI()) return false;

        // The AI check caches its pick in TargetUnit, so Action reuses it instead of searching
        // again.
        TargetUnit = FindTarget();

        if (TargetUnit == null)
            return false;

        if( !IsNoneOrSameProperty(TargetUnit) )
            return false;

        float fProb = 0.9f;
        return Utility.Math.IsInRandom(fProb, 1f);
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable()) return false;

        return true;
    }

    private Unit FindTarget()
    {

        // Any AIType other than 0, 1 or 2, or mode 0 with no current target, yields null, and then
        // Action returns without casting.
        if (AIType == 0)
        {
            //타켓 박스에 있는 사람
            if (Owner.unitTarget != null)
            {
                float fDist = Vector3.Distance(Owner.GetFeetPosition(), Owner.unitTarget.GetFeetPosition());
                if (fDist > DashRange)
                    return null;

                return Owner.unitTarget;
            }

        }
        else if (AIType == 1)
        {
            //최소방어력
            return GetLowestDefEnemy();
        }
        else if (AIType == 2)
        {
            //최대거리
            return GetFarthestEnemy();
        }

        return null;
    }

    private Unit GetFarthestEnemy()
    {
        // Starts below any distance, so the first enemy in range is taken. Later ones replace it
        // only when strictly farther, so ties keep the earlier unit.
        float fMaxLength = float.MinValue;

        Unit pTarget = null;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit pUnit = GC.GetCurrentAreaUnit(i);

            if (!owner.IsCanTarget(pUnit, false, true, true, true))
                continue;

            float fDistance = Vector3.Distance(Owner.GetFeetPosition(), pUnit.GetFeetPosition());
            if (fDistance > DashRange)
                continue;

            if (fDistance > fMaxLength)
            {
                pTarget = pUnit;
                fMaxLength = fDistance;
            }
        }

        return pTarget;
    }

    private Unit GetLowestDefEnemy()
    {
        // Holds the lowest defense found so far, starting at float.MaxValue. Only strictly lower
        // values win, so ties keep the earlier unit.
        float fMaxLength = float.MaxValue;

        Unit pTarget = null;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit pUnit = GC.GetCurrentAreaUnit(i);

            if (!owner.IsCanTarget(pUnit, false, true, true, true))
                continue;

            float fDistance = Vector3.Distance(Owner.GetFeetPosition(), pUnit.GetFeetPosition());
            if (fDistance > DashRange)
                continue;

            if (pUnit.GetDefense() < fMaxLength)
            {
                pTarget = pUnit;
                fMaxLength = pUnit.GetDefense();
            }
        }

        return pTarget;
    }

    public override Unit GetLookatTarget()
    {
        return TargetUnit;
    }

    protected override void SkillAction(string AniName)
    {
        Owner.SkillAction(AniName, this, 3.0f);		// normal animation setting
    }

    public override void Action()
    {
        if (TargetUnit == null)
        {
            TargetUnit = FindTarget();
        }

        if (TargetUnit == null) return;

        base.Action();
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        if (TargetUnit == null)
            return false;

        if (!Owner.IsInAttackRange(TargetUnit))
        {
            //타겟유닛의 중심좌표와 사거리를 고려한 위치
            Vector3 vStart = TargetUnit.GetFeetPosition() - Owner.GetFeetPosition();

            //타겟의 중심값부터 나의 사거리의 최대값까지 남는 거리
            float fDist = vStart.magnitude - (Owner.GetAttackRange() * 0.5f + Owner.GetRadius() + TargetUnit.GetRadius());

            // The stop point lies on the line to the target, short of it by half the attack range
            // plus both radii. E.g. 10 units apart, attack range 4 and radii 0.5 each give fDist =
            // 10 - (2 + 1) = 7. The point may then snap to a nearby position found within 5 units.
            Vector3 vDest1 = Owner.GetFeetPosition() + vStart.normalized * fDist;

            Vector3 vNearPos = Vector3.zero;
            float fInterval = 5f;
            if (Owner.GetNearestPositionTarget(vDest1, ref vNearPos, fInterval))
            {
                vDest1 = vNearPos;
            }

            Owner.Dash(vDest1,
                   0f,
                   DashController.eCurveType.Basic,
                   DashSpeed,
                   DashEnd_Callback);
        }
        else
        {
            // Already in range, so the hit is applied immediately without a dash.
            DashEnd_Callback(Owner);
        }


        return true;
    }

    /// <summary>
    /// Locks the owner onto TargetUnit before attacking, then clears TargetUnit so the next use
    /// searches again. It finally ends the skill and the default dash state.
    /// </summary>
    void DashEnd_Callback(Unit ut)
    {
        Owner.UnLockTarget();
        Owner.unitTarget = TargetUnit;

        // 즉시 타격 이펙트
        GC.Attack(Owner, TargetUnit, this);

        TargetUnit = null;

        Owner.SkillEnd();
        Owner.DefaultDash_Callback(Owner);
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // The hit effect plays only for a positive index.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        // 효과
        if (iEffectDamage > 0)
        {
            Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false, true, 0f, 0f);
            if (eff != null)
                eff.PlayEffect(Victim.GetCenterPosition());
        }

        return true;
    }
}
