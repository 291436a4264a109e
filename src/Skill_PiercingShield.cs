/*
 * Raises the inherited shield through CreateShield when the owner takes a piercing plain hit, with
 * chance fRate, instead of a critical one.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_PiercingShield : Skill_CriticalShield
{
	public override bool PostTakeDamage (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk,float fOrigDamage)
	{
		if (Owner != Victim) 
			return true;

		if (sk == null || !sk.IsSkillAttack()) {
			if (bPiercing && Utility.Math.IsInRandom (fRate, 1)) {
				CreateShield ();
			}
		}
		return true;
	}		
}
