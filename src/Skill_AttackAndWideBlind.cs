/*
 * Hits the enemy with the highest attack power and blinds every unit near it for a time. Action
 * chooses the target, and Active sends a projectile or a direct attack. CalcSkillDamage scales the
 * damage, then registers each targetable unit within fRadius of the victim with an attached Blind
 * effect. GetAddHitRate_Value returns a flat -100, Tick expires entries after fForSecond, and
 * SkillEnd clears the chosen target.
 */
using UnityEngine;
using Utility;

public class Skill_AttackAndWideBlind : Skill
{
	private Unit SkillTarget;

	private static readonly string strDamageRate = "Skill_AttackAndWideBlind_strDamageRate";
	private static readonly string strRadius = "Skill_AttackAndWideBlind_strRadius";
	private static readonly string strForSecond = "Skill_AttackAndWideBlind_strForSecond";
	
	private CryptoFloat encryptedDamageRate = new CryptoFloat(strDamageRate, 0f);
	private float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value ; } }
	
	private CryptoFloat encryptedRadius = new CryptoFloat( strRadius, 0f );
	private float fRadius { get { return encryptedRadius.value; } set { encryptedRadius.value = value ; } }
	
	private CryptoFloat encryptedForSecond = new CryptoFloat( strForSecond, 0f );
	private float fForSecond { get { return encryptedForSecond.value; } set { encryptedForSecond.value = value; } }
	
	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		fDamageRate 	  = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		fRadius			  = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel );
		fForSecond   	  = (float)MathEvaluator.Evaluate( Res_Skill.Param3, fSkillLevel );

		Singleton<EffectPool>.instance.ForcePrecache( 1002, Effect.ePoolingState.Effect );
		// 프리캐시하므로 스킬 시전 시 개별적 뽀리칭 요청하지 않음.
	}
	
	//----------------------------------------------------------------
	public override bool IsUsableAI()
	{
		if( ! base.IsUsableAI() ) return false;
		return Utility.Math.IsInRandom(0.8f, 1f);
	}
	
	//----------------------------------------------------------------
	public override Unit GetLookatTarget() { return SkillTarget; }

	//----------------------------------------------------------------
	public override void Action()
	{
		// FindTarget_HighestAttackPower may return null; the cast is then dropped before
		// base.Action.
		SkillTarget = GC.FindTarget_HighestAttackPower( Owner, false, true );
		if( SkillTarget == null ) return;
		base.Action();
	}
	
	//----------------------------------------------------------------
	public override bool Active()
	{
		if( ! base.Active() ) return false;
		// Guards against Active running without a target chosen in Action.
		if( SkillTarget == null ) return false;

		if( Res_Skill.BulletResID > 0 ) {
			Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile( Res_Skill.BulletResID );
			projectile.Play( Owner, SkillTarget, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage, 0f, 0f, 1f, null, 0f );
		}
		else GC.Attack( Owner, SkillTarget, this, 1f );
		return true;
	}
	public override bool CalcSkillDamage( Unit Attacker, Unit Victim
										, ref float fDamage, ref bool IsCritical, ref bool bEvasion 
										, out int iStep, ref float fOrigDamage )
	{
		fDamage *= GetSkillDamageRate_AddedProperty( Victim, fDamageRate, out iStep );
		
		// The area scan runs from the victim's side: units are filtered with Victim.IsCanTarget
		// and by distance from the victim's feet. A victim struck more than once repeats the scan
		// and the AddTarget calls for each hit.
		for( int i = 0 ; i < GC.GetCurrentAreaUnitNum(); i++ )
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			if( ! Victim.IsCanTarget( ut, true, true, false, true, false ) ) continue;
			if( ! ut.IsInRadius( Victim.GetFeetPosition(), fRadius ) ) continue;

			// 타겟에 이펙트 부착.
			Skill.EPlayEffectPosition PlayedEffPosEnum;
			Effect eff = Singleton<EffectPool>.instance.CreateEffect( EffectNumber.eFX.Blind, ut, out PlayedEffPosEnum );
			AddTarget( ut, eff, PlayedEffPosEnum, true, false );
		}
		
		return true;
	}
	public override float GetAddHitRate_Value( Unit ut )
	{
		// This is a fixed value for any unit, unlike the radius and duration, which scale with
		// skill level.
		return -100f;
	}

	//----------------------------------------------------------------
	protected override void Tick()
	{
		// i only advances when no entry was removed. For example, StartTime 8 and fForSecond 4
		// expire on the first Tick after Time.time passes 12.
		for( int i = 0 ; i < Targets.Count ; )
		{
			if( Targets[i].StartTime + fForSecond < Time.time )
			{
				if( RemoveTarget( Targets[i].Target ) ) continue;
			}
			i++;
		}
	}
	
	//----------------------------------------------------------------
	public override void SkillEnd()
	{
		base.SkillEnd();
		// Cleared after the base end so GetLookatTarget returns null between casts.
		SkillTarget = null;
	}
}
