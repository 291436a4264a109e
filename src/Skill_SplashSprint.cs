//
// 사용자 정의 스킬: SplashSprint, 12110
//
// * Parameter Information
// ==============================================================
// Param1 : 지속( 0.5 ),
// Param2 : 이동 속도( 35 ),
// Param3 : 대미지 비율( 200+[O] ),
// Param4 : 검기 적중 반경( 20 ),
// Param5 : 캐스팅 모션 Animation 이름( dash1 ),
// Param6 : Use Effect::DashEffect( 3074 ),
// Param7 : Use Sound::DashSound( m3033 ),
// Param8 : Use Effect::Hit DamageEffect( 10062 )
// ==============================================================
//
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 사용자 스킬 class. Skill 의 함수들을 override 한다
public class Skill_SplashSprint : Skill
{
	// 스킬이 적용되는 애니메이션 Name
	private string				strCastingAnimName;

	// 스킬 대쉬 속도
	private Vector3				vDirection;
	/// <summary>
	/// This effect is turned off in both SkillEnd and DashEnd_Callback. Setting it to null makes
	/// whichever call comes second do nothing.
	/// </summary>
	private Effect				SprintEffect;
	private string				DashSound;
	
	// Target
	private Unit				TargetEnemy;
	
	// 과다 타격시 tracking / hit 이펙트 지연시간 계산을 위해 이펙트 인덱스 저장
	private int					EffectIndex1	= 3037; // MonsterA_Castingspell_001 : 마법상용구 탈 때
	/// <summary>
	/// A value of 0 means no hit effect is played.
	/// </summary>
	private int					EffectDamage;   // 이펙트

	// Skill 시간 
	private float				fSkillDuration	= 1;

	private bool				bPause;
	/// <summary>
	/// Used as a set of victims already hit during the current dash. It is cleared in Active and
	/// filled in CalcSkillDamage, and DashUpdate_Callback checks it, so each unit takes the
	/// first-contact knockback only once per dash.
	/// </summary>
	private Dictionary<Unit, Unit> damageUnits = new Dictionary<Unit, Unit>();

	// Parameter 등록
	private static readonly string name_ForSeconds		= "SplashSprint_ForSeconds";
	private static readonly string name_Speed			= "SplashSprint_Speed";
	private static readonly string name_DamageRate		= "SplashSprint_Damage";
    private static readonly string name_Radius          = "SplashSprint_Radius";
    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    private CryptoFloat encryptedSpeed = new CryptoFloat(name_Speed, 0);
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    private CryptoFloat encryptedRadius = new CryptoFloat(name_Radius, 0);

    // 스킬이 수치가 암호화되어 프로퍼티 값으로 점검
    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    private float fSpeed
    {
        get { return encryptedSpeed.value; }
        set { encryptedSpeed.value = value; }
    }

    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    private float fRadius
    {
        get { return encryptedRadius.value; }
        set { encryptedRadius.value = value; }
    }

	// 스킬의 파라메터를 이곳에서 해석하게 된다.  
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fSpeed = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		// A percent turned into a multiplier, e.g. 200 becomes 2.0.
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
		fRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
		strCastingAnimName = Res_Skill.Param5;
		// A failed TryParse leaves 0 in the out field, so the default index is written back here.
		if (!int.TryParse(Res_Skill.Param6, out EffectIndex1))
			EffectIndex1 = 3037; // MonsterA_Castingspell_001 : 마법상용구 탈 때

		if (EffectIndex1 > 0)
			Singleton<EffectPool>.instance.ForcePrecache(EffectIndex1, 1);

		DashSound			= Res_Skill.Param7;

		if(!int.TryParse(Res_Skill.Param8, out EffectDamage))
			EffectDamage = 0;

		if(EffectDamage > 0)
			Singleton<EffectPool>.instance.ForcePrecache(EffectDamage, 1);

