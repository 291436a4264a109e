/*
 * Runs a taunt skill aimed at the enemy with the lowest HP ratio. Action picks that enemy as
 * TargetEnemy, and Active either fires a projectile at it or attacks it directly. When the hit is
 * calculated, TauntAll adds every unit TargetEnemy can target to Targets, and EnterUnit makes
 * TargetEnemy try to taunt each one. Tick repeats the taunt every fTickSeconds until fForSeconds
 * has passed or the owner or TargetEnemy dies.
 */
using UnityEngine;
using Utility;

public class Skill_FocusHPLow : Skill
{
	/// <summary>
	/// Set by Action and then read by Active, TauntAll, EnterUnit and Tick; it keeps its old value
	/// when Action finds no candidate.
	/// </summary>
	Unit TargetEnemy = null;
	int iTauntEffect = 0;

	static readonly string name_DamageRate = "Skill_FocusHPLow_DamageRate";
	static readonly string name_ForSeconds = "Skill_FocusHPLow_ForSeconds";
	static readonly string name_TickSeconds = "Skill_FocusHPLow_TickSeconds";

	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0.0f);
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f);
	CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0.0f);

	float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	float fTickSeconds { get { return encryptedTickSeconds.value; } set { encryptedTickSeconds.value = value; } }


	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Param1 is a percentage scaled by 0.01, Param2 the taunt duration and Param3 the re-taunt
		// interval, both in seconds.
		fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fTickSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);

		int iTemp = 0;
		if (int.TryParse(Res_Skill.Param4, out iTemp))
		{
			iTauntEffect = iTemp;
		}
		
		if (iTauntEffect > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iTauntEffect, 1);
		}
	}

	public override void Action()
	{
		Unit ut_min_hp = null;
		// Starting at MaxValue means the first eligible unit is always taken; the strict
		// comparison keeps the earlier unit on a tie.
		System.Single fMinHPRate = System.Single.MaxValue;
		Unit ut;

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			ut = GC.GetCurrentAreaUnit(i);

			if (Owner.IsCanTarget(ut, false, true, true, true, false))
			{
				System.Single fCurrentHPRate = (float)(ut.GetHP() / ut.GetMaxHP());

				if (fMinHPRate > fCurrentHPRate)
				{
					ut_min_hp = ut;
					fMinHPRate = fCurrentHPRate;
				}
			}
		}

		// With no eligible unit, base.Action is not called.
		if (ut_min_hp == null)
		{
			return;
		}

		TargetEnemy = ut_min_hp;

		base.Action();
	}

	public override Unit GetLookatTarget()
	{
		return TargetEnemy;
	}

	public override bool Active()
	{
		if (!base.Active())
		{
			return false;
		}

		if (TargetEnemy == null)
		{
			return false;
		}

		// A positive BulletResID sends a projectile from skill event bone 0; otherwise the attack
		// lands at once through GC.Attack.
		if (Res_Skill.BulletResID > 0)
		{
			Projectile proj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);

			proj.Play(Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage, 0.0f, 0.0f, 1.0f, null, 0.0f);
		}
		else
		{
			GC.Attack(Owner, TargetEnemy, this, 1.0f);
		}

		return true;
	}

	void TauntAll()
	{
		Unit ut;

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			ut = GC.GetCurrentAreaUnit(i);

			if (ut == Owner)
			{
				continue;
			}

			// Eligibility is judged from TargetEnemy's side, so the units added are the ones the
			// taunted enemy could target.
			if (TargetEnemy.IsCanTarget(ut, false, true, false, true, false))
			{
				AddTarget(ut, null, EPlayEffectPosition.Feet, true, false);
			}
		}
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		// Runs on every damage calculation, so each hit refreshes the set of taunted units.
		TauntAll();

		return true;
	}

	public override bool EnterUnit(Unit ut)
	{
		if (!base.EnterUnit(ut))
		{
			return false;
		}

		if (TargetEnemy == null)
		{
			return false;
		}

		// The first taunt happens as soon as a unit enters Targets.
		TargetEnemy.TryTauntUnit (ut);

		return true;
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
		{
			return false;
		}

		return Math.IsInRandom(0.9f, 1.0f);
	}

	protected override void Tick()
	{
		if (Owner.isDied)
		{
			// Owner death clears every target and skips the rest of the tick.
			RemoveAllTargets();
			return;
		}

		if (TargetEnemy == null || TargetEnemy.isDied)
		{
			RemoveAllTargets();
		}

		for (int i = 0; i < Targets.Count; ++i)
		{
			// TickTime advances by one interval instead of being reset to now, so missed intervals
			// catch up one per frame. For example, TickTime 10, interval 2 and time 15.5 fire on
			// successive frames as TickTime moves to 12 and then 14.
			if (Targets[i].TickTime + fTickSeconds < Time.time)
			{
				Targets[i].TickTime += fTickSeconds;

				TargetEnemy.TryTauntUnit(Targets[i].Target);
			}
		}

		for (int i = 0; i < Targets.Count; )
		{
			// Expiry uses the same in-place removal pattern: i advances only when nothing was
			// removed.
			if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
			{
				continue;
			}

			++i;
		}
	}
}
