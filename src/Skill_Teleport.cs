/*
 * Teleports the owner behind the enemy that GC.FindTarget_LowestDef picks, strikes it once, and
 * moves the owner back to where it started after fDelayMoveOriTime seconds. Action selects the
 * target. Active records the starting position, places the owner, and calls GC.Attack.
 * CalcSkillDamage scales the damage, plays the hit effect and starts the DelayOriMove coroutine,
 * which restores the position and clears TargetEnemy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class Skill_Teleport : Skill
{
	private static readonly string name_DamageRate = "Teleport_DamageRate";
	private float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}
	private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
	
	private Unit TargetEnemy;
	private Vector3 vOriPos;
	private float fDelayMoveOriTime;
	int iEffIndex_Damage = 0;
	
	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		fDamageRate = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		float fTemp = 0f;
		// The invariant culture makes "0.5" parse the same under every locale. A failed parse
		// keeps the previous delay.
		if( float.TryParse( Res_Skill.Param2, NumberStyles.Float, CultureInfo.InvariantCulture, out fTemp ) )
			fDelayMoveOriTime = fTemp;
		
		int iTemp = 0;
		if( int.TryParse( Res_Skill.Param3, out iTemp ) )
			iEffIndex_Damage = iTemp;
	}
	
	public override void Init( ResSkill rs,
		ESkillType InType,
		string strAnim,
        Unit InOwner,
		GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
		TickTime = 0f;
		TickTime_AutoAI = 0.3f; /// 스킬의 활성다음 로직이 Tick에서 이루어지므로, 어느정도 시간을 줄 필요가 있다.
	}
	
	public override bool IsUsable()
	{
		if (base.IsUsable() == false)
		{
			return false;
		} // end if
		
		// The skill is usable as soon as any unit in the current area passes Owner.IsCanTarget.
		for( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
		{
			Unit UnitEnemy = GC.GetCurrentAreaUnit( i );
			if( false == Owner.IsCanTarget( UnitEnemy, false, true ) )
				continue;
			
			return true;
		}

		return false;
	}

	public override bool IsUsableAI()
	{
		if( false == base.IsUsableAI() )
			return false;
		
		return Utility.Math.IsInRandom( 0.9f, 1f );
	}
	
	public override void Action()
	{
		Unit UnitEnemy = GC.FindTarget_LowestDef( Owner, false, true );
		if( null == UnitEnemy )
			return;
		
		TargetEnemy = UnitEnemy;
		
		base.Action();
	}
	
	public override bool Active()
	{
		if (base.Active() == false)
		{
			return false;
		} // end if
		
		if( null == TargetEnemy )
			return false;
		
		// The start point is saved before the move so that DelayOriMove can return the owner to
		// it.
		vOriPos = Owner.GetFeetPosition();
		
		// The owner is placed behind the target, opposite its facing, at the sum of both radii.
		// With radii 1 and 0.5 the owner lands 1.5 units behind the target's feet.
		Vector3 vPosition = TargetEnemy.GetFeetPosition() + -TargetEnemy.tr.forward * ( TargetEnemy.GetRadius() + Owner.GetRadius() );
		
		Vector3 vResultPos = Vector3.zero;
		float fCheckRadius = 5f;
		// If a nearby valid position is found within 5 units, it replaces the computed point.
		if( Owner.GetNearestPositionTarget( vPosition, ref vResultPos, fCheckRadius ) )
			vPosition = vResultPos;
		
		Owner.SetPosition( vPosition );
		Owner.SetLookat( TargetEnemy.GetFeetPosition() );
		
		GC.Attack( Owner, TargetEnemy, this, 1f );
		
		return true;
	}
	
	public override Unit GetLookatTarget()
	{
		return TargetEnemy;
	}
	
	public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage )
	{
		fDamage *= GetSkillDamageRate_AddedProperty( Victim, fDamageRate, out iStep );
		
		if( 0 < iEffIndex_Damage )
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Damage, Victim.thisGameObject, true );
			if( effect )
				effect.PlayEffect( Victim.GetBip001Position() );
		}
		
		// The return trip is started only here, so the owner goes back only after a damage
		// calculation has run for this skill.
		StartCoroutine( DelayOriMove() );
		
		return true;
	}
	
	IEnumerator DelayOriMove()
	{
		yield return new WaitForSeconds( fDelayMoveOriTime );
		
		Owner.SetPosition( vOriPos );
		TargetEnemy = null;
		
		yield break;
	}
} // end class Skill_Teleport
