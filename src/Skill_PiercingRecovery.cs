/*
 * On a piercing plain hit to the owner, with chance fRate, starts the inherited delayed heal with
 * the damage taken. When fRemoveCount is positive, it also strips that many random debuffs from
 * the owner.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_PiercingRecovery : Skill_CriticalRecovery
{
	public override bool PostTakeDamage (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk,float fOrigDamage)
	{
		if (Victim != Owner) 
			return true;

		if (sk == null || !sk.IsSkillAttack()) {
			if (bPiercing && Utility.Math.IsInRandom (fRate, 1)) {
				StartCoroutine (DelayHeal (Owner, fDamage));
				if ( fRemoveCount > 0 )
				{
					Victim.RemoveDebuff_Random( (int)fRemoveCount );
				}
			}
		}
		return true;
	}		
}
