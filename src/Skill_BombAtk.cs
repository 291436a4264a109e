/*
 * Two-stage bomb attack. Active hits the owner's target, and the first damage calculation of that
 * activation plants a bomb by registering the victim as a target with a bombing effect. Tick
 * detonates each bomb after fBombSeconds with a radius attack around the victim. bPlantBomb picks
 * which rate CalcSkillDamage uses, and ApplySkillProperty keeps GetSkillPropertyRate at 0 until a
 * bomb explodes. Active resets both flags, so each activation plants at most one bomb.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Utility;

public class Skill_BombAtk : Skill
{
	private float fBombSeconds;

	private float fBombRadius;

	private int iEffectBombing;

	private int iEffectExplosionBomb;

	/// <summary>
	/// False until the first hit of an activation plants the bomb; every later damage calculation
	/// counts as explosion damage.
	/// </summary>
	private bool bPlantBomb;

	private bool ApplySkillProperty;

	private CryptoFloat encryptedDamageRate = new CryptoFloat(Skill_BombAtk.name_DamageRate, 0f);

	private CryptoFloat encryptedBombDamageRate = new CryptoFloat(Skill_BombAtk.name_BombDamageRate, 0f);

	private static readonly string name_DamageRate = "Damage_BA";

	private static readonly string name_BombDamageRate = "BDamage_BA";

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

	private float fBombDamageRate
	{
		get
		{
			return (float)this.encryptedBombDamageRate.value;
		}
		set
		{
			this.encryptedBombDamageRate.value = value;
		}
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Param1 and Param4 are percentages for the first hit and the blast; Param2 is the fuse in
		// seconds and Param3 the blast radius.
		this.fDamageRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel) * 0.01f;
		this.fBombSeconds = (float)MathEvaluator.Evaluate(this.Res_Skill.Param2, fSkillLevel);
		this.fBombRadius = (float)MathEvaluator.Evaluate(this.Res_Skill.Param3, fSkillLevel);
		this.fBombDamageRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param4, fSkillLevel) * 0.01f;
		int effectIndex = 0;
		if (int.TryParse(this.Res_Skill.Param5, out effectIndex))
		{
			this.iEffectBombing = effectIndex;
		}
		if (int.TryParse(this.Res_Skill.Param6, out effectIndex))
		{
			this.iEffectExplosionBomb = effectIndex;
		}
		base.PrecacheEffect(this.iEffectBombing, 1);
		base.PrecacheEffect(this.iEffectExplosionBomb, 1);
	}

	public override bool IsUsable()
	{
		return base.IsUsable() && !(this.Owner.unitTarget == null);
	}

	public override bool IsUsableAI()
	{
		return base.IsUsableAI() && this.Owner.unitTarget != null && this.IsNoneOrSameProperty(this.Owner.unitTarget) && Utility.Math.IsInRandom(0.9f, 1f);
	}

	public override void Action()
	{
		if (this.Owner.unitTarget == null)
		{
			return;
		}
		base.Action();
	}

	public override bool Active()
	{
		if (!base.Active())
		{
			return false;
		}
		if (this.Owner.unitTarget == null)
		{
			return false;
		}
		this.bPlantBomb = false;
		this.ApplySkillProperty = false;
		if (this.Res_Skill.BulletResID > 0)
		{
			Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile(this.Res_Skill.BulletResID);
			projectile.Play(this.Owner, this.Owner.unitTarget, this.Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage, 0f, 0f, 1f, null, 0f);
		}
		else
		{
			this.GC.Attack(this.Owner, this.Owner.unitTarget, this, 1f);
		}
		return true;
	}

	public override float GetSkillPropertyRate()
	{
		if (!this.ApplySkillProperty)
		{
			return 0f;
		}
		return base.GetSkillPropertyRate();
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		float fRate = this.fDamageRate;
		// Example: table rates of 150 and 300 give 1.5 for the planting hit and 3.0 for each unit
		// caught in the blast.
		if (!this.bPlantBomb)
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect(this.iEffectBombing, Victim.gameObject, true, true, true, 0f, 0f);
			this.AddTarget(Victim, effect, Skill.EPlayEffectPosition.Center, true, false);
			this.bPlantBomb = true;
		}
		else
		{
			fRate = this.fBombDamageRate;
		}
		fDamage *= base.GetSkillDamageRate_AddedProperty(Victim, fRate, out iStep);
		return true;
	}

	protected override void Tick()
	{
		if (this.Targets.Count <= 0)
		{
			return;
		}
		int i = 0;
		while (i < this.Targets.Count)
		{
			// A bomb planted at 5 s with a 3 s fuse goes off on the first frame after 8 s.
			if (this.Targets[i].StartTime + this.fBombSeconds < Time.time)
			{
				Effect effect = Singleton<EffectPool>.instance.GetEffect(this.iEffectExplosionBomb, null, false, false, true, 0f, 0f);
				if (effect != null)
				{
					effect.PlayEffect(this.Targets[i].Target.GetBip001Position());
				}
				this.ApplySkillProperty = true;
				Unit target = this.Targets[i].Target;
				this.GC.AttackRadius(this.Owner, this, this.Targets[i].Target.GetFeetPosition(), this.fBombRadius);
				// If SmartIterator returns 0, the index stays. Otherwise the entry is removed, and
				// when that succeeds the same index now holds the next entry; only a failed
				// removal advances i.
				if (base.SmartIterator(target) == 0)
				{
					continue;
				}
				if (this.RemoveTarget(this.Targets[i].Target))
				{
					continue;
				}
			}
			i++;
		}
	}
}
