/*
 * Damages every targetable unit in the area and drains mana from the units it hits. Active sends a
 * projectile or a direct GC.Attack to each target. CalcSkillDamage scales the damage, adds the
 * victim to the target list and plays the hit effect. While a unit is listed, both mana ratings
 * report fManaDecRate. Tick removes each target after fForSecond seconds.
 */
using UnityEngine;
using Utility;

public class Skill_AttackManaDec : Skill
{
	static readonly string strDamageRate	= "Skill_AttackManaDec_strDamageRate";
	static readonly string strForSecond		= "Skill_AttackManaDec_strForSecond";
	static readonly string strManaDecRate	= "Skill_AttackManaDec_strManaDecRate";

	CryptoFloat encryptedDamageRate		= new CryptoFloat(strDamageRate, 0f);
	CryptoFloat encryptedForSecond		= new CryptoFloat(strForSecond, 0f);
	CryptoFloat encryptedManaDecRate	= new CryptoFloat(strManaDecRate, 0f);

	float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}

	float fForSecond
	{
		get { return encryptedForSecond.value; }
		set { encryptedForSecond.value = value; }
	}

	float fManaDecRate
	{
		get { return encryptedManaDecRate.value; }
		set { encryptedManaDecRate.value = value; }
	}

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		fDamageRate		= (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fForSecond		= (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fManaDecRate	= (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;

		// If Param4 fails to parse, iDamageEffect is never assigned and keeps its field
		// initializer. The local's starting value is overwritten by TryParse either way.
		int iGetValue = 2087;
		if( int.TryParse(Res_Skill.Param4, out iGetValue) )
		{
			iDamageEffect = iGetValue;
		}

		EffectPool.instance.ForcePrecache(iDamageEffect, 4);
		EffectPool.instance.ForcePrecache(1509, 4);
	}

	int iDamageEffect = 2087;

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

	public override void Action()
	{
		base.Action();
	}

	public override bool Active()
	{
		if(!base.Active())
			return false;

		for( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
			// This check matches IsUsable, so Active hits the same units whose presence made the
			// skill usable.
			if( Owner.IsCanTarget(unit, false, true, false, true, false) ) 
			{
                // With a bullet resource set, damage arrives later through the projectile;
                // otherwise GC.Attack applies it immediately.
                if (Res_Skill.BulletResID > 0)
                {
                    Projectile proj = ProjectilePool.instance.GetProjectile(Res_Skill.BulletResID);
                    proj.Play(Owner, unit,
                                Owner.GetSkillEventBoneLocation(0),
                                this, Projectile.EDamageType.NormalDamage, 0.0f, 0.0f, 1.0f);
                }
                else
                {
                    GC.Attack(Owner, unit, this);
                }    
			}
		}
		
		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		// Each damaged victim joins the target list, and that list is what Tick expires after
		// fForSecond.
		AddTarget(Victim, null, EPlayEffectPosition.Feet);

		if( iDamageEffect > 0 )
		{
			Effect eff = EffectPool.instance.GetEffect(iDamageEffect, Victim.thisGameObject, true, false, true);
			if( eff != null )
			{
				eff.PlayEffect(Victim.GetBip001Position());
			}
		}

		return true;
	}

	public override bool EnterUnit(Unit ut)
	{
		if( !base.EnterUnit(ut) ) return false;

		EPlayEffectPosition Location = EPlayEffectPosition.AttachBone;
		Effect effect = EffectPool.instance.CreateEffect(EffectNumber.eFX.DeBuffMana, ut, out Location);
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
			// An entry expires once StartTime + fForSecond is earlier than Time.time. The index
			// does not advance after a successful removal, because the list has shifted down into
			// this slot.
			if( Targets[i].StartTime + fForSecond < Time.time )
			{
				if( RemoveTarget(Targets[i].Target) ) continue;
			}
			
			++i;
		}
	}

	/// <summary>
	/// Both mana ratings return the same rate for any unit; a Param3 of 30 gives 0.3.
	/// </summary>
	public override float GetAddManaDec_Rating(Unit ut)
	{
		return fManaDecRate;
	}

	public override float GetSkillAddManaDec_Rating(Unit ut)
	{
		return fManaDecRate;
	}
};
