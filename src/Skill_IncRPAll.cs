/*
 * Grants a resist-piercing bonus to every unit in the current area that the owner can target and
 * that passes an optional race filter. StartSkill attaches the owner as the first target. Tick
 * runs with a TickTime of 0.5: it adds units that newly qualify, removes those that no longer do,
 * and drops everyone once the owner dies. GetAddResistPiercing_Value returns the same rate for
 * every target.
 */
using UnityEngine;

public class Skill_IncRPAll : Skill {

	ResCreature.eRace Race = ResCreature.eRace.None;


  private static readonly string name_IncRate = "Skill_IncRPAll_IncRate";

  private CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0);

  private float fIncRate
  {
      set { encryptedIncRate.value = value; }
      get { return encryptedIncRate.value; }

  }

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters(fSkillLevel);
		// Param1 is a formula in the skill level, given in percent, so a result of 15 becomes
		// 0.15.
		fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1,fSkillLevel) * 0.01f;
		if(string.IsNullOrEmpty(Res_Skill.Param2)){
			Race = ResCreature.eRace.None;
		}else{
            // Param2 must be an integer race code, which is cast straight to the enum; a
            // non-numeric string makes int.Parse throw.
            Race = (ResCreature.eRace)(int.Parse(Res_Skill.Param2));
		}
	}

	public override void Init( ResSkill rs,   ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init(rs,InType, strAnim, InOwner,InGC,fSkillLevel );
		TickTime = 0.5f;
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
		AddTarget( Owner,null, EPlayEffectPosition.Feet, true );
	}
	public override bool IsSkillAttack()
	{
		return false;
	}


	public override float GetAddResistPiercing_Value( Unit ut )
	{
		return fIncRate;
	}
	
	protected override void Tick()
	{
		if(owner.isDied)
		{
			RemoveAllTargets();
			return;
		}
		for(int i = 0 ; i < GC.GetCurrentAreaUnitNum() ; i++)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
            if (IsNoneOrSameRace(unit, Race) && Owner.IsCanTarget(unit, true, true, false, true, false))
			{
				// FindTarget stops a unit that already qualifies from being added a second time.
				TargetElement row = FindTarget(unit);
				if(row == null)
				{
					AddTarget(unit,null,EPlayEffectPosition.Feet ,false);
				}
			}
			else
			{
				// A unit that fails either test loses the bonus on this tick if it held it.
				TargetElement row = FindTarget(unit);
				if(row != null)
				{
					RemoveTarget(unit);
				}
			}
			
		}
	}
}
