/*
 * Attacks the owner's current target while it is within attack range. It sends a projectile when
 * the skill resource has a bullet and calls GC.Attack directly otherwise, and CalcSkillDamage
 * scales each hit. Action stores the target that Active later attacks.
 */
using UnityEngine;
using System;

public class Skill_DoubleAttack : Skill
{
    static readonly string name_DamageRate = "Skill_DoubleAttack";
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    int iEffectDamage = 0;

    Unit TargetEnemy;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel); //기본 파라메터 + property

        // Param1 is a percentage, so 120 gives a multiplier of 1.2; Param2 is an optional hit
        // effect index, and a non-integer leaves it at 0 so no effect plays.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

        int iTempIndex = 0;
        if (int.TryParse(Res_Skill.Param2, out iTempIndex))
        {
            iEffectDamage = iTempIndex;
        }
    }
    //-----------------------------------------------------------------------------------------
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        // Clears TickTime after base.Init, overriding whatever value base.Init set.
        TickTime = 0f;
    }
    //-----------------------------------------------------------------------------------------
    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        // Even when the base check passes, the AI uses the skill only if IsInRandom(0.9f, 1f)
        // passes.
        return Utility.Math.IsInRandom(0.9f, 1f);
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable()) return false;

        if (Owner.unitTarget == null)
            return false;

        // The reason is set before the range check so that a false result here reports FarTarget;
        // it stays set even when the check passes.
        Reason_CannotUse = Reason.FarTarget;
        if (!Owner.IsInAttackRange(Owner.unitTarget))
            return false;

        return true;
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    public override void Action()
    {
        // Returning before the assignment leaves TargetEnemy unchanged when there is no target.
        if (Owner.unitTarget == null)
            return;

        TargetEnemy = Owner.unitTarget;

        base.Action();
    }

    public override bool Active()
    {
        if (!base.Active()) return false;

        if (TargetEnemy == null)
            return false;

        if (Res_Skill.BulletResID > 0)
        {
            Projectile p = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            p.Play(Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this,
                    Projectile.EDamageType.NormalDamage,
                    0f, 0f);
        }
        else
        {
            GC.Attack(Owner, TargetEnemy, this);
        }

        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // Multiplies the incoming damage by the rate GetSkillDamageRate_AddedProperty derives from
        // fDamageRate for this victim, then plays the hit effect only when its index is positive;
        // always returns true.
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
}
