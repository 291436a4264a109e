using UnityEngine;

/// <summary>	적들을 마비시키고 지정한 적만 공격.
public class Skill_RollingAttackTarget : Skill
{
	#region 프로퍼티들.
	private static readonly string name_DamageRate = "Skill_RollingAttackTarget";

	CryptoFloat encryptedDamageRate = new CryptoFloat(Skill_RollingAttackTarget.name_DamageRate, 0f);

	private float fDamageRate { get { return this.encryptedDamageRate.value; } set { this.encryptedDamageRate.value = value; } }
	#endregion

	private int AIType = 0;
	private int iEffectDamage;
	private float DashSpeed;			// 돌진 시 스피드.
	private float fMinReturnLength = 3f;
	private Unit TargetUnit;			// 목표로 돌진하는 유닛.
	private Vector3 vOrigPos;			// 원래 위치로.
	private string returnAniName;

	/// <summary>	스킬의 파라미터 세팅.
	public override void SetParameters(float fSkillLevel)
	{
        base.SetParameters(fSkillLevel);
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * (1 / 100f);	// 스킬에서 입히는 데미지 퍼센트 값.
		DashSpeed = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);	// 대쉬 시스피드
		returnAniName = Res_Skill.Param3;
		fMinReturnLength = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
		// Unlike the other parameters, int.Parse throws if Param5 is not an integer.
		AIType = int.Parse(Res_Skill.Param5);
		int n;
		if (int.TryParse(Res_Skill.Param6, out n))
			iEffectDamage = n;		// 데미지 이팩트
	}

	#region Skill 알고리즘.

	/// <summary>	AI 입장에서 사용조건 확인.
	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
			return false;

		// 타겟 찾기.
		TargetUnit = FindTarget();
		if (TargetUnit == null) return false;

		// 타겟이 적 또는 혹속 스킬 시전 조건에 부합하는지 확인.
		if (!IsNoneOrSameProperty(TargetUnit)) return false;

		return Utility.Math.IsInRandom(0.9f, 1f);
	}

	public override bool IsUsable()
	{
		if (!base.IsUsable())
			return false;

		return true;
	}

	/// <summary>	가장 가까운 적을 찾아 반환.
	private Unit FindTarget()
	{
		// 유닛이 타겟 잡혀있으면, 그거 부터 공격시도....
		if(AIType == 0)
		{
			// AIType 0 uses the current target, 1 the lowest defence enemy, and 2 the farthest
			// enemy. Any other value returns no target.
			return Owner.unitTarget != null ? Owner.unitTarget : null;
		}
		else if(AIType == 1)	// 방어력이 가장 낮은 적.
		{
			return GC.FindTarget_LowestDef(Owner, false);
		}
		else if(AIType == 2)	// 자신으로부터 가장 멀리있는 유닛을 반환.
		{
			return GetFarthestEnemy();
		}

		return null;
	}

	/// <summary>	자신으로부터 가장 멀리있는 유닛을 반환.
	private Unit GetFarthestEnemy()
	{
		// The search starts at float.MinValue, so the first targetable unit is always taken, even
		// at distance 0.
		float fMaxDistance = float.MinValue;
		Unit distanceUnit = null;

		int iMaxUnitCount = GC.GetCurrentAreaUnitNum();
		for (int i = 0; i < iMaxUnitCount; ++i)
		{
            Unit ut = GC.GetCurrentAreaUnit(i);

			if (!owner.IsCanTarget(ut))
				continue;

			float fTempDist = Vector3.Distance(Owner.GetFeetPosition(), ut.GetFeetPosition());
			if(fTempDist > fMaxDistance)
			{
				distanceUnit = ut;
				fMaxDistance = fTempDist;
			}
		}

		return distanceUnit;
	}

	/// <summary>	방어력이 가장 낮은 적을 반환.
	private Unit GetLowestDefEnemy()
	{
		float fMinDefense = float.MaxValue;
		Unit distanceUnit = null;

		int iMaxUnitCount = GC.GetCurrentAreaUnitNum();
		for (int i = 0; i < iMaxUnitCount; ++i)
		{
            Unit ut = GC.GetCurrentAreaUnit(i);

			if (!owner.IsCanTarget(ut))
				continue;

			if(ut.GetDefense() < fMinDefense)
			{
				distanceUnit = ut;
                fMinDefense = ut.GetDefense();
			}
		}

		return distanceUnit;
	}

	/// <summary>	바라볼 타겟 반환.
	public override Unit GetLookatTarget()
	{
		return TargetUnit;
	}
	/// <summary>	혹속 스킬 발동.
	protected override void SkillAction(string AniName)
	{
		// Active is called directly here, so the dash starts together with the looping animation.
		Owner.SkillMovingLoopAction(AniName, this, 2.0f);

		Active();
	}

	/// <summary>	스킬 행동.
	public override void Action()
	{
		if (TargetUnit == null)
		{
			TargetUnit = FindTarget();
		}
		if (TargetUnit == null) return;
		// The origin is stored before base.Action, so Return_Origin has a starting point even when
		// no return animation is set.
		vOrigPos = Owner.GetFeetPosition();
		base.Action();
	}

	/// <summary>	스킬 발동.
	public override bool Active()
	{
		if(!base.Active()) return false;
		if(TargetUnit == null) return false;

		// 공격 사거리의 0.7배 만큼 가까운 거리까지 이동.
		Vector3 newPosition = TargetUnit.GetFeetPosition() - Owner.GetFeetPosition();
		// The owner stops short of the target, at 0.7 times the attack range plus both radii. If
		// it is already closer, lenPosition is negative and the dash moves backward.
		float lenPosition = newPosition.magnitude - (Owner.GetAttackRange()*0.7f + Owner.GetRadius() + TargetUnit.GetRadius());
		Vector3 dir = newPosition.normalized * lenPosition;
		Vector3 vTargetPos = Owner.GetFeetPosition() + dir;

		Owner.Dash(vTargetPos, 0, DashController.eCurveType.Basic, DashSpeed, DashEnd_Callback, null, null);
		// Y is flattened before LookAt so the owner turns only about the vertical axis.
		vTargetPos.y = Owner.GetFeetPosition().y;
		Owner.tr.LookAt(vTargetPos);

		return true;
	}

	/// <summary>	적 공격 후 처음 장소로 복귀.
	private void Return_Origin()
	{
		float fAniLength = 0;
		float fAddedTime = DashSpeed;
		if (!string.IsNullOrEmpty(returnAniName))
		{
			// With a return animation, the owner steps straight back by at least fMinReturnLength,
			// and the speed is chosen so the step lasts as long as the clip. For example, 3 units
			// over a 1.5 second clip gives a speed of 2.
			fAniLength = Owner.UnitAnim[returnAniName].length - 0.2f;
			float diff = Vector3.Distance(vOrigPos, Owner.GetFeetPosition());
			diff = Mathf.Max(fMinReturnLength, diff);
			fAddedTime = diff / Owner.UnitAnim[returnAniName].length;
			vOrigPos = Owner.GetFeetPosition() - Owner.tr.forward * diff;
		}
		Owner.Dash(vOrigPos, fAniLength, DashController.eCurveType.Custom2, fAddedTime, Return_Callback, null, returnAniName);
	}

	/// <summary>	스킬 시전이 다 끝난 후처리.
	private void Return_Callback(Unit ut)
	{
		TargetUnit = null;		// 타겟 해제.
        Owner.UnLockTarget();
        Owner.unitTarget = null;
        Owner.SkillEnd();
        Owner.DefaultDash_Callback(ut);
	}

	/// <summary>	적에게 돌진한 후 공격.
	private void DashEnd_Callback(Unit ut)
	{
        Owner.UnLockTarget();
        Owner.unitTarget = null;
		// The target is cleared after the attack and before the return, so a new AI check has to
		// choose a fresh target.
		GC.Attack(Owner, TargetUnit, this);

		TargetUnit = null;		// 타겟 해제.
		
		Return_Origin();
	}
	#endregion

	#region 데미지 계산.

	/// <summary>	스킬의 데미지 계산.
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		if(iEffectDamage > 0)
		{
            Effect e = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject);
            if (e != null)
				e.PlayEffect(Victim.GetCenterPosition());
		}

		return true;
	}
	#endregion
}
