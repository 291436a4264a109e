/*
 * Implements a tackle against the owner's current target that can first pull that target along.
 * Action captures the target and the most crowded unit; Active and the dash callbacks share
 * TargetUnit, utCrowded and bPull, so Action must run before Active. If the crowded unit is some
 * other unit at least fDashAbleRadius away, the target is pulled in front of the owner. When the
 * pull ends, the owner dashes toward the crowd and the target is pushed along. Otherwise
 * DashEnd_Callback runs at once. DashEnd_Callback is where the actual attack happens.
 */
using UnityEngine;

public class Skill_ShoulderTackle : Skill
{
    private static readonly string name_DamageRate = "Skill_ShoulderTackle";
    private static readonly string name_Radius = "Skill_ShoulderTackle_Radius";

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    private CryptoFloat encryptedDamageRadius = new CryptoFloat(name_Radius, 0);
    private float fDamageRadius
    {
        get { return encryptedDamageRadius.value; }
        set { encryptedDamageRadius.value = value; }
    }
    /// <summary>
    /// Duration of the pull dash in seconds; Start_PullAndDash derives the pull speed from it.
    /// </summary>
    private float fPullDashTime = 0.5f;
    private string strTackleAniName = string.Empty;
    /// <summary>
    /// Weight passed to GC.FindTarget_VeryCrowded when choosing the crowded unit.
    /// </summary>
    private float fMeleeWeight = 1.5f;
    private float fDashSpeed = 10f;
    /// <summary>
    /// Minimum distance from the owner to the crowded unit before a pull happens.
    /// </summary>
    private float fDashAbleRadius = 2f;

    private int iEffectDamage = 0;
    private int iEffectRadius = 0;
    
    private Unit TargetUnit = null;
    private int iDashEffect = 0;

