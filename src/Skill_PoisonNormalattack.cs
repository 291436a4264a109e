/*
 * A passive poison. Each plain attack the owner lands adds the victim as a target, and EnterUnit
 * attaches the poison effect to that victim for fForSeconds. Tick then deals a share of the
 * victim's max HP, capped by fMaxDamageVal, every fTickSeconds until fForSeconds have passed. The
 * owner is also kept as a target from StartSkill, but Tick skips it, so it is never damaged or
 * expired here.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_PoisonNormalattack : Skill
{
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
	CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0f);
	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
	CryptoFloat encryptedMaxDamageVal = new CryptoFloat(name_MaxDamageVal, 0f);
	
	static readonly string name_ForSeconds		= "Skill_PoisonNormalattack_ForSeconds";
	static readonly string name_TickSeconds	= "Skill_PoisonNormalattack_TickSeconds";
	static readonly string name_DamageRate		= "Skill_PoisonNormalattack_DamageRate";
	static readonly string name_MaxDamageVal	= "Skill_PoisonNormalattack_MaxDamageVal";	
	int iEffIndex_Poison	= 1017;
	
	float fForSeconds 	{ get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	float fTickSeconds 	{ get { return encryptedTickSeconds.value; } set { encryptedTickSeconds.value = value; } }
	float fDamageRate 	{ get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	float fMaxDamageVal	{ get { return encryptedMaxDamageVal.value; } set { encryptedMaxDamageVal.value = value; } }
	
	public override void SetParameters (float fSkillLevel)
	{
		base.SetParameters (fSkillLevel);
		fTickSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel );
		fDamageRate = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel ) * 0.01f;
		fForSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param3, fSkillLevel );
		fMaxDamageVal = (float)MathEvaluator.Evaluate( Res_Skill.Param4, fSkillLevel );
		int a = 0;
		if (int.TryParse (Res_Skill.Param5, out a)) {
			iEffIndex_Poison = a;
		}
		// This effect is precached through ForcePrecache, and only when its index is positive.
		if( iEffIndex_Poison > 0 )
			Singleton<EffectPool>.instance.ForcePrecache( iEffIndex_Poison, 1 );
	}
	
	public override void Init (ResSkill rs,ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init (rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		TickTime = 0.3f;
		TickTime_AutoAI = 0;
	}
	
	public override void Action ()
	{
		
	}
	public override bool IsUsable ()
	{
		return true;
	}
	public override bool IsUsableAI ()
	{
		return true;
	}
	protected override void StartSkill ()
	{
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true );
	}
	public override bool IsSkillAttack ()
	{
		return false;
	}
	public override bool PostAttack (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, 
									 bool bEvasion, bool bPiercing, Skill sk,float fOrigDamage)
	{		
		if (Owner != Attacker)
			return true;
		
		if (sk == null || !sk.IsSkillAttack()) {
			AddTarget( Victim, null, EPlayEffectPosition.Feet, true );
		}
		return true;
	}
	public override bool EnterUnit (Unit ut)
	{
		if (!base.EnterUnit (ut))
			return false;
		
		// The owner's own entry gets no effect. Another unit gets one only if it is already in the
		// target list, and the effect is then stored on that entry.
		if ( Owner != ut ) {
			var find = FindTarget( ut );
			if ( find != null ) {
				Effect fx = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Poison, ut.thisGameObject, true, false, true, 0, fForSeconds );
				if( fx != null ) {
					fx.PlayEffect( ut.GetBip001Position() );
					find.SkillEffect = fx;
				}
			}
		}			
		return true;
	}
	
	protected override void Tick()
	{
		int i = 0;
		while (i < Targets.Count) {
			if ( Owner != Targets[i].Target ) {
				var unit = Targets[i].Target;
				
				// The comparison is strict, so a tick fires only after the full interval has
				// passed.
				if (Targets[i].TickTime + fTickSeconds < Time.time)
				{
					// Max HP 5000 at Param2 of 2 gives 100, and Param4 of 80 then caps it to 80.
					float fDamage = (float)Targets[i].Target.GetMaxHP() * fDamageRate;
					fDamage = Mathf.Min( fMaxDamageVal, fDamage );
					float fo = fDamage;
					bool bRealDamage = false;
					bool bEvasion = false;
					bool bPiercing = false;
					// Advanced by a fixed step, so missed ticks are caught up one per Tick call.
					Targets[i].TickTime += fTickSeconds;
					Targets[i].Target.TakeDamage(Owner, ref fDamage, ref bRealDamage, ref bEvasion, ref bPiercing, this, ref fo );
				}
				// A 0 from SmartIterator, or a removal, keeps i where it is so the slot is read
				// again; the owner's entry always advances i.
				if( SmartIterator(unit) == 0 )
				{
					continue;
				}
				else if ( Targets[i].StartTime + fForSeconds < Time.time ) {
					RemoveTarget( Targets[i].Target );
					continue;
				}
				
			}
			i++;
		}
	}	
}
