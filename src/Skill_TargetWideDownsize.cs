/*
 * Dashes the owner toward its current target, strikes every unit within fAtkRadius of the point
 * where the dash stops, and shrinks each victim while lowering its defense and debuff resistance
 * for fForSeconds. SetParameters turns the skill level into jump, radius, damage and debuff
 * values. Action captures the target and starts the dash before calling base.Action. Active later
 * hits around the landing point that DashStart saved in vTargetPos. CalcSkillDamage scales the
 * damage and registers each victim through AddTarget, and Tick drops victims whose time has run
 * out.
 */
using UnityEngine;

public class Skill_TargetWideDownsize : Skill
{
	private static readonly string name_JumpDist = "Skill_TargetWideDownsize_JumpDist";
	private float fJumpDist
	{
		get { return encryptedJumpDist.value; }
		set { encryptedJumpDist.value = value; }
	}
	private CryptoFloat encryptedJumpDist = new CryptoFloat(name_JumpDist, 0f);

	private static readonly string name_JumpTime = "Skill_TargetWideDownsize_JumpTime";
	private float fJumpTime
	{
		get { return encryptedJumpTime.value; }
		set { encryptedJumpTime.value = value; }
	}
	private CryptoFloat encryptedJumpTime = new CryptoFloat(name_JumpTime, 0f);

	private static readonly string name_AtkRadius = "Skill_TargetWideDownsize_AtkRadius";
	private float fAtkRadius
	{
		get { return encryptedAtkRadius.value; }
		set { encryptedAtkRadius.value = value; }
	}
	private CryptoFloat encryptedAtkRadius = new CryptoFloat(name_AtkRadius, 0f);

