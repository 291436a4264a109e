/*
 * Single-target attack that silences the enemy with the highest attack power. Action picks that
 * unit into target after the base action, and Active either fires a projectile at it or attacks it
 * directly. When damage is computed, the victim is added as a target, and EnterUnit calls
 * SetSilence on units entering the skill. Tick drops each target once fForSeconds have passed
 * since its StartTime.
 */
using UnityEngine;
using Utility;

public class Skill_Obfuscation : Skill
{
	public override Unit GetLookatTarget ()
	{
		// Returns the unit picked by the last Action, or null before any Action.
		return target;
	}
	
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);

    private static readonly string name_DamageRate = "Skill_Obfuscation";
    private static readonly string name_ForSeconds = "Skill_Obfuscation_FS";
    
    private float fDamageRate
    {
        get
        {
            return encryptedDamageRate.value;
        }
        set
        {
            encryptedDamageRate.value = value;
        }
    }
    
    private float fForSeconds
    {
        get
        {
            return encryptedForSeconds.value;
        }
        set
        {
            encryptedForSeconds.value = value;
        }
    }
    
	public override void SetParameters ( float fSkillLevel )
	{
		base.SetParameters ( fSkillLevel );

		// Param1 is a percentage turned into a fraction; Param2 is the silence length in seconds.
		fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		Singleton<EffectPool>.instance.ForcePrecache( 1034, 1 );
	}
	
	Unit target = null;
	public override void Action ()
	{
		base.Action ();
		// target is reassigned on every Action and may come back null, in which case Active
		// returns false.
		target = GC.FindTarget_HighestAttackPower( Owner, false, true );
	}

	public override bool Active ()
	{
		if ( base.Active () == false )
			return false;
		
		if ( target == null )
			return false;
		

		// A positive BulletResID sends a projectile from skill bone 0; otherwise the hit is
		// applied at once through GC.Attack.
		if ( Res_Skill.BulletResID > 0 )
		{
			Projectile tempP = Singleton<ProjectilePool>.instance.GetProjectile ( Res_Skill.BulletResID );
			tempP.Play( Owner, target, Owner.GetSkillEventBoneLocation( 0 ), this );
		}
		else
		{
			GC.Attack ( Owner, target, this );
		}
		
		return true;
	}
	
	public override bool IsUsableAI()
	{
		if ( base.IsUsableAI () == false )  
			return false;
		
		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}

	public override bool CalcSkillDamage ( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage )
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty ( Victim, fDamageRate, out iStep );
		// Each damaged victim becomes a target, which starts its timed entry for Tick.
		AddTarget( Victim, null, EPlayEffectPosition.Feet, true );
		return true;
	}

	public override bool IsSilence ( Unit ut )
	{
		// Reports silence for any unit it is asked about.
		return true;
	}

	public override bool EnterUnit ( Unit ut )
	{
		if ( base.EnterUnit ( ut ) == false )
			return false;
		ut.SetSilence ();
		return true;
	}

	protected override void Tick ()
	{
		// After a successful RemoveTarget the same index is checked again instead of being
		// skipped. A failed removal still advances i, so the loop ends.
		for ( int i=0; i<Targets.Count; )
		{
			// With StartTime 10 and fForSeconds 3, the entry expires once Time.time passes 13.
			if ( Targets[i].StartTime + fForSeconds < Time.time )
			{
				if ( RemoveTarget( Targets[i].Target ) == true )
					continue;
			}
			
			++i;
		}
		
	}
}
