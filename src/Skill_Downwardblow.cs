/*
 * Leaps toward the owner's target when it is out of attack range, then deals area damage centred
 * on that target's feet. Action stores the target and, when needed, starts DelayDash, which waits
 * for the jump window and dashes the owner to the edge of its attack range. Active then calls
 * GC.AttackRadius, and CalcSkillDamage scales each hit and plays the hit effect. SkillEnd stops
 * any dash that is still running.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Collections;

public class Skill_Downwardblow : Skill
{
    static readonly string name_DamageRate = "Skill_Downwardblow_DamageRate";
    static readonly string name_DamageRadius = "Skill_Downwardblow_DamageRadius";
    static readonly string name_JumpDistance = "Skill_Downwardblow_JumpDistance";

    private CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0);
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    private CryptoFloat encryptedJumpDistance = new CryptoFloat(name_JumpDistance, 0);

    private float fDamageRadius
    {
        get { return encryptedDamageRadius.value; }
        set { encryptedDamageRadius.value = value; }
    }
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    private float fJumpDistance
    {
        get { return encryptedJumpDistance.value; }
        set { encryptedJumpDistance.value = value; }
    }

    float       fJumpStartTime;
    float       fJumpEndTime;

    Unit        TargetEnemy;

    /// <summary>
    /// Default hit effect index, replaced by Param6 when it parses as an integer.
    /// </summary>
    int         iEffectDamage = 2028;
    /// <summary>
    /// Overwritten in DelayDash with the computed dash speed.
    /// </summary>
    float       fSpeed = 0.5f;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);        //기본 파라메터 + property

        fJumpDistance = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        fDamageRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);

        // Param4 and Param5 are plain numbers parsed with the invariant culture, and float.Parse
        // throws if either is not a number. They give the jump start and end times in seconds,
        // used for the wait and the dash duration.
        fJumpStartTime = float.Parse(Res_Skill.Param4, CultureInfo.InvariantCulture);
        fJumpEndTime = float.Parse(Res_Skill.Param5, CultureInfo.InvariantCulture);

        int iTempEIndex = 0;
        if (int.TryParse(Res_Skill.Param6, out iTempEIndex))
        {
            iEffectDamage = iTempEIndex;
        }
        if (iEffectDamage > 0)
        {
            Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 3);
        }
    }

    /// <summary>
    /// Runs when the dash ends and stops the unit's movement and target search.
    /// </summary>
    private void DashEnd_Callback(Unit ut)
    {
        ut.canMove = false;
        ut.canSearch = false;
    }

    public override void Action()
    {
        if (Owner.unitTarget == null)
            return;

        base.Action();

        TargetEnemy = Owner.unitTarget;
        // Within attack range no dash is started, and the owner strikes from where it stands.
        if (!Owner.IsInAttackRange(TargetEnemy))
        {
            StartCoroutine(DelayDash());
        }
    }

    IEnumerator DelayDash()
    {
        // Waits 0.2 s plus the jump start time, then dashes only if the owner is still using a
        // skill.
        yield return new WaitForSeconds(0.2f + fJumpStartTime);
        if (Owner.isUsingSkill)
        {
            Vector3 vDir = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
            // The travel length leaves the owner at the edge of its attack range: distance 10,
            // range 2 and radii of 0.5 each give 7.
            float fDistance = vDir.magnitude - (Owner.GetAttackRange() + Owner.GetRadius() + TargetEnemy.GetRadius());

            Vector3 MovePos = Owner.GetFeetPosition() + vDir.normalized * fDistance;

            Vector3 vDest = Vector3.zero;
            float fRadius = 10f;

            // Snaps the stop point to the nearest valid position within 10 units.
            if (Owner.GetNearestPositionTarget(MovePos, ref vDest, fRadius, true, false))
            {
                MovePos = vDest;
            }

            fDistance = Vector3.Distance(Owner.GetFeetPosition(), MovePos);
            // The speed covers the distance within the jump window: 7 units over 0.8 - 0.3 = 0.5 s
            // gives 14.
            fSpeed = fDistance / (fJumpEndTime - fJumpStartTime);
            if (fSpeed > 0)
                Owner.Dash(MovePos, fJumpEndTime - fJumpStartTime, DashController.eCurveType.Custom1, fSpeed, DashEnd_Callback);
        }
    }

    public override void SkillEnd()
    {
        base.SkillEnd();
        Owner.DashEnd();
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable()) return false;

        if (Owner.unitTarget == null)
            return false;

        // Usable only when the target is nearer than the jump distance plus both radii: a jump of
        // 5 with radii of 0.5 each allows anything under 6.
        float fAbility = fJumpDistance + Owner.GetRadius() + Owner.unitTarget.GetRadius();
        float fDistance = Vector3.Distance(Owner.GetFeetPosition(), Owner.unitTarget.GetFeetPosition());
        if (fDistance >= fAbility)
            return false;

        return true;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI()) return false;

        if (Owner.unitTarget == null)
            return false;

        // The AI also requires IsNoneOrSameProperty to pass for the target.
        if (!IsNoneOrSameProperty(Owner.unitTarget))
            return false;

        return true;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        if (TargetEnemy == null)
            return false;

        // Damage is centred on the target's current feet, not on the owner.
        GC.AttackRadius(Owner, this, TargetEnemy.GetFeetPosition(), fDamageRadius);
        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        // Played at each victim's centre whenever the pool returns an effect.
        Effect effect = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, null, false);
        if (effect != null)
        {
            effect.PlayEffect(Victim.GetCenterPosition());
        }

        return true;
    }
}
