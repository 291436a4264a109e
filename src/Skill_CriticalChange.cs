using UnityEngine;
using Utility;

/// <summary>
/// Passive on every ally: when a critical plain attack hits an ally, the owner draws that
/// attacker onto itself with chance fRate.
/// </summary>
public class Skill_CriticalChange : Skill
{
	static readonly string name_Rate = "Skill_CriticalChange_Rate";
	CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0f);
	protected float fRate { get { return encryptedRate.value; } set { encryptedRate.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
	}
	public override void Action() { }
	public override bool IsUsable() { return true; }
	public override bool IsUsableAI() { return true; }
	public override bool IsSkillAttack() { return false; }

	protected override void StartSkill()
	{
		for (int i = 0; i < GC.GetUnitNum(); ++i)
		{
			Unit ut = GC.GetUnit(i);
			if (ut.GetTeamIndex() == Owner.GetTeamIndex() && !ut.isDied)
				AddTarget(ut, null, EPlayEffectPosition.Feet, true);
		}
	}

	/// <summary>The attacker turns on the owner, if the owner still stands and the chance hits.</summary>
	protected void DoAction(Unit Attacker)
	{
		if (Attacker == null || Attacker.isDied || Owner.isDied || !Utility.Math.IsInRandom(fRate, 1)) return;
		Attacker.unitTarget = Owner;
	}

	public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		if (Victim == Owner) return true;
		if ((sk == null || !sk.IsSkillAttack()) && IsCritical) DoAction(Attacker);
		return true;
	}
}