    /// <summary>
    /// Set only in Action and read by the later callbacks, so it reflects the crowd as it was when
    /// the skill began.
    /// </summary>
    private Unit utCrowded = null;
    private bool bPull = false;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fPullDashTime = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fDashSpeed = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        // Param4 is used as-is as the animation name for the owner's dash.
        strTackleAniName = Res_Skill.Param4;
        fMeleeWeight = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);
        int iEffect = 0;
        if (int.TryParse(Res_Skill.Param6, out iEffect))
            iEffectDamage = iEffect;
        fDashAbleRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param7, fSkillLevel);
        // A zero or negative value falls back to 1.3 units, so a missing entry still leaves a
        // usable threshold.
        if (fDashAbleRadius <= 0)
            fDashAbleRadius = 1.3f;

        PrecacheEffect(iEffectDamage);

        if (int.TryParse( Res_Skill.Param8, out iEffect))
            iDashEffect = iEffect;

        PrecacheEffect(iDashEffect);
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;
        if (Owner.unitTarget == null)
            return false;
        if (Owner.unitTarget.isDashing)
            return false;

        // The reason is set before the range check so that an out-of-range result reports
        // FarTarget; the earlier returns leave the reason untouched.
        Reason_CannotUse = Reason.FarTarget;

        if (!Owner.IsInAttackRange(Owner.unitTarget, 1f))
            return false;
        return true;
    }

    public override Unit GetLookatTarget()
    {
        return TargetUnit;
    }

    protected override void SkillAction(string AniName)
    {
        // Overridden so the owner's SkillAction receives this skill with a fixed 4f argument.
        Owner.SkillAction(AniName, this, 4f);
    }

    public override void Action()
    {
        // bPull is reset on every cast, because Active decides between the pull path and the
        // immediate attack from it.
        bPull = false;
        TargetUnit = Owner.unitTarget;
        if (TargetUnit == null)
            return;

        utCrowded = GC.FindTarget_VeryCrowded(Owner, fMeleeWeight, false, true);

        base.Action();
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        if (TargetUnit == null)
            return false;

        if (utCrowded != null)
        {
            if (utCrowded != TargetUnit)
            {
                Vector3 vCrowd = utCrowded.GetFeetPosition() - Owner.GetFeetPosition();
                // The pull happens only when the crowd is far enough away. A nearby crowd, or one
                // that is the target itself, goes straight to the immediate attack.
                if (vCrowd.magnitude >= fDashAbleRadius)
                    Start_PullAndDash();
            }
        }

        if (!bPull)
        {
            // Without a pull the owner does not dash, so the end-of-dash handler is called
            // directly to deliver the attack.
            DashEnd_Callback(Owner);

            if (iDashEffect > 0)
            {
                Effect effect = Singleton<EffectPool>.instance.GetEffect(iDashEffect, Owner.thisGameObject, true, true, true, 0f, 0f);
                if (effect != null)
                    effect.PlayEffect(Owner.GetFeetPosition());
            }
        }

        return true;
    }

    void Start_PullAndDash()
    {
        // Setting bPull makes Active skip its immediate attack; the attack comes later from
        // PullEnd_Callback through the owner's dash.
        bPull = true;
        Vector3 vNear = utCrowded.GetFeetPosition() - Owner.GetFeetPosition();

        // The landing point is just in front of the owner, toward the crowd: for unit radii of 0.5
        // and 0.7 it lies 1.7 units from the owner's feet.
        Vector3 vMyToTarget = Owner.GetFeetPosition() + vNear.normalized * (Owner.GetRadius() + TargetUnit.GetRadius() + 0.5f);
        float fDistanceTarget = Vector3.Distance(vMyToTarget, TargetUnit.GetFeetPosition());
        
        // The speed is distance divided by time so that the pull lasts fPullDashTime: 3 units over
        // 0.5 s gives a speed of 6.
        TargetUnit.DashEncounter(Owner, vMyToTarget, fPullDashTime, DashController.eCurveType.Custom1, fDistanceTarget / fPullDashTime, PullEnd_Callback);
    }
    void PullEnd_Callback(Unit ut)
    {
        Vector3 vNear = utCrowded.GetFeetPosition() - Owner.GetFeetPosition();

        // The owner stops where the crowd is just within attack range: 8 units away, with range 2
        // and radii 0.5 and 0.5, gives 5. The result is clamped so a crowd that is already close
        // gives 0.
        float fStopDistance = Mathf.Max(0f, vNear.magnitude - (Owner.GetAttackRange() + Owner.GetRadius() + utCrowded.GetRadius()));

        Vector3 vDest = Owner.GetFeetPosition() + vNear.normalized * fStopDistance;

        Vector3 vOutPos = Vector3.zero;
        float fSearchRange = 5f;
        // If a reachable position is found within 5 units of the computed point, it replaces that
        // point.
        if (Owner.GetNearestPositionTarget(vDest, ref vOutPos, fSearchRange))
            vDest = vOutPos;

        Owner.Dash(vDest, 0f, DashController.eCurveType.Custom1, fDashSpeed, DashEnd_Callback, null, strTackleAniName);

        if (iDashEffect > 0)
        {
            Effect effect = Singleton<EffectPool>.instance.GetEffect(iDashEffect, Owner.thisGameObject, true, true, true, 0f, 0f);
            if (effect != null)
                effect.PlayEffect(Owner.GetFeetPosition());
        }

        vNear = vDest - TargetUnit.GetFeetPosition();
        // The target's destination is pushed one unit past the owner's destination, along the line
        // from the target, so the target ends up beyond the owner.
        vDest += vNear.normalized;
        float fDistanceTarget = Vector3.Distance(TargetUnit.GetFeetPosition(), Owner.GetFeetPosition());
        float fDistanceMy = Vector3.Distance(vDest, Owner.GetFeetPosition());
        // The target is pushed only if it is nearer to the owner than that new point, for example
        // 1.7 against 6. This keeps it from being dragged backward.
        if (fDistanceTarget < fDistanceMy)
            TargetUnit.DashEncounter(Owner, vDest, 0f, DashController.eCurveType.Custom1, fDashSpeed, null);
    }

    void DashEnd_Callback(Unit ut)
    {
        // The callback is also handed to other units' dashes, so only the owner's own dash end
        // triggers the attack.
        if (ut == Owner)
        {
            Owner.UnLockTarget();
            // The owner's target is restored to the captured TargetUnit before GC.Attack, so the
            // hit lands on the unit that was pulled.
            Owner.unitTarget = TargetUnit;
            GC.Attack(Owner, TargetUnit, this);
            Owner.SkillEnd();
            Owner.DashEnd();
            // After the hit, movement and searching are switched off and the owner is stopped.
            Owner.canMove = false;
            Owner.canSearch = false;
            Owner.MoveStop(true);
        }
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if (iEffectDamage > 0)
        {
            Effect effectDamage = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false, true, 0f, 0f);
            if (effectDamage != null)
                effectDamage.PlayEffect(Victim.GetFeetPosition());
        }

        return true;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();
        Owner.DashEnd();
        // The target is released from its dash only if it is still dashing, so an interrupted cast
        // does not leave it moving.
        if(TargetUnit != null && TargetUnit.isDashing)
            TargetUnit.DashEnd();
    }
}
