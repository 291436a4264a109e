/*
 * Lowers the defense of every targetable unit in the area for a fixed time after activation.
 * SetParameters reads the duration, the negative rate and an effect id. Active adds each unit that
 * passes the owner's targeting check, and EnterUnit plays the effect on each new target.
 * GetAddDefense_Rating reports the rate, and Tick drops targets once their duration has passed.
 */
using Utility;

public class Skill_DecDefAlltemp : Skill
{
    private static readonly string name_DecRate = "Skill_DecDefAlltemp";
    private static readonly string name_ForSeconds = "Skill_DecDefAlltemp_FS";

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
    /// 일정시간동안 모든적들의 방어력을 감소합니다.
    /// </summary>
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Param2 is a percentage: 40 becomes -0.4. Param1 is used as seconds as it stands.
        fDecRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * (-0.01f);

        int EffectIndex = 0;
        // A non-integer Param3 leaves iEffectBuff unchanged, 0 initially, which means no effect is
        // played.
        if (int.TryParse(Res_Skill.Param3, out EffectIndex))
            iEffectBuff = EffectIndex;

        PrecacheEffect(iEffectBuff, 3);
    }
    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        // Beyond the base check, AI use also needs Utility.Math.IsInRandom(0.9f, 1f) to return
        // true.
        return Utility.Math.IsInRandom(0.9f, 1f);
    }
    public override float GetAddDefense_Rating(Unit ut)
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

            // No effect is passed here. The effect for each target is created in EnterUnit
            // instead.
            AddTarget(ut, null, EPlayEffectPosition.Feet, true);
        }

        return true;
    }
    public override bool EnterUnit(Unit ut)
    {
        if (base.EnterUnit(ut) == false)
            return false;

        if (iEffectBuff > 0)
        {
            EPlayEffectPosition TargetBone;

            Effect effect = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectBuff, ut, out TargetBone);
            if (effect != null)
                effect.PlayEffect(ut, TargetBone);
        }

        return true;
    }
    #region Tick 관련

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
            // Example: start 3.0 with duration 6 expires once Time.time passes 9.0. After a
            // successful RemoveTarget the index is not advanced, so the same slot is examined
            // again.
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
