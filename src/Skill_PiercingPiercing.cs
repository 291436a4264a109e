/*
 * Arms the inherited forced-critical counter when the owner takes a piercing plain hit, with
 * chance fRate. The inherited PreAttack then spends it.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_PiercingPiercing : Skill_Criticalcritical
{
	public override bool PostTakeDamage (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk,float fOrigDamage)
	{
		if (Victim != Owner) 
			return true;

		if (sk == null || !sk.IsSkillAttack()) {
			if (bPiercing && Utility.Math.IsInRandom (fRate, 1)) {
				fSkillActive = 1;
			}
		}
		return true;
	}		
}
