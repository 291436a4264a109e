/*
 * Passive shield on the owner that is raised by a single large hit. The owner is registered in
 * StartSkill. In TakeDamage, while no shield is up and the cooldown allows, a hit of at least
 * fActiveHPRate of the victim's max HP creates a shield worth fShieldHPRate of max HP and shows a
 * shield effect. Later hits are absorbed from fShieldAmount, and the effect is turned off once the
 * shield is spent. The buff icon is shown only while shield remains.
 */
using UnityEngine;
using Utility;

public class Skill_OneselfProtection : Skill
{
	private const int iEffectShield = 1014;
	private Effect FX_Buff = null;
	
	CryptoFloat encryptedActiveHPRate = new CryptoFloat(name_ActiveHPRate, 0f);
    CryptoFloat encryptedShieldHPRate = new CryptoFloat(name_ShieldHPRate, 0f);
    CryptoFloat encryptedShieldAmount = new CryptoFloat(name_ShieldAmount, 0f);

    private static readonly string name_ActiveHPRate = "ActiveHPRate_OP";
    private static readonly string name_ShieldHPRate = "ShieldHPRate_OP";
    private static readonly string name_ShieldAmount = "ShieldAmount_OP";
    
    private float fActiveHPRate
    {
        get
        {
            return encryptedActiveHPRate.value;
        }
        set
        {
            encryptedActiveHPRate.value = value;
        }
    }
    
    private float fShieldHPRate
    {
        get
        {
            return encryptedShieldHPRate.value;
        }
        set
        {
            encryptedShieldHPRate.value = value;
        }
    }
    
    private float fShieldAmount
    {
        get
        {
            return encryptedShieldAmount.value;
        }
        set
        {
            encryptedShieldAmount.value = value;
        }
    }
    
	public override void Init ( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
		TickTime = 0;
		TickTime_AutoAI = 0;
	}

    
	public override void SetParameters ( float fSkillLevel )
	{
		base.SetParameters ( fSkillLevel );

		// Both HP rates are percentages turned into fractions.
		fActiveHPRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fShieldHPRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		// The skill starts with no shield, so the first qualifying hit is what raises it.
		fShieldAmount = 0.0f;
	}
	
	public override void Action ()
	{
	}
	
	public override bool IsUsable ()
	{	
		return true;
	}

	public override bool IsUsableAI()
	{
		return true;
	}

	protected override void StartSkill()
	{
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true );
	}

	public override bool TakeDamage ( Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly )
	{
		if ( fShieldAmount <= 0.0f )
		{
			// While on cooldown, a hit neither raises a shield nor is reduced.
			if ( IsUsableCoolTime() == false )
				return true;
			double HP = Victim.GetMaxHP ();
			double ActiveDamage = HP * fActiveHPRate;
			// With max HP 1000 and fActiveHPRate 0.3, a hit of 300 or more triggers; with
			// fShieldHPRate 0.2 the shield is 200. The triggering hit itself is not reduced.
			if ( fDamage >= ActiveDamage )
			{
				fShieldAmount = (float)(HP * fShieldHPRate);
				StartTime = Time.time;
				// Only one shield effect exists at a time; it stays in FX_Buff until the shield is
				// spent.
				if ( FX_Buff == null )
				{
					EPlayEffectPosition ePos;
					FX_Buff = Singleton<EffectPool>.instance.CreateEffect( EffectNumber.eFX.Shield, Victim, out ePos );	
					if ( FX_Buff != null )
					{
						FX_Buff.PlayEffect ( Victim, ePos );
					}
				}
			}
		}
		else
		{
			// A shield of 200 against a 150 hit leaves damage 0 and shield 50; against a 250 hit
			// it leaves damage 50 and shield 0.
			float fLastDamage = fDamage;
			fDamage = Mathf.Max ( 0, fLastDamage - fShieldAmount );
			fShieldAmount = Mathf.Max ( 0, fShieldAmount - fLastDamage );
		}
		// This also runs after the trigger branch, so a shield of zero (fShieldHPRate 0) turns its
		// effect off right away.
		if ( fShieldAmount <= 0.0f && FX_Buff != null )
		{
			FX_Buff.TurnOffEffect(0.0f);
			FX_Buff = null;
		}
		return true;
	}

    public override bool IsShowBuffIcon(Unit ut)
    {
        // The icon is hidden when no shield amount remains, even though the owner stays a target.
        if (fShieldAmount > 0)
            return base.IsShowBuffIcon(ut);
        else
            return false;
    }
}
