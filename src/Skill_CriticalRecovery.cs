/*
 * Passive skill acting in PostTakeDamage. When a plain critical attack hits the owner and the roll
 * on fRate succeeds, it removes debuffs at once. It also starts DelayHeal on this component, which
 * after fDelayTime heals the owner by a share of the damage and plays the heal effect.
 */
using System.Collections;
using UnityEngine;
using Utility;

/// <summary>
/// Passive: a critical plain attack on the owner, with chance fRate, heals the owner a share
/// fHealRate of that damage a moment later and removes fRemoveCount debuffs.
/// </summary>
public class Skill_CriticalRecovery : Skill
{
	static readonly string name_Rate = "Skill_CriticalRecovery_Rate";
	static readonly string name_HealRate = "Skill_CriticalRecovery_HealRate";
	CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0f);
	CryptoFloat encryptedHealRate = new CryptoFloat(name_HealRate, 0f);
	protected float fRate { get { return encryptedRate.value; } set { encryptedRate.value = value; } }
	protected float fHealRate { get { return encryptedHealRate.value; } set { encryptedHealRate.value = value; } }
	protected float fRemoveCount;
	/// <summary>
	/// The heal waits 0.3 seconds unless a subclass changes the delay.
	/// </summary>
	protected float fDelayTime = 0.3f;
	int iEffectHeal;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fHealRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		// The debuff count is a raw number, not a percent, and it is truncated to an int when
		// used.
		fRemoveCount = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		// When Param4 is not an integer, iEffectHeal stays 0 and nothing is precached.
		if (int.TryParse(Res_Skill.Param4, out iEffectHeal)) PrecacheEffect(iEffectHeal);
	}
	public override void Action() { }
	public override bool IsUsable() { return true; }
	public override bool IsUsableAI() { return true; }
	public override bool IsSkillAttack() { return false; }
	protected override void StartSkill() { AddTarget(Owner, null, EPlayEffectPosition.Feet, true); }

	protected IEnumerator DelayHeal(Unit target, float fDamage)
	{
		// WaitForSeconds runs on scaled time, so a lower Time.timeScale stretches this delay.
		yield return new WaitForSeconds(fDelayTime);
		// The owner may die during the wait, and then no heal or effect happens.
		if (target == null || target.isDied) yield break;
		// The heal is based on the damage as it was applied: 500 damage at a rate of 0.4 heals
		// 200.
		GC.Heal(Owner, target, fDamage * fHealRate, this);
		Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectHeal, target.thisGameObject, true);
		if (eff != null) eff.PlayEffect(target.GetFeetPosition());
	}

	public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		if (Victim != Owner) return true;
		if ((sk == null || !sk.IsSkillAttack()) && IsCritical && Utility.Math.IsInRandom(fRate, 1))
		{
			StartCoroutine(DelayHeal(Owner, fDamage));
			// The count is truncated, so 2.7 removes 2 debuffs and anything below 1 removes none.
			if (fRemoveCount > 0) Victim.RemoveDebuff_Random((int)fRemoveCount);
		}
		return true;
	}
}
