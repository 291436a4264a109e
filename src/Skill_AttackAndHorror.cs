/*
 * Attacks the owner's current target and attaches a timed horror effect to it. The skill reads its
 * parameters in Init rather than in SetParameters, blocks all healing through PreHeal, and tracks
 * the struck unit as a target that Tick removes after fHorrorSeconds.
 */
using UnityEngine;
using System;
using Utility;

public class Skill_AttackAndHorror  : Skill
{
	private float fHorrorSeconds;
	private Unit TargetEnemy;

	private static readonly string name_AtkRate 	= "AttackAndHorror";
	/// <summary>
	/// This is the default effect id. It is also restored when Param3 fails to parse, because
	/// int.TryParse writes 0 to its out argument on failure.
	/// </summary>
	private int EffectIndex1 = 1000;
	
	private CryptoFloat encryptedAtkRate = new CryptoFloat( name_AtkRate, 0f );
	private float fAtkRate { get { return encryptedAtkRate.value; } set { encryptedAtkRate.value = value ; } }

	//----------------------------------------------------------------
	public override void Init( ResSkill rs
								, Skill.ESkillType InType
								, string strAnim
								, Unit InOwner
								, GameController InGC
								, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
		// Param1 is a percentage (120 gives 1.2), and Param2 is a duration in seconds used both
		// for the effect lifetime and for expiry in Tick.
		fAtkRate = (float)MathEvaluator.Evaluate( rs.Param1, fSkillLevel ) * 0.01f;
		fHorrorSeconds = (float)MathEvaluator.Evaluate( rs.Param2, fSkillLevel );

		if( !int.TryParse( rs.Param3, out EffectIndex1) ) EffectIndex1 = 1000;
		// A zero or negative id from Param3 disables the effect: nothing is precached and
		// CalcSkillDamage attaches none.
		if( EffectIndex1 > 0 ) Singleton<EffectPool>.instance.ForcePrecache( EffectIndex1, Effect.ePoolingState.Bullet );
		// 프리캐시하므로 스킬 시전 시 개별적 뽀리칭 요청하지 않음.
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
		if( Owner.unitTarget == null ) return;
		// The target is captured here so Active and GetLookatTarget use the same unit even if the
		// owner's target changes during the cast.
		TargetEnemy = Owner.unitTarget;
	
		base.Action();
	}
	public override Unit GetLookatTarget() { return TargetEnemy; }

	//----------------------------------------------------------------
	public override bool Active()
	{
		if( ! base.Active() ) return false;
		if( TargetEnemy == null ) return false;

		if( Res_Skill.BulletResID > 0 ) {
			Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile( Res_Skill.BulletResID );
			projectile.Play( Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage, 0f, 0f, 1f, null, 0f );
		}
		else GC.Attack( Owner, TargetEnemy, this, 1f );
		return true;
	}

	// 치료 스킬로 대미지 처리하는 스킬 월드에서 몬스터 치료가 불가능하도록
	public override bool PreHeal( Unit Healer, Unit Target, ref double fAmount, bool bIsCritical, Skill sk, Unit BloodSuckTarget )
	{
		fAmount = 0;

		return true;
	}

	public override bool CalcSkillDamage( Unit Attacker, Unit Victim
										, ref float fDamage, ref bool IsCritical, ref bool bEvasion 
										, out int iStep, ref float fOrigDamage )
	{
		fDamage *= GetSkillDamageRate_AddedProperty( Victim, fAtkRate, out iStep );
		Effect eff = null;
		if( EffectIndex1 > 0 )
		{
			// The effect is fetched with fHorrorSeconds as its last argument and attached to
			// TargetEnemy, the unit chosen in Action; AddTarget registers that same unit.
			eff = Singleton<EffectPool>.instance.GetEffect( EffectIndex1, TargetEnemy.thisGameObject, true, false, true, 0f, fHorrorSeconds );
		}
		AddTarget( TargetEnemy, eff, Skill.EPlayEffectPosition.Feet, true, false );
		return true;
	}

	//----------------------------------------------------------------
	protected override void Tick()
	{
		// A removal leaves i unchanged because the list shifts down.
		for( int i = 0 ; i < Targets.Count ; )
		{
			if( Targets[i].StartTime + fHorrorSeconds < Time.time )
			{
				if( RemoveTarget( Targets[i].Target ) ) continue;
			}
			i++;
		}
	}
}
