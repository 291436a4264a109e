/*
 * Gives its owner a defense bonus for a timed window while dashing it forward and shoving aside
 * the enemies it touches. SetParameters works out the duration, the defense rate, the dash
 * distance and speed, and an optional buff effect from the skill resource at the given level.
 * Action calls Active, which registers the owner as a target and starts the dash.
 * DashProcess_Callback runs on each dash step and DashEnd_Callback runs on arrival. Tick removes
 * each target once its start time plus the duration has passed.
 */
using UnityEngine;

/// <summary>	방어력 상승 스킬.
public class Skill_Rockindefence : Skill
{

	#region 프로퍼티들.

	private static readonly string name_ForSeconds = "Skill_Rockindefence_ForSeconds";
	private static readonly string name_IncRate = "Skill_Rockindefence";
	private float fDashDistance;
	private float fDashSpeed;
	private int iEffectBuff;
	CryptoFloat encryptedIncRate = new CryptoFloat(Skill_Rockindefence.name_IncRate, 0.0f);
	private float fIncRate { get { return this.encryptedIncRate.value; } set { this.encryptedIncRate.value = value; } }

	CryptoFloat encryptedForSeconds = new CryptoFloat(Skill_Rockindefence.name_ForSeconds, 0.0f);
	private float fForSeconds { get { return this.encryptedForSeconds.value; } set { this.encryptedForSeconds.value = value; } }

	#endregion
	string dashAnim;

