/*
 * Lowers the attack power of units it hits while dealing area damage. Active passes the hit to
 * GC.AttackArea. Each victim that reaches CalcSkillDamage takes scaled damage and is added to the
 * target list, and EnterUnit plays the attack debuff effect on it. While a unit is listed,
 * GetAddAttackPower_Rating reports a negative rate. Tick removes each target once fForSeconds have
 * passed since its start time.
 */
using UnityEngine;
using Utility;

public class Skill_AttackDebuff : Skill
{
	static readonly string name_DamageRate	= "AttackDebuff_DamageRate";
	static readonly string name_ForSeconds	= "AttackDebuff_FS";
	static readonly string name_DecAtkRate	= "AttackDebuff_DecAttackRate";

	int iEffIndex_Damage = 0;

	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
	CryptoFloat encryptedDecAtkRate = new CryptoFloat(name_DecAtkRate, 0);

	float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}

	float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}

	float fDecAttackRate
	{
		get { return encryptedDecAtkRate.value; }
		set { encryptedDecAtkRate.value = value; }
	}

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		fDamageRate		= (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fForSeconds		= (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		// The -0.01 scale turns the parameter into a reduction: a Param3 of 20 gives -0.2.
		fDecAttackRate	= (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * -0.01f;

		int iGetValue = 0;
		if( int.TryParse(Res_Skill.Param4, out iGetValue) )
		{
			iEffIndex_Damage = iGetValue;
		}
		// The damage effect is precached only when a positive index was parsed, matching the check
		// in CalcSkillDamage.
		if( iEffIndex_Damage > 0 ) EffectPool.instance.ForcePrecache(iEffIndex_Damage, 3);
		
		EffectPool.instance.ForcePrecache(1501, 3);
	}

	public override bool IsUsable()
	{
		if( !base.IsUsable() ) return false;
		
		for( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
			if( Owner.IsCanTarget(unit, false, true, false, true, false) ) 
			{
				return true;
			}
		}
		
		return false;
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() ) return false;
		
		return Math.IsInRandom(0.9f, 1.0f);
	}

	public override float GetAddAttackPower_Rating(Unit ut)
	{
		// Returns the same rate whatever unit is passed in.
		return fDecAttackRate;
	}

	public override bool Active()
	{
		if(!base.Active())
			return false;

		GC.AttackArea(Owner, this);
		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		
		if( iEffIndex_Damage > 0 )
		{
			Effect eff = EffectPool.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true);
			if( eff != null )
			{
				eff.PlayEffect(Victim.GetBip001Position());
			}
		}
		
		// Listing the victim is what starts the debuff; Tick later removes it again.
		AddTarget(Victim, null, EPlayEffectPosition.Feet);
		return true;
	}

	public override bool EnterUnit(Unit ut)
	{
		if( !base.EnterUnit(ut) ) return false;

		EPlayEffectPosition Location = EPlayEffectPosition.AttachBone;
		Effect effect = EffectPool.instance.CreateEffect(EffectNumber.eFX.DebuffAttack, ut, out Location);
		if( effect != null )
		{
			effect.PlayEffect(ut, Location);
		}

		return true;
	}

	protected override void Tick()
	{
		int i = 0;
		while( i < Targets.Count )
		{
			// Example: a target with StartTime 10 and fForSeconds 5 is removed on the first tick
			// after time 15. After a successful removal the index stays put, because the next
			// entry has shifted into this slot. After a failed removal the index moves on, so the
			// loop cannot repeat forever on that entry.
			if( Targets[i].StartTime + fForSeconds < Time.time )
			{
				if( RemoveTarget(Targets[i].Target) ) continue;
			}
			
			++i;
		}
	}
};
