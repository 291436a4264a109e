/*
 * A single strong attack on the owner's current target. Action records that target in TargetEnemy.
 * Active then either fires the skill's bullet from the owner's first skill event bone or attacks
 * directly. CalcSkillDamage scales the resulting damage and plays the hit effect.
 */
using UnityEngine;

/// <summary>
/// 강력한 일격. 프로젝트를 사용해서 원거리 공격이 가능함.
/// </summary>
public class Skill_CriticalBlow : Skill
{
    static readonly string name_DamageRate = "Skill_CriticalBlow_DamageRate";

    int iEffectDamage = 0;

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);

    private float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }

    Unit TargetEnemy = null;
    /// <summary>
    /// This is read from Param3. A value of 0 makes IsUsableAI require the target to pass
    /// IsNoneOrSameProperty; any other value skips that check.
    /// </summary>
    int SkipSameProperty;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

        int iValue = 0;
        if(int.TryParse(Res_Skill.Param2, out iValue))
        {
            // This stays 0 when Param2 is not an integer, and CalcSkillDamage then plays no
            // effect.
            iEffectDamage = iValue;
        }

        PrecacheEffect(iEffectDamage);

        SkipSameProperty = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
	}

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if(iEffectDamage > 0)
        {
            Effect e = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false);
            if (e != null)
                e.PlayEffect(Victim.GetCenterPosition());            
        }

        return true;
    }

    public override bool IsUsable()
    {
        if (base.IsUsable() == false)
            return false;

        if (Owner.unitTarget == null)
            return false;

        // 적이랑 공격 사거리 안에 있어야 함.
        Reason_CannotUse = Reason.FarTarget;
        if (Owner.IsInAttackRange(Owner.unitTarget, 1.0f) == false)
            return false;
                
        return true;
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        if (Owner.unitTarget == null)
            return false;

        // 강제 글로벌 스킬을 안따라가면, 상성을 고려함                
        if(SkipSameProperty == 0 && IsNoneOrSameProperty(Owner.unitTarget) == false)
            return false;

        return Utility.Math.IsInRandom(0.9f, 1.0f);        
    }

    public override void Action()
    {
        // 액션 ready -> action 할때 ai가 적이 죽는 모습 등을 체크해서
        // 적이 없어져 버리게 됨
        if (Owner.unitTarget == null)
            return;
        
        // The target is cached so that Active strikes the unit chosen here, even if unitTarget
        // changes before Active runs.
        TargetEnemy = Owner.unitTarget;

        base.Action();
    }
        
    public override bool Active()
    {
        if (base.Active() == false)
            return false;

        if(TargetEnemy == null)
        {
            return true;
        }

        // A BulletResID above 0 takes the projectile path. Otherwise GC.Attack hits TargetEnemy at
        // once with a 1.0 factor.
        if(Res_Skill.BulletResID > 0)
        {
            Projectile p = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            p.Play(Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this);
        }
        else
        {            
            GC.Attack(Owner, TargetEnemy, this, 1.0f);
        }
        
        return true;
    }
}