	private static readonly string name_DamageRate = "Skill_TargetWideDownsize_DamageRate";
	private float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}
	private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);

	private static readonly string name_EnemyScale = "Skill_TargetWideDownsize_EnemyScale";
	private float fEnemyScale
	{
		get { return encryptedEnemyScale.value; }
		set { encryptedEnemyScale.value = value; }
	}
	private CryptoFloat encryptedEnemyScale = new CryptoFloat(name_EnemyScale, 0f);

	private static readonly string name_ForSeconds = "Skill_TargetWideDownsize_FS";
	private float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}
	private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);

	private static readonly string name_DebuffRate1 = "Skill_TargetWideDownsize_Debuff1";
	private float fDebuffRate1
	{
		get { return encryptedDebuffRate1.value; }
		set { encryptedDebuffRate1.value = value; }
	}
	private CryptoFloat encryptedDebuffRate1 = new CryptoFloat(name_DebuffRate1, 0f);

	private static readonly string name_DebuffRate2 = "Skill_TargetWideDownsize_Debuff2";
	private float fDebuffRate2
	{
		get { return encryptedDebuffRate2.value; }
		set { encryptedDebuffRate2.value = value; }
	}
	private CryptoFloat encryptedDebuffRate2 = new CryptoFloat(name_DebuffRate2, 0f);

	private int iEffIndex_Damage = 2069;
	
	private Vector3 vTargetPos;
	
	float fTransformScale = 0.5f;
	
	private Unit TargetEnemy;
	
	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		
		fJumpDist = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel );
		fJumpTime = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel );
		fAtkRadius = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param3, fSkillLevel );
		// Param4 is a percentage, so 150 becomes a damage multiplier of 1.5.
		fDamageRate = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param4, fSkillLevel ) * 0.01f;
		fForSeconds = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param5, fSkillLevel );
		// The -0.01 factor turns a positive percentage into a penalty: 20 becomes -0.2.
		// GetAddDefense_Rating and GetAddResistDebuff_Rating return these values.
		fDebuffRate1 = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param6, fSkillLevel ) * -0.01f;
		fDebuffRate2 = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param7, fSkillLevel ) * -0.01f;
		// A failed int.TryParse leaves the out value at 0, so the default index has to be written
		// back explicitly.
		if( !int.TryParse( Res_Skill.Param8, out iEffIndex_Damage ) )
			iEffIndex_Damage = 2069;
		
		// An index of zero or less means no hit effect, so only positive indices are precached.
		if( 0 < iEffIndex_Damage )
			Singleton<EffectPool>.instance.ForcePrecache( iEffIndex_Damage, 1 );
	}
	
	public override void Action()
	{
		if( null == Owner.unitTarget )
			return;
		
		TargetEnemy = Owner.unitTarget;
		
		DashStart();
		
		base.Action();
	}
	
	public override Unit GetLookatTarget()
	{
		return TargetEnemy;
	}
	
	void DashStart()
	{
		Vector3 vDir = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
		// Stops short by the owner's attack range and never goes past fJumpDist; e.g. distance 10,
		// range 2, jump 6 gives 6, distance 5 gives 3. A target already inside attack range gives
		// 0, so the owner stays in place.
		float fHowFar = Mathf.Max( 0f, Mathf.Min( fJumpDist, vDir.magnitude - Owner.GetAttackRange() ) );
		Vector3 vTargetPos = Owner.GetFeetPosition() + vDir.normalized * fHowFar;
		// The speed is chosen so the dash lasts fJumpTime: 6 units over 0.5 seconds gives 12 units
		// per second. A zero fHowFar gives speed 0.
		float fMoveSpeed = fHowFar / fJumpTime;
		
		Owner.Dash( vTargetPos, 0f, DashController.eCurveType.Custom1, fMoveSpeed
			, DashEnd_Callback, null, null );
		
		// The landing point is kept in the field because Active centres the area hit here, not on
		// the target's current position.
		this.vTargetPos = vTargetPos;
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
		if (base.IsUsableAI() == false)
		{
			return false;
		} // end if
		
		if( null == Owner.unitTarget )
			return false;
		
		Vector3 vDir = Owner.unitTarget.GetFeetPosition() - Owner.GetFeetPosition();
		// The distance is reduced by the owner's attack range but increased by both units' radii.
		// For example, distance 8, range 2 and radii 0.5 each give 7. With fJumpDist 6 the AI does
		// not use the skill.
		float fDist = vDir.magnitude - Owner.GetAttackRange() + Owner.GetRadius() + Owner.unitTarget.GetRadius();
		
		if( fJumpDist > fDist )
			return Utility.Math.IsInRandom( 0.9f, 1f );
		
		return false;
	}
	
	public override bool Active()
	{
		if (base.Active() == false)
		{
			return false;
		} // end if
		
		// The hit is centred on the dash destination recorded by DashStart.
		GC.AttackRadius( Owner, this, vTargetPos, fAtkRadius );
		
		return true;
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
		// These flags stay off after landing. SkillEnd ends the dash through Owner.DashEnd.
		ut.canMove = false;
		ut.canSearch = false;
	}
	
	public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage )
	{
		fDamage *= GetSkillDamageRate_AddedProperty( Victim, fDamageRate, out iStep );
		
		if( 0 < iEffIndex_Damage )
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Damage, Victim.thisGameObject, true );
			if( effect )
				effect.PlayEffect( Owner.GetBip001Position() );
		}
		
		// AddTarget records the victim together with the start time that Tick compares against
		// fForSeconds.
		AddTarget( Victim, null, EPlayEffectPosition.Feet );
		
		return true;
	}
	
	public override bool EnterUnit( Unit ut )
	{
		if( false == base.EnterUnit( ut ) )
			return false;
		
		// With fTransformScale 0.5 the model is halved here, and LeaveUnit multiplies by 1/0.5 =
		// 2, so a unit that enters and leaves once returns to its earlier scale.
		ut.TransformModelScale( fTransformScale );
		return true;
	}
	
	public override void LeaveUnit( Unit ut )
	{
		base.LeaveUnit( ut );
		ut.TransformModelScale( 1f / fTransformScale );
	}
	
	public override float GetAddDefense_Rating( Unit ut )
	{
		return fDebuffRate1;
	}
	
	public override float GetAddResistDebuff_Rating( Unit ut )
	{
		return fDebuffRate2;
	}
	
	protected override void Tick()
	{
		// i only advances when nothing is removed. A successful RemoveTarget returns true and the
		// loop rechecks the same index. For example, a victim added at time 10 with fForSeconds 5
		// is dropped on the first Tick after time 15.
		for( int i = 0; i < Targets.Count; )
		{
			if( Targets[i].StartTime + fForSeconds < Time.time
				&& RemoveTarget( Targets[i].Target ) )
				continue;
			
			++i;
		}
	}
} // end class Skill_TargetWideDownsize
