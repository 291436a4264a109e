/*
 * Raises the owner's damage on each non-evaded hit in proportion to how many debuffs the victim
 * carries; the owner is its only target, added when the skill starts.
 */
using System;

public class Skill_DebuffDamageUp : Skill
{
	private static readonly string name_AttackPowerRate = "Skill_DebuffDamageUp_AttackPowerRate";
	private CryptoFloat encryptedAttackPowerRate = new CryptoFloat (name_AttackPowerRate, 0.0f);
	private float fInAttackPowerRate {
		get {
			return encryptedAttackPowerRate.value;
		}
		set {
			encryptedAttackPowerRate.value = value;
		}
	}

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

		// Param1 is a percentage per debuff, so 10 becomes 0.1.
		fInAttackPowerRate = ((float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)))*0.01f;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0.0f;
		TickTime_AutoAI = 0.0f;
    }


	public override void Action()
	{
		
	}

	public override bool IsUsable()
	{
		return true;
	}

	public override bool IsUsableAI()
	{
		return true;
	}


	protected override void StartSkill()
	{
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
	}

	public override bool IsSkillAttack()
	{
		return false;
	}


	public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
	{
		if(Owner == Attacker && bEvasion == false)
		{
			// The bonus builds on fOrigDamage, not on the already adjusted fDamage: with
			// fOrigDamage 100, three debuffs and rate 0.1, fDamage rises by 30.
			fDamage = fDamage + fOrigDamage * Victim.GetNum_Debuff() * fInAttackPowerRate;
		}

		// Returns true whether or not the bonus applied.
		return true;
	}

}
