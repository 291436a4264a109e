/*
 * Grants a timed rate, returned by GetAddCriticalStrikeRate_Value, either to the owner or to every
 * targetable unit in the current area, as Param4 chooses. SetParameters fills the
 * CryptoFloat-backed duration and rate, the effect index and the mode. Active adds the targets,
 * each with an optional effect. Tick expires each target on its own start time.
 */
using UnityEngine;
using Utility;

public class Skill_IncCRAlltemp : Skill
{
    enum ETargetType
    {
        ALL,
        OWNER,
    }

    static readonly string name_IncRate = "Skill_IncCRAlltemp";
    float fIncRate { 
        get { return encryptedIncRate.value; } 
        set { encryptedIncRate.value = value; }
    }
    CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0.0f);

    static readonly string name_ForSeconds = "Skill_IncCRAlltemp_FS";
    float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f);

    int iEffectBuff;

    /// <summary>
    /// The mode stays OWNER unless a non-empty Param4 is given.
    /// </summary>
    ETargetType TargetType = ETargetType.OWNER;
    //-------------------------------------------------------------------------------------------------------
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Param2 is a percentage, so an evaluated 5 gives 0.05.
        fIncRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;

        int iEft;
        // If Param3 is not an integer, iEffectBuff keeps its earlier value, which is zero and
        // means no effect on a fresh instance.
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
        if (!base.IsUsableAI()) return false;
        return Math.IsInRandom(0.9f, 1.0f);
    }
    public override float GetAddCriticalStrikeRate_Value(Unit ut)
    {
        return fIncRate;
    }
    public override bool Active()
    {
        if (!base.Active()) return false;
        
        if (TargetType == ETargetType.ALL)
        {
            // Only the units in the area at activation are added. Later arrivals get nothing,
            // because Tick never adds targets.
            for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
            {
                Unit ut = GC.GetCurrentAreaUnit(i);

                if (Owner.IsCanTarget(ut, true))
                {
                    EPlayEffectPosition ept = EPlayEffectPosition.AttachBone;
                    
                    Effect eff = null;
                    // Without an effect index, eff stays null and ept keeps AttachBone.
                    if( iEffectBuff > 0)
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
            // With a start at 3 and a duration of 10, the target is removed on the first tick
            // after Time.time 13. After RemoveTarget returns true the index is not advanced.
            // Targets are not cleared here when the owner dies.
            if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
            {
                continue;
            }
            i++;
        }
    }

}
