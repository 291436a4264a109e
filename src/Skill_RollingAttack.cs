/*
 * Shrinks the owner and sends it through a chain of dashes at each targetable enemy in turn,
 * nearest first, hitting the units it touches until the skill's time runs out. Action builds the
 * sorted enemy list. Active starts the whirl effect, sets fEndTime and calls Raid, which picks the
 * next enemy and calls DashToTarget. Each arrival goes to DashEnd_Callback, which calls Raid
 * again, and DashToTarget ends the skill once fEndTime is reached. During each dash,
 * DashUpdate_Callback attacks units whose per-victim cooldown in damageUnits has expired, and
 * CalcSkillDamage restarts that cooldown.
 */
using System.Collections.Generic;
using UnityEngine;

	/// <summary>	a. 캐릭터는 술래잡기를 하는것처럼 대쉬를 이용해 적들을 따라다닌다.
	/// ---			b. Path-Smoothing 으로 목표와의 정확한 위치를 계산한다.
public class Skill_RollingAttack : Skill
{
	#region 프로퍼티들.
	private static readonly string name_DamageRate = "Skill_Whirlwind";
	private static readonly string name_ForSeconds = "Whirlwind_ForSeconds";
	private static readonly string name_Distance = "Whirlwind_Distance";
	private static readonly string name_Speed = "Whirlwind_Speed";
	private static readonly string name_DecDamageRate = "Whirlwind_DecDR";

	CryptoFloat encryptedDamageRate = new CryptoFloat(Skill_RollingAttack.name_DamageRate, 0f);
	CryptoFloat encryptedForSeconds = new CryptoFloat(Skill_RollingAttack.name_ForSeconds, 0f);
	CryptoFloat encryptedDistance = new CryptoFloat(Skill_RollingAttack.name_Distance, 0f);
	CryptoFloat encryptedSpeed = new CryptoFloat(Skill_RollingAttack.name_Speed, 0f);
	CryptoFloat encryptedDecDamageRate = new CryptoFloat(Skill_RollingAttack.name_DecDamageRate, 0f);

	private float fDamageRate { get { return this.encryptedDamageRate.value; } set { this.encryptedDamageRate.value = value; } }
	private float fForSeconds { get { return this.encryptedForSeconds.value; } set { this.encryptedForSeconds.value = value; } }
	private float fRadius { get { return this.encryptedDistance.value; } set { this.encryptedDistance.value = value; } }
	private float fDashSpeed { get { return this.encryptedSpeed.value; } set { this.encryptedSpeed.value = value; } }
	private float fDecDamageRate { get { return this.encryptedDecDamageRate.value; } set { this.encryptedDecDamageRate.value = value; } }
	#endregion
	private int EffectIndex1;
	private Effect WhirlEffect;
	private int iAttackCount;
	private int iEffectDamage;
	/// <summary>
	/// This holds 1 second until SetParameters overwrites it from Param7.
	/// </summary>
	private float fDamageCoolTime = 1f;
	/// <summary>
	/// Maps each victim to the time before which DashUpdate_Callback will not attack it again.
	/// </summary>
	private Dictionary<Unit, float> damageUnits = new Dictionary<Unit, float>();
	private List<Unit> enemies = new List<Unit>();
    /// <summary>
    /// Active scales the model by this factor and SkillEnd scales it by the reciprocal, so 0.5 is
    /// followed by 2 and the original size returns.
    /// </summary>
    private float fTransformScale = 0.5f;
    private Unit TargetEnemy;
	private float fEndTime;
    /// <summary>
    /// This flag makes sure SkillEnd undoes the shrink and the dash only after Active applied them,
    /// and only once.
    /// </summary>
    private bool bTransformed = false;

