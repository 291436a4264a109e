/*
 * Dashes the owner to the enemy with the lowest maximum HP, strikes it, and leaves a poison that
 * deals damage at fixed intervals. Action picks the target. Active computes a landing point beside
 * it and starts a dash lasting fDashTime. The dash callback delivers the attack and locks the
 * owner onto that enemy. CalcSkillDamage scales the hit and registers the victim as a poisoned
 * target, and Tick then deals capped damage based on each target's maximum HP until its duration
 * ends. SkillEnd ends the owner's dash.
 */
using UnityEngine;

public class Skill_HPPoison : Skill
{
    static readonly string name_DamageRate = "Skill_HPPoison_DamageRate";
    static readonly string name_TickSeconds = "Skill_HPPoison_TickSeconds";
    static readonly string name_ForSeconds = "Skill_HPPoison_Seconds";
    static readonly string name_TickDamageRate = "Skill_HPPoison_TickDamageRate";
    static readonly string name_TickDamageMax = "Skill_HPPoison_Max";

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0);
    CryptoFloat encryptedTickDamageRate = new CryptoFloat(name_TickDamageRate, 0);
    CryptoFloat encryptedTickDamageMax = new CryptoFloat(name_TickDamageMax, 0);

    private float fDamageRate
    {
        set
        {
            encryptedDamageRate.value = value;
        }

        get
        {
            return encryptedDamageRate.value;
        }
    }
    private float fForSeconds
    {
        set
        {
            encryptedForSeconds.value = value;
        }

        get
        {
            return encryptedForSeconds.value;
        }
    }
    private float fTickSeconds
    {
        set
        {
            encryptedTickSeconds.value = value;
        }

        get
        {
            return encryptedTickSeconds.value;
        }
    }
    private float fTickDamageRate
    {
        set
        {
            encryptedTickDamageRate.value = value;
        }

        get
        {
            return encryptedTickDamageRate.value;
        }
    }
    private float fTickDamageMax
    {
        set
        {
            encryptedTickDamageMax.value = value;
        }

        get
        {
            return encryptedTickDamageMax.value;
        }
    }


    /// <summary>
    /// This effect index comes from Param7 and is played at the victim's centre each time
    /// CalcSkillDamage runs.
    /// </summary>
    private int iEffectDamage;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        // The tick interval keeps its fractional part, so 1.5 stays 1.5.
        fTickSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        // The value is truncated to an int before scaling, so an evaluated 5.9 becomes 5 and then
        // 0.05 of maximum HP per tick.
        fTickDamageRate = ((int)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel)) * 0.01f;
        // This is a flat per-tick cap, applied in Tick after the percentage is computed.
        fTickDamageMax = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);
        // This sets the length of the approach dash and also divides the distance to give its
        // speed in Active.
        fDashTime = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel);

        int iEffect = 0;
        if (int.TryParse(Res_Skill.Param7, out iEffect))
        {
            iEffectDamage = iEffect;
        }

        PrecacheEffect(iEffectDamage, 1);

        // 독
        Singleton<EffectPool>.instance.ForcePrecache(1017, 1);
    }

    /// <summary>
    /// Returns the targetable enemy with the lowest maximum HP other than the current unitTarget.
    /// The current target is returned only when no other unit qualifies and it is still targetable.
    /// </summary>
    Unit FindTarget()
    {
        // Starting at double.MaxValue lets the first valid unit always win. Because the comparison
        // is a strict <, ties keep the earlier unit.
        double Max = double.MaxValue;
        Unit Target = null;

        // 최대 HP가 낮은 적
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (ut == Owner.unitTarget)
            {
                continue;
            }

            if (false == Owner.IsCanTarget(ut, false, true, true, true, false))
            {
                continue;
            }

            double HealthRateDiff = ut.GetMaxHP();
            if (HealthRateDiff < Max)
            {
                Target = ut;
                Max = HealthRateDiff;
            }
        }

        if (Target == null && Owner.unitTarget != null && true == Owner.IsCanTarget(Owner.unitTarget, false, true, true, true, false))
        {
            return Owner.unitTarget;
        }
        else
        {
            return Target;
        }
    }

    /// <summary>
    /// TargetEnemy lives from Action until the dash callback, which hands it to Owner.unitTarget
    /// and then clears it.
    /// </summary>
    Unit TargetEnemy;
    float fDashTime;
    public override void Action()
    {
        TargetEnemy = FindTarget();
        if (TargetEnemy == null)
        {
            return;
        }

        base.Action();
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }


    public override bool Active()
    {
        if (false == base.Active())
        {
            return false;
        }

        if (TargetEnemy == null)
        {
            return false;
        }

        // 대상 근처로 이동
        Vector3 vDiff = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
        // This is the travel distance along the line to the target, adjusted by both radii and
        // clamped at 0. For feet 10 apart with radii 1 and 0.5, it gives 10 - 1 + 0.5 = 9.5.
        float fDist = Mathf.Max(0, vDiff.magnitude - Owner.GetRadius() + TargetEnemy.GetRadius());
        Vector3 FuturePosition = Owner.GetFeetPosition() + vDiff.normalized * fDist;

        Vector3 vecOut = Vector3.zero;
        float fCheckRadius = 5f;
        // If a nearby position within 5 units is found, it replaces the computed point.
        if (Owner.GetNearestPositionTarget(FuturePosition, ref vecOut, fCheckRadius))
        {
            FuturePosition = vecOut;
        }

        // The distance is recomputed so the dash speed matches the final, possibly replaced,
        // destination.
        fDist = (FuturePosition - Owner.GetFeetPosition()).magnitude;
        // The point is raised after the distance is taken, so the lift does not change the speed.
        FuturePosition.y += 0.3f;
        // Speed is distance over dash time; for example, 9.5 over 0.5 seconds gives 19.
        float speed = fDist / fDashTime;
        Owner.Dash(FuturePosition, fDashTime, DashController.eCurveType.Basic,
            speed,
            DashEnd_Callback);
        return true;
    }

    private void DashEnd_Callback(Unit ut)
    {
        // The attack is made on arrival, not in Active, so damage lands when the dash finishes.
        GC.Attack(Owner, TargetEnemy, this);


        // 고정 타겟으로 설정
        Owner.UnLockTarget();

        // This locks the owner onto the poisoned enemy and stops it moving and searching. Because
        // TargetEnemy is then cleared, GetLookatTarget returns null afterwards.
        Owner.unitTarget = TargetEnemy;
        TargetEnemy = null;

        Owner.canMove = false;
        Owner.canSearch = false;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // fDamageRate comes from Param1 as a percentage; for example, 120 gives 1.2.
        fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        Skill.EPlayEffectPosition ePlayEffectPosOut;
        Effect effect = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Poison, Victim, out ePlayEffectPosOut);

        // The victim goes into Targets with the poison effect, and that entry's timers drive Tick.
        AddTarget(Victim, effect, ePlayEffectPosOut);


        // Damage Play Effect
        Effect eft = Singleton<EffectPool>.instance.GetEffect(iEffectDamage);

        if (eft != null)
        {
            eft.PlayEffect(Victim.GetCenterPosition());
        }

        return true;
    }

    protected override void Tick()
    {
        // There is nothing to do without targets.
        if (Targets.Count <= 0)
        {
            return;
        }

        bool IsCritical = false;
        bool bEvasion = false;
        bool EnemyDied = false;

        // Both values are read once per Tick, so every target in this pass uses the same rate and
        // cap.
        float fTempDamageRate = fTickDamageRate;
        float fTempTickDamageMax = fTickDamageMax;

        int i = 0;
        while (i < Targets.Count)
        {
            Unit tgt = Targets[i].Target;

            if (Targets[i].TickTime + fTickSeconds <= Time.time)
            {
                // For example, a target with 20000 maximum HP at a 0.05 rate takes 1000, lowered
                // to the cap if fTickDamageMax is smaller, such as 800.
                float Damage = (float)Targets[i].Target.GetMaxHP() * fTempDamageRate;
                Damage = Mathf.Min(Damage, fTempTickDamageMax);
                float OrigDamage = Damage;
                // TickTime advances before TakeDamage, so the schedule moves on whatever the
                // damage call does to the target.
                Targets[i].TickTime += fTickSeconds;
                // IsCritical, bEvasion and EnemyDied are shared by every target in the loop, so a
                // value set for one target is what the next call receives.
                Targets[i].Target.TakeDamage(Owner, ref Damage, ref IsCritical, ref bEvasion, ref EnemyDied, this, ref OrigDamage, 0, true);
            }


            // tgt was captured before the damage call. A 0 from SmartIterator leaves i unchanged,
            // so the slot is examined again.
            if (0 == SmartIterator(tgt))
            {
                continue;
            }

            // A target is removed only after its duration passes, and on success i stays put.
            if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
            {
                continue;
            }
            i++;
        }
    }


    public override bool IsUsable()
    {
        if (false == base.IsUsable())
        {
            return false;
        }

        // The skill is usable only when the base check passes and Utility.Math.IsInRandom(0.9f, 1)
        // succeeds.
        return Utility.Math.IsInRandom(0.9f, 1);
    }

    public override void SkillEnd()
    {
        base.SkillEnd();
        // The owner's dash is ended together with the skill.
        Owner.DashEnd();
    }



}
