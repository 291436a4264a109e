/*
 * Passive buff that raises the owner's attack, defense and max HP in proportion to how many enemy
 * units stand within fRadius, counting at most iMaxNum. Tick runs every half second, recounts, and
 * stores the capped count in fUpRate. The three rating overrides multiply fUpRate by their
 * configured rate. StartSkill registers the owner as its own target. Tick calls Owner.ChangeMaxHP
 * only when the count differs from the previous tick.
 */
using UnityEngine;

public class Skill_ArmorEffect : Skill
{
	protected float fAtkRate 	{	get	{	return encryptedAtkRate.value;		}	set{ encryptedAtkRate.value = value;	}}
	protected float fDefRate 	{	get	{	return encryptedDefRate.value;		}	set{ encryptedDefRate.value = value;	}}
	protected float fHPRate 	{	get	{	return encryptedHPRate.value;		}	set{ encryptedHPRate.value = value;	}}
	private static readonly string name_AtkRate = "Skill_ArmorEffect_AR";
	private static readonly string name_DefRate = "Skill_ArmorEffect_DR";
	private static readonly string name_HPRate = "Skill_ArmorEffect_HR";
		
	
    private CryptoFloat encryptedAtkRate = new CryptoFloat(name_AtkRate, 0f);
    private CryptoFloat encryptedDefRate = new CryptoFloat(name_DefRate, 0f);
    private CryptoFloat encryptedHPRate = new CryptoFloat(name_HPRate, 0f);
    
	protected int iMaxNum = 1;
	
	protected float fRadius;
	protected int iUnitCount;
	protected float fUpRate;
	
	/// <summary>
	/// The previous tick's raw count, kept so that ChangeMaxHP is not called on every tick.
	/// </summary>
	protected int iPreUnitCount;
	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1,fSkillLevel);
		iMaxNum = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param2,fSkillLevel);
		fAtkRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3,fSkillLevel)*0.01f;
		fDefRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4,fSkillLevel)*0.01f;
		fHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5,fSkillLevel)*0.01f;		
	}
	
	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs,InType, strAnim,InOwner,InGC,fSkillLevel);
		
		TickTime_AutoAI = 0f;
		TickTime = 0.5f;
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
		AddTarget(Owner,null,EPlayEffectPosition.Feet,true,false);
	}

	public override float GetAddAttackPower_Rating(Unit ut)
	{
		if(Owner.isDied || !Owner.isSpawn) return 0;		
		// With 3 enemies in range, iMaxNum 2 and Param3 10, this gives 2 × 0.1 = 0.2. A dead or
		// unspawned owner gets 0.
		return fUpRate*fAtkRate;
	}
	
	public override float GetAddDefense_Rating(Unit ut)
	{
		if(Owner.isDied || !Owner.isSpawn) return 0;		
		return fUpRate*fDefRate;
	}
	
	public override float GetAddMaxHP_Rating(Unit ut)
	{
		if(Owner.isDied || !Owner.isSpawn) return 0;		
		return fUpRate*fHPRate;
	}
		
		
		

	protected override void Tick() 
	{
		fUpRate = 0;
		iUnitCount = 0;
		
		// When the owner is dead or unspawned the count is 0. ChangeMaxHP is then called once if
		// the previous count was non-zero, so the HP bonus is withdrawn.
		if(Owner.isDied || !Owner.isSpawn)
		{		
			if(iPreUnitCount != iUnitCount)
			{	
				Owner.ChangeMaxHP();
			}
			iPreUnitCount = iUnitCount;				
			return;
		}
		
		for(int i= 0;i<GC.GetCurrentAreaUnitNum();i++)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			
			// Skips same-team, dead and unspawned units. A summon counts only when its isFirend
			// flag is set.
			if(ut.GetTeamIndex()==Owner.GetTeamIndex() || ut.isDied || !ut.isSpawn) continue;
			
			if(ut.isSummon && !ut.isFirend) continue;				
			
			if(Utility.Math.IsInRadius(ut,Owner.GetFeetPosition(),fRadius)) iUnitCount++;
		}
		
		fUpRate = Mathf.Min(iUnitCount,iMaxNum);
		
		// Compares raw counts rather than capped ones, so changes above iMaxNum still trigger
		// ChangeMaxHP.
		if(iPreUnitCount != iUnitCount)
		{	
			Owner.ChangeMaxHP();
		}
		
		iPreUnitCount = iUnitCount;

	}
}
