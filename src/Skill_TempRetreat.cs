/*
 * Works as a counterattack. When the owner takes a non-skill hit from a melee attacker while the
 * skill is usable, PostTakeDamage stores that attacker in enemy and calls Action, which strikes it
 * back. Active then dashes the owner fBackDistance away from it. StartSkill registers the owner
 * itself as a target, and CalcSkillDamage registers the victim with a debuff effect.
 * GetAddAttackSpeed_Rating and GetAddRunSpeed_Rating return slow rates for every unit except the
 * owner. Tick drops victims after fForSeconds and clears everything when the owner dies.
 * DashEnd_Callback points the owner back at the enemy after landing.
 */
using UnityEngine;
using System;

public class Skill_TempRetreat : Skill
{
	private static readonly string name_DamageRate = "Skill_TempRetreat";
	private static readonly string name_ForSeconds = "Skill_TempRetreat_ForSeconds";
	private static readonly string name_BackDistance = "Skill_TempRetreat_BackDistance";
	private static readonly string name_BackSpeed = "Skill_TempRetreat_BackSpeed";
	private static readonly string name_DecMoveSpeed = "Skill_TempRetreat_DecMoveSpeed";
	private static readonly string name_DecAtkSpeed = "Skill_TempRetreat_DecAtkSpeed";
	private static readonly int iEffectDebuff = 1018;

