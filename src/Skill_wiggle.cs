/*
 * An aura that adds every unit the owner can target in the current area to the skill's targets,
 * with no distance limit, and removes those it can no longer target. The list is rescanned each
 * tick and cleared once the owner dies. GetAddResistDebuff_Value returns the same value for any
 * unit.
 */
using UnityEngine;

public class Skill_wiggle : Skill
{ 
	private static readonly string name_DecDebuffResistVal = "Skill_wiggle_RDV";

	private CryptoFloat encryptedDecDebuffResistVal = new CryptoFloat(name_DecDebuffResistVal, 0f);
	
	private float fDecDebuffResistVal
	{
		get { return encryptedDecDebuffResistVal.value; }
		set { encryptedDecDebuffResistVal.value = value; }
	}
	
	public override void	SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Negated on evaluation: a Param1 of 25 becomes -0.25, which is what
		// GetAddResistDebuff_Value returns.
		fDecDebuffResistVal = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * -0.01f;
	}
	
	public override void Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		TickTime = 2;
		TickTime_AutoAI = 0f;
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
	}
	
	public override bool IsSkillAttack()
	{
		return false;
	}
	
	public override float GetAddResistDebuff_Value (Unit ut) 
	{
		return fDecDebuffResistVal;
	}

	protected override void Tick ()
	{
		if (owner.isDied == true)
		{
			RemoveAllTargets();
			return;
		}
		
		for( int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit Victim = GC.GetCurrentAreaUnit( i);
			if ( Owner.IsCanTarget(Victim, false, true, false, true, false) == true)
			{
				Skill.TargetElement TgtElem = FindTarget(Victim);
				if ( TgtElem == null)
					AddTarget(Victim, null, EPlayEffectPosition.Feet, true, false);
			}
			else
			{
				Skill.TargetElement TgtElem = FindTarget(Victim);
				if ( TgtElem != null)
					RemoveTarget(Victim);
			}
		}
	}
}
