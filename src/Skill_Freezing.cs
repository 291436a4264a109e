/*
 * Runs an ice-encasing skill with knockback. Action scans for the non-melee, non-summon unit that
 * is not using a skill, is targetable with these flags and has the lowest HP ratio at or below
 * fTargetHPRate. Active encases that unit through EnterUnit and SetIceMan, then calls
 * GC.AttackRadius around its feet with fKnockBackRadius. Each hit is scaled by fDamageRate and
 * pushes the victim diagonally forward relative to TargetAlly's facing. IsUsable applies the same
 * filter but stops at the first match.
 */
using UnityEngine;
using Utility;

public class Skill_Freezing : Skill
{
	int iEffIndex_Damage = 2101;
	static readonly string name_DamageRate = "Freezing_DamageRate";
	static readonly string name_ForSeconds = "Freezing_FS";
	static readonly string name_KnockBackRadius = "Freezing_KBRadius";
	static readonly string name_TargetHPRate = "Freezing_TargetHPRate";

	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0.0f);
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f);
	CryptoFloat encryptedKnockBackRadius = new CryptoFloat(name_KnockBackRadius, 0.0f);
	CryptoFloat encryptedTargetHPRate = new CryptoFloat(name_TargetHPRate, 0.0f);

	Unit TargetAlly = null;

	float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	float fKnockBackRadius { get { return encryptedKnockBackRadius.value; } set { encryptedKnockBackRadius.value = value; } }
	float fTargetHPRate { get { return encryptedTargetHPRate.value; } set { encryptedTargetHPRate.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		// Param2 through Param4 are truncated to int before use, so 2.7 becomes 2 seconds and a
		// Param4 of 35.9 becomes 0.35.
		fForSeconds = (int)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fKnockBackRadius = (int)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		fTargetHPRate = (int)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;

		int iTemp = 0;
		if (int.TryParse(Res_Skill.Param5, out iTemp))
		{
			iEffIndex_Damage = iTemp;
		}

		if (iEffIndex_Damage > 0)
		{
			PrecacheEffect(iEffIndex_Damage, 3);
		}

		Singleton<EffectPool>.instance.ForcePrecache(1041, 1);
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime_AutoAI = 0.3f;
	}

	public override bool IsUsable()
	{
		if (!base.IsUsable())
		{
			return false;
		}

		// fCurrentHPRate is a fixed threshold here; unlike in Action, it is never lowered.
		float fCurrentHPRate = fTargetHPRate;

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);

			if (ut.isMeleeType)
			{
				continue;
			}

			if (ut.isUsingSkill)
			{
				continue;
			}

			if (Owner.IsCanTarget(ut, true, true, false, true, false) && ut.isSummon == false)
			{
				float fHP = (float)(ut.GetHP() / ut.GetMaxHP());

				if (fHP <= fCurrentHPRate)
				{
					return true;
				}
			}
		}

		return false;
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
		{
			return false;
		}

		return Math.IsInRandom(0.9f, 1.0f);
	}

	public override void Action()
	{
		float fCurrentHPRate = fTargetHPRate;
		TargetAlly = null;

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);

			if (ut.isMeleeType)
			{
				continue;
			}

			if (ut.isUsingSkill)
			{
				continue;
			}

			if (Owner.IsCanTarget(ut, true, true, false, true, false) && ut.isSummon == false)
			{
				float fHP = (float)(ut.GetHP() / ut.GetMaxHP());

				// The threshold drops to each pick, so the lowest ratio wins, and with <= a later
				// unit wins a tie.
				if (fHP <= fCurrentHPRate)
				{
					TargetAlly = ut;
					fCurrentHPRate = fHP;
				}
			}
		}

		// With no candidate, base.Action is not called.
		if (TargetAlly == null)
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

		if (TargetAlly == null)
		{
			return false;
		}

		AddTarget(TargetAlly, null, EPlayEffectPosition.Feet, true, false);

		// Units in the radius reach CalcSkillDamage, which needs TargetAlly set for the knockback
		// direction.
		GC.AttackRadius(Owner, this, TargetAlly.GetFeetPosition(), fKnockBackRadius);

		return true;
	}

	public override bool IsIceMan(Unit ut)
	{
		return true;
	}

	public override bool EnterUnit(Unit ut)
	{
		if (!base.EnterUnit(ut))
		{
			return false;
		}

		// SetIceMan lasts fForSeconds, the same duration after which Tick removes the target.
		ut.SetIceMan(fForSeconds);
		return true;
	}

	protected override void Tick()
	{
		for (int i = 0; i < Targets.Count; )
		{
			if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
			{
				continue;
			}

			++i;
		}
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		if (iEffIndex_Damage > 0)
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true, 0.0f, 0.0f);

			if (effect != null)
			{
				effect.PlayEffect(Victim.GetBip001Position());
			}
		}

		CalcKnockbackMomentum(Victim);

		return true;
	}

	void CalcKnockbackMomentum(Unit Victim)
	{
		float momentum = GetMomentum(Victim.weight);

		// Zero or negative momentum leaves the victim unmoved.
		if ( momentum <= 0.0f )
		{
			return;
		}

		// A non-negative y means the victim is to the right of, or straight along, TargetAlly's
		// facing and is pushed forward-right; otherwise it is pushed forward-left. Normalizing
		// keeps the push size equal to the momentum.
		if (Vector3.Cross(TargetAlly.tr.forward, Victim.GetFeetPosition() - TargetAlly.GetFeetPosition()).y >= 0.0f)
		{
			Victim.momentum = (TargetAlly.tr.forward + TargetAlly.tr.right).normalized * momentum;
		}
		else
		{
			Victim.momentum = (TargetAlly.tr.forward  - TargetAlly.tr.right).normalized * momentum;
		}
	}	
}
