using UnityEngine;

/// <summary>	피격시 F초간 회피후 후방으로 구르기.
public class Skill_Rollevasion : Skill
{
	#region 프로퍼티들.
	private static readonly string name_HideSeconds = "ForSeconds_RE";
	private static readonly string name_BackDistance = "BackDistance_RE";
	private static readonly string name_BackSpeed = "BackSpeed_RE";

	CryptoFloat encryptedHideSeconds = new CryptoFloat(Skill_Rollevasion.name_HideSeconds, 0f);
	CryptoFloat encryptedBackDistance = new CryptoFloat(Skill_Rollevasion.name_BackDistance, 0f);
	CryptoFloat encryptedBackSpeed = new CryptoFloat(Skill_Rollevasion.name_BackSpeed, 0f);

	private float fHideSeconds { get { return this.encryptedHideSeconds.value; } set { this.encryptedHideSeconds.value = value; } }
	private float fBackDistance { get { return this.encryptedBackDistance.value; } set { this.encryptedBackDistance.value = value; } }
	private float fBackSpeed { get { return this.encryptedBackSpeed.value; } set { this.encryptedBackSpeed.value = value; } }
	#endregion

	/// <summary>	적 타겟 유닛.
	private Unit EnemyUnit;

	/// <summary>	스킬 공격 판단.
	private bool isSkillAttack = false;

	/// <summary>	객체에 적용시.
	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		// The AI timer starts at zero, so the evade can fire on the first eligible hit.
		TickTime_AutoAI = 0f;		// 스킬 쿨타임 초기화.
	}

	/// <summary>	스킬의 파라미터 세팅.
	public override void SetParameters(float fSkillLevel)
	{
        base.SetParameters(fSkillLevel);
		fHideSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fBackDistance = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fBackSpeed = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
	}

	#region 이벤트들.

	/// <summary>	스킬 발동 시작시.
	protected override void StartSkill()
	{
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
	}

	/// <summary>	스킬 종료시 호출.
	public override void SkillEnd()
	{
		base.SkillEnd();
		Owner.DashEnd();
		EnemyUnit = null;
	}

	/// <summary>	스킬 사용 조건 체크.
	public override bool IsUsable()
	{
		Reason_CannotUse = Reason.Normal;
		// The skill is blocked for the first second after the battle begins, and while the owner
		// is dead, dashing, cooling down or already in a skill state.
		if (GC.battleState != GameController.BattleState.BattleBegin || GC.BattleBeginStartTime + 1 > Time.time)
			return false;
		if (Owner.isDied)
			return false;
		if (Owner.isDashing)
			return false;
		if (!Owner.IsCanSkillControl())
			return false;
		if (Owner.endTime_UnitCoolDown > Time.time)
			return false;

		if (Owner.aiController.IsUsingSkillState())
			return false;

		if (!IsUsableCoolTime())
			return false;

		return true;
	}

	/// <summary>	공격전 WorldEvent.
	public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
	{
		// Only the first attack after the roll is tagged as this skill; the flag is cleared as
		// soon as that attack is seen.
		if(Attacker != Owner || isSkillAttack == false)
			return true;

		if(sk == null) sk = this;

		isSkillAttack = false;
		return true;
	}

	/// <summary>	유닛의 피격 후 처리함수.	실시 : GameController.Attack(Unit, Unit, byte, float) 함수 끝.
	public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		if(Victim != Owner)
			return true;

		if (!IsUsable())
			return true;

		// Only hits that are not skill attacks trigger the roll, so skill damage never starts an
		// evade.
		if(sk == null || !sk.IsSkillAttack())
		{
			EnemyUnit = Attacker;
			Action();
		}
		return true;
	}

	/// <summary>	스킬 행동.
	public override void Action()
	{
		base.Action();

		if(EnemyUnit == null) return;
	}

	/// <summary>	스킬 발동.
	public override bool Active()
	{
		if(!base.Active()) return false;
		// EnemyUnit is set only by PostTakeDamage, so activation without a recorded attacker does
		// nothing.
		if(EnemyUnit == null) return false;

		// 뒤로 점프.
		BackJump();

		return true;
	}

	/// <summary>	뒤로 점프 발사.
	private void BackJump()
	{
		// The roll goes sideways, at plus or minus 90 degrees around Y from the direction to the
		// attacker, and not straight back.
		Vector3 vAttackerDir = (EnemyUnit.GetFeetPosition() - Owner.GetFeetPosition()).normalized;

		Vector3 vResult90 = GetAngleDir(vAttackerDir, new Vector3(0,90,0));
		Vector3 vTargetPos_90 = Owner.GetFeetPosition() + vResult90 * fBackDistance;	// 캐릭터 위치로 부터 일정 거리만큼 이동할 위치
		Vector3 outPos = Vector3.zero;
		float fFindTargetPosRad = 10;	// 회피할 수 있는 위치를 찾을 반경 값
		if(Owner.GetNearestPositionTarget(vTargetPos_90, ref outPos, fFindTargetPosRad))
		{
			vTargetPos_90 = outPos;
		}

		Vector3 vResult_270 = GetAngleDir(vAttackerDir, new Vector3(0,-90,0));
		Vector3 vTargetPos_270 = Owner.GetFeetPosition() + vResult_270 * fBackDistance;	// 캐릭터 위치로 부터 일정 거리만큼 이동할 위치

		outPos = Vector3.zero;
		if(Owner.GetNearestPositionTarget(vTargetPos_270, ref outPos, fFindTargetPosRad))
		{
			vTargetPos_270 = outPos;
		}

		Vector3 vTargetPos;
		// The side whose snapped destination lies farther from the owner wins. On a tie the +90
		// side is taken.
		if(Vector3.Distance(Owner.GetFeetPosition(), vTargetPos_90) >= Vector3.Distance(Owner.GetFeetPosition(), vTargetPos_270))
			vTargetPos = vTargetPos_90;
		else
			vTargetPos = vTargetPos_270;

		Owner.Dash(vTargetPos, 0, DashController.eCurveType.Basic, fBackSpeed, DashEnd_Callback, null, null);
	}

	/// <summary>	dir 벡터를 angle만큼 회전시킨 방향 벡터 반환;
	/// <param name="forward">	바라보는 방향
	/// <param name="angle">	입력값만큼 반시계 방향으로 회전시킴.
	Vector3 GetAngleDir(Vector3 forward, Vector3 euler_angel)
	{
		Vector3 vResult = Vector3.zero;

		Matrix4x4 Matrix = new Matrix4x4();
		// Only the rotation part is used. MultiplyVector ignores translation, and the scale is 1.
		Matrix.SetTRS(Vector3.zero, Quaternion.Euler(euler_angel), new Vector3(1,1,1));

		vResult += Matrix.MultiplyVector(forward);	// 회전시킬 각도만큼 회전시켜서 회전축 벵디 변환후 반환.

		return vResult.normalized;
	}

	/// <summary>	지정 위치로의 대쉬 도착시 호출.
	private void DashEnd_Callback(Unit ut)
	{
		ut.canMove = false;	// 이동 금지.
		ut.canSearch = false;	// 타겟 검색 금지.
		Owner.UnLockTarget();
		Owner.unitTarget = EnemyUnit;

		isSkillAttack = true;

		// Hiding starts only on arrival. The attacker is locked as the target so the next tagged
		// attack goes to it.
		Owner.SetHide(fHideSeconds);
	}
	#endregion
}
