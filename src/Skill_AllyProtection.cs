/*
 * Gives up to UnitCount allies a damage-absorbing shield whenever the cooldown allows and some
 * eligible ally is under crowd control. Tick drives it: it first expires shields older than
 * fShieldSeconds, then calls CheckAllyCC and, on success, ActiveShield. ActiveShield ranks
 * candidates with Skill_ChainHeal's comparer and registers the first ones through AddTarget.
 * EnterUnit fills and LeaveUnit clears DicShield, which maps each shielded unit to its remaining
 * absorb amount. TakeDamage drains that amount and removes the unit once it reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skill_AllyProtection : Skill
{
	const int iEffectShield = 1014;
	/// <summary>
	/// The count is kept in a float wrapper and truncated back to int on every read.
	/// </summary>
	int 		UnitCount	{	get	{	return (int)encryptedUnitCount.value;		}	set{ encryptedUnitCount.value = value;		}}
	float fShieldSeconds	{	get	{	return encryptedShieldSeconds.value ;		}	set{ encryptedShieldSeconds.value = value;	}}
	float fShieldHPRate	{	get	{	return encryptedShieldHPRate.value;		}	set{ encryptedShieldHPRate.value = value;		}}
	private static readonly string 	name_UnitCount = "UnitCount_AP";
	private static readonly string name_ShieldSeconds = "ShieldSeconds_AP";
	private static readonly string name_ShieldHPRate = "ShieldHPRate_AP";
		
	
    private CryptoFloat encryptedUnitCount = new CryptoFloat(name_UnitCount, 0f);
    private CryptoFloat encryptedShieldSeconds = new CryptoFloat(name_ShieldSeconds, 0f);
	private CryptoFloat encryptedShieldHPRate = new CryptoFloat(name_ShieldHPRate, 0f);
	
    Dictionary<Unit, float> DicShield = new Dictionary<Unit, float>();
	List<Unit> ShieldTargets = new List<Unit>(5);

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs,InType, strAnim,InOwner,InGC,fSkillLevel);
		
		TickTime_AutoAI = 0f;
	}
	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Each Param is a formula evaluated at the skill level. The cast truncates toward zero, so
		// a result of 2.9 shields 2 units.
		UnitCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fShieldSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		// Param3 is a percentage: 20 becomes 0.2, a shield worth 20% of the owner's max HP.
		fShieldHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
		
		// Preloads as many shield effects as units that can be shielded at once.
		PrecacheEffect(iEffectShield,UnitCount);			
	}
	/// <summary>
	/// Does nothing, so the shield is raised only from Tick, not by a manual cast.
	/// </summary>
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
	
	/// <summary>
	/// Returns true at the first ally, summons excluded, that passes IsCanTarget with these flags
	/// and whose CC_State is not None. Returns false when there is none or the area is empty.
	/// </summary>
	bool CheckAllyCC()
	{		
		for(int i=0;i<GC.GetCurrentAreaUnitNum();i++)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			
			if(ut.isSummon || !Owner.IsCanTarget(ut,true,true,false,true)) continue;
			
			if(ut.CC_State != Unit.ECrowdControl.None)
				return true;
		}
		
		return false;
	}
	
	void ActiveShield()
	{
		StartTime = Time.time;
		
		// Both collections are rebuilt from scratch on each activation.
		DicShield.Clear();
		ShieldTargets.Clear();
		
		for(int i=0;i<GC.GetCurrentAreaUnitNum();i++)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			
			if(ut.isSummon || !Owner.IsCanTarget(ut,true,true,false,true)) continue;
			
			ShieldTargets.Add(ut);
		}
		
		// The first UnitCount entries in this comparer's order are the ones shielded.
		ShieldTargets.Sort(Skill_ChainHeal.CompareLowHPRate);
		
		// With UnitCount 3 and 5 candidates, 3 are shielded; with 2 candidates, only 2.
		int max = Mathf.Min(UnitCount,ShieldTargets.Count);
		
		for(int i= 0;i<max;i++)
		{
			Effect fx = null;
			EPlayEffectPosition pos = EPlayEffectPosition.Feet;
			
			fx = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Shield,ShieldTargets[i],out pos);			
			if(fx != null)
			{
				fx.PlayEffect(ShieldTargets[i],pos);
			}
			// Runs even when the pool returns no effect, so the shield still applies without a
			// visual.
			AddTarget(ShieldTargets[i],fx,pos,true,false);
			
		}
		
	}
	
		
	
	public override bool EnterUnit(Unit ut)
	{
		if(!base.EnterUnit(ut))	return false;		
		// Overwrites rather than stacks: a unit that enters again gets a fresh full amount.
		DicShield[ut] = GetShieldAmount();		
		return true;	
	}
	
	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
		if(DicShield.ContainsKey(ut))	DicShield.Remove(ut);
	}
	
	float GetShieldAmount()
	{
		// Scales from the caster's max HP, not the target's: 1000 × 0.2 gives 200 for every
		// target.
		return (float)Owner.GetMaxHP()*fShieldHPRate;
	}
	
	public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
	{
		// Damage to units without a shield passes through unchanged.
		if(!DicShield.ContainsKey(Victim))return true;			
		// The original damage is kept because fDamage is overwritten before the shield is reduced.
		// With a 200 shield, a 150 hit deals 0 and leaves 50. A following 80 hit deals 30, leaves
		// 0, and removes the target.
		float fBakDmg = fDamage;		
		fDamage = Mathf.Max(0,fBakDmg-DicShield[Victim]);						
		DicShield[Victim] = Mathf.Max(0,DicShield[Victim]-fBakDmg);
		
		if(DicShield[Victim] <= 0)	RemoveTarget(Victim);
		
		return true;
	}
	  
		
	protected override void Tick()
	{
		// i advances only when nothing was removed, since a successful RemoveTarget shifts the
		// next entry into slot i.
		for(int i = 0;i<Targets.Count;)
		{
			if(Targets[i].StartTime+fShieldSeconds < Time.time)
			{
				if(RemoveTarget(Targets[i].Target)) continue;
			}
			i++;
		}
		
		// Requires a living owner, a ready cooldown and at least one crowd-controlled ally.
		if(!Owner.isDied && IsUsableCoolTime() && CheckAllyCC())
		{
			ActiveShield();
		}
	}    
}
