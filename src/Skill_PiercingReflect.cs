/*
 * Sends fDamageRate of the final damage of a piercing plain hit on the owner back to the attacker,
 * with this skill as the source. Unlike the inherited version, it does not require the hit to be
 * critical.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_PiercingReflect : Skill_CriticalReflect
{
	public override bool PostTakeDamage (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk,float fOrigDamage)
	{
		if (Owner != Victim) 
			return true;

		if ( sk == null || !sk.IsSkillAttack () ) {
			if (bPiercing) {
				float reflectDamage = fDamage * fDamageRate;
				// Fresh false flags, and fo equal to the reflected amount, go into the ref
				// parameters, so the reflected hit counts as neither critical, evaded nor
				// piercing.
				bool bRealDamage = false;
				bool bEvasionReflect = false;
				bool bPiercingReflect = false;
				float fo = reflectDamage;
				Attacker.TakeDamage ( Owner, ref reflectDamage, ref bRealDamage, ref bEvasionReflect, ref bPiercingReflect, this, ref fo );
			}
		}
		return true;
	}		
}
