/*
 * Performs a single attack on the nearest enemy within attack range. IsUsable finds that enemy and
 * caches it in utTarget. IsUsableAI and Action read that cache, and Action fixes it as TargetEnemy
 * for Active, so IsUsable must run before them. Active plays a directional effect from the owner
 * toward the target, then attacks at once or after fDamageDelayTime, through a projectile or a
 * direct attack. SkillEnd releases the owner's lock on the target.
 */
using System.Collections;
using UnityEngine;

public class Skill_Snatch : Skill
{
	static readonly string name_DamageRate		= "Skill_Snatch_DamageRate";
	CryptoFloat	encryptedDamageRate					= new CryptoFloat(name_DamageRate, 0f);
	float		fDamageRate							{ get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	
	int 		iEffectDamage;
	int 		iEffectAction;
	Unit 		TargetEnemy;
	int 		SkipSameProperty;
	float 		fDamageDelayTime;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);		
		fDamageRate					= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;	
		fDamageDelayTime			= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);	
		int iTemp;
		if(int.TryParse(Res_Skill.Param3, out iTemp))
			iEffectAction = iTemp;
		if(int.TryParse(Res_Skill.Param4, out iTemp))
			iEffectDamage = iTemp;
		PrecacheEffect (iEffectDamage, 1);
		PrecacheEffect (iEffectAction, 1);

		// When Param5 evaluates to 0, IsUsableAI uses the skill only on targets with no property
		// or the same property.
		SkipSameProperty = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);
	}

	public 
	override bool CalcSkillDamage (Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep); 
		
		if(iEffectDamage > 0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.gameObject);
			if(eff != null)
				eff.PlayEffect(Victim.GetCenterPosition());
		}

		return true;
	}	
	
	Unit utTarget;
	public 
	override bool IsUsable()
	{
		if(!base.IsUsable())
			return false;

		utTarget = GC.FindTarget_Nearest(Owner, false, true);				
		
		if(utTarget == null)
			return false;				
		
		// The reason is set before the range check, so a failure there reports FarTarget. A
		// missing target leaves whatever reason base.IsUsable set.
		Reason_CannotUse = Reason.FarTarget;
		if(!Owner.IsInAttackRange(utTarget, 1))
			return false;
		
		return true;		
	}
	
	public 
	override bool IsUsableAI()
	{
		if(!base.IsUsableAI())
			return false;
		
		if (utTarget == null)
			return false;
		
		if (SkipSameProperty == 0 && !IsNoneOrSameProperty(utTarget))
			return false;		
					
		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}	
	
	
	public 
	override void Action()
	{
		if(utTarget == null)
			return;

		TargetEnemy = utTarget;
		
		base.Action();
	}
	
	public 
	override	Unit GetLookatTarget()
	{
		return TargetEnemy;
	}
	
	public 
	override bool Active()
	{
		if(!base.Active())
			return false;
		
		// With no target, activation still succeeds, but no effect or attack happens.
		if(TargetEnemy == null)
			return true;
		
		if(iEffectAction > 0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectAction);
			if(eff != null)
			{
				eff.gameObject.transform.eulerAngles = Vector3.zero;
				eff.gameObject.transform.position = Owner.GetFeetPosition();
				eff.gameObject.transform.LookAt(TargetEnemy.GetCenterPosition());
				Vector3 v3LookAtEulerAngle = eff.gameObject.transform.eulerAngles;
				eff.PlayEffect(TargetEnemy.GetCenterPosition(), v3LookAtEulerAngle);
			}
		}
		
		if(fDamageDelayTime > 0)
		{
			StartCoroutine(DelayAttack(fDamageDelayTime));
		}
		else
		{
			Attack();
		}
		
		return true;		
	}
	
	void Attack()
	{
		if (Res_Skill.BulletResID > 0)
		{
			Projectile proj = Singleton<ProjectilePool>.instance.GetProjectile (Res_Skill.BulletResID);
			proj.Play (Owner, TargetEnemy, Owner.GetSkillEventBoneLocation (0), this, Projectile.EDamageType.NormalDamage);		
		}
		else 
			GC.Attack (Owner, TargetEnemy, this, 1f);
	}
	
	private IEnumerator DelayAttack(float fDelayTime)
	{
		yield return new WaitForSeconds(fDelayTime);
		Attack();
	}
	
	public override void SkillEnd() 
	{
		base.SkillEnd();
		
		// The lock is released only if the owner is still on the snatched unit, so a target chosen
		// since then is kept.
		if(Owner.unitTarget == TargetEnemy)
		{
			Owner.UnLockTarget();
			Owner.unitTarget = null;
		}
	}
}
