/*
 * Attacks every targetable unit in the area, either with one projectile each or with direct hits.
 * CalcSkillDamage scales the damage by fDamageRate and adds each victim with a burning effect
 * through AddTarget. Tick removes victims after fForSeconds. PreAttack, separately, subtracts
 * fDecDamageRate times the original damage from an incoming damage value.
 */
using UnityEngine;
public class Skill_Arson : Skill 
{
	float fDamageRate 	{	get	{	return encryptedDamageRate.value ;		}	set{ encryptedDamageRate.value = value;	}}
	float fForSeconds 	{	get	{	return encryptedForSeconds.value;		}	set{ encryptedForSeconds.value = value;	}}	
	float fDecDamageRate	{	get	{	return encryptedDecDamageRate.value;		}	set{ encryptedDecDamageRate.value = value;		}}
	private static readonly string name_DamageRate = "Skill_Arson_DamageRate";
	private static readonly string name_ForSeconds= "Skill_Arson_ForSeconds";
	private static readonly string name_DecDamageRate = "Skill_Arson_Rate";
		
	
	
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
	private CryptoFloat encryptedDecDamageRate = new CryptoFloat(name_DecDamageRate, 0f);
	int iEffectDamage;
	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1,fSkillLevel)*0.01f;	
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2,fSkillLevel);
		// Param3 is truncated to int before scaling, so 25.9 gives 0.25.
		fDecDamageRate = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param3,fSkillLevel)*0.01f;
		int l;
		if (int.TryParse(Res_Skill.Param4, out l))
		{
			iEffectDamage = l;
		}
		PrecacheEffect(iEffectDamage,1);		
	}
	
	public override bool Active()
	{
		if(!base.Active()) return false;	
		
		for(int i= 0;i<GC.GetCurrentAreaUnitNum();i++)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);			
			if(!Owner.IsCanTarget(ut,false,true)) continue;							
			
			if(Res_Skill.BulletResID >0)
			{
				Projectile p = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);				
				p.Play(Owner,ut,Owner.GetSkillEventBoneLocation(0),this,Projectile.EDamageType.NormalDamage);
			}
			else
			{
				GC.Attack(Owner,ut,this,1f);	
			}
		}
		return true;
	}
	
	public override bool PreAttack (Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
	{
		// With damage 100, original damage 120 and rate 0.25, the result is 100 - 30 = 70. It is
		// floored at 0.
		fDamage = Mathf.Max(0,fDamage-fOrigDamage*fDecDamageRate);
		return true;
	}
		
	
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical,ref bool bEvasion, out int iStep,ref float fOrigDamage)
	{			
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim,fDamageRate, out iStep);

		// The effect is attached to the victim's game object. The victim is added even if the pool
		// returned no effect.
		Effect fx = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false, true,0,0);			
		AddTarget(Victim,fx,EPlayEffectPosition.Feet,true,false);
	
		return true;
	}
	
	
	protected override void Tick() 
	{
		// The index advances only when nothing was removed, since removal shifts the next entry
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
	
	public override bool IsUsableAI()
	{
		if(!base.IsUsableAI())	return false;
		
		// After the base check passes, the result is left to Utility.Math.IsInRandom with these
		// bounds.
		return Utility.Math.IsInRandom(0.9f,1f);	
	}
}
