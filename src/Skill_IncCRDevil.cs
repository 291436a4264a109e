/*
 * Keeps an aura on the units of the current area that belong to exactly one race, re-checked on
 * every tick. Units of Race that Owner.IsCanTarget accepts are added. Listed units that fail
 * either test are removed. Each target gets fResistRate through
 * GetAddResistCriticalStrikeRate_Value. The skill always reports itself usable, and its Action
 * does nothing.
 */
using UnityEngine;
using System;
using Utility;

public class Skill_IncCRDevil : Skill
{
    static readonly string name_ResistRate = "Skill_IncCRDevil_Rate";
    float fResistRate { 
        get { return encryptedResistRate.value; } 
        set { encryptedResistRate.value = value; }
    }
    CryptoFloat encryptedResistRate = new CryptoFloat(name_ResistRate, 0.0f);

    /// <summary>
    /// Race is Alliance only until SetParameters overwrites it.
    /// </summary>
    ResCreature.eRace	Race = ResCreature.eRace.Alliance;
    //-------------------------------------------------------------------------------------------------------
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage, so 25 gives 0.25.
        fResistRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

        // There is no fallback for empty text here. Param2 must hold an integer, or int.Parse
        // throws and Race keeps its earlier value.
        Race = (ResCreature.eRace)int.Parse(Res_Skill.Param2);
    }
    //-------------------------------------------------------------------------------------------------------
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime_AutoAI = 0.0f;
        TickTime = 0.5f;
    }
    //-------------------------------------------------------------------------------------------------------
    public override float GetAddResistCriticalStrikeRate_Value(Unit ut)
    {
        return fResistRate;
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
            // A dead owner loses all targets, and the scan is skipped.
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            // The target is looked up once before the branch, and that one result serves both
            // adding and removal.
            TargetElement te = FindTarget(ut);
            // The race must match exactly, with no None wildcard as in the IsNoneOrSameRace
            // filters.
            if (ut.res_Creature.Race == Race && Owner.IsCanTarget(ut, true))
            {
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
