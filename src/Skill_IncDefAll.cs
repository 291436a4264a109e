/*
 * Keeps a defense aura on the units of the current area, re-checked on every tick. A unit that
 * passes the race filter and Owner.IsCanTarget is added if it is not already listed. A listed unit
 * that fails is removed. Each target gets fIncRate through GetAddDefense_Rating. The skill always
 * reports itself usable, and its Action does nothing.
 */
using UnityEngine;
using System;
using Utility;

public class Skill_IncDefAll : Skill
{
    static readonly string name_IncRate = "Skill_IncDefAll_IncRate";
    float fIncRate { 
        get { return encryptedIncRate.value; } 
        set { encryptedIncRate.value = value; }
    }
    CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0.0f);

    ResCreature.eRace	Race;
    //-------------------------------------------------------------------------------------------------------
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage, so an evaluated 30 gives 0.3.
        fIncRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        // An empty Param2 leaves Race at None for IsNoneOrSameRace. Other text must be an integer,
        // or int.Parse throws.
        if (System.String.IsNullOrEmpty(Res_Skill.Param2))
            Race = ResCreature.eRace.None;
        else
            Race = (ResCreature.eRace)int.Parse( Res_Skill.Param2 );

    }
    //-------------------------------------------------------------------------------------------------------
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime_AutoAI = 0.0f;
        TickTime = 0.5f;
    }
    //-------------------------------------------------------------------------------------------------------
    public override float GetAddDefense_Rating(Unit ut)
    {
        // The same value is returned whatever unit is passed in.
        return fIncRate;
    }
    //-------------------------------------------------------------------------------------------------------
    public override void Action()
    {
    }
    public override bool IsUsable()
    {
        return true;
    }
    public override bool IsUsableAI()
    {
        return true;
    }

    protected override void Tick()
    {
        if (owner.isDied)
        {
            // After the owner dies, every target is removed and the scan is skipped.
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            // The lookup is done before the race and target checks, so one result serves both
            // branches.
            TargetElement te = FindTarget(ut);
            if (IsNoneOrSameRace(ut, Race) && Owner.IsCanTarget(ut, true))
            {
                // Listed units are not added again.
                if (te == null)
                {
                    AddTarget(ut, null, EPlayEffectPosition.Feet, false);
                }
            }
            else
            {
                if (te != null) RemoveTarget(ut);
            }
        }
    }
}
