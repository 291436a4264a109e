/*
 * When cast, tags each unit in the current area that can be targeted, lowering its debuff
 * resistance for a set time, and optionally plays a buff effect on it. SetParameters evaluates the
 * duration from Param1 and the negative rate from Param2, and reads the effect id from Param3.
 * Active does the tagging once. Tick then expires each tag on its own timer, so units tagged
 * together also expire together.
 */
using UnityEngine;

public class Skill_DecRDAlltemp : Skill
{
    static readonly string name_DecRate = "Skill_DecRDAlltemp";
    CryptoFloat encryptedDecRate = new CryptoFloat(name_DecRate, 0f);
    float	fDecRate
    {
        get { return encryptedDecRate.value; }
        set { encryptedDecRate.value = value; }
    }
    static readonly string name_ForSeconds = "Skill_DecRDAlltemp_FS";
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
        // The rate is negated: 10 becomes -0.1.
        fDecRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * -0.01f;

        int iTemp;
        // Unparsable Param3 leaves iEffectBuff unchanged, which is zero unless an earlier call set
        // it, so no effect is created.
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

        // After the base checks, the AI adds a random check with 0.9.
        return Utility.Math.IsInRandom(0.9f, 1f);
    }

    public override float GetAddResistDebuff_Value(Unit ut)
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
                    // The pool's CreateEffect sets the play position through its out parameter,
                    // overriding AttachBone.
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
            // A tag started at 20 with a 4-second duration expires on the first tick after 24.
            // After a removal, i is decremented so the entry now in slot i is still checked.
            if ((Targets[i].StartTime + fForSeconds) < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    --i;
            }
        }
    }
}
