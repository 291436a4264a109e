/*
 * Deals level-scaled skill damage to every targetable unit in the current area, and uses PreAttack
 * to cut attack damage by a fraction of the original damage. SetParameters turns Param1 to Param7
 * into rates, a duration, a debuff mode, a delay and effect ids. Active plays a cast effect, then
 * runs Attack at once or after a coroutine delay. CalcSkillDamage scales each hit and registers
 * the victim through AddTarget, and Tick drops registrations older than fForSecond.
 */
using UnityEngine;
using System;
using System.Collections;
using Utility;

public class Skill_Atkanddebuff : Skill
{
	private float fAttackDelay;
	private int iSkillEffect;
	private int iDamageEffect;
	private readonly static string strDamageRate = "Skill_Atkanddebuff_strDamageRate";
	private readonly static string strForSecond = "Skill_Atkanddebuff_strForSecond";
	private readonly static string strDebuff = "Skill_Atkanddebuff_strDebuff";
	private readonly static string strDecAttackRate = "Skill_Atkanddebuff_strDecAttackRate";

	private CryptoFloat encryptedDamageRate = new CryptoFloat(strDamageRate, 0f);
	private float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }

	private CryptoFloat encryptedForSecond = new CryptoFloat(strForSecond, 0f);
	private float fForSecond { get { return encryptedForSecond.value; } set { encryptedForSecond.value = value; } }

	private CryptoFloat encryptedDebuff = new CryptoFloat(strDebuff, 0f);
	private int iDebuff { get { return (int)encryptedDebuff.value; } set { encryptedDebuff.value = value; } }

	private CryptoFloat encryptedDecAttackRate = new CryptoFloat(strDecAttackRate, 0f);
	private float fDecAttackRate { get { return encryptedDecAttackRate.value; } set { encryptedDecAttackRate.value = value; } }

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

    //----------------------------------------------------------------
	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		// Param1 is a percentage expression of the skill level, so an evaluated 150 becomes a
		// damage multiplier of 1.5.
		fDamageRate		= (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fForSecond 		= (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

		int nTemp = 0;
		// Param3 is a plain integer, not an expression; if it does not parse, iDebuff keeps its
		// previous value (zero on a new instance).
		if( int.TryParse( Res_Skill.Param3, out nTemp ) ) iDebuff = nTemp;

		fDecAttackRate      = (float)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
		fAttackDelay      = (float)MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);

		if( int.TryParse(Res_Skill.Param6, out nTemp) ) iSkillEffect = nTemp;
		if( int.TryParse(Res_Skill.Param7, out nTemp) ) iDamageEffect = nTemp;

		// The cast effect is pooled as a bullet and the per-hit effect as an ordinary effect, so
		// both are ready before Active or CalcSkillDamage ask for them.
		PrecacheEffect( iSkillEffect, Effect.ePoolingState.Bullet );
		PrecacheEffect( iDamageEffect, Effect.ePoolingState.Effect );
	}

    //----------------------------------------------------------------
	public override bool IsUsable() {
		if( ! base.IsUsable() ) return false;

		// The reason is set before scanning so a false return reports NoTarget; it stays set even
		// when a target is found.
		Reason_CannotUse = Skill.Reason.NoTarget;
		for( int i = 0 ; i < GC.GetCurrentAreaUnitNum(); i++ )
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			if( ! Owner.IsCanTarget(ut, false, true, false, true, false) ) continue;
			return true;
		}
		return false;
	}

    //----------------------------------------------------------------
	public override bool IsUsableAI() {
		if( ! base.IsUsableAI() ) return false;
		return Utility.Math.IsInRandom(0.9f, 1f);
	}

    //----------------------------------------------------------------
	public override bool Active() {
		if( ! base.Active() ) return false;

		if( iSkillEffect > 0 )
		{
			// The cast effect is centred on the current trigger's BoxCollider bounds when one
			// exists, otherwise on the owner, and it is turned to face the owner's forward
			// direction.
			Vector3 vEffectCenter = Vector3.zero;
			BoxCollider TriggerBox = null;
			if( GC.currentTrigger != null )
				TriggerBox = GC.currentTrigger.GetComponent<BoxCollider>();
			
			if( TriggerBox != null )
				vEffectCenter = TriggerBox.bounds.center;
			else
				vEffectCenter = Owner.GetCenterPosition();
			
			Effect effect = Singleton<EffectPool>.instance.GetEffect( iSkillEffect, null, false, false, false, 0f, 0f );
			if( effect != null ) 
			{
				effect.PlayEffect( vEffectCenter );
				effect.cachedTransform.forward = Owner.tr.forward;
			}
		}

		// With a delay the hits land later from a coroutine, so the units in the area are read at
		// that moment, not at cast time.
		if( fAttackDelay > 0 ) StartCoroutine( AttackDelay() );
		else Attack();

		return true;
	}
	
    //----------------------------------------------------------------
	IEnumerator AttackDelay() {
		yield return new WaitForSeconds( fAttackDelay );
		Attack();
	}
	
    //----------------------------------------------------------------
	void Attack() {
		for( int i = 0 ; i < GC.GetCurrentAreaUnitNum() ; i++ )
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			if( ! Owner.IsCanTarget(ut, false, true, false, true, false) ) continue;

			// A positive BulletResID fires one pooled projectile per target from the owner's first
			// skill event bone; otherwise GC.Attack is called directly with a multiplier of 1.
			if( Res_Skill.BulletResID > 0 ) {
				Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile( Res_Skill.BulletResID );
				projectile.Play( Owner, ut, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage, 0f, 0f, 1f, null, 0f );
			}
			else GC.Attack( Owner, ut, this, 1f );
		}
	}

    //----------------------------------------------------------------
	public override bool CalcSkillDamage( Unit Attacker, Unit Victim
									, ref float fDamage, ref bool IsCritical, ref bool bEvasion 
									, out int iStep, ref float fOrigDamage )
	{
		// Scales incoming damage by the level-based rate through GetSkillDamageRate_AddedProperty,
		// then registers the victim with no attached effect so Tick can later expire it.
		fDamage *= GetSkillDamageRate_AddedProperty( Victim, fDamageRate, out iStep );
		AddTarget( Victim, null, Skill.EPlayEffectPosition.Feet, true, false );

		if( iDamageEffect > 0 ) {
			Effect effect = Singleton<EffectPool>.instance.GetEffect( iDamageEffect, Victim.thisGameObject, true, false, true, 0f, 0f );
			if( effect != null ) effect.PlayEffect( Victim.GetCenterPosition() );
		}

		return true;
	}

    //----------------------------------------------------------------
	protected override void Tick()
	{
		// The index only advances when nothing was removed, because a successful RemoveTarget
		// shrinks Targets and shifts the next entry into slot i. With StartTime 10 and fForSecond
		// 5, the entry goes at the first Tick where Time.time is 15 or more.
		for( int i = 0 ; i < Targets.Count ; )
		{
			if( Targets[i].StartTime + fForSecond <= Time.time )
			{
				if( RemoveTarget( Targets[i].Target ) ) continue;
			}
			i++;
		}
	}

    //----------------------------------------------------------------
	public override bool PreAttack( Unit Attacker, Unit Victim, 	// 공격 전에 호출
									ref float fDamage, ref bool IsCritical, ref bool bEvasion, 
									ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep )
	{
		// Mode 0 leaves skill attacks untouched, and mode 1 leaves non-skill attacks (including a
		// null sk) untouched. When the reduction applies, damage 90 with original 100 and rate 0.2
		// becomes 90 - 20 = 70, and Mathf.Max stops it from going below zero.
		if(iDebuff == 0) // 공격만 (일반 공격)
		{
			if(sk != null && sk.IsSkillAttack()) return true;
		}
		else if(iDebuff == 1) // 스킬만
		{
			if(sk == null) return true;
			else if(sk.IsSkillAttack() == false) return true;
		}

		// 단, 둘다 아니면 둘 다 디버프
		fDamage = Mathf.Max( 0, fDamage - fOrigDamage * fDecAttackRate );
		return true;
	}
}
