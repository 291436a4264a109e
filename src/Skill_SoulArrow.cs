/*
 * Fires at the owner's current target and deals radius damage around it, either with a projectile
 * or with a direct radius attack at the target's feet. Action records the target for Active.
 * CalcSkillDamage gives the owner's current target the main damage rate and every other victim the
 * around rate. It stores which case applied in bAround, which GetSkillPropertyRate and
 * GetSkillPropertyTime read to scale property chance and duration for surrounding victims.
 */
using UnityEngine;

public class Skill_SoulArrow : Skill
{
	static readonly string name_DamageRate			= "Skill_SoulArrow_DamageRate";
	static readonly string name_DamageRadius			= "Skill_SoulArrow_DamageRadius";
	static readonly string name_DamageRateAround		= "Skill_SoulArrow_DamageRateAround";
	static readonly string name_CCAroundRate			= "Skill_SoulArrow_CCAroundRate";
	static readonly string name_CCAroundTimeRate		= "Skill_SoulArrow_CCAroundTimeRate";
	
	CryptoFloat encryptedDamageRadius					= new CryptoFloat(name_DamageRadius, 0f);
	CryptoFloat	encryptedDamageRate						= new CryptoFloat(name_DamageRate, 0f);
	CryptoFloat	encryptedDamageRateAround				= new CryptoFloat(name_DamageRateAround, 0f);
	CryptoFloat	encryptedCCAroundRate					= new CryptoFloat(name_CCAroundRate, 0f);
	CryptoFloat	encryptedCCAroundTimeRate				= new CryptoFloat(name_CCAroundTimeRate, 0f);

	float fDamageRadius								{ get { return encryptedDamageRadius.value; } set { encryptedDamageRadius.value = value; } }
	float fDamageRate								{ get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	float fDamageRateAround							{ get { return encryptedDamageRateAround.value; } set { encryptedDamageRateAround.value = value; } }
	float fCCAroundRate								{ get { return encryptedCCAroundRate.value; } set { encryptedCCAroundRate.value = value; } }
	float fCCAroundTimeRate							{ get { return encryptedCCAroundTimeRate.value; } set { encryptedCCAroundTimeRate.value = value; } }
	

	/// <summary>
	/// Default hit effect index, used when Param6 does not parse as an integer.
	/// </summary>
	int iEffectDamage = 2027;
	Unit TargetEnemy;
	bool bAround;


	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		
		fDamageRate					= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;		
		fDamageRadius				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);		
		fDamageRateAround			= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;		
		// Param4 and Param5 are percentages: 50 gives 0.5, which halves the property chance or
		// time for surrounding victims.
		fCCAroundRate				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;		
		fCCAroundTimeRate			= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;		
		
		int iTemp;
		if(int.TryParse(Res_Skill.Param6, out iTemp))
			iEffectDamage = iTemp;		
		if(iEffectDamage > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 3);  	
		}
	}
	
	
	public 
	override void Action()
	{
		// Clearing first means an action without a target leaves TargetEnemy null, so Active then
		// returns false.
		TargetEnemy = null;

		if(Owner.unitTarget == null)
			return;
		
		base.Action ();
		
		TargetEnemy = Owner.unitTarget;
	}
	
	public 
	override bool IsUsable()
	{
		if(!base.IsUsable())
			return false;
		
		Reason_CannotUse = Reason.NoTarget;
		if(Owner.unitTarget == null)
			return false;	
		
		return true;		
	}
	
	public 
	override bool IsUsableAI()
	{
		if(!base.IsUsableAI())
			return false;
		
		if(Owner.unitTarget == null)
			return false;
		
		if(! IsNoneOrSameProperty(Owner.unitTarget))
			return false;
		
		return true;
	}
		
	public 
	override bool Active()
	{
		if(!base.Active())
			return false;
		
		if(TargetEnemy == null)
			return false;
		
		if (Res_Skill.BulletResID > 0)
		{
			Projectile proj = Singleton<ProjectilePool>.instance.GetProjectile (Res_Skill.BulletResID);
			proj.Play (Owner, TargetEnemy, Owner.GetSkillEventBoneLocation (0), this, Projectile.EDamageType.RadiusDamage, fDamageRadius);					
		}
		else
			GC.AttackRadius (Owner, this, TargetEnemy.GetFeetPosition(), fDamageRadius);
		
		return true;
	}

	public override  float  GetSkillPropertyRate()
	{
		if (false == bAround)
			return base.GetSkillPropertyRate();

		// bAround keeps the value from the latest CalcSkillDamage call, so the scaling applies
		// only after a surrounding victim was processed.
		return base.GetSkillPropertyRate() * fCCAroundRate;
	}

	public override float GetSkillPropertyTime(int iStep)
	{
		if(false == bAround)
			return base.GetSkillPropertyTime(iStep);
		
		return base.GetSkillPropertyTime(iStep) * fCCAroundTimeRate;
	}
	
	public override bool CalcSkillDamage (Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// The test uses the owner's target at damage time, not TargetEnemy. If the owner switched
		// targets before a projectile lands, the original target gets the around rate.
		if(Owner.unitTarget == Victim)
		{
			bAround = false;
			fDamage *= GetSkillDamageRate_AddedProperty (Victim, fDamageRate, out iStep);
		}
		else
		{
			bAround = true;
			fDamage *= GetSkillDamageRate_AddedProperty (Victim, fDamageRateAround, out iStep); 
		}
		
		
		// The effect plays once per damaged victim, so a radius hit on several units shows several
		// effects.
		Effect eff = Singleton<EffectPool>.instance.GetEffect (iEffectDamage);
		if(eff != null)
			eff.PlayEffect (Victim.GetCenterPosition());
		
		return true;
	}
	
}
