/*
 * Passive that adds bonus damage to each non-evaded, non-skill hit its owner lands: Init zeroes
 * the tick timers, StartSkill registers the owner as its own target, and PostAttack deals the
 * extra hit.
 */
using System;
using System.Runtime.CompilerServices;
using Utility;

public class Skill_BloodsuckDamage : Skill
{
	private CryptoFloat encryptedRate = new CryptoFloat(Skill_BloodsuckDamage.name_Rate, 0f);

	private static readonly string name_Rate = "Skill_BloodsuckDamage";

	private float fRate
	{
		get
		{
			return (float)this.encryptedRate.value;
		}
		set
		{
			this.encryptedRate.value = value;
		}
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Param1 is a percentage, so 50 yields a multiplier of 0.5.
		this.fRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel) * 0.01f;
	}

	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		base.TickTime = 0f;
		base.TickTime_AutoAI = 0f;
	}

	/// <summary>
	/// Empty on purpose to the code's effect: the base cast step is skipped, and both usability
	/// checks always return true.
	/// </summary>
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
		base.AddTarget(this.Owner, null, Skill.EPlayEffectPosition.Feet, true, false);
	}

	public override bool PostAttack(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		if (sk != null && sk.IsSkillAttack())
		{
			return true;
		}
		if (Attacker != this.Owner)
		{
			return true;
		}
		if (bEvasion)
		{
			return true;
		}
		// Extra damage is damage times the attacker's bloodsuck value times fRate, e.g. 200 × 0.1
		// × 0.5 = 10. It is dealt as a separate TakeDamage call with fresh critical, evasion and
		// piercing flags and this skill as source.
		if (Attacker.GetBloodSuck() > 0f && fDamage > 0f)
		{
			float extraDamage = fDamage * Attacker.GetBloodSuck() * this.fRate;
			float extraOrigDamage = extraDamage;
			bool extraCrit = false;
			bool extraPiercing = false;
			bool extraEvasion = false;
			Victim.TakeDamage(this.Owner, ref extraDamage, ref extraCrit, ref extraEvasion, ref extraPiercing, this, ref extraOrigDamage, 0, true);
		}
		return true;
	}
}
