/*
 * Lowers piercing resistance on each unit in the current area that passes the race filter and can
 * be targeted, for as long as the owner lives. SetParameters turns Param1 into a negative fraction
 * and Param2 into a race. Init ticks every half second, and each Tick re-checks every unit in the
 * area against the filter, adding or removing targets. GetAddResistPiercing_Value returns the same
 * negative value for every unit.
 */
using UnityEngine;

public class Skill_DecRPAll : Skill
{
    static readonly string name_DecRate = "DecRPAll";
    CryptoFloat encryptedDecRate = new CryptoFloat(name_DecRate, 0f);
    float	fDecRate
    {
        get { return encryptedDecRate.value; }
        set { encryptedDecRate.value = value; }
    }

    ResCreature.eRace Race;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // The evaluated percentage is scaled and negated, so 40 gives -0.4.
        fDecRate = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel) * -0.01f;

        // Missing Param2 disables race filtering. A present value is read with int.Parse, which
        // throws on non-numeric text.
        if (string.IsNullOrEmpty(this.Res_Skill.Param2))
        {
            Race = ResCreature.eRace.None;
        }
        else
        {
            Race = (ResCreature.eRace)int.Parse(this.Res_Skill.Param2);
        }
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC
                                , float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0.5f;
        TickTime_AutoAI = 0f;
    }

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

    public override bool IsSkillAttack()
    {
        return false;
    }

    public override float GetAddResistPiercing_Value(Unit ut)
    {
        return fDecRate;
    }

    protected override void Tick()
    {
        // A dead owner clears all targets before any scanning.
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }



        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            // A unit is added only if FindTarget has no entry for it, and is removed only if one
            // exists, so the target set mirrors the current checks.
            if (IsNoneOrSameRace(ut, Race) && Owner.IsCanTarget(ut, false, true, false, true))
            {
                TargetElement te = FindTarget(ut);
                if (te == null)
                {
                    AddTarget(ut, null, EPlayEffectPosition.Feet);
                }
            }
            else
            {
                TargetElement te = FindTarget(ut);
                if (te != null)
                {
                    RemoveTarget(ut);
                }
            }
        }
    }
}
