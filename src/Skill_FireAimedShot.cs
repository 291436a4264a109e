/*
 * Marks the ground at the owner's target and, after a short delay, damages every targetable unit
 * within a radius of that spot at a fixed interval for a set duration. Action records the target
 * and Active starts TickDamageRoutinue. The coroutine captures the target's feet position once, so
 * the zone stays put even if the target moves. Each tick deals the game controller's DoT value for
 * that owner and victim, times the table damage rate. The marker and hit effects are precached in
 * SetParameters when their table indices are positive.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class Skill_FireAimedShot : Skill
{
	float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

	float fDamageRadius
    {
        get { return encryptedDamageRadius.value; }
        set { encryptedDamageRadius.value = value; }
    }

	float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

	float fTickSeconds
    {
        get { return encryptedTickSeconds.value; }
        set { encryptedTickSeconds.value = value; }
    }

	float fDelayAttackTime;
	
	int iEffIndex_Radius;
	int iEffIndex_Damage;

	Unit TargetEnemy;

    #region CRYPT

    static readonly string name_DamageRate = "FireAimedShot_DamageRate";
    static readonly string name_DamageRadius = "FireAimedShot_DamageRadius";
    static readonly string name_ForSeconds = "FireAimedShot_FS";
    static readonly string name_TickSeconds = "FireAimedShot_TS";

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0);

    #endregion

    public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Param1 is a percentage, so 40 becomes 0.4, which scales each tick's DoT value.
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)*0.01f;
		fDamageRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		fTickSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);

		float value ;
		if(float.TryParse(Res_Skill.Param5, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			fDelayAttackTime = value;
		}
        fDelayAttackTime = 0.1f;


        int iValue;
		if(int.TryParse(Res_Skill.Param6, out iValue))
		{	
			iEffIndex_Damage = iValue;
		}
		// Only positive indices count as effects. An unparsable Param6 leaves the field at its
		// previous value, which starts at 0.
		if(iEffIndex_Damage> 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Damage, 6);
		}

		if(int.TryParse(Res_Skill.Param7, out iValue))
		{	
			iEffIndex_Radius = iValue;
		}
		if(iEffIndex_Radius> 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Radius, 1);
		}
	}

	public override void Init (ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init (rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		
		TickTime = 0f;
		TickTime_AutoAI = 0.3f;
	}

	public override bool IsUsable ()
	{
		if(!base.IsUsable())	
			return false;

		//타겟이 있을때만 가능
		if(Owner.unitTarget == null)
			return false;

		return true;
	}

	public override bool IsUsableAI ()
	{
		if(!base.IsUsableAI())
			return false;

		return Utility.Math.IsInRandom(0.9f, 1f);
	}

	public override void Action ()
	{

		// With no target, TargetEnemy keeps its previous value and the base action does not run.
		if(Owner.unitTarget == null)
			return;
		
		TargetEnemy = Owner.unitTarget;
        
        base.Action ();
	}
	
	
	public override bool Active()
	{
		if(base.Active()==false)
			return false;
			
		if(TargetEnemy==null)
			return false;

		// The coroutine keeps running after Active returns, and TargetEnemy is cleared only when
		// the coroutine finishes.
		StartCoroutine(TickDamageRoutinue());

		return true;
	}

	IEnumerator TickDamageRoutinue()
	{
		//노티파이가 아니고 이동을 멈추지 않아서 미리 저장함
		Vector3 vCenterPos = TargetEnemy.GetFeetPosition();

		//표시기
		if(iEffIndex_Radius > 0)
		{
			Effect effRadius = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Radius, Owner.thisGameObject, false, false, true, 0, fForSeconds+0.1f);
			if(effRadius!= null)
			{
				effRadius.PlayEffect(vCenterPos);
			}
		}

		// The first damage lands after this delay plus one full tick interval, because the loop
		// waits before every tick.
		yield return new WaitForSeconds(fDelayAttackTime);

		float fTickAttackTime = fTickSeconds;
		// The duration is checked after each tick. With duration 3 and interval 1, ticks fall near
		// 1, 2 and 3 seconds after fStartTime, and the loop usually breaks after the third,
		// because frame timing puts it just past the limit.
		float fStartTime = Time.time;
		// These flags are shared by every hit in the routine, so a value that one TakeDamage call
		// writes through ref carries into the next call.
		bool b1 = false, b2 = false, b3 = false;
		while(true)
		{
			yield return new WaitForSeconds(fTickAttackTime);
			
			//일정 범위내의 적들에게 데미지
			for(int i=0; i<GC.GetCurrentAreaUnitNum(); i++)
			{
				Unit tmpEnemy = GC.GetCurrentAreaUnit(i);
				// The centre is the captured position, not the target's current one, so units can
				// enter or leave the zone between ticks.
				if(Owner.IsCanTarget(tmpEnemy, false, true, true, true) && tmpEnemy.IsInRadius(vCenterPos, fDamageRadius))
				{
					//공식에 맞는 DoT 대미지 표시
					float fD = GC.GetDoT(Owner, tmpEnemy)*fDamageRate;

					float fOrig = fD;
					tmpEnemy.TakeDamage(Owner, ref fD, ref b1, ref b2, ref b3, this, ref fOrig);

					//때린놈에 이펙트
					if(iEffIndex_Damage> 0)
					{
						Effect effDamage = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, tmpEnemy.thisGameObject, true, false, true, 0, 0);
						if(effDamage!= null)
						{
							effDamage.PlayEffect(tmpEnemy.GetBip001Position());
						}
					}
				}
			}

			//데미지 시간 체크
			if(fStartTime + fForSeconds < Time.time)
			{
				break;
			}
		}

		TargetEnemy = null;
	}
}
