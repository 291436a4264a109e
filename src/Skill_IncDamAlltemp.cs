/*
 * On activation, adds every unit of the current area that Owner.IsCanTarget(ut, false) accepts,
 * each with an optional effect. While listed, TakeDamage raises damage by fOriDamage times the
 * rate. Tick expires each target once fForSeconds has passed since its own start. The rate and the
 * duration are kept in CryptoFloat fields.
 */
using UnityEngine;
using Utility;

public class Skill_IncDamAlltemp : Skill
{
    static readonly string name_IncRate = "Skill_IncDamAlltemp";
    float fIncRate { 
        get { return encryptedIncRate.value; } 
        set { encryptedIncRate.value = value; }
    }
    CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0.0f);

    static readonly string name_ForSeconds = "Skill_IncDamAlltemp_FS";
    float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f);

    int iEffectBuff;
    //-------------------------------------------------------------------------------------------------------
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Param2 is a percentage, so 15 gives 0.15.
        fIncRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        int iEft;
        // If Param3 is not an integer, iEffectBuff keeps its earlier value, which is zero and
        // means no effect on a fresh instance.
        if (int.TryParse(Res_Skill.Param3, out iEft))
            iEffectBuff = iEft;
        // Three copies of the effect are precached.
        PrecacheEffect(iEffectBuff, 3);
    }
    //-------------------------------------------------------------------------------------------------------
    public override bool IsUsableAI()
    {
		if (!base.IsUsableAI()) return false;
        return Math.IsInRandom(0.9f, 1.0f);
    }
    public override bool Active()
    {
        if (! base.Active()) return false;
        // Only units present at activation are covered, because nothing adds targets later.
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if (Owner.IsCanTarget(ut, false))
            {
                EPlayEffectPosition ept = EPlayEffectPosition.AttachBone;

                Effect eff = null;
                // Without an effect index, eff is null and ept stays AttachBone.
                if (iEffectBuff > 0)
                    eff = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectBuff, ut, out ept);

                AddTarget(ut, eff, ept, true);
            }
        }

        return true;
    }
    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        // The increase is based on fOriDamage: with fOriDamage 100, fIncRate 0.15 and fDamage 120,
        // fDamage becomes 135. The method always returns true.
        fDamage += fOriDamage * fIncRate;
        return true;
    }
    protected override void Tick()
    {
        //대상 삭제.
        for (int i = 0; i < Targets.Count;/* NULL*/ )
        {
            // A target is removed strictly after StartTime + fForSeconds. After RemoveTarget
            // returns true the same slot is tested again. A dead owner does not clear targets
            // here.
            if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
            {
                continue;
            }
            i++;
        }
    }


}
