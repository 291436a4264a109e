/*
 * Raises damage on piercing hits in both directions: PreAttack adds to outgoing damage and
 * TakeDamage adds to incoming damage, each by a share of the original damage. Neither hook
 * compares Attacker or Victim with Owner, so the effect follows whichever calls reach the skill.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_PiercingBothsides : Skill
{
	CryptoFloat encrypted_fIncDamageRate = new CryptoFloat(name_IncDamageRate, 0f);
	CryptoFloat encrypted_fDecDamageRate = new CryptoFloat(name_DecDamageRate, 0f);

	static readonly	string name_IncDamageRate = "Skill_PiercingBothsides_IncDamageRate";
	static readonly	string name_DecDamageRate = "Skill_PiercingBothsides_DecDamageRate";

	float fIncDamageRate { get { return encrypted_fIncDamageRate.value; } set { encrypted_fIncDamageRate.value = value; } }
	float fDecDamageRate { get { return encrypted_fDecDamageRate.value; } set { encrypted_fDecDamageRate.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Both rates are table percents times 0.01.
		fIncDamageRate = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		fDecDamageRate = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel ) * 0.01f;
	}

	public override void Init (ResSkill rs,ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init (rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0;
		TickTime_AutoAI = 0;
	}

	public override void Action ()
	{
		
	}
	public override bool IsUsable ()
	{
		return true;
	}
	public override bool IsUsableAI ()
	{
		return true;
	}
	protected override void StartSkill ()
	{
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true );
	}
	public override bool PreAttack (Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, 
									ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage,ref int iStep)
	{
		if (bPiercing) {
			// Adds to the current damage rather than multiplying it: original damage 200 at 0.15
			// adds 30.
			fDamage = fDamage + fOrigDamage * fIncDamageRate;
		}
		
		return true;
	}
	public override bool TakeDamage (Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, 
									 Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
	{
		if (bPiercing) {
			// This is also an addition, so a positive Param2 raises damage taken: original damage
			// 200 at 0.1 adds 20.
			fDamage = fDamage + fOriDamage * fDecDamageRate;
		}
		return true;
	}
}
