/*
 * Dashes the owner at the enemy with the highest attack power and deals area damage around it on
 * arrival. Action picks the target and calls base.Action only if one exists. Active works out a
 * stop point short of the target and starts a dash of fixed duration. DashEnd_Callback turns the
 * owner onto the target, attacks the area of fDamageRadius around the target's feet and plays the
 * area effect. CalcSkillDamage scales each hit and plays a per-victim effect, and SkillEnd ends
 * any dash that is still running.
 */
using UnityEngine;
using LitJson;

public class Skill_Punishattack : Skill
{
    static readonly string name_DamageRate = "Skill_Punishattack";
    static readonly string name_Radius = "Skill_Punishattack_Radius";

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    float fDamageRate
    {
        get { return (float)encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    CryptoFloat encryptedDamageRadius = new CryptoFloat(name_Radius, 0f);
    float fDamageRadius
    {
        get { return (float)encryptedDamageRadius.value; }
        set { encryptedDamageRadius.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fDamageRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        // Param3 is the dash duration in seconds. Active divides by it, so a value of 0 gives an
        // infinite or NaN speed.
        fDashTime = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        int iTemp;
        if (int.TryParse(Res_Skill.Param4, out iTemp))
            iEffectDamage = iTemp;
        if (int.TryParse(Res_Skill.Param5, out iTemp))
            iEffectRadius = iTemp;

        PrecacheEffect(iEffectDamage, 1);
        PrecacheEffect(iEffectRadius, 1);
    }

    Unit FindTarget()
    {
        return GC.FindTarget_HighestAttackPower(Owner, false, true);
    }

    Unit TargetUnit;
    float fDashTime;
    int iEffectDamage;
    int iEffectRadius;

    public override Unit GetLookatTarget()
    {
        return TargetUnit;
    }

    public override void Action()
    {
        TargetUnit = FindTarget();

        if (TargetUnit == null)
            return;

        base.Action();
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        // Activation fails if the target was cleared or never found.
        if (TargetUnit == null)
            return false;

        Vector3 v = TargetUnit.GetFeetPosition() - Owner.GetFeetPosition();

        // The owner stops half its attack range plus both radii short of the target, clamped at 0
        // so it never moves backwards. For example, distance 8, range 4 and radii 0.5 each give 8
        // - 3 = 5.
        float fPos = Mathf.Max(0f, v.magnitude - (Owner.GetAttackRange() * 0.5f + Owner.GetRadius() + TargetUnit.GetRadius()));

        Vector3 endPos = Owner.GetFeetPosition() + v.normalized * fPos;
        Vector3 targetPos = Vector3.zero;

        const float findRange = 5f;
        // The stop point moves to a position found within 5 units. The distance is measured again
        // below, because the point may have moved.
        if (Owner.GetNearestPositionTarget(endPos, ref targetPos, findRange, true, false))
        {
            endPos = targetPos;
        }

        fPos = Vector3.Distance(Owner.GetFeetPosition(), endPos);

        // The speed is chosen so the dash covers the path in fDashTime: 5 units over 0.5 s gives
        // 10.
        float spd = fPos / fDashTime;

        Owner.Dash(endPos, fDashTime, DashController.eCurveType.Basic, spd, DashEnd_Callback);

        return true;
    }

    void DashEnd_Callback(Unit ut)
    {
        Owner.UnLockTarget();
        Owner.unitTarget = TargetUnit;

        // The blast is centered on the target's feet, not on where the owner stopped.
        GC.AttackRadius(Owner, this, TargetUnit.GetFeetPosition(), fDamageRadius);

        Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectRadius, null, false, false, true);
        if (eff != null)
        {
            eff.PlayEffect(TargetUnit.GetFeetPosition());
        }

        // Cleared so GetLookatTarget returns null after the strike.
        TargetUnit = null;
        Owner.canMove = false;
        Owner.canSearch = false;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        // An effect id of zero or below turns off the per-hit effect.
        if (iEffectDamage > 0)
        {
            Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false, true);
            if (eff != null)
            {
                eff.PlayEffect(Victim.GetFeetPosition());
            }
        }

        return true;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();

        Owner.DashEnd();
    }
}
