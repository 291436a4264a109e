/*
 * Deals area damage to each unit the owner can target and lowers the critical strike rating of
 * every unit it hits for a limited time. SetParameters turns skill-level formulas into a damage
 * multiplier, a duration and a negative rating. Active attacks each targetable unit in the current
 * area. CalcSkillDamage scales the hit, plays the hit effect and registers the victim with
 * AddTarget. Tick then drops victims whose time has run out.
 */
using UnityEngine;

public class Skill_AllCRDebuff : Skill
{
	//----------------------------------------------------------------------------------------//
	private static readonly string name_DamageRate			= "Skill_AllCRDebuff_DamageRate";
	private static readonly string name_ForSeconds			= "Skill_AllCRDebuff_FS";
	private static readonly string name_CriticalStrikeRate	= "Skill_AllCRDebuff_DCR";	//Desc: Decrease Critical Rate percent
	//----------------------------------------------------------------------------------------//
	
	private CryptoFloat		encryptedDamageRate			= new CryptoFloat(name_DamageRate, 0.0f);
	private CryptoFloat		encryptedForSeconds			= new CryptoFloat(name_ForSeconds, 0.0f);
	private CryptoFloat		encryptedCriticalStrikeRate	= new CryptoFloat(name_CriticalStrikeRate, 0.0f);
	
	private float			fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	private float			fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	private float			fDecCriticalStrikeRate { get { return encryptedCriticalStrikeRate.value; } set { encryptedCriticalStrikeRate.value = value; } }
	
	int iEffIndex_Damage			= 2078;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

		// Multiplied by -0.01 so the value becomes a negative rating: a formula result of 20 gives
		// -0.2, which GetAddCriticalStrikeRate_Rating returns.
		fDecCriticalStrikeRate	= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * -0.01f;

		int iTemp = 0;
		// A non-numeric Param4 keeps the default effect index, and only a positive index is
		// precached.
		if(int.TryParse(Res_Skill.Param4, out iTemp)) iEffIndex_Damage		= iTemp;
		if (iEffIndex_Damage > 0)	PrecacheEffect(iEffIndex_Damage, 1);
	}

	public override float GetAddCriticalStrikeRate_Rating(Unit ut)
	{
		return fDecCriticalStrikeRate;
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
			return false;
		
		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}
	
	public override bool Active()
	{
		if(!base.Active())	return false;

		for (int i=0; i<GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit target = GC.GetCurrentAreaUnit(i);
			if (Owner.IsCanTarget(target, false, true, false, true, false))
			{
				GC.Attack(Owner, target, this, 1.0f);
			}
		}
		
		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		
		// Damage Effect
		if (iEffIndex_Damage > 0) 
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true, 0.0f);
			if (eff != null)		eff.PlayEffect(Victim.GetBip001Position());
		}
		AddTarget(Victim);
		
		return true;
	}
	
	protected override void Tick()
	{
		for (int i=0; i<Targets.Count; )
		{
			// An entry expires once its start time plus fForSeconds has passed; started at 10.0
			// with fForSeconds 5, it goes once Time.time exceeds 15.0. When RemoveTarget returns
			// true, i stays put so the entry now in slot i is checked next; otherwise i advances.
			if (Targets[i].StartTime + fForSeconds < Time.time)
			if (RemoveTarget(Targets[i].Target))
			{
				continue;
			}

			i++;
		}
	}
}
