/*
 * Strikes the owner's current target once and lowers the defense of the hit unit for a time.
 * Action captures the target before the cast, and Active fires a projectile or a direct attack at
 * it. CalcSkillDamage scales damage, plays the hit effect and registers the victim, and EnterUnit
 * shows the defense-debuff effect. GetAddDefense_Rating reports the negative defense rating, and
 * Tick expires entries after fForSeconds.
 */
using UnityEngine;
using System;
using Utility;

public class Skill_AttackAndDecDef  : Skill
{
	/// <summary>
	/// The target is fixed in Action and reused by GetLookatTarget and Active, so a later change to
	/// Owner.unitTarget does not redirect this cast.
	/// </summary>
	private Unit TargetEnemy;

	private static readonly string name_DamRate 	= "ADD_DamRate";
	private static readonly string name_ForSeconds 	= "Scream_FS";
	private static readonly string name_DecDef 	= "Scream_DecDef";

	private int iEffIndex_Damage;

	private CryptoFloat encryptedDamRate = new CryptoFloat( name_DamRate, 0f );
	private float fDamRate { get { return encryptedDamRate.value; } set { encryptedDamRate.value = value ; } }

	private CryptoFloat encryptedForSeconds = new CryptoFloat( name_ForSeconds, 0f );
	private float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value ; } }

	private CryptoFloat encryptedDecDefRate = new CryptoFloat( name_DecDef, 0f );
	private float fDecDefRate { get { return encryptedDecDefRate.value; } set { encryptedDecDefRate.value = value ; } }

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		fDamRate	 = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		fForSeconds   = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel );
		// An evaluated 25 gives a defense rating of -0.25.
		fDecDefRate   = (float)MathEvaluator.Evaluate( Res_Skill.Param3, fSkillLevel ) * -0.01f;

		int iTemp = 0;
		if( int.TryParse( Res_Skill.Param4, out iTemp ) ) 
			iEffIndex_Damage = iTemp ;

		// Only the hit effect is precached; the DebuffDef effect used in EnterUnit comes from
		// CreateEffect.
		Singleton<EffectPool>.instance.ForcePrecache( iEffIndex_Damage, Effect.ePoolingState.Bullet );
		// 프리캐시하므로 스킬 시전 시 개별적 뽀리칭 요청하지 않음.
	}

	//----------------------------------------------------------------
	public override void Init( ResSkill rs
								, Skill.ESkillType InType
								, string strAnim
								, Unit InOwner
								, GameController InGC
								, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
	}

	public override float GetAddDefense_Rating( Unit ut ) { return fDecDefRate; }

	//----------------------------------------------------------------
	public override bool IsUsableAI()
	{
		if( ! base.IsUsableAI() ) return false;
		return Utility.Math.IsInRandom(0.9f, 1f);
	}

	//----------------------------------------------------------------
	public override void Action()
	{
		// With no current target, base.Action is never called and TargetEnemy keeps its last
		// value.
		if( Owner.unitTarget == null ) return;
		TargetEnemy = Owner.unitTarget;
		base.Action();
	}
	public override Unit GetLookatTarget() { return TargetEnemy; }

	//----------------------------------------------------------------
	public override bool Active()
	{
		if( ! base.Active() ) return false;
		// Guards against Active running without Action having set a target.
		if( TargetEnemy == null ) return false;

		if( Res_Skill.BulletResID > 0 ) {
			Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile( Res_Skill.BulletResID );
			projectile.Play( Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage, 0f, 0f, 1f, null, 0f );
		}
		else GC.Attack( Owner, TargetEnemy, this, 1f );
		return true;
	}
	public override bool CalcSkillDamage( Unit Attacker, Unit Victim
										, ref float fDamage, ref bool IsCritical, ref bool bEvasion 
										, out int iStep, ref float fOrigDamage )
	{
		// Damage is scaled by the level rate before the hit effect and the registration; the
		// victim is registered with no attached effect at the Feet position.
		fDamage *= GetSkillDamageRate_AddedProperty( Victim, fDamRate, out iStep );

		if( iEffIndex_Damage > 0 )
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Damage, Victim.thisGameObject, true, false, true, 0f, 0f );
			if( effect != null ) effect.PlayEffect( Victim.GetBip001Position() );
		}
		AddTarget( Victim, null, Skill.EPlayEffectPosition.Feet, true, false );

		return true;
	}
	
	//----------------------------------------------------------------
	public override bool EnterUnit( Unit ut )
	{
		// EnterUnit is overridden only to add the DebuffDef visual after the base accepts the
		// unit.
		if( ! base.EnterUnit( ut ) ) return false;

		Skill.EPlayEffectPosition PlayedEffPosEnum;
		Effect eff = Singleton<EffectPool>.instance.CreateEffect( EffectNumber.eFX.DebuffDef, ut, out PlayedEffPosEnum ); 
		
		if( eff != null )
			eff.PlayEffect( ut, PlayedEffPosEnum );

		return true;
	}

	//----------------------------------------------------------------
	protected override void Tick()
	{
		// A successful RemoveTarget shrinks Targets, so i is not advanced. For example, StartTime
		// 4 and fForSeconds 6 expire on the first Tick after Time.time exceeds 10.
		for( int i = 0 ; i < Targets.Count ; )
		{
			if( Targets[i].StartTime + fForSeconds < Time.time )
			{
				if( RemoveTarget( Targets[i].Target ) ) continue;
			}
			i++;
		}
	}
}
