/*
 * Keeps a negative debuff-resistance value on each unit in the current area that matches the race
 * filter and can be targeted, while the owner lives. SetParameters reads the rate and the race,
 * and Init sets a half-second tick. Each Tick adds newly qualifying units and drops units that no
 * longer qualify. GetAddResistDebuff_Value returns that one negative fraction for any unit. The
 * skill has no active use: Action is empty and both usable checks always pass.
 */
using UnityEngine;

public class Skill_DecRDAll : Skill
{
    static readonly string name_DecRate = "DecRDAll";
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

        // A Param1 of 25 yields -0.25.
        fDecRate = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel) * -0.01f;

        // With no Param2 the race is None. Otherwise the text is parsed as an integer race value,
        // and non-numeric text throws.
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

    public override float GetAddResistDebuff_Value(Unit ut)
    {
        return fDecRate;
    }

    protected override void Tick()
    {
        // When the owner dies, every target is released and the scan is skipped.
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }



        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            // FindTarget stops a unit from being added twice. A tagged unit that fails either
            // check is removed on this pass.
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
