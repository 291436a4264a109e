/*
 * A passive that raises the damage of piercing attacks in PreAttack by fDamageRate of the original
 * damage.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_PiercingDamageUp : Skill
{
	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
	static readonly	string name_DamageRate = "Skill_PiercingDamageUp";
	float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		
		fDamageRate = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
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
		// No attacker, chance or skill-type check is made here, so every piercing attack reaching
		// this hook gains the bonus: 300 original damage at Param1 of 25 adds 75.
		if ( bPiercing ) {
			fDamage = fDamage + fOrigDamage * fDamageRate;
		}
		return true;
	}
}
