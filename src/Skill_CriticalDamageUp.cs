/*
 * Passive skill that acts in PreAttack, before the owner's damage is applied. When a plain attack
 * of the owner is critical and the roll on fRate succeeds, it adds a share of the original damage.
 */
using UnityEngine;
using Utility;

/// <summary>
/// Passive: a critical plain attack of the owner deals, with chance fRate, a share fDamageRate of
/// its original damage more.
/// </summary>
public class Skill_CriticalDamageUp : Skill
{
	static readonly string name_Rate = "Skill_CriticalDamageUp_Rate";
	static readonly string name_DamageRate = "Skill_CriticalDamageUp_DamageRate";
	CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0f);
	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
	protected float fRate { get { return encryptedRate.value; } set { encryptedRate.value = value; } }
	protected float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Both parameters are percents, so a formula giving 30 becomes 0.3.
		fRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
	}
	public override void Action() { }
	public override bool IsUsable() { return true; }
	public override bool IsUsableAI() { return true; }
	public override bool IsSkillAttack() { return false; }
	protected override void StartSkill() { AddTarget(Owner, null, EPlayEffectPosition.Feet, true); }

	public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
	{
		// Only the owner's own attacks are raised, even though the hook runs for other attackers
		// too.
		if (Attacker != Owner) return true;
		if ((sk == null || !sk.IsSkillAttack()) && IsCritical && Utility.Math.IsInRandom(fRate, 1))
			fDamage = fDamage + fOrigDamage * fDamageRate;
		return true;
	}
}
