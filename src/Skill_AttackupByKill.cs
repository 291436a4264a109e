/*
 * Acts as a passive attack buff that grows with kills. Each kill made by the owner, reported
 * through PostDied, raises fCurAttackPowerRate by fIncAttackPowerRate, capped at
 * fMaxAttackPowerRate, and the owner's death resets it to zero. GetAddAttackPower_Rating reports
 * the stacked rate for the owner only. Tick keeps the target list in step with the units the owner
 * can currently target.
 */
using UnityEngine;
using Utility;

public class Skill_AttackupByKill : Skill
{
	static readonly string name_IncAttackPowerRate  = "Skill_AttackupByKill_AttackPowerRate";
	static readonly string name_MaxAttackPowerRate  = "Skill_AttackupByKill_MaxAttackPowerRate";
	static readonly string name_CurAttackPowerRate  = "Skill_AttackupByKill_CurAttackPowerRate";

	CryptoFloat encryptedIncAttackPowerRate = new CryptoFloat(name_IncAttackPowerRate, 0);
	CryptoFloat encryptedMaxAttackPowerRate = new CryptoFloat(name_MaxAttackPowerRate, 0);
	CryptoFloat encryptedCurAttackPowerRate = new CryptoFloat(name_CurAttackPowerRate, 0);

	protected float fIncAttackPowerRate
	{
		get { return encryptedIncAttackPowerRate.value; }
		set { encryptedIncAttackPowerRate.value = value;}
	}

	protected float fMaxAttackPowerRate
	{
		get { return encryptedMaxAttackPowerRate.value; }
		set { encryptedMaxAttackPowerRate.value = value;}
	}

	protected float fCurAttackPowerRate
	{
		get { return encryptedCurAttackPowerRate.value; }
		set { encryptedCurAttackPowerRate.value = value;}
	}

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		
		fIncAttackPowerRate  = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fMaxAttackPowerRate  = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		
		// Stacks are cleared every time the parameters are set, for example when the skill level
		// changes.
		fCurAttackPowerRate = 0.0f;
	}

	public override void Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
		
		TickTime = 1.0f;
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

	protected override void StartSkill()
	{
		// The owner is the first target, listed when the skill starts.
		AddTarget(Owner, null, EPlayEffectPosition.Feet);
	}

	public override bool IsSkillAttack()
	{
		return false;
	}
	
	public override void PostDied(Unit Attacker, Unit Victim)
	{
		// Any death reported while the owner is dead, including the owner's own, wipes the stacks.
		if( Owner.isDied )
		{
			fCurAttackPowerRate = 0.0f;
			return;
		}

		if( Attacker == Owner )
		{
			// With an increment of 0.05 (Param1 5) and a cap of 0.2 (Param2 20), four kills reach
			// 0.2, and later kills keep it at 0.2.
			fCurAttackPowerRate = Mathf.Min(fCurAttackPowerRate + fIncAttackPowerRate, fMaxAttackPowerRate);
		}
	}
	
	public override float GetAddAttackPower_Rating(Unit ut)
	{
		// Only the owner receives the bonus; every other unit gets 0.
		if( Owner == ut )
		{
			return fCurAttackPowerRate;
		}
		
		return 0f;
	}

	public override bool IsShowBuffIcon(Unit ut)
	{
		// The icon shows only once at least one kill has stacked a bonus.
		if( Owner == ut && fCurAttackPowerRate > 0.0f )
		{
			return base.IsShowBuffIcon (ut);
		}
		
		return false;
	}

	protected override void Tick()
	{
		if( owner.isDied )
		{
			// When the owner is dead, every target is dropped and the sync below is skipped.
			RemoveAllTargets();
			return;
		}

		for( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
			if( Owner == unit ) continue;

			// Units that become targetable are added once, because FindTarget prevents duplicates.
			// Listed units that are no longer targetable are removed, so the list follows the area
			// each tick.
			if( Owner.IsCanTarget(unit, false, true, false, true, true) ) 
			{
				if( FindTarget(unit) == null )
				{
					AddTarget(unit, null, EPlayEffectPosition.Feet, false);
				}
			}
			else
			{
				if( FindTarget(unit) != null )
				{
					RemoveTarget(unit);
				}
			}
		}
	}
};
