/*
 * Teleports the owner beside a random hostile unit other than its current target, then attacks it
 * repeatedly. Each hit moves some of the owner's debuffs onto the victim. eActionStep orders the
 * work. Action picks the target and sets Teleport. The first Active call moves the owner and
 * switches to Attack without calling base.Active. Later Active calls run base.Active and GC.Attack
 * until the hit count reaches iMaxCount. GetMomentum and PlayShakeCamera only take effect in the
 * Attack step, so the teleport itself neither pushes units nor shakes the camera. SkillEnd resets
 * the step, the count and the model scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Skill_TeleportTransfer : Skill
{
	private enum EActionStep
	{
		Ready = 0,
		Teleport = 1,
		Attack = 2,
		Finished = 3,
	}

	private static readonly string name_DamageRate = "TeleportTransfer_DamageRate";
	private float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}
	private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);

	private static readonly string name_DebuffCount = "TeleportTransfer_DebuffCount";
	private int iDebuffCount
	{
		// The count is kept in a CryptoFloat and cast back to int on every read.
		get { return (int)encryptedDebuffCount.value; }
		set { encryptedDebuffCount.value = value; }
	}
	private CryptoFloat encryptedDebuffCount = new CryptoFloat( name_DebuffCount, 0f );

	private static readonly string name_MaxCount = "TeleportTransfer_MaxCount";
	private int iMaxCount
	{
		get { return (int)encryptedMaxCount.value; }
		set { encryptedMaxCount.value = value; }
	}
	private CryptoFloat encryptedMaxCount = new CryptoFloat( name_MaxCount, 0f );

	private static readonly string name_CurCount = "TeleportTransfer_CurCount";
	private int iCurCount
	{
		get { return (int)encryptedCurCount.value; }
		set { encryptedCurCount.value = value; }
	}
	private CryptoFloat encryptedCurCount = new CryptoFloat( name_CurCount, 0f );

	private EActionStep eActionStep = EActionStep.Ready;
	private Unit TargetEnemy;
	private IEnumerator eTeleportAction;
	
	int iEffIndex_Damage = 2075;
	
	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		
		fDamageRate = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		
		// The cast truncates the evaluated value, so 2.7 becomes 2 debuffs.
		iDebuffCount = ( int )Utility.MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel );
		
		iMaxCount = ( int )Utility.MathEvaluator.Evaluate( Res_Skill.Param3, fSkillLevel );
		iCurCount = 0;
		
		int iTemp = 0;
		if( int.TryParse( Res_Skill.Param4, out iTemp ) )
			iEffIndex_Damage = iTemp;
		
		if( 0 < iEffIndex_Damage )
			PrecacheEffect( iEffIndex_Damage, 1 );
	}
	
	public override bool IsUsable()
	{
		if (base.IsUsable() == false)
		{
			return false;
		} // end if
		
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
	
	public override void SkillEnd()
	{
		base.SkillEnd();
		
		if( null != eTeleportAction )
		{
			StopCoroutine( eTeleportAction );
			eTeleportAction = null;
		}
		
		Owner.model.transform.localScale = Vector3.one;
		
		eActionStep = EActionStep.Finished;
		
		iCurCount = 0;
	}	
	
	public override void Action()
	{
		// The step and count are reset before selection, so a call that finds no candidate leaves
		// the step at Ready and skips base.Action.
		eActionStep = EActionStep.Ready;
		iCurCount = 0;
		
		List<Unit> liUnitEnemy = new List<Unit>();
		for( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
		{
			Unit UnitEnemy = GC.GetCurrentAreaUnit( i );
			if( false == Owner.IsCanTarget( UnitEnemy, false, true ) )
				continue;
			
			/// 적대 유닛이지만 타격 대상은 제외
			if( UnitEnemy == Owner.unitTarget )
				continue;
			
			liUnitEnemy.Add( UnitEnemy );
		}
		
		if( 0 < liUnitEnemy.Count )
		{
			/// 적대 유닛중에서 하나 선택한다.
			int iIndex = Random.Range( 0, liUnitEnemy.Count );
			
			TargetEnemy = liUnitEnemy[iIndex];
		}
		else
			return;
		
		liUnitEnemy.Clear();
		
		eActionStep = EActionStep.Teleport;
		
		base.Action();
	}
	
	public override float GetMomentum( float fVictimWeight )
	{
		if( eActionStep == EActionStep.Attack )
			return base.GetMomentum( fVictimWeight );
		else
			return 0f;
	}

	public override Unit GetLookatTarget()
	{
		return TargetEnemy;
	}

	public override bool Active()
	{
		if( eActionStep == EActionStep.Teleport )
		{
			// The owner's own target is cleared when the teleport happens.
			Owner.unitTarget = null;
			
			iCurCount = 0;
			
			Vector3 vDir = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
			// The owner stops short of the target by half its attack range plus both radii. For
			// example, distance 10, range 4 and radii 0.5 and 1 give 10 - 3.5 = 6.5. If the target
			// is already closer, fHowFar is negative and the point lies behind the owner.
			float fHowFar = vDir.magnitude - ( Owner.stat.AttackRange * 0.5f + Owner.GetRadius() + TargetEnemy.GetRadius() );
			Vector3 vTargetPos = Owner.GetFeetPosition() + vDir.normalized * fHowFar;
			
			Vector3 vResultPos = Vector3.zero;
			float fCheckRadius = 5f;
			// The computed point is replaced by a nearby valid position within 5 units when one is
			// found.
			if( Owner.GetNearestPositionTarget( vTargetPos, ref vResultPos, fCheckRadius, true, false ) )
				vTargetPos = vResultPos;
			
			Owner.SetPosition( vTargetPos );
			
			eActionStep = EActionStep.Attack;
		} // end if
		else if( eActionStep == EActionStep.Attack )
		{
			if (base.Active() == false)
			{
				return false;
			} // end if
			
			GC.Attack( Owner, TargetEnemy, this, 1f );
			
			// iCurCount is incremented in CalcSkillDamage. Once it reaches iMaxCount the step
			// becomes Finished, and later Active calls only return true. With iMaxCount 0, the
			// first attack already finishes the skill.
			if( iCurCount >= iMaxCount )
				eActionStep = EActionStep.Finished;
		}
		
		return true;
	}

	public override void PlayShakeCamera( ResSkill.eShakeType InType )
	{
		if( eActionStep == EActionStep.Attack )
			base.PlayShakeCamera( InType );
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
		
		// This loop examines the owner's buffs. It moves only debuffs whose owner is neither the
		// victim nor the attacker, and stops after iDebuffCount moves or at the end of the list.
		// After a move i is not advanced, so the buff now at index i is checked next.
		for( int i = 0, iMoved = 0; i < Attacker.Buffer.Count && iMoved < iDebuffCount; )
		{
			Buff buff = Attacker.Buffer[i];
			
			if( buff.buffType == ResSkill.eBuffType.Debuff
				&& buff.owner != Victim
				&& buff.owner != Attacker
				&& buff.ReplaceTarget( Attacker, Victim ) )
			{
				++iMoved;
				continue;
			}
			
			++i;
		}
		
		iCurCount++;
		
		return true;
	}
} // end class Skill_TeleportTransfer
