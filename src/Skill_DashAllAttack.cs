/*
 * Dash skill that picks one enemy by a rule set in Param5, dashes next to it and strikes it. On
 * the next activation it hits everything within a radius of the owner. Active works in two steps
 * tracked by iActiveCount: the first call moves and attacks, the second deals the area damage and
 * clears the target. The bDashAttacking flag lets CalcSkillDamage tell the single strike from the
 * area hits, so each gets its own rate.
 */
using UnityEngine;

public class Skill_DashAllAttack : Skill
{
	const string name_DamageRate = "Skill_DashAllAttack";
	private float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}

	private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);

	int AIType;
	int iEffectDamage = 0;
	float DamageRange;
	float fDamageRangeRate;
	float DashSpeed;

	// 현재 타겟.
	Unit TargetUnit = null;
	int iActiveCount;

	bool bDashAttacking = false;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		DamageRange = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fDamageRangeRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
		DashSpeed = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
		// int.Parse throws if Param5 is not an integer.
		AIType = int.Parse(Res_Skill.Param5);

		int iTemp;
		if (int.TryParse(Res_Skill.Param6, out iTemp))
		{
			iEffectDamage = iTemp;
		}

		Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 3);
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
			return false;

		return Utility.Math.IsInRandom(0.9f, 1f);
	}

	public override bool IsUsable()
	{
		if (!base.IsUsable())
			return false;

		return true;
	}


	Unit FindTarget()
	{
		// AIType 0 picks the highest attack power, 1 the lowest defence and 2 the farthest enemy.
		// Any other value gives null, and Action then skips the skill.
		if (AIType == 0)
			return GC.FindTarget_HighestAttackPower(Owner, false, true);
		else if (AIType == 1)
			return GC.FindTarget_LowestDef(Owner, false, true);
		else if (AIType == 2)
			return GetFarthestEnemy();

		return null;
	}

	Unit GetFarthestEnemy()
	{
		// Starting from float.MinValue means the first eligible unit always wins; the result is
		// null if no unit can be targeted.
		float fFarthestDist = float.MinValue;
		Unit FarthestUnit = null;

		for (int iTarget = 0; iTarget < GC.GetCurrentAreaUnitNum(); iTarget++)
		{
			Unit Target = GC.GetCurrentAreaUnit(iTarget);

			if (!owner.IsCanTarget(Target, false, true, true, true, false))
				continue;

			float dist = Vector3.Distance(Owner.GetFeetPosition(), Target.GetFeetPosition());
			if (dist > fFarthestDist)
			{
				FarthestUnit = Target;
				fFarthestDist = dist;
			}
		}

		return FarthestUnit;
	}


	public override Unit GetLookatTarget()
	{
		return TargetUnit;
	}


	public override void Action()
	{
		// Resetting the counter here makes the next Active call take the dash step.
		iActiveCount = 0;
		TargetUnit = FindTarget();
		if (TargetUnit == null)
			return;

		base.Action();
	}

	public override bool Active()
	{
		if (!base.Active())
			return false;

		if (TargetUnit == null)
			return false;

		if (iActiveCount > 0)
		{
			GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), DamageRange);
			TargetUnit = null;
		}
		else
		{
			iActiveCount++;

			if (!Owner.IsInAttackRange(TargetUnit, 1f))
			{
				Vector3 vDist = TargetUnit.GetFeetPosition() - Owner.GetFeetPosition();
				// The dash stops short of the target by half the attack range plus both radii.
				// Example: distance 10, range 4 and radii of 1 each give a dash of 10 - 2 - 1 - 1
				// = 6 along the line.
				float fDist = vDist.magnitude - (Owner.GetAttackRange() * 0.5f) - Owner.GetRadius() - TargetUnit.GetRadius();
				Vector3 vTargetPos = Owner.GetFeetPosition() + (vDist.normalized * fDist);

				Vector3 vNearestPos = Vector3.zero;
				float fSearchDist = 5f;
				// If the owner finds a nearest position within 5 units of that point, the dash
				// goes there instead.
				if (Owner.GetNearestPositionTarget(vTargetPos, ref vNearestPos, fSearchDist, true, false))
				{
					vTargetPos = vNearestPos;
				}

				Owner.Dash(vTargetPos, 0f, DashController.eCurveType.Basic, DashSpeed, DashEnd_Callback);
			}
			else
			{
				DashEnd_Callback(Owner);
			}
		}

		return true;
	}

	void DashEnd_Callback(Unit ut)
	{
		Owner.UnLockTarget();
		Owner.unitTarget = TargetUnit;
		Owner.destination = Owner.GetFeetPosition();
		Owner.canMove = false;

		if (TargetUnit != null)
		{
			// The flag is true only while GC.Attack runs. Damage calculated during that call uses
			// fDamageRate; any other call, such as from AttackRadius, uses fDamageRangeRate.
			bDashAttacking = true;
			GC.Attack(Owner, TargetUnit, this);
			bDashAttacking = false;
		}
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		if (bDashAttacking)
		{
			fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		}
		else
		{
			fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRangeRate, out iStep);
		}

		if (iEffectDamage > 0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false, true);
			if (eff != null)
			{
				eff.PlayEffect(Victim.GetBip001Position());
			}
		}

		return true;
	}
}
