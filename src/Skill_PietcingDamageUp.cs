/*
 * Applies only to the owner's own piercing plain attacks: with chance fRate, PreAttack adds
 * fDamageRate of the original damage, using the rates inherited from the critical variant.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_PietcingDamageUp : Skill_CriticalDamageUp
{
	public override bool PreAttack (Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, 
									ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage,ref int iStep)
	{
		//IsCritical == false 일떼도 실행되야 함.
		if (Attacker != Owner) 
			return true;

		if (sk == null || !sk.IsSkillAttack()) {
			if (bPiercing && Utility.Math.IsInRandom (fRate, 1)) {
				fDamage = fDamage + fOrigDamage * fDamageRate;
			}
		}
		return true;
	}		
}
