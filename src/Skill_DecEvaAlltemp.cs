/*
 * Lowers the evasion of every targetable unit in the area for a fixed time after activation.
 * SetParameters reads the duration, the negative rate and an optional effect id. Active adds each
 * unit that passes the owner's targeting check and attaches an effect when the id is positive.
 * GetAddEvasion_Value reports the rate, and Tick removes targets whose time has passed.
 */
using Utility;

public class Skill_DecEvaAlltemp : Skill
{
    private static readonly string name_DecRate = "Skill_DecEvaAlltemp";
    private static readonly string name_ForSeconds = "Skill_DecEvaAlltemp_FS";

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
    /// <summary>
    /// 일정 시간동안 모든 적들의 회피율을 떨어 뜨립니다.
    /// </summary>
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Param2 is a percentage: 35 becomes -0.35. Param1 is the duration in seconds.
        fDecRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * (-0.01f);

        int EffectIndex = 0;
        // When Param3 does not parse as an integer, iEffectBuff keeps its previous value, 0 at
        // first, and no effect is created.
        if (int.TryParse(Res_Skill.Param3, out EffectIndex))
            iEffectBuff = EffectIndex;

        PrecacheEffect(iEffectBuff, 3);
    }
    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        // The AI additionally requires Utility.Math.IsInRandom(0.9f, 1f) to return true.
        return Utility.Math.IsInRandom(0.9f, 1f);
    }
    /// <summary>
    /// Every target gets the same rate, whatever ut is.
    /// </summary>
    public override float GetAddEvasion_Value(Unit ut)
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

            // The effect position comes from CreateEffect only when an effect id is set; otherwise
            // AttachBone is passed with a null effect.
            if (iEffectBuff > 0)
                fx = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectBuff, ut, out eEffectPos);

            AddTarget(ut, fx, eEffectPos, true);
        }

        return true;
    }

    #region Tick 관련

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
            // Example: StartTime 20 with fForSeconds 4 expires after Time.time 24. The index stays
            // put after a successful removal so that the same slot is rechecked.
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
