/*
 * Ambush attack on the enemy with the lowest defense. Action picks the target, and successive
 * Active calls step through a small state machine: the first teleports the owner behind the
 * target, the next runs the base activation and attacks, and later calls do nothing.
 * CalcSkillDamage scales that hit by fDamRate and plays a hit effect.
 */
using UnityEngine;

public class Skill_DebuffAmbush : Skill
{

	enum EActionStep
	{
		Teleport	= 0,
		Attack,

		Finished
	};
	
	private static readonly string name_DamRate		= "Skill_AttackAndBlind";	// 일반 공격 대미지
	private CryptoFloat encryptedDamRate			= new CryptoFloat(name_DamRate, 0.0f);
	protected float fDamRate
	{
		get { return encryptedDamRate.value; }
		set { encryptedDamRate.value = value; }
	}

	private int iEffectDamage;

	private EActionStep	eActionStep;

	private Unit TargetEnemy;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Param1 is a percent turned into a fraction, so 120 becomes 1.2.
		fDamRate				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

		int iTemp = 0;
		if (int.TryParse(Res_Skill.Param2, out iTemp))
		{
			iEffectDamage = iTemp;
		}
		Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 1);
	}

	public override void Action()
	{
		TargetEnemy			= GC.FindTarget_LowestDef(Owner, false, true);
		if (TargetEnemy == null)	return;

		eActionStep			= EActionStep.Teleport;

		base.Action();
	}

	public override bool Active()
	{
		if (TargetEnemy == null)	return false;
	
		// The teleport step returns true without calling the base activation. That happens only on
		// the following call, together with the attack.
		if (eActionStep == EActionStep.Teleport)
		{
			BlinkToTargetBack(true);					// 타겟 뒤로 순간이동
			eActionStep = EActionStep.Attack;
		}
		else if (eActionStep == EActionStep.Attack)
		{
			if (!base.Active())	return false;

			//기존 몬스터 일반 어택중에 자동으로 타겟 풀리는 현상이 있어, 명시적으로 중앙에 UnitTarget을 셋팅해준다.
			Owner.UnLockTarget();
			Owner.unitTarget = TargetEnemy;
			GC.Attack(Owner, TargetEnemy, this);

			eActionStep = EActionStep.Finished;
		}
		
		return true;
	}	

	public override void SkillEnd()
	{
		base.SkillEnd();

		// Ending at any point leaves the step machine finished, so a stray Active call does not
		// teleport or attack again.
		eActionStep = EActionStep.Finished;
	}

	private void BlinkToTargetBack(bool bCheckTarget = false)
	{
		Vector3 vDirTarget		= TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
		// Unlike a dash that stops short, the offset is added, so the owner lands past the target
		// on the far side by half the attack range plus both radii.
		float fMoveLength		= vDirTarget.magnitude + (Owner.GetAttackRange() * 0.5f + Owner.GetRadius() + TargetEnemy.GetRadius());
        Vector3 vPoint			= Owner.GetFeetPosition() + vDirTarget.normalized * fMoveLength;
		Vector3 TargetPoint		= Vector3.zero;
		float fLookDist			= 10.0f;
		// With the check on, the landing spot may be replaced by a nearby position found within 10
		// units.
		if (bCheckTarget && Owner.GetNearestPositionTarget(vPoint, ref TargetPoint, fLookDist, true))
		{
			vPoint = TargetPoint;
		}
		Owner.SetPosition(vPoint);
	}

	public override Unit GetLookatTarget()
	{
		return TargetEnemy;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamRate, out iStep);

		if (iEffectDamage > 0)
		{
			Effect eff = EffectPool.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false, true);
			if (eff != null)
			{
				eff.PlayEffect(Victim.GetCenterPosition());
			}
		}
		return true;
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
		{
			return false;
		}

		// Beyond the base check, the AI gets a further random check against 0.9 on each query.
		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}
}
