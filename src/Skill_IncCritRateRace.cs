/*
 * Keeps an aura on the units of the current area whose race is exactly Race, re-checked on every
 * tick. Matching units that Owner.IsCanTarget accepts are added once. Listed units that stop
 * matching are removed. Each target gets fRate through GetAddCriticalStrikeRate_Value. The skill
 * always reports itself usable, and its Action does nothing.
 */
using UnityEngine;
using System;
using Utility;

public class Skill_IncCritRateRace : Skill
{
    static readonly string name_Rate = "Skill_IncCritRateRace";
    float fRate { 
        get { return encryptedRate.value; } 
        set { encryptedRate.value = value; }
    }
    CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0.0f);

    /// <summary>
    /// Race is Alliance only until SetParameters sets it from Param2.
    /// </summary>
    ResCreature.eRace	Race = ResCreature.eRace.Alliance;
    //-------------------------------------------------------------------------------------------------------
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage, so 8 gives 0.08.
        fRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

        // Param2 must be an integer. Empty or other text makes int.Parse throw.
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
    public override float GetAddCriticalStrikeRate_Value(Unit ut)
    {
        return fRate;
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
            // Once the owner dies, all targets are dropped and no scan happens.
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            // A single lookup decides both whether to add and whether to remove.
            TargetElement te = FindTarget(ut);
            // The race is compared by plain equality, so there is no None wildcard.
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