	private float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}
	private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);

	private float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}
	private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);

	private float fBackDistance
	{
		get { return encryptedBackDistance.value; }
		set { encryptedBackDistance.value = value; }
	}
	private CryptoFloat encryptedBackDistance = new CryptoFloat(name_BackDistance, 0f);

	private float fBackSpeed
	{
		get { return encryptedBackSpeed.value; }
		set { encryptedBackSpeed.value = value; }
	}
	private CryptoFloat encryptedBackSpeed = new CryptoFloat(name_BackSpeed, 0f);

	private float fDecMoveSpeedRate
	{
		get { return encryptedDecMoveSpeed.value; }
		set { encryptedDecMoveSpeed.value = value; }
	}
	private CryptoFloat encryptedDecMoveSpeed = new CryptoFloat(name_DecMoveSpeed, 0f);

	private float fDecAtkSpeedRate
	{
		get { return encryptedDecAtkSpeed.value; }
		set { encryptedDecAtkSpeed.value = value; }
	}
	private CryptoFloat encryptedDecAtkSpeed = new CryptoFloat(name_DecAtkSpeed, 0f);

	Unit enemy;
	
	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		
		fDamageRate = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		
		fForSeconds = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel );
		
		fBackDistance = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param3, fSkillLevel );
		
		fBackSpeed = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param4, fSkillLevel );
		
		// The -0.01 factor makes the rate a reduction: 30 becomes -0.3. The same applies to the
		// attack speed value below.
		fDecMoveSpeedRate = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param5, fSkillLevel ) * -0.01f;
		
		fDecAtkSpeedRate = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param6, fSkillLevel ) * -0.01f;
	}
		
	public override void Init( ResSkill rs,
		ESkillType InType,
		string strAnim,
        Unit InOwner,
		GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
		
		TickTime_AutoAI = 0f;
		
		if( 0 < iEffectDebuff )
			Singleton<EffectPool>.instance.ForcePrecache( iEffectDebuff, 1 );
	}
	
	public override bool IsUsable()
	{
		// This check replaces base.IsUsable and resets Reason_CannotUse first. It refuses while
		// the owner is dead, dashing, unable to control skills, in unit cooldown, in a skill
		// state, or in the skill's own cooldown.
		Reason_CannotUse = Reason.Normal;
		
		if( Owner.isDied
			|| Owner.isDashing
			)
			return false;
		
		if( false == Owner.IsCanSkillControl() )
			return false;
		
		if( Time.time < Owner.endTime_UnitCoolDown
			|| Owner.aiController.IsUsingSkillState() )
			return false;
		
		if( false == IsUsableCoolTime() )
			return false;

		return true;
	}

	public override bool IsUsableAI()
	{
		// The AI never chooses this skill. In this class Action is invoked from PostTakeDamage.
		return false;
	}
	
	public override float GetAddAttackSpeed_Rating( Unit ut )
	{
		/// 제외대상
		if( ut == Owner )
			return 0f;
		
		return fDecAtkSpeedRate;
	}
	
	public override float GetAddRunSpeed_Rating( Unit ut )
	{
		/// 제외대상
		if( ut == Owner )
			return 0f;
		
		return fDecMoveSpeedRate;
	}

	protected override void StartSkill()
	{
		AddTarget( Owner, null, EPlayEffectPosition.Feet );
	}
	
	public override void Action()
	{
		// base.Action runs even with no stored enemy. The counter hit is only sent when
		// PostTakeDamage has set one.
		base.Action();
		
		if( null == enemy )
			return;
		
		GC.Attack( Owner, enemy, this, 1f );
	}
	
	public override bool Active()
	{
		if (base.Active() == false)
		{
			return false;
		} // end if
		
		BackJump();
		
		return true;
	}
	
	void BackJump()
	{
		if( null == enemy )
			return;
		
		// The direction points from the enemy to the owner, so the dash moves away from it. With
		// fBackDistance 4 the point lies 4 units farther out before it is snapped to a valid
		// position within 10 units.
		Vector3 vDir = Owner.GetFeetPosition() - enemy.GetFeetPosition();
		float fHowFar = fBackDistance;
		Vector3 vTargetPos = Owner.GetFeetPosition() + vDir.normalized * fHowFar;
		
		Vector3 vResultPos = Vector3.zero;
		float fCheckRadius = 10f;
		if( Owner.GetNearestPositionTarget( vTargetPos, ref vResultPos, fCheckRadius, true, true ) )
			vTargetPos = vResultPos;
		
		// fBackSpeed is passed directly as the dash speed, so the dash time depends on the
		// distance.
		Owner.Dash( vTargetPos, 0f, DashController.eCurveType.Custom1, fBackSpeed
			, DashEnd_Callback, null, null );
	}
	
	public override void SkillEnd()
	{
		base.SkillEnd();
		
		Owner.DashEnd();
	}

	/// <summary>
	/// Dash콜백 함수
	/// </summary>
	/// <param name="ut">대상 유닛( 여기서는 Unit자신 )</param>
	void DashEnd_Callback( Unit ut )
	{
		ut.canMove = false;
		ut.canSearch = false;
		
		// The owner's target lock is released and then replaced by the attacker, so after landing
		// the owner faces the unit that triggered the counter.
		Owner.UnLockTarget();
		
		Owner.unitTarget = enemy;
	}
	
	public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage )
	{
		fDamage *= GetSkillDamageRate_AddedProperty( Victim, fDamageRate, out iStep );

		// AttachBone is only the fallback position. When an effect is created, CreateEffect
		// supplies the position through its out parameter.
		EPlayEffectPosition effPos = Skill.EPlayEffectPosition.AttachBone;
		Effect effect = null;
		if( 0 < iEffectDebuff )
			effect = Singleton<EffectPool>.instance.CreateEffect( ( EffectNumber.eFX )iEffectDebuff, Victim, out effPos );
		
		AddTarget( Victim, effect, effPos );
		
		return true;
	}
	
	public override bool PostTakeDamage( Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage )
	{
		if( Victim != Owner )
			return true;
		
		// IsUsable is checked here so that the cooldown and the state checks also limit how often
		// the counter triggers.
		if( false == IsUsable() )
			return true;
		
		// A null skill or a non-skill attack counts as a plain hit. Only melee attackers cause a
		// counter.
		if( null == sk || false == sk.IsSkillAttack() )
		{
			if( Attacker.isMeleeType == true )
			{
				enemy = Attacker;
				
				Action();
			}
		}
	
		return true;
	}

	protected override void Tick()
	{
		if( owner.isDied )
		{
			RemoveAllTargets();
			return;
		}
		
		for( int i = 0; i < Targets.Count; )
		{
			// The owner's own entry is exempt from the timeout. In this class it leaves the list
			// only through RemoveAllTargets when the owner dies.
			if( Targets[i].Target != Owner
				&& Targets[i].StartTime + fForSeconds < Time.time
				&& RemoveTarget( Targets[i].Target ) )
				continue;
			
			++i;
		}
	}
} // end class Skill_TempRetreat
