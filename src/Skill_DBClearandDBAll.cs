/*
 * Casts a cleanse that removes every debuff from each unit in the current area the owner can
 * target, and registers each of those units as a target. Entering a target gives it debuff
 * immunity and plays an optional effect on it. Tick later drops each target once it has been held
 * longer than the duration evaluated from Param1. The AI accepts the skill only when at least one
 * eligible unit carries a debuff.
 */
using UnityEngine;

public class Skill_DBClearandDBAll : Skill
{
	const string name_ForSeconds = "Skill_DBClearandDBAll_Seconds";
	private float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}

	int iEffectDamage = 0;

	private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		int iTemp;
		// Param2 is optional; if it does not parse as an integer, iEffectDamage keeps its value
		// and no per-target effect is shown while it is zero or below.
		if (int.TryParse(Res_Skill.Param2, out iTemp))
		{
			iEffectDamage = iTemp;
		}

		if (iEffectDamage > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 2);
		}
		Singleton<EffectPool>.instance.ForcePrecache(1027, 2);
	}

	// Init is called when Skill is created 
	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
	}

    public override bool Active()
    {
        if (!base.Active())
            return false;

        for (int iTarget = 0; iTarget < GC.GetCurrentAreaUnitNum(); iTarget++)
        {
            Unit Target = GC.GetCurrentAreaUnit(iTarget);
            if (!Owner.IsCanTarget(Target, true, true, false, true, false))
                continue;

            Target.RemoveDebuff_All();
            AddTarget(Target, null, EPlayEffectPosition.Feet);
        }

        return true;
    }

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
			return false;

        int iActiveCount = 0;
		for (int iTarget = 0; iTarget < GC.GetCurrentAreaUnitNum(); iTarget++)
		{
			Unit Target = GC.GetCurrentAreaUnit(iTarget);
			if (!Owner.IsCanTarget(Target, true, true, false, true, false))
				continue;

            if (Target.GetNum_Debuff() > 0)
            {
                iActiveCount++;
            }
		}

		// Two or more debuffed eligible units always qualify, exactly one falls to a random check,
		// and none rejects the skill.
		if (iActiveCount > 1)
        {
			return true;
        }
		if (iActiveCount > 0)
        {
			return Utility.Math.IsInRandom(0.3f, 1f);
        }

		return false;
	}

	public override bool EnterUnit(Unit ut)
	{
		if (!base.EnterUnit(ut))
			return false;

		ut.SetImmunityDebuff();
		if (iEffectDamage > 0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, ut.thisGameObject, true, false, true);
			if (eff != null)
			{
				eff.PlayEffect(ut.GetCenterPosition());
			}
		}

		return true;
	}


	public override bool IsImmunityDebuff(Unit ut)
    {
        return true;
	}


	protected override void Tick()
    {
		for (int i = 0; i < Targets.Count;)
		{
            // Example: with fForSeconds 5 and a target added at 10 s, the first tick after 15 s
            // removes it. The index is not advanced after a successful RemoveTarget, so that slot
            // is checked again. It advances only when the entry is kept or the removal fails.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
			}
			i++;
		}
	}
}
