/*
 * On cast, lowers piercing resistance for a fixed time on each unit in the current area that can
 * be targeted, with an optional effect on each one. SetParameters reads the duration from Param1,
 * the negative rate from Param2 and the effect id from Param3. Active tags the units once. Tick
 * removes each tag after its duration, measured from that tag's StartTime.
 */
using UnityEngine;

public class Skill_DecRPAlltemp : Skill
{
    static readonly string name_DecRate = "Skill_DecRPAlltemp";
    static readonly string name_ForSeconds = "Skill_DecRPAlltemp_FS";
    CryptoFloat encryptedDecRate = new CryptoFloat(name_DecRate, 0f);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    float	fDecRate
    {
        get { return encryptedDecRate.value; }
        set { encryptedDecRate.value = value; }
    }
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
        // Param2 of 30 becomes -0.3 after scaling and negation.
        fDecRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * -0.01f;

        int iTemp;
        // A Param3 that fails to parse leaves iEffectBuff as it was, zero by default, and Active
        // then skips effect creation.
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

        // The AI casts only when the base checks pass and a random check with 0.9 succeeds.
        return Utility.Math.IsInRandom(0.9f, 1f);
    }

    public override float GetAddResistPiercing_Value(Unit ut)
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
                    // The out parameter replaces the AttachBone default with the position the pool
                    // chooses.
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
            // A tag from time 8 with fForSeconds 3 is released on the first tick after 11.
            // Decrementing i after a removal keeps the following entry from being skipped.
            if ((Targets[i].StartTime + fForSeconds) < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    --i;
            }
        }
    }
}
