/*
 * Lowers critical-strike rate on each targetable unit in the area for a fixed time after
 * activation. SetParameters reads the duration, the negative rate and an optional effect id.
 * Active adds each unit that passes the owner's targeting check and attaches an effect when the id
 * is positive. Tick then drops each target whose start time plus the duration has passed.
 */
using Utility;

public class Skill_DecCRAlltemp : Skill
{
    private static readonly string name_DecRate = "Skill_DecCRAlltemp";
    private static readonly string name_ForSeconds = "Skill_DecCRAlltemp_FS";

    private float fDecRate
    {
        get { return encryptedDecRate.value; }
        set { encryptedDecRate.value = value; }
    }

    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    CryptoFloat encryptedDecRate = new CryptoFloat(name_DecRate, 0);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);

    int iEffectBuff;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Param2 is a percentage: 30 becomes -0.3. Param1 is used as seconds as it stands.
        fDecRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * (-0.01f);

        int EffectIndex = 0;
        // If Param3 is not an integer, iEffectBuff keeps its earlier value, 0 on first use, and no
        // effect is created.
        if (int.TryParse(Res_Skill.Param3, out EffectIndex))
            iEffectBuff = EffectIndex;

        PrecacheEffect(iEffectBuff, 3);
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        // The AI may use it only when the base check passes and Utility.Math.IsInRandom(0.9f, 1f)
        // also returns true.
        return Utility.Math.IsInRandom(0.9f, 1f);
    }
    public override float GetAddCriticalStrikeRate_Value(Unit ut)
    {
        return this.fDecRate;
    }

    public override bool Active()
    {
        if (base.Active() == false)
            return false;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (!Owner.IsCanTarget(ut, false, true, false, true))
                continue;

            EPlayEffectPosition eEffectPos = EPlayEffectPosition.AttachBone;
            Effect fx = null;

            // eEffectPos stays AttachBone unless an effect is requested, in which case
            // CreateEffect supplies the position.
            if (iEffectBuff > 0)
                fx = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectBuff, ut, out eEffectPos);

            AddTarget(ut, fx, eEffectPos, true);
        }

        return true;
    }

    #region Tick 관련.

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
            // Example: StartTime 10 with fForSeconds 5 expires once Time.time exceeds 15.
            // RemoveTarget is called only for expired entries. When it reports success, i is not
            // advanced, so the same slot is checked again; otherwise the loop moves on.
            if ((Targets[i].StartTime + fForSeconds) < UnityEngine.Time.time && RemoveTarget(Targets[i].Target))
            {
                continue;
            }
            else
            {
                i++;
            }
        }
    }

    #endregion

}
