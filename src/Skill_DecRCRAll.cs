/*
 * Lowers one resistance stat on every unit in the current area that matches the race filter and
 * can be targeted, for as long as the owner is alive. There is no cast step. SetParameters turns
 * the level formula into a negative fraction and reads the race filter, and Init sets a
 * half-second tick. Each Tick rebuilds the target set from the area's units.
 * GetAddResistCriticalStrikeRate_Value returns the same negative fraction whichever unit is asked
 * about.
 */
using UnityEngine;

public class Skill_DecRCRAll : Skill
{
    static readonly string name_DecRate = "DecRCRAll";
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

        // Param1 is a percentage that is made negative, so 20 at this level becomes -0.2.
        fDecRate = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel) * -0.01f;

        // An empty Param2 means no race filter. Any other value must parse as an integer, or
        // int.Parse throws.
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

    public override float GetAddResistCriticalStrikeRate_Value(Unit ut)
    {
        return fDecRate;
    }

    protected override void Tick()
    {
        // A dead owner releases every target, so the reduction ends with it.
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        

        for(int i=0;i< GC.GetCurrentAreaUnitNum();i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            // Matching units are added only once, because FindTarget keeps duplicates out. Units
            // that stop matching are removed, so the set follows units as they move or change
            // state.
            if(IsNoneOrSameRace(ut, Race) && Owner.IsCanTarget(ut, false, true, false, true))
            {
                TargetElement te = FindTarget(ut);
                if(te==null)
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
