/*
 * Pulls every unit the owner can target in the current area toward the owner, and damages each one
 * when its pull ends. For each such unit, Active calls PullTarget, which cancels the unit's dash
 * and skill and starts a knockback-curve dash that ends at the owner's edge. The dash callback
 * then attacks with this skill, and CalcSkillDamage applies fDamageRate and the hit effect.
 */
using UnityEngine;

public class Skill_Spacewarp : Skill
{
	static readonly string name_DamageRate			= "Skill_Spacewarp_DamageRate";
	static readonly string name_PullSec				= "Skill_Spacewarp_PullSeconds";	
	static readonly string name_BaseDist			= "Skill_Spacewarp_BaseDist";	
	
	CryptoFloat encryptedDamageRate					= new CryptoFloat(name_DamageRate, 0f);
	CryptoFloat	encryptedPullSec					= new CryptoFloat(name_PullSec, 0f);
	
	float			fDamageRate							{ get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	float 			fPullSec							{ get { return encryptedPullSec.value; } set { encryptedPullSec.value = value; } }	
	
	int iEffIndex_Damage			= 2007;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
			
		fDamageRate 				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fPullSec					= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);	
	
		int iTemp;
		if(int.TryParse(Res_Skill.Param3, out iTemp))
			iEffIndex_Damage 		= iTemp;	
		if(iEffIndex_Damage > 0)
		{
			PrecacheEffect (iEffIndex_Damage, 3);    	
		}
	}
	
	public override void Init (ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init (rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		TickTime 	= 0f;
		TickTime_AutoAI = 0.3f;
	}
	
	
	public 
	override bool IsUsableAI()
	{
		if(!base.IsUsableAI())
			return false;
		
		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}
		
	
	public 
	override bool Active()
	{
		if(!base.Active())
			return false;
		
		for(int i = 0 ; i < GC.GetCurrentAreaUnitNum() ; i ++)
		{
			Unit utTarget = GC.GetCurrentAreaUnit(i);
			if(Owner.IsCanTarget(utTarget, false))
				PullTarget(utTarget);
		}
		
		return true;
	}
	
	private void PullTarget(Unit targetEnemy)
	{
		if(targetEnemy.isDashing)
			targetEnemy.DashEnd();		
		targetEnemy.SkillEnd();

		// Get Pull Vector
		Vector3 v3AtoB = Owner.GetFeetPosition() - targetEnemy.GetFeetPosition();
		// Subtracting the owner's radius stops the pull at the owner's edge: at 10 units apart
		// with radius 1, the unit travels 9 units. If the unit is already inside that radius, the
		// value is negative and the point lies on the side away from the owner.
		float fRemainDist = v3AtoB.magnitude - Owner.GetRadius();
		Vector3 v3Target = targetEnemy.GetFeetPosition() + v3AtoB.normalized * fRemainDist;

		Vector3 meshPos = Vector3.zero;
		float checkDist = 10.0f;

		// The point moves to the nearest position found within 10 units when one exists; otherwise
		// the raw point is used.
		if (Owner.GetNearestPositionTarget (v3Target, ref meshPos, checkDist, true))
			v3Target = meshPos;			
			
		// The speed covers the unsnapped distance in fPullSec. For example, 9 units over 0.5
		// seconds gives 18.
		float speed = fRemainDist / fPullSec;
		
		targetEnemy.DashEncounter(Owner, v3Target, fPullSec, DashController.eCurveType.Knockback, speed, DashEnd_Callback);		
	}

	void DashEnd_Callback(Unit ut)
	{
		GC.Attack (Owner, ut, this, 1f);
	}
	
	public override bool CalcSkillDamage (Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage *= GetSkillDamageRate_AddedProperty (Victim, fDamageRate, out iStep); 
		if(iEffIndex_Damage > 0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.gameObject);
			if(eff != null)
				eff.PlayEffect(Victim.GetBip001Position()); 
		}
		return true;
	}	
}
