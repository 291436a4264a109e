/*
 * Single-target skill that hits the enemy returned by GC.FindTarget_HighestAttackPower. It uses a
 * pooled projectile when the skill resource has a bullet ID, and a direct GC.Attack otherwise.
 * Action stores the target after base.Action, Active fires at it, and CalcSkillDamage scales the
 * hit by the Param1 percentage.
 */
using UnityEngine;

public class Skill_AtkAttack : Skill
{
    private static readonly string name_DamageRate = "Skill_AtkAttack";
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);  // DecodedFloat 변환
    private float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }

    private Unit target;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Converts the percentage to a multiplier: 120 becomes 1.2.
        fDamageRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
    }

    public override Unit GetLookatTarget()
    {
        return target;
    }

    public override void Action()
    {
        base.Action();

        // The target is looked up after base.Action runs; if none is found, Active returns false.
        target = GC.FindTarget_HighestAttackPower(Owner, false, true);
    }

    public override bool Active()
    {
		if (base.Active () == false)
			return false;

        if (target == null)
            return false;

        if (Res_Skill.BulletResID > 0)
        {
            Projectile projectiles = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            projectiles.Play(Owner, target, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage);
        }
        else
        {
            GC.Attack(Owner, target, this, 1f);
        }
        return true;
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        return Utility.Math.IsInRandom(0.9f, 1.0f);
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
        return true;
    }
}
