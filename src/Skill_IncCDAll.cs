/*
 * Keeps a standing aura on the units of the current area. On every tick it adds each unit that
 * passes the race filter and Owner.IsCanTarget, and removes any listed unit that no longer passes.
 * Each target gets the rate returned by GetAddCriticalStrike_Value. The skill always reports
 * itself usable and not an attack, and its Action does nothing.
 */
using UnityEngine;
using System;
using Utility;

public class Skill_IncCDAll : Skill
{
    static readonly string name_IncRate = "Skill_IncCDAll_IncRate";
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

        // Param1 is a percentage, so 15 gives 0.15.
        fIncRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        // An empty Param2 leaves Race at None for IsNoneOrSameRace. Otherwise Param2 must be an
        // integer, because int.Parse throws on anything else.
        if (System.String.IsNullOrEmpty(Res_Skill.Param2))
            Race = ResCreature.eRace.None;
        else
            Race = (ResCreature.eRace)int.Parse( Res_Skill.Param2 );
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
        // The owner is added here with the last argument true, while Tick adds area units with
        // false.
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }
    public override bool IsSkillAttack()
    {
        return false;
    }
    public override float GetAddCriticalStrike_Value(Unit ut)
    {
        return fIncRate;
    }
    protected override void Tick()
    {
        // Once the owner is dead, every target is removed and the area scan stops.
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if (IsNoneOrSameRace(ut, Race) && Owner.IsCanTarget(ut, true))
            {
                TargetElement te = FindTarget(ut);
                // Units already on the list are left alone, so no unit is added twice.
                if (te == null)
                {
                    AddTarget(ut, null, EPlayEffectPosition.Feet, false);
                }
            }
            else
            {
                TargetElement te = FindTarget(ut);
                // A unit that fails either check is dropped only if it is currently listed.
                if (te != null) RemoveTarget(ut);
            }
        }
    }
}
