/*
 * Single strike on the owner's current target. IsUsable requires that target to be within attack
 * range, Action copies it to TargetEnemy, and Active hits it with a projectile or a direct attack
 * and then clears the owner's target. CalcSkillDamage scales the hit by the Param1 percentage and
 * plays the Param2 damage effect on the victim.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Utility;

public class Skill_BlowTargetChange : Skill
{
	private int iEffectDamage;

	private Unit TargetEnemy;

	private CryptoFloat encryptedDamageRate = new CryptoFloat(Skill_BlowTargetChange.name_DamageRate, 0f);

	private static readonly string name_DamageRate = "Skill_BlowTargetChange";

	private float fDamageRate
	{
		get
		{
			return (float)this.encryptedDamageRate.value;
		}
		set
		{
			this.encryptedDamageRate.value = value;
		}
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		this.fDamageRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel) * 0.01f;
		int effectIndex;
		if (int.TryParse(this.Res_Skill.Param2, out effectIndex))
		{
			this.iEffectDamage = effectIndex;
		}
	}

	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		base.TickTime = 0f;
	}

	public override bool IsUsableAI()
	{
		return base.IsUsableAI() && Utility.Math.IsInRandom(0.9f, 1f);
	}

	public override bool IsUsable()
	{
		if (!base.IsUsable())
		{
			return false;
		}
		if (this.Owner.unitTarget == null)
		{
			return false;
		}
		// Set before the range test so a false return reports a far target; the earlier null check
		// returns without setting it.
		base.Reason_CannotUse = Skill.Reason.FarTarget;
		return this.Owner.IsInAttackRange(this.Owner.unitTarget, 1f);
	}

	public override Unit GetLookatTarget()
	{
		return this.TargetEnemy;
	}

	public override void Action()
	{
		if (this.Owner.unitTarget == null)
		{
			return;
		}
		// Copied before base.Action, since Active later clears the owner's target.
		this.TargetEnemy = this.Owner.unitTarget;
		base.Action();
	}

	public override bool Active()
	{
		if (!base.Active())
		{
			return false;
		}
		if (this.TargetEnemy == null)
		{
			return false;
		}
		if (this.Res_Skill.BulletResID > 0)
		{
			Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile(this.Res_Skill.BulletResID);
			projectile.Play(this.Owner, this.TargetEnemy, this.Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage, 0f, 0f, 1f, null, 0f);
		}
		else
		{
			this.GC.Attack(this.Owner, this.TargetEnemy, this, 1f);
		}
		// After the blow, the owner is left with no current target.
		this.Owner.unitTarget = null;
		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage *= base.GetSkillDamageRate_AddedProperty(Victim, this.fDamageRate, out iStep);
		// An effect id of 0 or below, which includes a Param2 that did not parse, shows no effect.
		if (this.iEffectDamage > 0)
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect(this.iEffectDamage, Victim.thisGameObject, true, false, true, 0f, 0f);
			if (effect != null)
			{
				effect.PlayEffect(Victim.GetCenterPosition());
			}
		}
		return true;
	}
}
