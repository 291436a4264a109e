/*
 * Applies a timed cut to one resistance stat on each unit in the current area that can be targeted
 * at the moment of casting. SetParameters reads the duration, the negative rate and an optional
 * effect id. Active tags each qualifying unit, and Tick releases each unit once its own duration
 * has passed. Units that enter the area after the cast are not picked up.
 */
using UnityEngine;

public class Skill_DecRCRAlltemp : Skill
{
    static readonly string name_DecRate = "Skill_DecRCRAlltemp";
    CryptoFloat encryptedDecRate = new CryptoFloat(name_DecRate, 0f);
    float	fDecRate
    {
        get { return encryptedDecRate.value; }
        set { encryptedDecRate.value = value; }
    }
    static readonly string name_ForSeconds = "Skill_DecRCRAlltemp_FS";
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    float	fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    int iEffectBuff;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fForSeconds = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel);
        // Param2 is a percentage made negative, so 15 becomes -0.15. Param1 is the duration in the
        // same units as Time.time.
        fDecRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * -0.01f;

        int iTemp;
        // If Param3 does not parse, iEffectBuff keeps its previous value (zero at first), and
        // Active then creates no effect.
        if(int.TryParse(this.Res_Skill.Param3, out iTemp))
        {
            iEffectBuff = iTemp;
        }
        PrecacheEffect(iEffectBuff, 3);
    }


    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        // Once the base checks pass, the AI decides by a random check with 0.9.
        return Utility.Math.IsInRandom(0.9f, 1f);
    }

    public override float GetAddResistCriticalStrikeRate_Value(Unit ut)
    {
        return fDecRate;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        for(int i=0;i< GC.GetCurrentAreaUnitNum();i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if(Owner.IsCanTarget(ut, false, true, false, true))
            {
                EPlayEffectPosition PlayEffectPlace = EPlayEffectPosition.AttachBone;
                Effect eff = null;
                if (iEffectBuff > 0)
                {
                    // CreateEffect also reports where the effect plays, replacing the AttachBone
                    // default.
                    eff = EffectPool.instance.CreateEffect((EffectNumber.eFX)this.iEffectBuff, ut, out PlayEffectPlace);
                }
                AddTarget(ut, eff, PlayEffectPlace, true);
            }
        }
        return true;
    }

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; ++i)
        {
            // With fForSeconds 5, a unit tagged at time 10 is released on the first tick after 15.
            // Stepping i back after a successful removal stops an entry that shifts into slot i
            // from being skipped.
            if ((Targets[i].StartTime + fForSeconds) < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    --i;
            }
        }
    }
}
