/*
 * Grants a timed rate, returned by GetAddCriticalStrike_Value, either to the owner alone or to
 * every targetable unit in the current area, as Param4 chooses. SetParameters reads the duration,
 * rate, effect index and target mode. Active adds the targets, each with an optional effect. Tick
 * removes each target whose duration has passed. The rate and the duration are kept in CryptoFloat
 * fields and used only through their properties.
 */
using UnityEngine;
using Utility;

public class Skill_IncCDAlltemp : Skill
{
    enum ETargetType
    {
        ALL,
        OWNER,
    }


    static readonly string name_IncRate = "Skill_IncCDAlltemp";
    float fIncRate { 
        get { return encryptedIncRate.value; } 
        set { encryptedIncRate.value = value; }
    }
    CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0.0f);

    static readonly string name_ForSeconds = "Skill_IncCDAlltemp_FS";
    float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f);

    int iEffectBuff;

    /// <summary>
    /// The mode stays OWNER unless Param4 names another mode.
    /// </summary>
    ETargetType TargetType = ETargetType.OWNER;
    //-------------------------------------------------------------------------------------------------------
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fIncRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;

        int iEft;
        // If Param3 is not an integer, iEffectBuff keeps its earlier value. On a fresh instance
        // that value is zero, which means no effect.
        if (int.TryParse(Res_Skill.Param3, out iEft))
            iEffectBuff = iEft;


        if (System.String.IsNullOrEmpty(Res_Skill.Param4))
            TargetType = ETargetType.OWNER;
        else
            TargetType = Game.ParseToEnum<ETargetType>(Res_Skill.Param4, true);

        // Three copies of the effect are precached.
        PrecacheEffect(iEffectBuff, 3);
    }
    //-------------------------------------------------------------------------------------------------------
    public override bool IsUsableAI()
    {
		if (! base.IsUsableAI()) return false;
        return Math.IsInRandom(0.9f, 1.0f);
    }
    public override float GetAddCriticalStrike_Value(Unit ut)
    {
        return fIncRate;
    }
    public override bool Active()
    {
        if (!base.Active()) return false;

        if(TargetType == ETargetType.ALL)
        {
            // Only the units present at activation are covered, because Tick never adds newcomers.
            for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
            {
                Unit ut = GC.GetCurrentAreaUnit(i);

                if (Owner.IsCanTarget(ut, true))
                {
                    EPlayEffectPosition ept = EPlayEffectPosition.AttachBone;
                    Effect eff = null;
                    // With no effect index, eff stays null and ept stays AttachBone when both are
                    // passed to AddTarget.
                    if (iEffectBuff > 0)
                        eff = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectBuff, ut, out ept);
                    AddTarget(ut, eff, ept, true);
                }
            }
        }
        else
        {
            EPlayEffectPosition ept = EPlayEffectPosition.AttachBone;
            Effect eff = null;
            if (iEffectBuff > 0)
                eff = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectBuff, Owner, out ept);
            AddTarget(Owner, eff, ept, true);
        }

        return true;
    }

    protected override void Tick()
    {
        //대상 삭제.
        for (int i = 0; i < Targets.Count;/* NULL*/ )
        {
            // A target is removed strictly after StartTime + fForSeconds: with a start at 20 and a
            // duration of 8, it goes on the first tick after 28. After RemoveTarget returns true
            // the index stays put, so the same slot is tested again. A dead owner does not clear
            // the targets here.
            if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
            {
                continue;
            }
            i++;
        }
    }


}
