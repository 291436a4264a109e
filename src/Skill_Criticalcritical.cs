/*
 * PostTakeDamage sets the shared fSkillActive flag on a qualifying hit, and PreAttack spends it on
 * the owner's next plain attack. The two hooks pass state only through that one value.
 */
using UnityEngine;
using Utility;

/// <summary>
/// Passive: a critical plain attack on the owner, with chance fRate, readies a counter (fSkillActive);
/// the owner's next plain attack is then a critical one.
/// </summary>
public class Skill_Criticalcritical : Skill
{
	static readonly string name_Rate = "Skill_Criticalcritical_Rate";
	static readonly string name_Active = "Skill_Criticalcritical_Active";
	CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0f);
	CryptoFloat encryptedActive = new CryptoFloat(name_Active, 0f);
	protected float fRate { get { return encryptedRate.value; } set { encryptedRate.value = value; } }
	protected float fSkillActive { get { return encryptedActive.value; } set { encryptedActive.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		// Resetting here drops any readied counter whenever the level parameters are applied
		// again.
		fSkillActive = 0;
	}
	public override void Action() { }
	public override bool IsUsable() { return true; }
	public override bool IsUsableAI() { return true; }
	public override bool IsSkillAttack() { return false; }
	protected override void StartSkill() { AddTarget(Owner, null, EPlayEffectPosition.Feet, true); }

	public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
	{
		// Skill attacks leave the flag set, so it keeps waiting for a plain attack.
		if (Attacker != Owner || fSkillActive <= 0 || (sk != null && sk.IsSkillAttack())) return true;
		// An attack that is already critical keeps its damage, and only a non-critical one is
		// upgraded: crit strike 150 turns 100 damage into 100 × 2.5 = 250, and a negative crit
		// strike adds no bonus.
		if (!IsCritical)
		{
			IsCritical = true;
			fDamage = fDamage * (1f + Mathf.Max(0f, Owner.GetCriticalStrike()) / 100f);
		}
		// Cleared whether or not the attack was upgraded, so one trigger affects exactly one
		// attack.
		fSkillActive = 0;
		return true;
	}

	public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		if (Victim != Owner) return true;
		if ((sk == null || !sk.IsSkillAttack()) && IsCritical && Utility.Math.IsInRandom(fRate, 1))
			fSkillActive = 1;
		return true;
	}
}
