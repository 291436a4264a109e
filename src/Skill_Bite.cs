/*
 * Bite that hits the owner's current target and then keeps the victim as a target of this skill
 * for fForSeconds. Action stores Owner.unitTarget in TargetEnemy. Active attacks it with a
 * projectile when the skill has a bullet resource, and through GC.Attack when it does not.
 * CalcSkillDamage scales the hit, adds the victim as a target with a blood effect, and plays the
 * damage effect. Tick removes each target once its time is up. IsUsable limits use to the model
 * state chosen by Param4 and to a target in attack range and sight angle, followed by a final
 * IsInRandom check.
 */
using UnityEngine;

public class Skill_Bite : Skill
{
    static readonly string name_DamageRate = "Bite_DamageRate";
    static readonly string name_TickSeconds = "Bite_TickSeconds";
    static readonly string name_ForSeconds = "Bite_Seconds";
    static readonly string name_TickDamageRate = "Bite_TickDamageRate";

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0);
    CryptoFloat encryptedTickDamageRate = new CryptoFloat(name_TickDamageRate, 0);

    float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
    float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
    float fTickSeconds { get { return encryptedTickSeconds.value; } set { encryptedTickSeconds.value = value; } }
    float fTickDamageRate { get { return encryptedTickDamageRate.value; } set { encryptedTickDamageRate.value = value; } }

    bool useWhenOriginalModel = true;
    int iEffectDamage = 0;

    Unit TargetEnemy = null;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f; // 공격력
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel); // 지속초
        // The evaluated value is truncated to an int before conversion, so 12.7 becomes 12 and
        // then 0.12.
        fTickDamageRate = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f; // 지속타격

        // 1:원본모델, 2:혈안모델
        int i = 0;
        // A Param4 of 1 allows use only with the original model, and any other number allows use
        // only with the changed model. If Param4 does not parse, the default true stays.
        if (int.TryParse(Res_Skill.Param4, out i))
            useWhenOriginalModel = (i == 1);

        // i is reused here, and iEffectDamage changes only when Param5 parses.
        if (int.TryParse(Res_Skill.Param5, out i))
            iEffectDamage = i;

        PrecacheEffect(iEffectDamage, 1);

        Singleton<EffectPool>.instance.ForcePrecache(1016, 1);
    }

    public override void Action()
    {
        // With no unit target, Action returns without calling base.Action and leaves TargetEnemy
        // as it was.
        if(Owner.unitTarget == null)
        {
            return;
        }
        TargetEnemy = Owner.unitTarget;
        base.Action();
    }

    public override bool Active()
    {
        if (false == base.Active())
            return false;
        // Activation fails when Action never stored a target.
        if(TargetEnemy == null)
            return false;

        if(Res_Skill.BulletResID > 0)
        {
            Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            projectile.Play(Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage, 0, 0, 1.0f);
        }
        else
        {
            GC.Attack(Owner, TargetEnemy, this);
        }
        
        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // The damage is multiplied by the rate that GetSkillDamageRate_AddedProperty returns for
        // this victim and fDamageRate, which also sets iStep.
        fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        EPlayEffectPosition Position;
        Effect effBlood = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Blood, Victim, out Position);
        // The victim becomes a timed target of this skill. Tick removes it once fForSeconds has
        // passed since its StartTime.
        AddTarget(Victim, effBlood, Position, true, false );

        Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, null, false, false, true, 0, 0);
        if (eff != null)
        {
            eff.PlayEffect(Victim.GetCenterPosition());
        }
        
        return true;
    }

    // 데미지를 받으면
    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {                       
        // The damage is raised by fTickDamageRate of the original damage. For example, an original
        // 200 at rate 0.1 adds 20.
        fDamage += fOriDamage * fTickDamageRate;
        return true;
    }

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count;)
        {
            // Expired targets are removed. i stays in place after a removal, so the next entry is
            // not skipped.
            if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
            {

            }
            else
                ++i;
        }
    }

    public override bool IsUsable()
    {
        if (false == base.IsUsable())
            return false;

        if (useWhenOriginalModel)
        {
            if (Owner.isChangedModel == true)
                return false;
        }
        else
        {
            if (Owner.isChangedModel == false)
                return false;
        }

        // IsUsable returns false as soon as there is no unit target.
        if(Owner.unitTarget == null)
            return false;

        // The final IsInRandom(0.9f) check is reached only when the target is both in attack range
        // (with argument 1f) and inside the sight angle.
        if (Owner.unitTarget != null && Owner.IsInAttackRange(Owner.unitTarget, 1f) && Owner.IsInSightAngle(Owner.unitTarget))
            return Utility.Math.IsInRandom(0.9f);

        return false;
    }
}
