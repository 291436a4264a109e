/*
 * An active damage-over-time skill. Active marks every unit in the area the owner can target and
 * gives each one a damage effect. Tick then deals GetDoT times fDamageRate to each target every
 * fTickSeconds, until fForSeconds have passed since that target was added.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_Pillaroffire : Skill
{
	int		iEffectDamage = 0;
	
	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
	CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0f);
	
	static readonly	string name_DamageRate = "Skill_Pillaroffire_DamageRate";
	static readonly	string name_TickSeconds = "Skill_Pillaroffire_TickSeconds";
	static readonly	string name_ForSeconds = "Skill_Pillaroffire_Seconds";
	float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	float fTickSeconds { get { return encryptedTickSeconds.value; } set { encryptedTickSeconds.value = value; } }
	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		
		fDamageRate = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		fForSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel );
		// The tick interval keeps its fractional part, so a table value of 1.5 gives 1.5.
		fTickSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param3, fSkillLevel );
		int a;
		// If Param4 does not parse, iEffectDamage stays 0, and that index is still precached.
		if (int.TryParse (Res_Skill.Param4, out a)) {
			iEffectDamage = a;
		}
		PrecacheEffect( iEffectDamage , 1 );
	}
	
	public override bool Active ()
	{
		if (!base.Active ())
			return false;
		
		for (int j = 0; j < GC.GetCurrentAreaUnitNum(); j++)
		{
			var ut = GC.GetCurrentAreaUnit(j);
			if (!Owner.IsCanTarget( ut, false, true, false, false))
				continue;
			
			var effectFX = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, ut.thisGameObject, true);
			AddTarget(ut, effectFX, EPlayEffectPosition.Feet, true);
		}
		return true;
	}
	
	protected override void Tick ()
	{
        bool bRealDamage = false;
        bool bEvasion = false;
        bool bPiercing = false;		
		int i = 0;
		while (i < Targets.Count) {
			var ut = Targets[i].Target;
			// The tick time advances by a fixed step rather than to the current time, so a late
			// tick catches up one step per Tick: starting from 10 with 1.5, it fires at 11.5 and
			// then 13.
			if (Targets[i].TickTime + fTickSeconds <= Time.time)
			{
				// Param1 of 50 makes each tick half of GetDoT for that owner and target.
				float fDamage = GC.GetDoT( Owner, Targets[i].Target) * fDamageRate;
                float fo = fDamage;
				Targets[i].TickTime += fTickSeconds;
				
				Targets[i].Target.TakeDamage(Owner, ref fDamage, ref bRealDamage, ref bEvasion, ref bPiercing, this, ref fo);
			}

			// When SmartIterator returns 0, or an expired target is removed, i is not advanced, so
			// the same slot is read again.
			int arr = SmartIterator( ut );
			if( arr == 0 )
			{}
			else if ( Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget( Targets[i].Target ) == true )
			{ }
			else
			{
				i++;
			}
		}
	}
	
	public override bool IsUsableAI ()
	{
		if (!base.IsUsableAI ()) {
			return false;
		}
		// The AI casts only 90% of the times the base check allows it.
		return Utility.Math.IsInRandom (0.9f);
	}
}
