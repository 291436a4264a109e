/*
 * Uses the inherited fRate and fManaDrain, but drains the attacker's mana on a piercing plain hit
 * against the owner instead of a critical one.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_PiercingMPDown : Skill_CriticalMPDown
{
	public override bool PostTakeDamage (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk,float fOrigDamage)
	{
		if (Victim != Owner) 
			return true;

		if (sk == null || !sk.IsSkillAttack()) {
			if (bPiercing && Utility.Math.IsInRandom (fRate, 1)) {
				Attacker.AddMana (-fManaDrain, this);
			}
		}
		return true;
	}	
}
