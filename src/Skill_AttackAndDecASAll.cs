/*
 * Damages every targetable unit in the area and slows their attack speed for a time. SetParameters
 * reads a damage rate, a duration, a negative attack-speed rating and a hit effect id. Active
 * sends a projectile or a direct attack to each target. CalcSkillDamage scales damage, plays the
 * hit effect and registers the victim, and EnterUnit shows the attack-speed debuff effect.
 * GetAddAttackSpeed_Rating reports the slow, and Tick ends it after fForSeconds.
 */
using UnityEngine;
using System;
using Utility;

public class Skill_AttackAndDecASAll : Skill
{
	private static readonly string name_DamRate 	= "ADD_DamRate";
	private static readonly string name_ForSeconds 	= "Scream_FS";
	private static readonly string name_DeAS 	= "Scream_DecAS";

	/// <summary>
	/// Hit effect id from Param4; a value of zero or less skips the per-hit effect in
	/// CalcSkillDamage.
	/// </summary>
	private int iEffIndex_Damage;

	private CryptoFloat encryptedDamRate = new CryptoFloat( name_DamRate, 0f );
	private float fDamRate { get { return encryptedDamRate.value; } set { encryptedDamRate.value = value; } }

	private CryptoFloat encryptedForSeconds = new CryptoFloat( name_ForSeconds, 0f );
	private float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }

	private CryptoFloat encryptedDecASRate = new CryptoFloat( name_DeAS, 0f );
	private float fDecASRate { get { return encryptedDecASRate.value; } set { encryptedDecASRate.value = value; } }

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		fDamRate	  = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		fForSeconds   = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel );
		// Multiplying by -0.01 makes the rating negative: an evaluated 30 yields -0.3.
		fDecASRate 	  = (float)MathEvaluator.Evaluate( Res_Skill.Param3, fSkillLevel ) * -0.01f;
		
		int iTemp = 0;
		// If Param4 does not parse, the previous id (zero on a new instance) is kept and then
		// precached as it is.
		if( int.TryParse( Res_Skill.Param4, out iTemp ) ) 
			iEffIndex_Damage = iTemp ;

		Singleton<EffectPool>.instance.ForcePrecache( iEffIndex_Damage, Effect.ePoolingState.Projectile );
		Singleton<EffectPool>.instance.ForcePrecache( 1503, Effect.ePoolingState.Projectile );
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

	/// <summary>
	/// Returns the same rating whatever unit is passed in.
	/// </summary>
	public override float GetAddAttackSpeed_Rating( Unit ut ) { return fDecASRate; }

	//----------------------------------------------------------------
	public override bool IsUsableAI() {
		if( ! base.IsUsableAI() ) return false;
		
		return Utility.Math.IsInRandom(0.9f, 1f);
	}

	//----------------------------------------------------------------
	public override void Action()
	{
		base.Action();
	}

	//----------------------------------------------------------------
	public override bool Active()
	{
		if( ! base.Active() ) return false;

		for( int i = 0 ; i < GC.GetCurrentAreaUnitNum(); i++ )
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			if( Owner.IsCanTarget(ut, false, true, false, false, false) )
			{
				// Projectiles come from the pool by BulletResID and start at the owner's first
				// skill event bone; without a bullet id the hit is resolved immediately with
				// multiplier 1.
				if( Res_Skill.BulletResID > 0 ) {
					Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile( Res_Skill.BulletResID );
					projectile.Play( Owner, ut, Owner.GetSkillEventBoneLocation(0), this, 
					                Projectile.EDamageType.NormalDamage, 0f, 0f, 1f, null, 0f );
				}
				else GC.Attack( Owner, ut, this, 1f );
			}
		}

		return true;
	}

	public override bool CalcSkillDamage( Unit Attacker, Unit Victim
										, ref float fDamage, ref bool IsCritical, ref bool bEvasion 
										, out int iStep, ref float fOrigDamage )
	{
		fDamage *= GetSkillDamageRate_AddedProperty( Victim, fDamRate, out iStep );

		if( iEffIndex_Damage > 0 )
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Damage, Victim.thisGameObject, true, false, true, 0f, 0f );
			// The hit effect is attached to the victim's GameObject and played at its Bip001
			// position.
			if( effect != null ) effect.PlayEffect( Victim.GetBip001Position() );
		}
		AddTarget( Victim, null, Skill.EPlayEffectPosition.Feet, true, false );

		return true;
	}
	
	//----------------------------------------------------------------
	public override bool EnterUnit( Unit ut )
	{
		// The debuff visual is played only once base.EnterUnit accepts the unit, so a rejected
		// unit gets no effect.
		if( ! base.EnterUnit( ut ) ) return false;

		Skill.EPlayEffectPosition PlayedEffPosEnum;
		Effect eff = Singleton<EffectPool>.instance.CreateEffect( EffectNumber.eFX.DebuffAttackSpeed, ut, out PlayedEffPosEnum ); 
		
		if( eff != null )
			eff.PlayEffect( ut, PlayedEffPosEnum );

		return true;
	}

	protected override void Tick()
	{
		// Entries older than fForSeconds are removed, and i stays where it is after a removal
		// because the list shifts down.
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