		// The animation window is one second longer than the dash; for example, 0.5 seconds of
		// dash gives 1.5.
		fSkillDuration		= fForSeconds + 1;
	}
    
	public override void SkillEnd()
    {
        base.SkillEnd();

		// 마지막 Stop 실행
		Owner.DashEnd();

		if(SprintEffect != null)
		{
			SprintEffect.TurnOffEffect();
			SprintEffect = null;
		}
	} 

    public override bool IsUsable()
    {
		if(!base.IsUsable())
			return false;
        
        // The reason is set before both target checks, so either false result reports NoTarget.
        Reason_CannotUse = Reason.NoTarget;
        
		if(Owner.unitTarget == null)
            return false;

        if(!Owner.IsInSiteRange(Owner.unitTarget))
            return false;

        return true;
    }

	public override void Action()
	{
		// Without a target, Action does nothing, not even base.Action.
		if(Owner.unitTarget == null)
			return;

		base.Action();

		// The target is captured at command time, so Active aims at it even if unitTarget changes
		// in between.
		TargetEnemy				= Owner.unitTarget;
	}

	// 도약 하여 대상 처치..
	public override bool Active()
	{
		if ( !base.Active() )
			return false;

		// targeting 방향으로만 이동
		if(TargetEnemy != null)
		{
			vDirection = (TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition()).normalized;
		}
		else
		{
			vDirection = Owner.tr.forward;
		}

		// 진행 방향
		Vector3 TargetPos = Owner.GetFeetPosition() + (vDirection * fSpeed * fForSeconds * 1.2f);
		Vector3 NearestPos = Vector3.zero;
		// The dash aims 20% past the nominal travel distance; for example, a speed of 35 for 0.5
		// seconds aims 21 units ahead. That point is then snapped to a nearby valid position
		// within this search distance.
		float MaxDistance = 10;

		// NearestPos를 새로 찾아내어 맵 밖이면 처리해 주자(fRange는 DashTime * DashSpeed)
		if(Owner.GetNearestPositionTarget(TargetPos, ref NearestPos, MaxDistance))
		{
			TargetPos = NearestPos;

			// 가까우면
			if(Vector3.Distance(NearestPos, Owner.GetFeetPosition()) <= Mathf.Epsilon)
			{
				// If the snapped point is the owner's own spot, the dash goes one unit past the
				// target's feet along the normalized direction.
				TargetPos = vDirection + TargetEnemy.GetFeetPosition();
			}
		}
		
        // Clearing here makes every enemy hittable again on each new dash.
        damageUnits.Clear();

		if(!string.IsNullOrEmpty(DashSound))
			Singleton<SoundManager>.instance.Active(Owner.thisGameObject, DashSound, eSoundType.Sounds);
		
		// 보정된 위치와 속도로 계산
        Owner.Dash(TargetPos, fForSeconds, DashController.eCurveType.Custom1, fSpeed, DashEnd_Callback, DashUpdate_Callback, strCastingAnimName);
		
		if (EffectIndex1 > 0)
		{
			SprintEffect = Singleton<EffectPool>.instance.GetEffect(EffectIndex1, Owner.thisGameObject, true, true, true, 0, fForSeconds + 0.1f);
			if(SprintEffect != null)
			{
				SprintEffect.PlayEffect(Owner.GetFeetPosition());
			}
		}

		return true;
	}


	void AttackRadius(Unit ut)
	{
		// Units on the owner's team are never hit.
		if(Owner.GetTeamIndex() == ut.GetTeamIndex())
			return;

		Vector3 vDiffPos = ut.GetFeetPosition() - Owner.GetFeetPosition();
		float fDistance = vDiffPos.magnitude;

		// Units whose bodies touch the owner are hit whatever their direction.
		if(fDistance <= ut.GetRadius() + Owner.GetRadius())
		{
			GC.Attack(Owner, ut, this);

			return;
		}

		// Otherwise only units more than 60 degrees off the dash direction (dot below 0.5) can be
		// hit, within fRadius plus their own radius. A unit straight ahead (dot 1) is skipped
		// until contact, while one directly beside (dot 0) is hit.
		if(Vector3.Dot(vDirection, vDiffPos.normalized) >= 0.5f)
			return;

		if(fDistance <= fRadius + ut.GetRadius())
		{
			GC.Attack(Owner, ut, this);
		}
	}
    
	protected override void SkillAction(string AniName)
    {
        // 캐스팅 애니메이션 발동
		Owner.SkillAction(AniName, this, fSkillDuration);
    }

	void DashUpdate_Callback(Unit ut, float fDeltaTime)
	{
		// The callback only reacts to the owner's own dash.
		if(ut != Owner)
			return;

		// 반경 내 유닛들 지속 타격
		for(int _i = 0; _i < GC.GetCurrentAreaUnitNum(); ++_i)
		{
			Unit _ut = GC.GetCurrentAreaUnit(_i);

			if(_ut == Owner)
				continue;
				
			if(damageUnits.ContainsKey(_ut))
				continue;

			AttackRadius(_ut);
		}
	}

	// 대쉬 끝
	void DashEnd_Callback(Unit ut)
	{
		if(ut != Owner)
			return;

		// Ending the skill runs SkillEnd above before the owner's default dash handling.
		Owner.SkillEnd();

		Owner.DefaultDash_Callback(Owner);

		if(SprintEffect != null)
		{
			SprintEffect.TurnOffEffect();
			SprintEffect = null;
		}
	}

	// 넉백 없음.
	public override float GetMomentum(float fVictimWeight)
	{
		// Returning 0 removes the generic knockback; CalcKnockbackMomentum reads base.GetMomentum
		// to apply its own sideways push instead.
		return 0;
	}

	void CalcKnockbackMomentum(Unit Victim)
	{
		float Momentum = base.GetMomentum(Victim.weight);

		if(Momentum <= 0.0f)
			return;

		// A non-negative cross-product y means the victim is on the owner's right, so it is pushed
		// diagonally forward-right; otherwise it is pushed forward-left.
		if(Vector3.Cross(Owner.tr.forward, Victim.GetFeetPosition() - Owner.GetFeetPosition()).y >= 0)
		{
			Victim.momentum = (Owner.tr.forward + Owner.tr.right).normalized * Momentum;
		}
		else
		{
			Victim.momentum = (Owner.tr.forward - Owner.tr.right).normalized * Momentum;
		}
	}

	IEnumerator PauseDashSpeed()
	{
		// Stores the dash speed, zeroes it for 0.1 seconds, then restores it and clears bPause.
		float fTemp = Owner.dashSpeed;

		Owner.dashSpeed = 0;
		yield return new WaitForSeconds(0.1f);
		
		Owner.dashSpeed = fTemp;
		bPause = false;
	}

	// 피격시 넉백 적용.
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// Global Damage 적용
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		// The damage multiplier applies on every call, but recording the victim and applying
		// knockback happen only on its first hit in a dash.
		if(!damageUnits.ContainsKey(Victim))
		{
			damageUnits.Add(Victim, Victim);
			CalcKnockbackMomentum(Victim);

			if(!bPause)
			{
				bPause = true;
			}
		}
		
	    // The hit effect plays on every damage call, not only the first.
	    if (EffectDamage > 0)
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect(EffectDamage, Victim.thisGameObject, true, false, true);
			if(effect != null)
			{
				effect.PlayEffect(Victim.GetFeetPosition());
			}
		}
		return true;
	}
}
