/*
 * Strikes an enemy found within an activation distance and deals area damage around it, either at
 * once or when a bullet projectile arrives. Each damaged unit then gets a timed debuff that lowers
 * move and attack speed. IsUsable picks and stores TargetUnit, Active consumes it and SkillEnd
 * clears it. CalcSkillDamage scales the damage, plays a hit effect and, when fForSeconds is
 * positive, registers the victim with AddTarget. Tick drops victims whose time has run out, and
 * the two rating overrides return the speed penalties.
 */
using UnityEngine;

public class Skill_ApproachRoot : Skill
{
	float fDamageRadius 	{	get	{	return encryptedDamageRadius.value ;		}	set{ encryptedDamageRadius.value = value;	}}
	float fDamageRate 	{	get	{	return encryptedDamageRate.value;		}	set{ encryptedDamageRate.value = value;		}}
	float fForSeconds 	{	get	{	return encryptedForSeconds.value;		}	set{ encryptedForSeconds.value = value;		}}	
	float fDecMoveSpeedRate	{	get	{	return encryptedDecMoveSpeed.value;		}	set{ encryptedDecMoveSpeed.value = value;		}}	
	float fDecAtkSpeedRate	{	get	{	return encryptedDecAtkSpeed.value;		}	set{ encryptedDecAtkSpeed.value = value;		}}
	private static readonly string name_DamageRate = "Skill_ApproachRootDR";
	private static readonly string 	name_DamageRadius = "Skill_ApproachRootDRD";
	private static readonly string name_ForSeconds= "Skill_ApproachRootFS";
	private static readonly string name_DecMoveSpeed = "Skill_ApproachRootDMS";
	private static readonly string name_DecAtkSpeed = "Skill_ApproachRootDAS";
		
	
	
    private CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0f);
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    private CryptoFloat encryptedDecMoveSpeed = new CryptoFloat(name_DecMoveSpeed, 0f);
	private CryptoFloat encryptedDecAtkSpeed = new CryptoFloat(name_DecAtkSpeed, 0f);
	/// <summary>
	/// Default debuff effect id, kept unless Param7 parses as an integer.
	/// </summary>
	int iEffectDebuff = 1018;
	int iEffectDamage;
	float fActiveDistance;	
	Unit TargetUnit = null;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Param1 is the distance from the owner's feet within which an enemy makes the skill
		// usable.
		fActiveDistance = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1,fSkillLevel);
		fDamageRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2,fSkillLevel);
		fDamageRate 	= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3,fSkillLevel)*0.01f;	
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4,fSkillLevel);
		// The percentages are negated: a Param5 of 30 yields -0.3, which GetAddRunSpeed_Rating
		// returns.
		fDecMoveSpeedRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5,fSkillLevel)*-0.01f;
		fDecAtkSpeedRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6,fSkillLevel)*-0.01f;
		
		int l;
        // TryParse leaves the field unchanged on non-numeric text, so iEffectDamage stays 0 when
        // Param8 is not a number.
        if (int.TryParse(Res_Skill.Param7, out l))
        {
            iEffectDebuff = l;
        }
		if (int.TryParse(Res_Skill.Param8, out l))
		{
			iEffectDamage = l;
		}
		PrecacheEffect(iEffectDebuff,2);
		PrecacheEffect(iEffectDamage,2);

	}
	
	/// <summary>
	/// Ignores ut and returns the same rating for any unit asked.
	/// </summary>
	public override float GetAddRunSpeed_Rating(Unit ut)
	{
		return fDecMoveSpeedRate;
	}
	
	public override float GetAddAttackSpeed_Rating(Unit ut)
	{
		return fDecAtkSpeedRate;
	}
	
	public override void SkillEnd()
	{
		base.SkillEnd();		
		TargetUnit = null;
	}
	
	public override bool Active ()
	{
		if(!base.Active()) return false;	
		// TargetUnit is set only by IsUsable, so Active fails unless IsUsable found an enemy in
		// range.
		if(TargetUnit==null) return false;
		
		if(Res_Skill.BulletResID >0)
		{
			Projectile p = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);	
			if(p!=null)
			{
				// The area hit is not dealt here. It is carried out by ProjectileCallback, which
				// is handed to the projectile.
				p.Play(Owner,TargetUnit,Owner.GetFeetPosition(),this,Projectile.EDamageType.Callback,0,0,1,new Projectile.Callback(ProjectileCallback),0);
				p.SetDestination(true);
			}
			
		}
		else
		{
			// Without a bullet, the area hit lands immediately around the target's feet.
			GC.AttackRadius(Owner,this,TargetUnit.GetFeetPosition(),fDamageRadius);	
		}
		return true;
	}
	
	void ProjectileCallback(Unit Owner , Unit Target)
	{
		// Uses the callback's own Owner parameter, which hides the field of the same name, and the
		// target's position at arrival time.
		GC.AttackRadius(Owner,this,Target.GetFeetPosition(),fDamageRadius);		
	}
	
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical,ref bool bEvasion, out int iStep,ref float fOrigDamage)
	{
		// Param3 of 150 gives fDamageRate 1.5. The final multiplier comes from
		// GetSkillDamageRate_AddedProperty.
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim,fDamageRate, out iStep);
		
		Effect fx = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, null, false, false, true,0,0);	
		
		
		if(fx != null)
		{
			fx.PlayEffect(Victim.GetCenterPosition());
		}
		
		// With a zero duration no debuff is applied, but the hit effect still plays.
		if(fForSeconds>0)
		{
			fx = null;
			
			if(iEffectDebuff>0)
			{
				fx = Singleton<EffectPool>.instance.GetEffect(iEffectDebuff, null, false, false, true,0,0);	
			}
					
			// fx may be null when iEffectDebuff is 0 or the pool returns nothing; the victim is
			// still added.
			AddTarget(Victim,fx, EPlayEffectPosition.Feet,true,false);
		}
		return true;
	}
	
	public override bool IsUsable ()
	{		
		if(!base.IsUsable()) return false;	
		
		// The reason starts as NoTarget and becomes FarTarget once any targetable enemy is seen,
		// so a failure reports which check failed.
		Reason_CannotUse = Reason.NoTarget;	
		
		for(int i=0;i<GC.GetCurrentAreaUnitNum();i++)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);		
			if(!Owner.IsCanTarget(ut,false,true,true,true)) continue;
			Reason_CannotUse = Reason.FarTarget;
			// The first enemy in range in area order wins, not the nearest.
			if(ut.IsInRadius(Owner.GetFeetPosition(),fActiveDistance))
			{
				TargetUnit = ut;
				return true;
			}
			
		}
		
		// Cleared on failure so that Active cannot reuse a stale target.
		TargetUnit = null;
		
		return false;
	}
	
	/// <summary>
	/// Same search as IsUsable, but it sets neither TargetUnit nor Reason_CannotUse.
	/// </summary>
	public override bool IsUsableAI ()
	{
		if(!base.IsUsableAI()) return false;
		
		for(int i=0;i<GC.GetCurrentAreaUnitNum();i++)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);		
			if(!Owner.IsCanTarget(ut,false,true,true,true)) continue;	
			
			if(ut.IsInRadius(Owner.GetFeetPosition(),fActiveDistance))
			{
				return true;
			}
			
		}
				
		return false;
	}
	         
	protected override void Tick() 
	{
		// Same expiry loop as elsewhere: the index advances only when no entry was removed.
		for(int i = 0;i<Targets.Count;)
		{
			if(Targets[i].StartTime+fForSeconds < Time.time)
			{
				if(RemoveTarget(Targets[i].Target)) continue;
			}
			i++;
		}
	}  
	
}
