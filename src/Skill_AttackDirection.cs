/*
 * Makes repeated fan-shaped attacks in front of the owner. Action resets a hit counter, and each
 * Active call, up to iMaxCount, runs FanAttack. FanAttack hits units within fAtkRadius whose
 * flattened direction lies within half of fSightAngle of the owner's facing. Each hit is either a
 * projectile from Res_Skill.BulletResID or a direct GC.Attack. CalcSkillDamage scales the damage
 * and switches to the final-hit effect once the counter reaches the maximum. IsUsableAI runs the
 * same cone test to decide whether any enemy is in reach.
 */
using UnityEngine;
using Utility;

public class Skill_AttackDirection : Skill
{
	static readonly string name_DamageRate		= "AttackDirection_DamageRate";
	static readonly string name_AttackRadius	= "AttackDirection_AtkRadius";
	static readonly string name_DecDefenceRate	= "AttackDirection_DecDefRate";
	static readonly string name_SightAngle		= "AttackDirection_SightAngle";
	static readonly string name_ForSeconds		= "AttackDirection_FS";

	int iEffIndex_Damage = 0;
	int iEffIndex_FinalDamage = 0;
	int iCurrentCount = 0;
	int iMaxCount = 0;

	CryptoFloat encryptedDamageRate		= new CryptoFloat(name_DamageRate, 0);
	CryptoFloat encryptedAtkRadius		= new CryptoFloat(name_AttackRadius, 0);
	CryptoFloat encryptedDecDefRate		= new CryptoFloat(name_DecDefenceRate, 0);
	CryptoFloat encryptedSightAngle		= new CryptoFloat(name_SightAngle, 0);
	CryptoFloat encryptedForSeconds		= new CryptoFloat(name_ForSeconds, 0);

	float fAttackTick = 1f;

	float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}

	float fAtkRadius
	{
		get { return encryptedAtkRadius.value; }
		set { encryptedAtkRadius.value = value; }
	}

	float fDecDefRate
	{
		get { return encryptedDecDefRate.value; }
		set { encryptedDecDefRate.value = value; }
	}

	float fSightAngle
	{
		get { return encryptedSightAngle.value; }
		set { encryptedSightAngle.value = value; }
	}

	float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}
	
	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		fDamageRate		= (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		// Param2 is the full cone angle in degrees and Param3 a radius; neither is scaled by 0.01.
		fSightAngle		= (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fAtkRadius		= (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		iMaxCount		= (int)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);

		int iGetValue = 0;
		if( int.TryParse(Res_Skill.Param5, out iGetValue) )
		{
			iEffIndex_Damage = iGetValue;
		}
		if( int.TryParse(Res_Skill.Param6, out iGetValue) )
		{
			iEffIndex_FinalDamage = iGetValue;
		}

		// Both indices are precached even if their Param did not parse, while CalcSkillDamage
		// plays only positive indices.
		EffectPool.instance.ForcePrecache(iEffIndex_Damage, 2);
		EffectPool.instance.ForcePrecache(iEffIndex_FinalDamage, 2);
	}

	public override void Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );

		TickTime = 0.0f;
	}

	public override bool IsUsable()
	{
		if( !base.IsUsable() ) return false;

		return true;
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() ) return false;

		Vector3 vec3Diff = Vector3.zero;
		// A fSightAngle of 90 gives a half angle of 45, so units up to 45 degrees either side of
		// the owner's forward direction pass.
		float fHalfAngle = fSightAngle * 0.5f;
		for( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
			if( Owner.IsCanTarget(unit, false, true, false, true, true) && 
				Owner.IsInRadius(unit.GetFeetPosition(), fAtkRadius) ) 
			{
				// The y component is dropped, so differences in height between the units do not
				// change the angle.
				vec3Diff = new Vector3( unit.GetFeetPosition().x - Owner.GetFeetPosition().x, 0, unit.GetFeetPosition().z - Owner.GetFeetPosition().z);
				vec3Diff.Normalize();
				if( Mathf.Abs(Vector3.Angle(vec3Diff, Owner.tr.forward)) <= fHalfAngle ) return true;
			}
		}
		return false;
	}

	void FanAttack()
	{
		Vector3 vec3Diff = Vector3.zero;
		float fHalfAngle = fSightAngle * 0.5f;
		for( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
			// This call passes false as the last IsCanTarget flag, where IsUsableAI passes true.
			if( Owner.IsCanTarget(unit, false, true, false, false, false) && 
				Owner.IsInRadius(unit.GetFeetPosition(), fAtkRadius) ) 
			{
				vec3Diff = new Vector3( unit.GetFeetPosition().x - Owner.GetFeetPosition().x, 0, unit.GetFeetPosition().z - Owner.GetFeetPosition().z);
				vec3Diff.Normalize();

				if( Mathf.Abs(Vector3.Angle(vec3Diff, Owner.tr.forward)) <= fHalfAngle ) 
				{
                    // With a bullet resource set, damage travels in a projectile launched from the
                    // owner's first skill event bone; without one, GC.Attack applies the hit at
                    // once.
                    if (Res_Skill.BulletResID > 0)
                    {
                        Projectile proj = ProjectilePool.instance.GetProjectile(Res_Skill.BulletResID);
                        proj.Play(Owner, unit,
                                    Owner.GetSkillEventBoneLocation(0),
                                    this, Projectile.EDamageType.NormalDamage, 0.0f, 0.0f, 1.0f);
                    }
                    else
                    {
                        GC.Attack(Owner, unit,
                                    this, 1.0f);
                    }
				}
			}
		}
	}

	public override void Action()
	{
		base.Action();

		// Resetting here gives each new use of the skill a fresh set of iMaxCount fan attacks.
		iCurrentCount = 0;
	}

	public override bool Active()
	{
		if(!base.Active())
			return false;

		// With iMaxCount 3, the first three Active calls attack and the fourth returns false
		// without attacking.
		if( iCurrentCount >= iMaxCount )
			return false;

		++iCurrentCount;

		FanAttack();

		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		int iEffIdx = 0;
		// Active increments the counter before FanAttack, so during the last allowed call the
		// counter equals iMaxCount. Direct hits in that call therefore show iEffIndex_FinalDamage;
		// for example, with iMaxCount 3 the third volley does.
		if( iCurrentCount >= iMaxCount ) iEffIdx = iEffIndex_FinalDamage;
		else iEffIdx = iEffIndex_Damage;

		if( iEffIdx > 0 )
		{
			Effect eff = EffectPool.instance.GetEffect(iEffIdx, Victim.thisGameObject, true, false, true);
			if( eff != null )
			{
				eff.PlayEffect(Victim.GetFeetPosition());
			}
		}

		return true;
	}
};
