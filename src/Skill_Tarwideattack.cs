/*
 * Performs an area attack centred on the owner's current target, optionally after a wait. Active
 * plays a waiting effect at the target's feet, scaled to fRadius. Then, either at once or after
 * fAttackDelay seconds in a coroutine, Attack runs. Attack fires a projectile carrying radius
 * damage when the skill has a bullet resource, and otherwise damages the area around the target's
 * center directly. CalcSkillDamage scales the damage and plays the hit effect on each victim.
 * TargetEnemy is set in Action and cleared in SkillEnd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Skill_Tarwideattack : Skill
{
	private static readonly string strRadius = "Skill_Tarwideattack_strRadius";
	private float fRadius
	{
		get { return encryptedRadius.value; }
		set { encryptedRadius.value = value; }
	}
	private CryptoFloat encryptedRadius = new CryptoFloat(strRadius, 0f);

	private static readonly string strDamageRate = "Skill_Tarwideattack_strDamageRate";
	private float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}
	private CryptoFloat encryptedDamageRate = new CryptoFloat(strDamageRate, 0f);
	
	private Unit TargetEnemy;
	private float fAttackDelay;	/// 공격 대기 시간
	private int iSkillEffect = 0;		/// 스킬 이펙트
	private int iDamageEffect = 0;		/// 타격 이펙트
	private Vector3 vEffectScale = Vector3.one;
	
	
	public override void Init( ResSkill rs,
		ESkillType InType,
		string strAnim,
        Unit InOwner,
		GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
		TickTime = 0f;
		TargetEnemy = null;
	}
	
	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		
		/// 스킬 이펙트는 광역공격 이펙트가 아닌 대기시간 이펙트 이므로
		/// TargetWideAttack처럼 스킬범위 만큼의 이펙트는 재생을 하지 않는다.
		/// Param1의 스킬범위는 대기시간 이펙트의 범위 이펙트 표시를 위한 용도
		fRadius = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel );
		fDamageRate = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel ) * 0.01f;
		
		// id is reused for both parses. Each field is only overwritten when its parse succeeds, so
		// a failed parse keeps the previous effect index.
		int id = 0;
		if( int.TryParse( Res_Skill.Param3, out id ) == true )
			iSkillEffect = id;
		if( int.TryParse( Res_Skill.Param4, out id ) == true )
			iDamageEffect = id;
		
		fAttackDelay = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param5, fSkillLevel );
		
		PrecacheEffect( iSkillEffect, 1 );
		// The damage effect is precached with 4 instances because one area hit can play it on
		// several victims.
		PrecacheEffect( iDamageEffect, 4 );
		
		// The effect is widened on x and z by the radius, and y is then forced back to 1. A radius
		// of 3 gives (3, 1, 3), which keeps the marker flat.
		if( 0 < iSkillEffect && 0f < fRadius )
			vEffectScale = Vector3.one * fRadius;
		
		vEffectScale.y = 1f;
	}
	
	public override bool IsUsable()
	{
		if (base.IsUsable() == false)
		{
			return false;
		} // end if
		
		if( null == Owner.unitTarget )
			return false;
		
		return true;
	}
	
	/// <summary>
	/// AI 전용
	/// </summary>
	public override bool IsUsableAI()
	{
		if( false == base.IsUsableAI() )
			return false;
		
		return Utility.Math.IsInRandom( 0.9f, 1f );
	}
	
	public override void Action()
	{
		if( null == Owner.unitTarget )
			return;
		
		TargetEnemy = Owner.unitTarget;
		
		base.Action();
	}
	
	public override Unit GetLookatTarget()
	{
		return TargetEnemy;
	}
	
	public override bool Active()
	{
		if (base.Active() == false)
		{
			return false;
		} // end if
		
		if( null == TargetEnemy )
			return false;
		
		if( 0 < iSkillEffect )
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect( iSkillEffect, Owner.thisGameObject );
			if( effect )
				effect.PlayEffectScale( TargetEnemy.GetFeetPosition(), vEffectScale );
		}

		// With no positive delay the attack happens inside this Active call.
		if( 0 < fAttackDelay )
			StartCoroutine( AttackDelay() );
		else
			Attack();
		
		return true;
	}
	
	IEnumerator AttackDelay()
	{
		// The coroutine waits in scaled game time, and Attack rechecks TargetEnemy afterwards. If
		// SkillEnd clears it during the wait, the delayed attack does nothing.
		yield return new WaitForSeconds( fAttackDelay );
		
		Attack();
		
		yield break;
	}
	
	void Attack()
	{
		if( null == TargetEnemy )
			return;
		
		if (Res_Skill.BulletResID > 0)
		{
			Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile( Res_Skill.BulletResID );
			// The projectile is handed fRadius with RadiusDamage. The return skips the direct
			// AttackRadius call, so only one of the two damage paths runs.
			projectile.Play( Owner, TargetEnemy, Owner.GetSkillEventBoneLocation( 0 ), this, Projectile.EDamageType.RadiusDamage, fRadius, 0f, 1f, null, 0f );
			return;
		} // end if
		
		// This direct hit is centred on the target's center position, while the waiting effect was
		// placed at its feet.
		GC.AttackRadius( Owner, this, TargetEnemy.GetCenterPosition(), fRadius );
	}
	
	public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage )
	{
		fDamage *= GetSkillDamageRate_AddedProperty( Victim, fDamageRate, out iStep );
		
		if( 0 < iDamageEffect )
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect( iDamageEffect, Victim.thisGameObject, true );
			if( effect )
				effect.PlayEffect( Victim.GetCenterPosition() );
		}
		
		return true;
	}

	public override void SkillEnd()
	{
		base.SkillEnd();
		TargetEnemy = null;
	}
} // end class Skill_Tarwideattack
