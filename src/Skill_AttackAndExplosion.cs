/*
 * Picks the farthest targetable unit and deals level-scaled damage in a radius around it. Action
 * chooses the target, and Active sends a radius-damage projectile or calls GC.AttackRadius at the
 * target's centre. CalcSkillDamage scales each affected unit's damage by fAtkRate.
 */
using UnityEngine;
using System;
using Utility;

public class Skill_AttackAndExplosion  : Skill
{
	private float fExplosionRadius;
	private Unit TargetEnemy;

	private static readonly string name_AtkRate 	= "Skill_AttackAndExplosion";

	private CryptoFloat encryptedAtkRate = new CryptoFloat( name_AtkRate, 0f );
	private float fAtkRate { get { return encryptedAtkRate.value; } set { encryptedAtkRate.value = value ; } }

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		fAtkRate 	  = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		// Param2 is used as an absolute radius, not a percentage.
		fExplosionRadius   = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel );
	}

	//----------------------------------------------------------------
	public override bool IsUsableAI()
	{
		if( ! base.IsUsableAI() ) return false;
		
		bool bHPCheck = Utility.Math.IsInRandom(500, 1000);
		return bHPCheck;
	}

	//----------------------------------------------------------------
	public override void Action()
	{
		// The strict less-than keeps the first unit found at the greatest feet distance. A unit at
		// distance zero is never picked because the search starts at 0. If no unit qualifies,
		// base.Action is skipped.
		float fFarthestPos = 0f;
		TargetEnemy = null;
		for( int i = 0 ; i < GC.GetCurrentAreaUnitNum(); i++ )
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			if( ! owner.IsCanTarget( ut, false, true, true, true, false ) ) continue;
			
			float fDistance = Vector3.Distance( Owner.GetFeetPosition(), ut.GetFeetPosition() );
			if( fFarthestPos < fDistance ) {
				TargetEnemy = ut;
				fFarthestPos = fDistance;
			}
		}

		if( TargetEnemy == null ) return;
	
		base.Action();
	}
	public override Unit GetLookatTarget() { return TargetEnemy; }
	
	//----------------------------------------------------------------
	public override bool Active()
	{
		if( ! base.Active() ) return false;
		if( TargetEnemy == null ) return false;
		
		// The projectile is given RadiusDamage and fExplosionRadius; without a bullet id,
		// GC.AttackRadius centres the same radius on the target's centre at once.
		if( Res_Skill.BulletResID > 0 ) {
			Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile( Res_Skill.BulletResID );
			projectile.Play( Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this, 
			                Projectile.EDamageType.RadiusDamage, fExplosionRadius, 0f, 1f, null, 0f );
		}
		else GC.AttackRadius( Owner, this, TargetEnemy.GetCenterPosition(), fExplosionRadius ); 

		return true;
	}
	public override bool CalcSkillDamage( Unit Attacker, Unit Victim
										, ref float fDamage, ref bool IsCritical, ref bool bEvasion 
										, out int iStep, ref float fOrigDamage )
	{
		fDamage *= GetSkillDamageRate_AddedProperty( Victim, fAtkRate, out iStep );
		return true;
	}
}
