/*
 * Keeps one target, the owner's current unitTarget. On entry it sets the target's
 * iBlockEternallyBuff flag and strips its eternal buffs; on leaving, the flag is cleared. Tick
 * runs with a TickTime of 0.3. It clears targets when the owner dies or has no unitTarget, and
 * swaps to the new unitTarget when that unit is not held or its flag has been reset.
 */
using UnityEngine;
	
public class Skill_Isolation : Skill {
	public override void Init( ResSkill rs,   ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init(rs,InType, strAnim, InOwner,InGC,fSkillLevel );
		TickTime = 0.3f;
		TickTime_AutoAI = 0.0f;
	}

	public override void Action()
	{

	}
	
	public override bool IsUsable()	
	{
		return true;
	}

	public override bool IsUsableAI()
	{
		return true;
	}
	public override bool IsSkillAttack()
	{
		return false;
	}


	public override bool EnterUnit( Unit ut )
	{
		if(false == base.EnterUnit(ut))
			return false;

		// The flag is set before RemoveEternallyBuffer is called.
		ut.iBlockEternallyBuff = 1;
		ut.RemoveEternallyBuffer();
		return true;
	}
	
	public override void LeaveUnit( Unit ut )
	{
		base.LeaveUnit(ut);
		ut.iBlockEternallyBuff = 0;
	}
	
	protected override void Tick()
	{
		if(Owner.isDied)
		{
			RemoveAllTargets();
			return;
		}
		if(Targets.Count == 0)
		{
			if(Owner.unitTarget != null)
			{
				AddTarget(Owner.unitTarget,null,EPlayEffectPosition.Feet, true );
			}
		}
		else
		{
			if( Owner.unitTarget == null )
			{
				RemoveAllTargets();
			}
			else if(FindTarget(Owner.unitTarget) == null || Owner.unitTarget.iBlockEternallyBuff == 0)
			{
				RemoveAllTargets();
				AddTarget(Owner.unitTarget,null,EPlayEffectPosition.Feet, true );
			}
		}
	}
}
