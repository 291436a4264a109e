/*
 * Grants its owner a timed rate through GetAddCriticalStrikeRate_Value. Param1 gives the duration
 * and Param2 gives the rate as a percentage. Active adds the owner as the only target. Tick
 * removes that target after the duration, or clears every target once the owner dies.
 */
using UnityEngine;
using Utility;

public class Skill_IncCRTime : Skill
{
	static readonly string name_IncRate = "Skill_IncCRTime";
	float fIncRate { 
		get { return encryptedIncRate.value; } 
		set { encryptedIncRate.value = value; }
	}
	CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0.0f);
	
	float fForSeconds;
	
	//-------------------------------------------------------------------------------------------------------
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		
		fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		// An evaluated 30 becomes 0.3.
		fIncRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
	}
	//-------------------------------------------------------------------------------------------------------
	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI()) return false;
		// The random check is reached only when the base test allows AI use.
		return Math.IsInRandom(0.9f, 1.0f);
	}
	public override bool Active()
	{
		if (! base.Active()) return false;
		// The owner is the only unit this skill ever targets.
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
		
		return true;
	}
	public override float GetAddCriticalStrikeRate_Value(Unit ut)
	{
		return fIncRate;
	}
	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		
	}
	void TurnOnEffect()
	{
	}
	
	void TurnOffEffect()
	{
	}
	
	public override bool EnterUnit(Unit ut)
	{
		if (!base.EnterUnit(ut)) return false;
		
		TurnOnEffect();
		
		return true;
	}
	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
		
		TurnOffEffect();
	}
	protected override void Tick()
	{
		// A dead owner clears every target, and the expiry pass is skipped.
		if(Owner.isDied && Targets.Count > 0)
		{
			RemoveAllTargets();
			return;
		}
		
		//대상 삭제.
		for (int i = 0; i < Targets.Count;/* NULL*/ )
		{
			// A target is removed on the first tick strictly past StartTime + fForSeconds. After
			// RemoveTarget returns true the index stays put.
			if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
			{
				continue;
			}
			i++;
		}
	}
	
	
}
