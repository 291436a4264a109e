/*
 * PostTakeDamage calls CreateShield after a qualifying hit on the owner, and TakeDamage then
 * absorbs later damage from the dShield pool until the pool is spent or fShieldEndTime passes.
 * EndShield empties the pool and turns off the effect. The two hooks share only dShield,
 * fShieldEndTime and ShieldEffect, and subclasses reuse CreateShield with other triggers.
 */
using UnityEngine;
using Utility;

/// <summary>
/// Passive: a critical plain attack on the owner, with chance fRate, raises a shield that takes
/// up to fShieldRate of the owner's max HP in damage for fForSeconds.
/// </summary>
public class Skill_CriticalShield : Skill
{
	static readonly string name_Rate = "Skill_CriticalShield_Rate";
	static readonly string name_ShieldRate = "Skill_CriticalShield_ShieldRate";
	CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0f);
	CryptoFloat encryptedShieldRate = new CryptoFloat(name_ShieldRate, 0f);
	protected float fRate { get { return encryptedRate.value; } set { encryptedRate.value = value; } }
	protected float fShieldRate { get { return encryptedShieldRate.value; } set { encryptedShieldRate.value = value; } }
	protected float fForSeconds;
	double dShield;
	float fShieldEndTime;
	Effect ShieldEffect;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fShieldRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
	}
	public override void Action() { }
	public override bool IsUsable() { return true; }
	public override bool IsUsableAI() { return true; }
	public override bool IsSkillAttack() { return false; }
	protected override void StartSkill() { AddTarget(Owner, null, EPlayEffectPosition.Feet, true); }

	protected void CreateShield()
	{
		// The pool is max HP times the rate: 10000 max HP with Param2 of 20 gives 0.2 and a 2000
		// pool. A new trigger resets both the pool and the end time instead of adding to them.
		dShield = Owner.GetMaxHP() * fShieldRate;
		fShieldEndTime = Time.time + fForSeconds;
		// Only one effect is kept, so a refresh while the shield is showing reuses the one already
		// playing.
		if (ShieldEffect == null)
		{
			Skill.EPlayEffectPosition ePos;
			ShieldEffect = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Shield, Owner, out ePos);
			if (ShieldEffect != null) ShieldEffect.PlayEffect(Owner, ePos);
		}
	}

	void EndShield()
	{
		dShield = 0;
		if (ShieldEffect != null) ShieldEffect.TurnOffEffect(0.1f);
		ShieldEffect = null;
	}

	public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
	{
		// An expired shield is cleared only here, on the owner's next hit, so its effect stays
		// visible until then.
		if (Victim != Owner || dShield <= 0) return true;
		if (Time.time > fShieldEndTime) { EndShield(); return true; }
		// Absorbs at most what is left: with 1500 left, a 500 hit leaves 1000 and passes 0 damage,
		// while a 2500 hit passes 1000 on and ends the shield.
		double absorbed = System.Math.Min(dShield, fDamage);
		dShield -= absorbed;
		fDamage -= (float)absorbed;
		if (dShield <= 0) EndShield();
		return true;
	}

	public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		if (Owner != Victim) return true;
		if ((sk == null || !sk.IsSkillAttack()) && IsCritical && Utility.Math.IsInRandom(fRate, 1))
			CreateShield();
		return true;
	}
}
