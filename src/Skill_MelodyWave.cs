/*
 * Area attack that hits every targetable unit in the area each time Active fires, scaling each hit
 * by fDamageRate and optionally playing a hit effect on the victim. Action resets a counter that
 * Active increments. When bOnlyLastCC is set, the skill's property rate is returned only on the
 * activation whose count equals fCount, and is 0 on the others. SkillEnd resets the counter again.
 */
using UnityEngine;
using Utility;

public class Skill_MelodyWave : Skill
{
    static readonly string strDamageRate = "Skill_MelodyWave_DamageRate";
    static readonly string strCount = "Skill_MelodyWave_Radius";

    float fDamageRate
    {
        get { return encrypted_DamageRate.value; }
        set { encrypted_DamageRate.value = value; }
    }
    /// <summary>
    /// Set from Param1 and compared with iActiveCont to mark the activation that carries the
    /// property effect.
    /// </summary>
    float fCount
    {
        get { return encrypted_Count.value; }
        set { encrypted_Count.value = value; }
    }
    
    CryptoFloat encrypted_DamageRate = new CryptoFloat(strDamageRate, 0f);
    CryptoFloat encrypted_Count = new CryptoFloat(strCount, 0f);

    /// <summary>
    /// Number of Active calls since the last Action or SkillEnd.
    /// </summary>
    int iActiveCont;

    int iEffIndex_Damage;

	/// <summary>
	/// Param4 of 1 keeps this on and any other number turns it off. An empty or missing Param4
	/// keeps the default of true.
	/// </summary>
	bool bOnlyLastCC = true;
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

		fCount = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        {
            int i;
            if(int.TryParse(Res_Skill.Param3, out i))
            {
                iEffIndex_Damage = i;
            }
        }
        if (0 < iEffIndex_Damage)
        {
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Damage, 3);
        }

		if(!string.IsNullOrEmpty(Res_Skill.Param4))
		{
			bOnlyLastCC = int.Parse(Res_Skill.Param4) == 1 ? true : false;
		}
    }

    public override bool IsUsableAI()
    {
        if (false == base.IsUsableAI())
            return false;

        return Utility.Math.IsInRandom(0.9f, 1f);
    }
    public override void Action()
    {
        base.Action();

        iActiveCont = 0;

    }

    public override bool Active()
    {
        if (false == base.Active())
            return false;

        iActiveCont++;

        // find target
        for (int loop = 0; loop < GC.GetCurrentAreaUnitNum(); ++loop)
        {
            Unit target = GC.GetCurrentAreaUnit(loop);
            if (false == Owner.IsCanTarget(target, false, true, false, true))
                continue;

            GC.Attack(Owner, target, this);
        }

        return true;
    }

    /// <summary>
    /// With bOnlyLastCC set and fCount of 3, the first and second activations return 0 and the
    /// third returns the base rate. With it off, the base rate is returned on every activation.
    /// </summary>
    public override float GetSkillPropertyRate()
    {
		if(bOnlyLastCC)
		{
			if (fCount == iActiveCont)
			{
				return base.GetSkillPropertyRate();
			}

			return 0;
		}

		return base.GetSkillPropertyRate();
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if (0 < iEffIndex_Damage)
        {
            Effect Eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true, 0f, 0f);
            if (null != Eff)
            {
                Eff.PlayEffect(Victim.GetBip001Position());
            }
        }
        return true;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();
        iActiveCont = 0;
    }

}
