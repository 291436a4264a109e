/*
 * Hits each targetable unit in the area, by projectile when the resource names a bullet and
 * directly otherwise. On each hit it scales the damage by a level-based rate and, when a debuff
 * lands, raises the victim's cooldowns. The values come from Param1 to Param3, which SetParameters
 * must read before Active or CalcSkillDamage run.
 */
using UnityEngine;

public class Skill_TimeDistortion : Skill
{
	private const int iDefaultTakeEffect = 3044;

	private static readonly string name_DamageRate = "Skill_TimeDistortion";

	private static readonly string name_CoolTimeIncRate = "Skill_TimeDistortion_IncRate";

	private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);

	private CryptoFloat encryptedCoolTimeIncRate = new CryptoFloat(name_CoolTimeIncRate, 0f);

	private int iTakeEffect = 3044;

	private float fDamageRate
	{
		get
		{
			return encryptedDamageRate.value;
		}
		set
		{
			encryptedDamageRate.value = value;
		}
	}

	private float fCoolTimeIncRate
	{
		get
		{
			return encryptedCoolTimeIncRate.value;
		}
		set
		{
			encryptedCoolTimeIncRate.value = value;
		}
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		// Both rates are table percentages; for example, 30 in Param2 becomes 0.3, which is passed
		// to IncreaseCoolTime.
		fCoolTimeIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		// TryParse leaves 0 on failure, so the default effect is restored. An explicit "0" in
		// Param3 parses and turns the hit effect off.
		if (!int.TryParse(Res_Skill.Param3, out iTakeEffect))
		{
			iTakeEffect = 3044;
		}
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
		{
			return false;
		}
		return Utility.Math.IsInRandom(0.9f, 1f);
	}

	public override bool Active()
	{
		if (!base.Active())
		{
			return false;
		}
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit currentAreaUnit = GC.GetCurrentAreaUnit(i);
			if (!Owner.IsCanTarget(currentAreaUnit, false, true, false, true, false))
			{
				continue;
			}
			// One projectile is fetched from the pool for each target.
			if (Res_Skill.BulletResID > 0)
			{
				Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
				projectile.Play(Owner, currentAreaUnit, Owner.GetSkillEventBoneLocation(), this);
			}
			else
			{
				GC.Attack(Owner, currentAreaUnit, this);
			}
		}
		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		// The cooldown increase depends on IsHitDebuff, while the damage scaling above applies to
		// every hit.
		if (IsHitDebuff(Attacker, this, Victim))
		{
			Victim.IncreaseCoolTime(fCoolTimeIncRate);
		}
		if (iTakeEffect > 0)
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect(iTakeEffect, Victim.thisGameObject, true, false, true, 0f, 0f);
			if (effect != null)
			{
				effect.PlayEffect(Victim.GetFeetPosition());
			}
		}
		return true;
	}
}
