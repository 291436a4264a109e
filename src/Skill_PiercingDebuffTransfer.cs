/*
 * Runs the inherited DoAction with attacker and victim when the owner lands a piercing plain
 * attack that was not evaded.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_PiercingDebuffTransfer : Skill_DebuffTransfer
{
	public override bool PostAttack (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, 
									 bool bEvasion, bool bPiercing, Skill sk,float fOrigDamage)
	{
		if (Attacker != Owner || bEvasion)
			return true;

		if (sk == null || !sk.IsSkillAttack()) {
			if ( bPiercing ) {
				DoAction (Attacker, Victim);
			}
		}
		return true;
	}

}
