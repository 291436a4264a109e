/*
 * Gives a flat debuff-resist rate to units on the owner's team that are within its sight range.
 * Tick runs with a TickTime of 1. It adds each such unit that is not yet a target, and clears all
 * targets when the owner dies. While the owner lives, no target is ever removed, even one that
 * leaves range.
 */
using UnityEngine;

public class Skill_IncResistDebuffAll : Skill {

  private static readonly string name_ResistDebuffRate = "Skill_PassiveResistDebuff";

  private CryptoFloat encryptedResistDebuffRate = new CryptoFloat(name_ResistDebuffRate, 0);

  private float fResistDebuffRate
  {
    set { encryptedResistDebuffRate.value = value; }
    get { return encryptedResistDebuffRate.value; }

  }

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters(fSkillLevel);
		// Param1 is in percent, so 20 gives 0.2 debuff resist.
		fResistDebuffRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1,fSkillLevel)*0.01f;
	}
	
	public override void Init( ResSkill rs,   ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel );
		TickTime = 1;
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

	public override float GetAddResistDebuff_Value(Unit ut)
	{
		return fResistDebuffRate;
	}

	protected override void StartSkill()
	{
	}

	protected override void Tick()
	{
		if(owner.isDied)
		{
			RemoveAllTargets();
			return;
		}
		//매초마다 체크한다.
		for(int i = 0 ; i < GC.GetCurrentAreaUnitNum() ; i++)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
			// Uses GetTeamIndex, so the owner itself passes the team test and is added once it is
			// in its own sight range.
			if(unit.GetTeamIndex() == Owner.GetTeamIndex()
				&& Owner.IsInSiteRange(unit)
				&& FindTarget(unit)==null) //이미 들어 있는 넘들은 빼준다.
			{
				AddTarget(unit,null,EPlayEffectPosition.Feet, true);
			}
		}
	}
}
