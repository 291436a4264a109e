/*
 * Passive skill acting in PostTakeDamage. When a plain critical attack hits the owner and the roll
 * on fRate succeeds, the attacker loses a fixed amount of mana.
 */
using UnityEngine;
using Utility;

/// <summary>
/// Passive: when a critical plain attack hits the owner, the attacker loses fManaDrain mana with
/// chance fRate.
/// </summary>
public class Skill_CriticalMPDown : Skill
{
	static readonly string name_Rate = "Skill_CriticalMPDown_Rate";
	static readonly string name_ManaDrain = "Skill_CriticalMPDown_ManaDrain";
	CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0f);
	CryptoFloat encryptedManaDrain = new CryptoFloat(name_ManaDrain, 0f);
	protected float fRate { get { return encryptedRate.value; } set { encryptedRate.value = value; } }
	protected float fManaDrain { get { return encryptedManaDrain.value; } set { encryptedManaDrain.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		// Unlike fRate, the mana amount is not scaled by 0.01: a formula giving 50 drains 50 mana.
		fManaDrain = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
	}
	public override void Action() { }
	public override bool IsUsable() { return true; }
	public override bool IsUsableAI() { return true; }
	public override bool IsSkillAttack() { return false; }
	protected override void StartSkill() { AddTarget(Owner, null, EPlayEffectPosition.Feet, true); }

	public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		// A hit on another unit, or one without an attacker, is ignored.
		if (Victim != Owner || Attacker == null) return true;
		if ((sk == null || !sk.IsSkillAttack()) && IsCritical && Utility.Math.IsInRandom(fRate, 1))
			Attacker.AddMana(-fManaDrain, this);
		return true;
	}
}
