/*
 * Lowers the fight-back value of every targetable unit in the area for a fixed time after
 * activation. SetParameters reads the duration, the negated amount and an optional effect id.
 * Active adds each unit that passes the owner's targeting check and attaches an effect when the id
 * is positive. GetAddFightBack_Value reports the amount, and Tick drops targets once their
 * duration is over.
 */
using Utility;

public class Skill_DecFBAlltemp : Skill
{
    private static readonly string name_DecRate = "Skill_DecHPRAlltemp";
    private static readonly string name_ForSeconds = "Skill_DecHPRAlltemp_FS";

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
    /// 일정시간동안 모든 적들의 반격 수치를 감소 시킨다.
    /// </summary>
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // The amount is negated without scaling: a Param2 result of 7 stores -7.
        fDecRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * (-1f);

        int EffectIndex = 0;
        // A Param3 that does not parse leaves iEffectBuff at its previous value, 0 initially, so
        // no effect is created.
        if (int.TryParse(Res_Skill.Param3, out EffectIndex))
            iEffectBuff = EffectIndex;

        PrecacheEffect(iEffectBuff, 3);
    }
    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        // AI use also depends on Utility.Math.IsInRandom(0.9f, 1f) returning true.
        return Utility.Math.IsInRandom(0.9f, 1f);
    }
    public override float GetAddFightBack_Value(Unit ut)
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

            // When no effect id is set, fx stays null and eEffectPos stays AttachBone.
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
            // Example: StartTime 5 with fForSeconds 8 expires after Time.time 13. After a
            // successful RemoveTarget, i is not incremented, so the same slot is tested again.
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
