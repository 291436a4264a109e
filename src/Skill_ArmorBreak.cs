/*
 * Hits the owner's current target with one direct attack or one projectile, scaling the damage and
 * lowering the victim's defense for a time. Action records the target before the base cast, and
 * Active fires at it. CalcSkillDamage applies fDamageRate, adds the victim through AddTarget with
 * a defense-debuff effect, and plays a hit effect. Tick expires each entry after fForSeconds, and
 * GetAddDefense_Rating supplies the negative rating.
 */
using UnityEngine;

public class Skill_ArmorBreak : Skill
{
	float fDamageRate 	{	get	{	return encryptedDamageRate.value ;		}	set{ encryptedDamageRate.value = value;	}}
	float fForSeconds 	{	get	{	return encryptedForSeconds.value;		}	set{ encryptedForSeconds.value = value;	}}
	float fDecDef 	{	get	{	return encryptedDecDef.value;		}	set{ encryptedDecDef.value = value;		}}
	
	private static readonly string name_DamageRate = "Skill_ArmorBreak_DamageRate";
	private static readonly string name_ForSeconds= "Skill_ArmorBreak_Seconds";
	private static readonly string name_DefRate = "Skill_ArmorBreak_Dec";
		
	
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    private CryptoFloat encryptedDecDef = new CryptoFloat(name_DefRate, 0f);

	int iEffectDamage;
	Unit TargetEnemy = null;

	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fDamageRate 	= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1,fSkillLevel)*0.01f;	
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2,fSkillLevel);
		// Param3 is truncated to int before scaling, so 15.7 gives -0.15.
		fDecDef = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param3,fSkillLevel)*-0.01f;
		
		int l;
		if (int.TryParse(Res_Skill.Param4, out l))
		{
			iEffectDamage = l;
		}
		PrecacheEffect(iEffectDamage,1);
		
		Singleton<EffectPool>.instance.ForcePrecache(1505,1);
	}
	
	public override void Action()	
	{
		if (Owner.unitTarget == null)	return;

		// Captured at cast time, so a later change of Owner.unitTarget does not redirect this
		// cast.
		TargetEnemy = Owner.unitTarget;	
		
		base.Action();
	}
	
	public override bool Active ()
	{
		if(!base.Active()) return false;	
		
		if(TargetEnemy == null)return false;

		
		if(Res_Skill.BulletResID >0)
		{
			Projectile p = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);				
			p.Play(Owner,TargetEnemy,Owner.GetSkillEventBoneLocation(0),this,Projectile.EDamageType.NormalDamage);
		}
		else
		{
			// Without a bullet, damage is applied at once with factor 1.
			GC.Attack(Owner,TargetEnemy,this,1f);	
		}
		return true;
	}
	
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep,ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim,fDamageRate, out iStep);
		
		EPlayEffectPosition pos;
		
		Effect fx =  Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.DebuffDef,Victim,out pos);				
		
		// Every hit, including projectile hits, adds the victim to the debuff list.
		AddTarget(Victim,fx,pos,true,false);
						
		Effect fx2 = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, null, false, false, true,0,0);		
		if(fx2!=null )
		{
			fx2.PlayEffect(Victim.GetCenterPosition());
		}
		return true;
	}
	
	/// <summary>
	/// Returns the same negative rating whatever unit is passed.
	/// </summary>
	public override float GetAddDefense_Rating(Unit ut)
	{
		return fDecDef;
	}
	
	protected override void Tick() 
	{
		// The index advances only when nothing was removed, because removal shifts the next entry
		// into slot i.
		for(int i = 0;i<Targets.Count;)
		{
			if(Targets[i].StartTime+fForSeconds < Time.time)
			{
				if(RemoveTarget(Targets[i].Target)) continue;
			}
			i++;
		}
	}  
	
	public override bool IsUsable ()
	{
		if(!base.IsUsable()) return false;
		
		// A target is required, and then it must be within attack range and inside the owner's
		// sight angle. Only then is the result left to Utility.Math.IsInRandom with these bounds.
		if(Owner.unitTarget == null) return false;
		
		if(Owner.unitTarget!=null && Owner.IsInAttackRange(Owner.unitTarget,1) && Owner.IsInSightAngle(Owner.unitTarget))
		{
			return Utility.Math.IsInRandom(0.9f,1f);	
		}
			
		return false;
	}
}