	/// <summary>	객체에 적용시
	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		TickTime = 0f;		// 스킬 쿨타임 초기화.
	}

	/// <summary>	스킬의 파라미터 세팅.
	public override void SetParameters(float fSkillLevel)
	{
        base.SetParameters(fSkillLevel);
		// The damage rate is read as a percentage, so an evaluated 150 becomes a multiplier of
		// 1.5.
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * (1 / 100f);	// 스킬에서 입히는 데미지 퍼센트 값.
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);		// 스킬 작용 시간.
		fRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);			// 레이더 범위.
		fDashSpeed = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);		// 객체 대쉬 속도
		int n;
		// A failed parse leaves the effect index unchanged, and that value is still passed to
		// PrecacheEffect.
		if (int.TryParse(Res_Skill.Param5, out n))
			EffectIndex1 = n;
		PrecacheEffect(EffectIndex1, 1);
		if (int.TryParse(Res_Skill.Param6, out n))
			iEffectDamage = n;
		PrecacheEffect(iEffectDamage, 2);
		fDamageCoolTime = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param7, fSkillLevel);
		fDecDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param8, fSkillLevel) * (1 / 100f);	// 스킬에서 감소시켜주는 적의 스킬 데미지 퍼센트 값.
	}

	/// <summary>	스킬 사용 조건
	public override bool IsUsable()
	{
		if (!base.IsUsable())
			return false;
		// The reason is set before the scan, so a false result caused by finding no targetable
		// unit carries NoTarget.
		Reason_CannotUse = Reason.NoTarget;

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++ )
		{
			Unit ut_enemy = GC.GetCurrentAreaUnit(i);
			if (Owner.IsCanTarget(ut_enemy, false, true, true, true))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>	적들을 거리 순으로 등록
	private void MakeSequence()
	{
		// The list is rebuilt on every Action, so enemies that died or became untargetable since
		// the last use drop out.
		enemies.Clear();
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit ut_enemy = GC.GetCurrentAreaUnit(i);
			if (!Owner.IsCanTarget(ut_enemy, false, true, true, true))
				continue;

			enemies.Add(ut_enemy);
		}
		// Compare sorts by squared distance, which keeps the nearest-first order without taking
		// square roots.
		enemies.Sort(Compare);
	}

	///<param name="ut2">	적.
	int Compare(Unit ut1, Unit ut2)
	{
		// The comparer orders units by their distance from the owner, nearest first.
		float fDist1 = (ut1.GetFeetPosition() - Owner.GetFeetPosition()).sqrMagnitude;
		float fDist2 = (ut2.GetFeetPosition() - Owner.GetFeetPosition()).sqrMagnitude;
		return fDist1.CompareTo(fDist2);
	}

	/// <summary>	스킬 발동.
	protected override void SkillAction(string AniName)
	{
		// The action lasts the skill duration plus half a second; for example, 3 seconds gives
		// 3.5.
		Owner.SkillAction(AniName, this, fForSeconds + 0.5f);
	}

	/// <summary>	스킬 행동.
	public override void Action()
	{
		MakeSequence();

		// When there is nothing to chase, base.Action is never reached and the skill does not
		// start.
		if (enemies.Count <= 0)
			return;

		base.Action();

		// TargetEnemy is set to the nearest enemy here so GetLookatTarget has a target before
		// Active runs.
		iAttackCount = 0;
		if (enemies.Count > iAttackCount)
		{
			TargetEnemy = enemies[iAttackCount];
		}
	}

	public override Unit GetLookatTarget()
	{
		return TargetEnemy;
	}

	/// <summary>	스킬 발동.
	public override bool Active()
	{
		if (!base.Active())
			return false;

		if (enemies.Count == 0)
			return false;

		AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
		Owner.TryTaunt();

		// Any whirl effect left from an earlier use is turned off before a new one is fetched.
		if (WhirlEffect != null)
			WhirlEffect.TurnOffEffect(0, false);
        WhirlEffect = Singleton<EffectPool>.instance.GetEffect(EffectIndex1, Owner.gameObject, true, true);
		if(WhirlEffect != null)
			WhirlEffect.PlayEffect(Owner.GetFeetPosition());

		// fEndTime must be set before Raid, because DashToTarget checks it to decide whether to
		// keep chasing.
		fEndTime = Time.time + fForSeconds;
		Raid();

        Owner.TransformModelScale(fTransformScale);
        bTransformed = true;
		return true;
	}

	/// <summary>	스킬 종료시 호출.
	public override void SkillEnd()
	{
		base.SkillEnd();

		if (WhirlEffect != null)
			WhirlEffect.TurnOffEffect(0.5f, false);
		WhirlEffect = null;

        if (bTransformed)
        {
            Owner.TransformModelScale(1f / fTransformScale);
            Owner.DashEnd();
            bTransformed = false;
        }

		RemoveAllTargets();
	}

	/// <summary> 범위 내 적 공격
	/// <param name="ut">	공격할 유닛
	private void AttackRadius(Unit ut)
	{
		// Units of the owner's own team are never hit.
		if(Owner.GetTeamIndex() == ut.GetTeamIndex()) return;

		Vector3 newVector = ut.GetFeetPosition() - Owner.GetFeetPosition();
		float fVectorDist = newVector.magnitude;
		// A touching unit, at no more than the sum of the two radii, is always attacked. Any other
		// unit is attacked only if it lies outside roughly 60 degrees of the owner's facing (a dot
		// product below 0.5) and within fRadius plus its own radius.
		if(fVectorDist <= ut.GetRadius() + Owner.GetRadius())
		{
			GC.Attack(Owner, ut, this);
		}
		else
		{
			if(Vector3.Dot(Owner.tr.forward, newVector.normalized) >= 0.5)
				return;
			if(fVectorDist <= fRadius + ut.GetRadius())
			{
				GC.Attack(Owner, ut, this);
			}
		}
	}

	/// <summary>	Whirl 스킬이 대쉬하는동안 호출
	/// <param name="ut">	Whirl
	private void DashUpdate_Callback(Unit ut, float fDeltaTime)
	{
        // Only the owner's own dash steps are handled here.
        if (ut != Owner)
            return;
        if (TargetEnemy != null)
        {
            Vector3 vec = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
            vec.y = 0;
            // The zero-vector check avoids rotating toward an undefined direction when the owner
            // stands exactly on the target.
            if (vec != Vector3.zero)
                Owner.RotateTowards(vec);
        }

		int count = GC.GetCurrentAreaUnitNum();
		for (int i = 0; i < count; i++)
		{
			Unit ut_Enemy = GC.GetCurrentAreaUnit(i);
			if(ut_Enemy == Owner)
				continue;

			// A unit still within its cooldown is skipped; a unit with no entry is attacked right
			// away.
			if(damageUnits.ContainsKey(ut_Enemy))
			{
				float fTime = damageUnits[ut_Enemy];

				if(fTime > Time.time)
					continue;
			}

			AttackRadius(ut_Enemy);
		}
	}

	#region 데미지 계산.
	/// <summary>	스킬의 데미지 계산.
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// The incoming damage is scaled by the skill rate, adjusted for the victim by
		// GetSkillDamageRate_AddedProperty.
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		if(iEffectDamage > 0)
		{
            Effect e = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject);
            if (e != null)
				e.PlayEffect(Victim.GetCenterPosition());
		}

		// This stamps the victim's cooldown; for example, a hit at time 10 with a 1-second
		// cooldown keeps DashUpdate_Callback from attacking it again until time 11.
		if(!damageUnits.ContainsKey(Victim))
		{
			damageUnits.Add(Victim, Time.time + fDamageCoolTime);
		}
		else
		{
			damageUnits[Victim] = Time.time + fDamageCoolTime;
		}

		return true;
	}
	#endregion
	/// <summary>	a. 캐릭터는 술래잡기를 하는것처럼 대쉬를 이용해 적들을 따라다닌다.
	/// ---			b. Path-Smoothing 으로 목표와의 정확한 위치를 계산한다.
	private void Raid()
	{
		// The index wraps around, so with three enemies the chase runs 0, 1, 2, 0, and so on until
		// the time runs out.
		if(iAttackCount >= (int)enemies.Count)
		{
			iAttackCount = 0;
		}

		TargetEnemy = enemies[iAttackCount];
		// The target lock is released before unitTarget is pointed at the new enemy.
		Owner.UnLockTarget();
		Owner.unitTarget = TargetEnemy;

		iAttackCount++;
		DashToTarget();
	}

	/// <summary>	도착시 호출
	/// <param name="ut">	Whirl
	private void DashEnd_Callback(Unit ut)
	{
		// Movement and searching stay disabled between dashes so the unit's own AI does not pull
		// it away mid-chain.
		ut.canMove = false;	// 이동 금지.
		ut.canSearch = false;	// 타겟 검색 금지.

		Raid();
	}

	/// <summary>	a. 캐릭터는 술래잡기를 하는것처럼 대쉬를 이용해 적들을 따라다닌다.
	/// ---			b. Path-Smoothing 으로 목표와의 정확한 위치를 계산한다.
	private void DashToTarget()
	{
		// The end time is checked before each new dash, so the chain stops at its first arrival
		// after fEndTime.
		if(fEndTime <= Time.time)
		{
			SkillEnd();
			return;
		}
		// 이동 위치 계산.
		
		Vector3 newPoistion = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
		
		// The dash overshoots the enemy by the attack range plus both radii; for example, an enemy
		// 4 away with range 1.5 and radii of 0.5 each gives a dash length of 6.5.
		float lenPosition = newPoistion.magnitude + (Owner.GetAttackRange() + Owner.GetRadius() + TargetEnemy.GetRadius());
		
		Vector3 dir = newPoistion.normalized * lenPosition;
		
		Vector3 vTargetPos = Owner.GetFeetPosition() + dir;

		Vector3 outPos = Vector3.zero;
		// A small 2-unit search keeps the adjusted landing point close to the overshoot point.
		float fFindTargetPosRad = 2f;	// 회피할 수 있는 위치를 찾을 반경 값
		if(Owner.GetNearestPositionTarget(vTargetPos, ref outPos, fFindTargetPosRad, true, false))
		{
			vTargetPos = outPos;
		}
		
		float dist = Vector3.Distance(Owner.GetFeetPosition(), vTargetPos);

		// The dash time is the travel time plus 0.2 seconds, capped by the time left; for example,
		// 6.5 units at speed 13 gives 0.7 seconds, but only 0.3 if 0.3 seconds remain.
		float fAdjMoveTime = Mathf.Min(fEndTime - Time.time, dist / fDashSpeed + 0.2f);
		Owner.Dash(vTargetPos, fAdjMoveTime, DashController.eCurveType.Custom1, fDashSpeed, DashEnd_Callback, DashUpdate_Callback, null);
	}

	/// <summary>	유닛의 타입별 받는 데미지 계산.
	public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
	{
		// 스킬로 감소시켜주는 적의 스킬 데미지 저항 적용.(0.001% ~ 100.000%)
		fDamage = fDamage - (fOriDamage * fDecDamageRate);

		// The reduced damage is passed back through fDamage, and the method always returns true.
		return true;
	}
}
