/*
 * Implements an area skill that hits units within the owner's sight radius and scales each hit by
 * how far the victim stands from the owner. SetParameters loads three ring radii and four damage
 * rates from the skill resource. Active hands the attack to GC.AttackRadius centred on the owner's
 * feet. Each resulting hit comes back through CalcSkillDamage, which picks the rate for the first
 * ring containing the victim and plays a hit effect on it.
 */
using UnityEngine;
using Utility;

/// <summary>
/// Earth Quake Skill.
/// - Attacks all units in sight; the damage rate depends on the victim's distance.
/// </summary>
public class Skill_EarthQuake : Skill
{
	private static readonly string name_DamageRate = "Skill_EarthQuake_DamageRate";
	/// <summary>
	/// Holds one more entry than fRadius: index 3 is the fallback rate for victims outside all
	/// three radii.
	/// </summary>
	float[] fDamages = new float[4];
	float[] fRadius = new float[3];
	int iEffectDamage = 2007;
	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fRadius[0] = (float)(MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel));
		fRadius[1] = (float)(MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel));
		fRadius[2] = (float)(MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel));
		
		// Resource values are percentages, so 50 becomes a 0.5 damage multiplier.
		fDamages[0] = (float)(MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel)) * 0.01f;
		fDamages[1] = (float)(MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel)) * 0.01f;
		fDamages[2] = (float)(MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel)) * 0.01f;
		fDamages[3] = (float)(MathEvaluator.Evaluate(Res_Skill.Param7, fSkillLevel)) * 0.01f;

		// A non-numeric Param8 leaves the effect index at 0, so the field's initial value is
		// always replaced here.
		if (!int.TryParse(Res_Skill.Param8, out iEffectDamage)) iEffectDamage = 0;
		
		Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 3);
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI()) return false;
		
		// The AI considers the skill only when at least one unit of another team is in the current
		// area; otherwise it returns false.
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			if (ut.GetTeamIndex() != Owner.GetTeamIndex()) return Math.IsInRandom(0.9f, 1f);
		}
		return false;
	}

	public override bool Active()
	{
		if (!base.Active()) return false;

		GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), Owner.GetSight());
		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// Hits from anyone other than the owner pass through with step 0 and unchanged damage.
		if (Attacker != Owner)
		{
			iStep = 0; 
			return true; // 스킬에 의한 데미지가 아니라면 통과
		}

		float fConf = fDamages[3];
		// Radii are checked in index order and the first match wins, so they must be ascending for
		// the nearest ring to apply. For example, with radii 2, 4 and 6, a victim 3 away gets
		// fDamages[1] and a victim 7 away keeps fDamages[3].
		for (int i = 0; i < fRadius.Length; ++i)
		{
			if (Victim.IsInRadius(Attacker.GetFeetPosition(), fRadius[i]))
			{
				fConf = fDamages[i];
				break;
			}
		}
		
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fConf, out iStep);
		
		Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, null, false, false, false, 0f, 0f);
		if (eff != null) eff.PlayEffect(Victim.GetCenterPosition());
		
		return true;
	}
}	// Skill_EarthQuake
