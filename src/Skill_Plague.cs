/*
 * An active skill that puts a timed state on the owner. While it lasts, TakeDamage changes the
 * owner's incoming damage, PostTakeDamage reflects part of each damaging, non-evaded hit to the
 * attacker, and Tick makes the owner try to taunt about once a second. Active adds the owner as a
 * target with the active effect, and Tick removes targets after fForSeconds or drops them all when
 * the owner dies. The three effect indices start from built-in values that Param4 to Param6 may
 * replace.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_Plague : Skill
{
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
	CryptoFloat encryptedDecDamageRate = new CryptoFloat(name_DecDamageRate, 0f);
	CryptoFloat encryptedReflectDamageRate = new CryptoFloat(name_ReflectDamageRate, 0f);
	
	static readonly	string name_ForSeconds	= "Plague_FS";
	static readonly	string name_DecDamageRate 	= "Plague_DecDamageRate";
	static readonly	string name_ReflectDamageRate 	= "Plague_ReflectDamageRate";
	
	int iEffIndex_Active	= 3330;
	int iEffIndex_Damage	= 2053;
	int iEffIndex_Taunts	= 1033;
	
	float fForSeconds 	{ get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	float fDecDamageRate 	{ get { return encryptedDecDamageRate.value; } set { encryptedDecDamageRate.value = value; } }
	float fReflectDamageRate 	{ get { return encryptedReflectDamageRate.value; } set { encryptedReflectDamageRate.value = value; } }
	
	public override void	SetParameters (float fSkillLevel)
	{
		base.SetParameters (fSkillLevel);
		fForSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel );
		// Negated, so Param2 of 30 gives -0.3.
		fDecDamageRate = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel ) * -0.01f;
		fReflectDamageRate = (float)MathEvaluator.Evaluate( Res_Skill.Param3, fSkillLevel ) * 0.01f;
		int a = 0;
		if (int.TryParse (Res_Skill.Param4, out a)) {
			iEffIndex_Damage = a;
		}
		// Each effect is precached only when its index is positive, and later plays are guarded by
		// the same check, so an index of 0 or less turns that effect off.
		if( iEffIndex_Damage > 0 )
			PrecacheEffect( iEffIndex_Damage , 2 );
		if (int.TryParse (Res_Skill.Param5, out a)) {
			iEffIndex_Active = a;
		}
		if( iEffIndex_Active > 0 )
			PrecacheEffect( iEffIndex_Active, 1 );
		if (int.TryParse (Res_Skill.Param6, out a)) {
			iEffIndex_Taunts = a;
		}
		if( iEffIndex_Taunts > 0 )
			PrecacheEffect( iEffIndex_Taunts, 3 );
	}
	
	public override bool IsUsableAI ()
	{
		if ( !base.IsUsableAI ()) {
			return false;
		}
		return Utility.Math.IsInRandom (0.9f);
	}
	
	public override bool IsUsable ()
	{
		if ( !base.IsUsable ()) {
			return false;
		}
		// Usable only when at least one unit in the current area can be targeted.
		for (int j = 0; j < GC.GetCurrentAreaUnitNum(); j++)
		{
			var ut = GC.GetCurrentAreaUnit(j);
			if (Owner.IsCanTarget( ut, false, true, false, true))
				return true;
		}
		return false;
	}
	
	public override bool Active ()
	{
		if (!base.Active())
			return false;
		
		Effect fx = null;
		if( iEffIndex_Active > 0 )
			fx = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Active, Owner.thisGameObject, true );
		AddTarget(Owner, fx, EPlayEffectPosition.Feet, true);
		
		return true;
	}
	
	public override bool TakeDamage (Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, 
									 Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
	{
		if ( Owner == Victim ) {
			// Subtracting original damage times a negative rate adds to the damage: at -0.3, an
			// original 200 adds 60.
			fDamage = fDamage - fOriDamage * fDecDamageRate;
		}
		return true;
	}
	
	public override bool PostTakeDamage (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, 
		                                 bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		// Reflection uses the final damage after TakeDamage has run: 300 damage with Param3 of 20
		// sends 60 back.
		if ( !bEvasion && Owner == Victim && fDamage > 0 ) {
			float reflectDamage = fDamage * fReflectDamageRate;
			float fo = reflectDamage;
			
			
			bool bRealDamage = false;
			bool bEvasionReflect = false;
			bool bPiercingReflect = false;
			Attacker.TakeDamage ( Owner, ref reflectDamage, ref bRealDamage, 
							    	ref bEvasionReflect, ref bPiercingReflect, this, ref fo );
			
			if ( iEffIndex_Damage > 0 ) {
				Effect fx = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Damage, Victim.thisGameObject, true );
				if( fx != null )
					fx.PlayEffect( Victim.GetBip001Position() );
			}
		}
		
		return true;
	}
	
	protected override void Tick ()
	{
		if (owner.isDied)
		{
			RemoveAllTargets();
			return;
		}
		
		int i = 0;
		while( i < Targets.Count )
		{
			var unit = Targets[i].Target;
			if ( unit == Owner ) {
				// Reset to the current time rather than stepped, so taunts come roughly once a
				// second however late a Tick runs.
				if( Targets[i].TickTime + 1 < Time.time ) {
					Targets[i].TickTime = Time.time;
					Owner.TryTaunt();
				}
			}
			
			// i stays put when a target is removed, so the same slot is read again.
			if ( Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget( Targets[i].Target ) == true )
			{}
			else
			{
				i++;
			}
		}
	}
}
