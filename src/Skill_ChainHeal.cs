using System.Collections.Generic;
using UnityEngine;
using Utility;

/// <summary>
/// Heals up to iMaxCount allies, lowest HP share first: the first gets fHealRate of the owner's
/// attack power, each next one fDecRate less than the one before (Param4: heal effect).
/// </summary>
public class Skill_ChainHeal : Skill
{
	static readonly string name_HealRate = "Skill_ChainHeal_HealRate";
	CryptoFloat encryptedHealRate = new CryptoFloat(name_HealRate, 0f);
	protected float fHealRate { get { return encryptedHealRate.value; } set { encryptedHealRate.value = value; } }
	protected int iMaxCount;
	protected float fDecRate;
	protected int iEffectHeal;
	readonly List<Unit> units = new List<Unit>();

	/// <summary>Orders units by HP share, the most hurt first.</summary>
	public static int CompareLowHPRate(Unit a, Unit b)
	{
		return (a.GetHP() / a.GetMaxHP()).CompareTo(b.GetHP() / b.GetMaxHP());
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fHealRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		iMaxCount = Mathf.Max(1, (int)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel));
		fDecRate = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
		if (int.TryParse(Res_Skill.Param4, out iEffectHeal)) PrecacheEffect(iEffectHeal, iMaxCount);
	}

	public override bool IsSkillAttack() { return false; }

	public override bool Active()
	{
		if (!base.Active()) return false;
		units.Clear();
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			if (ut.GetTeamIndex() == Owner.GetTeamIndex() && !ut.isDied) units.Add(ut);
		}
		units.Sort(CompareLowHPRate);
		float rate = fHealRate;
		for (int i = 0; i < units.Count && i < iMaxCount && rate > 0f; ++i, rate -= fDecRate)
		{
			GC.Heal(Owner, units[i], Owner.GetAttackPower() * rate, this);
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectHeal, units[i].thisGameObject, true);
			if (eff != null) eff.PlayEffect(units[i].GetFeetPosition());
		}
		return true;
	}
}
