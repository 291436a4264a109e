/*
 * Gives the owner's current target a strike that cannot be evaded and always counts as critical.
 * Action fixes the target in TargetEnemy. Active then launches a projectile or attacks directly.
 * CalcSkillDamage, when it is called for that hit, scales the damage, forces the critical and
 * plays the damage effect on the victim.
 */
using UnityEngine;
using Utility;

/// <summary>
/// A strike on the owner's target that cannot miss and always lands as a critical hit, dealing
/// fDamageRate of the attack (Param2: damage effect).
/// </summary>
public class Skill_AbsoluteSword : Skill
{
	static readonly string name_DamageRate = "Skill_AbsoluteSword_DamageRate";
	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
	protected float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	protected int iEffectDamage;
	protected Unit TargetEnemy;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Param1 is read as a percent, so a formula giving 150 at this level makes fDamageRate
		// 1.5.
		fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		// When Param2 is not an integer, TryParse leaves iEffectDamage at 0 and nothing is
		// precached.
		if (int.TryParse(Res_Skill.Param2, out iEffectDamage)) PrecacheEffect(iEffectDamage);
	}

	public override bool IsUsable()
	{
		if (!base.IsUsable() || Owner.unitTarget == null) return false;
		// The reason is set before the range check, so a false result from here on reports a far
		// target.
		Reason_CannotUse = Reason.FarTarget;
		return Owner.IsInAttackRange(Owner.unitTarget, 1f);
	}

	public override Unit GetLookatTarget() { return TargetEnemy; }

	public override void Action()
	{
		if (Owner.unitTarget == null) return;
		// Keeping the target means Active hits this unit even if the owner picks another target in
		// the meantime.
		TargetEnemy = Owner.unitTarget;
		base.Action();
	}

	public override bool Active()
	{
		if (!base.Active() || TargetEnemy == null) return false;
		// A positive BulletResID selects a projectile fired from skill event bone 0 instead of a
		// direct attack.
		if (Res_Skill.BulletResID > 0)
			Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID).Play(Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this);
		else
			GC.Attack(Owner, TargetEnemy, this);
		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		bEvasion = false;
		// A hit that is already critical is not multiplied again. Otherwise 1000 damage with a
		// critical strike of 50 becomes 1500, and a negative strike counts as 0.
		if (!IsCritical)
		{
			IsCritical = true;
			fDamage = fDamage * (1f + Mathf.Max(0f, Attacker.GetCriticalStrike()) / 100f);
		}
		Effect e = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false);
		if (e != null) e.PlayEffect(Victim.GetCenterPosition());
		return true;
	}
}
