/*
 * Fires a piercing projectile from the owner's feet toward the owner's current target and scales
 * its damage by a percentage. Action copies unitTarget into TargetUnit, which Active uses for the
 * direction and GetLookatTarget returns until SkillEnd clears it. Manual use needs a target; the
 * AI always uses it against a target of no or the same property.
 */
using UnityEngine;

public class Skill_SunderLand : Skill 
{
	static readonly string strDamageRate = "Skill_SunderLand_DamageRate";
	static readonly string strRadius = "Skill_SunderLand_Radius";

	CryptoFloat encrypted_DamageRate = new CryptoFloat(strDamageRate, 0);
	CryptoFloat encrypted_Radius = new CryptoFloat(strRadius, 0);
	
	float fDamageRate { get { return encrypted_DamageRate.value; } set { encrypted_DamageRate.value = value; } }
	float fRadius { get { return encrypted_Radius.value; } set { encrypted_Radius.value = value; } }

	Unit TargetUnit;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		// Param2 is a percentage, so 120 gives a 1.2 multiplier.
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
	}
	
	public override bool IsUsable()
	{
		if(!base.IsUsable())
			return false;
		
		if(Owner.unitTarget == null)
		{
			Reason_CannotUse = Reason.NoTarget;
			return false;
		}

		return true;
	}

	public override bool IsUsableAI()
	{
		if(!base.IsUsableAI())
			return false;
		
		if(Owner.unitTarget == null)
			return false;

		// 같은 속성의 경우 무조건 사용.
		if(IsNoneOrSameProperty(Owner.unitTarget))
			return true;
		
		// For other properties the AI use goes through Utility.Math.IsInRandom(0.8f, 1f) instead.
		return Utility.Math.IsInRandom(0.8f, 1f);
	}

	public override Unit GetLookatTarget()
	{
		return TargetUnit;
	}
	
	public override void Action()
	{
		if(Owner.unitTarget == null)
			return;

		// The target is copied so a change of unitTarget during the animation does not move the
		// shot.
		TargetUnit = Owner.unitTarget;
		base.Action();
	}

	public override bool Active()
	{
		if(!base.Active())
			return false;
		
		if(TargetUnit == null)
			return false;

		// 공격, 진행한다.
		Vector3 TargetDir = TargetUnit.GetFeetPosition() - Owner.GetFeetPosition();
		// The direction keeps the height difference and stays a zero vector if both units stand on
		// the same point.
		TargetDir.Normalize();

		// Without a bullet resource nothing is fired, yet Active still reports success.
		if(Res_Skill.BulletResID > 0)
		{
			Projectile PT = DoFire();
			// Only a Projectile_TargetPiercing receives the enemy list and direction; other
			// projectile types are just played.
			Projectile_TargetPiercing PTC = PT as Projectile_TargetPiercing;
			if(PTC != null)
			{
				for(int i=0; i<GC.GetCurrentAreaUnitNum(); i++)
				{
					Unit ut = GC.GetCurrentAreaUnit(i);
					// Every living unit of another team in the area becomes a candidate victim.
					if(ut.GetTeamIndex() != Owner.GetTeamIndex() && !ut.isDied)
						PTC.AddTargetEnemy(ut);
				}
				PTC.SetTargetDir(TargetDir, 5f);
			}
		}
		
		return true;
	}

	protected virtual Projectile DoFire()
	{
		Projectile PT = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
		// The projectile starts at the owner's feet and gets fRadius as its last argument.
		PT.Play(Owner, null, Owner.GetFeetPosition(), this, Projectile.EDamageType.NormalDamage, fRadius);
		return PT;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		
		return true;
	}

	public override void SkillEnd()
	{
		base.SkillEnd();
		TargetUnit = null;
	}
}
