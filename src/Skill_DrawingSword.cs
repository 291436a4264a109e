/*
 * Dashes the owner to its target and, when the dash ends, deals area damage around the owner.
 * Every victim is then registered as a target and sealed for fForSeconds. Action stores the target
 * and Active starts the dash; DashEnd_Callback triggers GC.AttackRadius, and CalcSkillDamage
 * scales each hit, plays the hit effect and registers the victim. EnterUnit applies the seal with
 * the debuff effect, and Tick removes targets when their time is up.
 */
using System;
using UnityEngine;

public class Skill_DrawingSword : Skill
{
    static readonly string name_DamageRadius = "Skill_DrawingSword_DamageRate";
    static readonly string name_DamageRate = "Skill_DrawingSword_DamageRate";
    static readonly string name_ForSeconds = "Skill_DrawingSword_ForSeconds";
    static readonly string name_DashSpeed = "Skill_DrawingSword_DashSpeed";
    static readonly string name_DashRange = "Skill_DrawingSword_DashRange";

    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    private CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0);
    private float fDamageRadius
    {
        get { return encryptedDamageRadius.value; }
        set { encryptedDamageRadius.value = value; }
    }

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    private CryptoFloat encryptedDashSpeed = new CryptoFloat(name_DashSpeed, 0);
    private float fDashSpeed
    {
        get { return encryptedDashSpeed.value; }
        set { encryptedDashSpeed.value = value; }
    }

    private CryptoFloat encryptedDashRanage = new CryptoFloat(name_DashRange, 0);
    private float fDashRange
    {
        get { return encryptedDashRanage.value; }
        set { encryptedDashRanage.value = value; }
    }

    private Unit TargetEnemy;
    /// <summary>
    /// Default hit and seal effect indexes, replaced by Param6 and Param7 when those parse as
    /// integers.
    /// </summary>
    int iEffIndex_Damage = 2031;
    int iEffIndex_Debuff = 1040;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);        //기본 파라메터 + property

        // Param1 is the radius, Param2 a percentage (200 gives 2.0), Param3 the seal length in
        // seconds, Param4 the dash speed, and Param5 the range within which the skill can start.
        fDamageRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        fDashSpeed = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
        fDashRange = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);

        int iTempIndex = 0;
        if (int.TryParse(Res_Skill.Param6, out iTempIndex))
        {
            iEffIndex_Damage = iTempIndex;
        }
        PrecacheEffect(iEffIndex_Damage, 1);

        if (int.TryParse(Res_Skill.Param7, out iTempIndex))
        {
            iEffIndex_Debuff = iTempIndex;
        }
        PrecacheEffect(iEffIndex_Debuff, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime_AutoAI = 0.3f;
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable()) return false;

        if (Owner.unitTarget == null)
            return false;

        // Usable only while the target's feet are within fDashRange of the owner.
        if (Owner.IsInRadius(Owner.unitTarget.GetFeetPosition(), fDashRange))
            return true;

        return false;
    }

    public override bool IsUsableAI()
    {
        // Decides only by IsInRandom(0.6f, 1f); the target and range checks are done in IsUsable.
        return Utility.Math.IsInRandom(0.6f, 1f);
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    public override void Action()
    {
        if (Owner.unitTarget == null)
            return;

        TargetEnemy = Owner.unitTarget;

        base.Action();
    }

    void DashStart()
    {
        Vector3 vDir = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
        // Stops one owner radius short of the target's feet, without subtracting the target's
        // radius: a distance of 5 with an owner radius of 0.5 moves 4.5.
        float fDistance = vDir.magnitude - Owner.GetRadius();

        Vector3 MovePos = Owner.GetFeetPosition() + vDir.normalized * fDistance;

        Vector3 vDest = Vector3.zero;
        float fRadius = 10f;

        if (Owner.GetNearestPositionTarget(MovePos, ref vDest, fRadius, true, false))
        {
            MovePos = vDest;
        }
        // Passes a duration of 0 and fDashSpeed; the area hit happens in DashEnd_Callback, not in
        // Active.
        Owner.Dash(MovePos, 0f, DashController.eCurveType.Basic, fDashSpeed, DashEnd_Callback);
    }

    public override bool Active()
    {
        if (!base.Active()) return false;

        if (TargetEnemy == null)
            return false;

        DashStart();

        return true;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();
        // Stops the dash if the skill ends before the dash finishes.
        Owner.DashEnd();
    }

    private void DashEnd_Callback(Unit ut)
    {
        ut.canMove = false;
        ut.canSearch = false;

        // Damage is centred on where the owner stopped, using fDamageRadius.
        GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), fDamageRadius);
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
        if (iEffIndex_Damage > 0)
        {
            Effect effect = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false);
            if (effect)
            {
                // The hit effect is attached to the victim but played at the owner's Bip001
                // position.
                effect.PlayEffect(Owner.GetBip001Position());
            }
        }
        // Every damaged victim is registered as a target so the seal can be applied and later
        // timed out.
        AddTarget(Victim, null, EPlayEffectPosition.Feet, true, false);
        return true;
    }

    /// <summary>
    /// Reports every unit as sealed by this skill.
    /// </summary>
    public override bool IsSeal(Unit ut)
    {
        return true;
    }

    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut))
            return false;

        // Seals the unit as it enters the target list and shows the debuff effect.
        ut.SetSeal(iEffIndex_Debuff);

        return true;
    }
    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
            // The seal lasts fForSeconds from StartTime; i only advances when nothing was removed
            // at that slot.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }

            i++;
        }
    }
}
