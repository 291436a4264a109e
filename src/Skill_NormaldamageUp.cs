/*
 * Passive skill that adds a level-scaled share of the original damage to hits that are not skill
 * attacks. SetParameters turns Param1 into a fraction, StartSkill registers the owner as a target,
 * and PreAttack applies the bonus each time it runs.
 */
using UnityEngine;
using Utility;

public class Skill_NormaldamageUp : Skill
{
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    private static readonly string name_DamageRate = "Skill_NormaldamageUp";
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


	public override void SetParameters ( float fSkillLevel )
	{
		base.SetParameters ( fSkillLevel );

        // Param1 is a percentage, so a value of 30 at this level gives 0.3.
        fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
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

    public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
	{
		// The bonus applies when sk is null or is not a skill attack.
		if ( sk == null || sk.IsSkillAttack () == false )
		{
			// The bonus is based on fOrigDamage, not the running fDamage; with fOrigDamage 100 and
			// rate 0.3, a running 150 becomes 180.
			fDamage = fDamage + (fOrigDamage * fDamageRate);
		}
		return true;
	}

}
