/*
 * Passive skill whose work lies in PostTakeDamage. After a plain hit lands on the owner, it heals
 * the owner by a share of that damage. It also returns another share to a living attacker as
 * damage, with this skill as the source.
 */
using UnityEngine;
using Utility;

/// <summary>
/// Passive: of every plain attack that hits the owner, a share fAbsorbRate heals the owner and a
/// share fFightBackRate goes back to the attacker.
/// </summary>
public class Skill_AbsorbFightBack : Skill
{
	static readonly string name_AbsorbRate = "Skill_AbsorbFightBack_AbsorbRate";
	static readonly string name_FightBackRate = "Skill_AbsorbFightBack_FightBackRate";
	CryptoFloat encryptedAbsorbRate = new CryptoFloat(name_AbsorbRate, 0f);
	CryptoFloat encryptedFightBackRate = new CryptoFloat(name_FightBackRate, 0f);
	protected float fAbsorbRate { get { return encryptedAbsorbRate.value; } set { encryptedAbsorbRate.value = value; } }
	protected float fFightBackRate { get { return encryptedFightBackRate.value; } set { encryptedFightBackRate.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Both parameters are percents: a formula giving 20 becomes 0.2.
		fAbsorbRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fFightBackRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
	}
	public override void Action() { }
	public override bool IsUsable() { return true; }
	public override bool IsUsableAI() { return true; }
	public override bool IsSkillAttack() { return false; }
	protected override void StartSkill() { AddTarget(Owner, null, EPlayEffectPosition.Feet, true); }

	public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		// Damage from other units, evaded hits, hits of zero or less and skill attacks are all
		// ignored.
		if (Victim != Owner || bEvasion || fDamage <= 0f || (sk != null && sk.IsSkillAttack())) return true;
		// A lethal hit is not healed back: the owner falls.
		if (fAbsorbRate > 0f && Owner.GetHP() > 0.0) GC.Heal(Owner, Owner, fDamage * fAbsorbRate, this);
		// Checking sk against this keeps damage that this skill dealt from being returned again.
		if (fFightBackRate > 0f && Attacker != null && !Attacker.isDied && sk != this)
		{
			// The returned amount also serves as its own original damage: a 400 hit at rate 0.25
			// sends 100 back.
			float back = fDamage * fFightBackRate, fo = back;
			// The returned damage starts out non-critical, unevaded and non-piercing, and
			// TakeDamage may change these flags through ref.
			bool bCrit = false, bEva = false, bPierce = false;
			Attacker.TakeDamage(Owner, ref back, ref bCrit, ref bEva, ref bPierce, this, ref fo, 0, false);
		}
		return true;
	}
}
