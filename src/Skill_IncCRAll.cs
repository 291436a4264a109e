/*
 * Keeps a standing aura on the units of the current area, re-checked on every tick. A unit that
 * passes the race filter and Owner.IsCanTarget is added if it is not already listed. A listed unit
 * that fails either check is removed. Each target receives the rate returned by
 * GetAddCriticalStrikeRate_Value. The skill always reports itself usable and not an attack, and
 * its Action does nothing.
 */
using UnityEngine;
using System;
using Utility;

public class Skill_IncCRAll : Skill
{
    static readonly string name_IncRate = "Skill_IncCRAll_IncRate";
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

        // Param1 is a percentage, so an evaluated 10 gives 0.1.
        fIncRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        // An empty Param2 leaves Race at None for IsNoneOrSameRace. Any other text must be an
        // integer, or int.Parse throws.
        if (System.String.IsNullOrEmpty(Res_Skill.Param2))
            Race = ResCreature.eRace.None;
        else
            Race = (ResCreature.eRace)int.Parse(Res_Skill.Param2);
    }
    //-------------------------------------------------------------------------------------------------------
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0.5f;
        TickTime_AutoAI = 0;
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
    protected override void StartSkill()
    {
        // StartSkill puts the owner on the list first. Area units join later through Tick.
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }
    public override bool IsSkillAttack()
    {
        return false;
    }
    public override float GetAddCriticalStrikeRate_Value(Unit ut)
    {
        return fIncRate;
    }
    protected override void Tick()
    {
        if (owner.isDied)
        {
            // After the owner dies, all targets are removed and the area is not scanned.
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if (IsNoneOrSameRace(ut, Race) && Owner.IsCanTarget(ut, true))
            {
                TargetElement te = FindTarget(ut);
                // The FindTarget check keeps a unit from being added twice across ticks.
                if (te == null)
                {
                    AddTarget(ut, null, EPlayEffectPosition.Feet, false);
                }
            }
            else
            {
                TargetElement te = FindTarget(ut);
                // A unit that no longer qualifies is removed only if it is currently listed.
                if (te != null) RemoveTarget(ut);
            }
        }
    }
}
