/*
 * Dash skill that jumps to the owner's current target and then strikes the area around it
 * MaxAttackCount times, spread evenly over fForSeconds. Active lifts the owner's model and dashes
 * into range, firing an optional projectile. DashEnd_Callback then starts the TickAttackArround
 * coroutine. The coroutine registers the owner as a target, makes it untargetable for the
 * duration, and ends the skill when it finishes. While active, the skill reports every unit as
 * invincible. SkillEnd clears the targets and resets the model's position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Skill_DashAttackArround : Skill
{
	const string name_DamageRate = "Skill_DashAttackArround";
	private float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}

	private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);

	int MaxAttackCount;
	int iAttackCount;
	int iEffectDamage = 0;
	int iEffectAttack = 0;
	float DamageRange;
	float DashSpeed;
	// 현재 타겟.
	Unit TargetUnit = null;

	float fForSeconds = 1f;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		DamageRange = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

		DashSpeed = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		// Param4 is rounded to the nearest integer attack count.
		MaxAttackCount = (int)Mathf.RoundToInt((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel));

		int iTemp;
		if (int.TryParse(Res_Skill.Param5, out iTemp))
		{
			iEffectDamage = iTemp;
		}
		if (int.TryParse(Res_Skill.Param6, out iTemp))
		{
			iEffectAttack = iTemp;
		}

		Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 3);
		Singleton<EffectPool>.instance.ForcePrecache(iEffectAttack, MaxAttackCount);

		// Param7 replaces the default of 1 second.
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param7, fSkillLevel);
	}

	// Init is called when Skill is created 
	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0.5f;
	}

	public override void Action()
	{
		TargetUnit = Owner.unitTarget;
		if (TargetUnit == null)
			return;

		base.Action();
	}


	public override Unit GetLookatTarget()
	{
		return TargetUnit;
	}

	void Projectile_Callback(Unit Attacker, Unit Victim)
	{
	}

	protected override void SkillAction(string AniName)
	{
		// The action is given one second beyond the attack window.
		Owner.SkillAction(AniName, this, fForSeconds + 1f);
	}

	public override bool Active()
	{
		if (!base.Active())
			return false;

		if (TargetUnit == null)
			return false;

		Vector3 vModelLocalPos = Vector3.zero;
		if (Owner.model != null)
		{
			vModelLocalPos = Owner.model.transform.localPosition;
			Vector3 vNewLocalPos = vModelLocalPos;
			// Raises the model 200 units in local space; SkillEnd later sets it to Vector3.zero.
			vNewLocalPos.y += 200f;
			Owner.model.transform.localPosition = vNewLocalPos;
		}

		if (!Owner.IsInAttackRange(TargetUnit, 1f))
		{
			Vector3 vDist = TargetUnit.GetFeetPosition() - Owner.GetFeetPosition();
			float fDist = vDist.magnitude - (Owner.GetAttackRange() * 0.5f) - Owner.GetRadius() - TargetUnit.GetRadius();
			Vector3 vTargetPos = Owner.GetFeetPosition() + (vDist.normalized * fDist);

			Vector3 vNearestPos = Vector3.zero;
			float fSearchDist = 5f;
			if (Owner.GetNearestPositionTarget(vTargetPos, ref vNearestPos, fSearchDist, true, false))
			{
				vTargetPos = vNearestPos;
			}

			Owner.Dash(vTargetPos, 0f, DashController.eCurveType.Basic, DashSpeed, DashEnd_Callback);

			// The projectile uses the empty callback and travels at DashSpeed.
			if (Res_Skill.BulletResID > 0)
			{
				Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
				projectile.Play(Owner, TargetUnit, Owner.GetFeetPosition(), this, Projectile.EDamageType.Callback, 0f, 0f, 1f, Projectile_Callback, DashSpeed);
			}
		}
		else
		{
			DashEnd_Callback(Owner);
		}

		return true;
	}

	public override bool IsInvincible(Unit ut)
	{
		return true;
	}

	protected override void StartSkill()
	{
		RemoveAllTargets();
	}

	public override void SkillEnd()
	{
		base.SkillEnd();
		RemoveAllTargets();

		if (Owner.model != null)
		{
			Owner.model.transform.localPosition = Vector3.zero;
		}
	}

	void DashEnd_Callback(Unit ut)
	{
		Owner.UnLockTarget();
		Owner.unitTarget = TargetUnit;
		Owner.canMove = false;

		StartCoroutine(TickAttackArround());
	}

	IEnumerator TickAttackArround()
	{
		AddTarget(Owner, null, EPlayEffectPosition.Feet);

		iAttackCount = 0;
		// Interval between strikes: fForSeconds 2 and MaxAttackCount 4 give 0.5 s. With
		// MaxAttackCount 0 the float division gives infinity, but the loop exits at its first
		// count check.
		float fNextTickTime = fForSeconds / (float)MaxAttackCount;


		Effect eff1 = Singleton<EffectPool>.instance.GetEffect(iEffectAttack, null, false, false, true);
		if (eff1 != null)
		{
			eff1.PlayEffect(TargetUnit.GetFeetPosition());
			// Aims the effect at a point beyond the target along the owner-to-target line, so it
			// faces away from the owner.
			Vector3 vLookat = TargetUnit.GetFeetPosition() + (TargetUnit.GetFeetPosition() - Owner.GetFeetPosition());
			eff1.transform.LookAt(vLookat);
		}

		Owner.SetImpossibleTargeting(fForSeconds);

		while (true)
		{
			// The effect is turned off only when the skill stops being actioned or the owner dies.
			// The other exits leave it running.
			if (!bActioned)
			{
				if (eff1 != null)
				{
					eff1.TurnOffEffect(0.5f);
				}
				break;
			}

			if (Owner.isDied)
			{
				if (eff1 != null)
				{
					eff1.TurnOffEffect(0.5f);
				}
				break;
			}

			if (iAttackCount >= MaxAttackCount)
			{
				break;
			}

			if (TargetUnit == null)
			{
				break;
			}

			// Each strike is centred on the target's feet, not on the owner's.
			GC.AttackRadius(Owner, this, TargetUnit.GetFeetPosition(), DamageRange);

			iAttackCount++;
			yield return new WaitForSeconds(fNextTickTime);
		}

		// Every exit from the loop reaches this call and ends the owner's skill.
		Owner.SkillEnd();

		yield break;
	}
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		if (iEffectDamage > 0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false, true);
			if (eff != null)
			{
				eff.PlayEffect(Victim.GetCenterPosition());
			}
		}

		return true;
	}

	protected override void Tick()
	{
		if (Owner.isDied || !Owner.isSpawn)
		{
			RemoveAllTargets();
			return;
		}


		// Expires the owner entry added by TickAttackArround once fForSeconds have passed. After a
		// successful removal the index stays on that slot.
		for (int i = 0; i < Targets.Count;)
		{
			if (Targets[i].StartTime + fForSeconds < Time.time)
			{
				if (RemoveTarget(Targets[i].Target))
					continue;
			}
			i++;
		}
	}
}