	/// <summary>	스킬의 파라미터 세팅.
	public override void SetParameters(float fSkillLevel)
	{
        base.SetParameters(fSkillLevel);
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		// Param2 is a percentage, so an evaluated 25 becomes a defense rate of 0.25.
		fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		fDashDistance = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);		// 객체 대쉬 거리
		fDashSpeed = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);			// 객체 대쉬 속도
		int n;
		// If Param5 does not parse, iEffectBuff keeps its previous value, which is 0 on first use,
		// and the buff effect is then skipped here and in EnterUnit.
		if (int.TryParse(Res_Skill.Param5, out n))
			iEffectBuff = n;
		if(iEffectBuff > 0)
			Singleton<EffectPool>.instance.ForcePrecache(iEffectBuff, 1);
	}

	/// <summary>	객체에 적용시.
	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		dashAnim = strAnim;
    }

	#region 이벤트들.

	/// <summary>	객체의 방어력 상승 수치 반환.
	public override float GetAddDefense_Rating(Unit ut)
	{
		// The same rate is returned for any unit passed in, because ut is never read.
		return fIncRate;
	}

	/// <summary>	대쉬 스킬 발동.
	protected override void SkillAction(string AniName)
	{
		// The action lasts as long as the dash travel time; for example, a distance of 6 at speed
		// 12 gives 0.5 seconds.
		Owner.SkillAction(AniName, this, fDashDistance/fDashSpeed);
	}

	/// <summary>	AI 입장에서 사용조건 확인.
	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
			return false;

		// At 30% HP or less the AI may always use the skill, above 90% it never may, and in
		// between the random check decides; for example, 450 of 1000 HP gives 0.45, which takes
		// the random branch.
		float fRate = (float)(Owner.GetHP() / Owner.GetMaxHP());

		if (fRate <= 0.3f)
		{
			return true;
		}
		else if (fRate <= 0.9f)
		{
			return Utility.Math.IsInRandom(0.7f, 1f);
		}

		return false;
	}

	/// <summary>	스킬 행동.
	public override void Action()
	{
		// Active runs straight after the base action, and its result is ignored here.
		base.Action();
		Active();
	}

	/// <summary>	스킬 발동.
	public override bool Active()
	{
		if (!base.Active())
			return false;

		// Registering the owner starts the timed window that Tick later closes after fForSeconds.
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
		{
			Vector3 vTargetPos = Owner.GetFeetPosition() + Owner.tr.forward * fDashDistance;	// 캐릭터 위치로 부터 일정 거리만큼 이동할 위치

			Vector3 outPos = Vector3.zero;
			float fFindTargetPosRad = 10;	// 회피할 수 있는 위치를 찾을 반경 값
			// If a reachable spot is found within 10 units of the aimed point, the dash goes there
			// instead.
			if(Owner.GetNearestPositionTarget(vTargetPos, ref outPos, fFindTargetPosRad))
			{
				vTargetPos = outPos;
			}

			Owner.Dash(vTargetPos, 0, DashController.eCurveType.Basic, fDashSpeed, DashEnd_Callback, DashProcess_Callback, dashAnim);
		}
		return true;
	}

	/// <summary>	스킬 적용 시작시 호출.
	public override bool EnterUnit(Unit ut)
	{
		if(!base.EnterUnit(ut))
			return false;

		if(iEffectBuff > 0)
		{
            EPlayEffectPosition AttachEffectPosition = EPlayEffectPosition.AttachBone;
			Effect e = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectBuff, ut, out AttachEffectPosition);
			if(e != null)
				e.PlayEffect(ut, AttachEffectPosition);
		}
		return true;
	}

	/// <summary>	대쉬 진행시.
	private void DashProcess_Callback(Unit ut, float fDeltaTime)
	{
		// On each dash step, every enemy that is not already being knocked back and whose feet lie
		// within the two summed radii gets a push of fMomentum. If that enemy outweighs the owner,
		// the owner is pushed backward along its facing at half that strength instead.
		float fDashUnitRadius = Owner.GetRadius();	// 대쉬를 할 유닛의 반경 값
		Vector3 fDashUnitPosition = Owner.GetFeetPosition();

		int count = GC.GetCurrentAreaUnitNum();
		for (int i = 0; i < count; i++)
		{
			Unit ut_Enemy = GC.GetCurrentAreaUnit(i);

			if (ut_Enemy.GetTeamIndex() == Owner.GetTeamIndex())
				continue;

			if (ut_Enemy.isKnockBacking)
				continue;

			// GetMomentum ignores weight, so this check skips every enemy whenever the resource
			// momentum is zero or less.
			float fMomentum = GetMomentum(ut_Enemy.weight);
			if (fMomentum <= 0f)
				continue;

			float fSumRad = fDashUnitRadius + ut_Enemy.GetRadius();
			Vector3 newVector = ut_Enemy.GetFeetPosition() - fDashUnitPosition;
			float fVectorDist = newVector.magnitude;
			if (fVectorDist <= fSumRad)
			{
				// Zeroing y before normalizing keeps the push horizontal and makes its length
				// exactly fMomentum.
				newVector.y = 0;
				newVector = newVector.normalized * fMomentum;

				if(ut_Enemy.weight > Owner.weight)
				{
					Owner.momentum = Owner.tr.forward * fMomentum * -0.5f;
				}
				else
				{
					ut_Enemy.momentum = newVector;
				}
			}
		}
	}

	/// <summary>	대쉬 종료시.
	private void DashEnd_Callback(Unit ut)
	{
        Owner.SkillEnd();
		Owner.DefaultDash_Callback(Owner);
	}

	/// <summary>	객체의 이동 타입에 따라 다르게 계산.
	public override float GetMomentum(float fVictimWeight)
	{
		// The resource momentum is doubled, so a momentum of 3 gives 6.
		float 배율 = 2;
		float momentum = ((this.Res_Skill.momentum * 배율));
		return momentum;
	}

	#endregion

#region 스킬 처리
	//처리.
	protected override void Tick()
	{
		// When the owner is dead, every target is dropped at once and no timing check is made.
		if (owner.isDied)
		{
			RemoveAllTargets();
			return;
		}

		int n = 0;
		// The index stays put after a successful removal so that the entry which shifted into slot
		// n is checked next. When RemoveTarget returns false, n advances so the loop cannot stall.
		while (n < Targets.Count)
		{
			if (Targets[n].StartTime + fForSeconds < Time.time)
			{
				if (RemoveTarget(Targets[n].Target))
					continue;
			}
			++n;
		}
	}
#endregion
}
