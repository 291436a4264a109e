using UnityEngine;
using Utility;

/// <summary>
/// Passive: a share fDamageRate of a critical plain attack's final damage on the owner goes back
/// to the attacker, as damage that is neither critical, evaded nor piercing.
/// </summary>
public class Skill_CriticalReflect : Skill
{
	static readonly string name_DamageRate = "Skill_CriticalReflect_DamageRate";
	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
	protected float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
	}
	public override void Action() { }
	public override bool IsUsable() { return true; }
	public override bool IsUsableAI() { return true; }
	public override bool IsSkillAttack() { return false; }
	protected override void StartSkill() { AddTarget(Owner, null, EPlayEffectPosition.Feet, true); }

	public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		if (Owner != Victim || Attacker == null || Attacker.isDied) return true;
		if ((sk == null || !sk.IsSkillAttack()) && IsCritical)
		{
			float reflectDamage = fDamage * fDamageRate, fo = reflectDamage;
			bool bCrit = false, bEva = false, bPierce = false;
			Attacker.TakeDamage(Owner, ref reflectDamage, ref bCrit, ref bEva, ref bPierce, this, ref fo);
		}
		return true;
	}
}
