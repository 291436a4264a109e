/*
 * Reuses the inherited DoAction, passing it the attacker. It fires from PostTakeDamage on piercing
 * plain attacks against units other than the owner.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_PiercingChange : Skill_CriticalChange
{
	public override bool PostTakeDamage (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk,float fOrigDamage)
	{
		if (Victim == Owner)
			return true;

		if (sk == null || !sk.IsSkillAttack()) {
			if (bPiercing) {
				DoAction (Attacker);				
			}
		}
		return true;
	}	
}
