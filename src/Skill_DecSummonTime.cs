/*
 * Applies a negative summon-time rating to each unit of another team that can be targeted, while
 * the owner is alive and spawned. SetParameters turns Param1 into a negative fraction, and Init
 * sets a half-second tick. Each Tick rebuilds the target set. GetAddSummonTime_Rating returns that
 * fraction.
 */
using UnityEngine;

public class Skill_DecSummonTime : Skill
{
    static readonly string name_DecRate = "DecRDAll";
    CryptoFloat encryptedDecRate = new CryptoFloat(name_DecRate, 0f);
    float	fDecRate
    {
        get { return encryptedDecRate.value; }
        set { encryptedDecRate.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // A Param1 of 30 gives -0.3.
        fDecRate = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel) * -0.01f;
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
    public override float GetAddSummonTime_Rating()
    {
        return fDecRate;
    }

    protected override void Tick()
    {
        // A dead or unspawned owner releases every target.
        if (owner.isDied || !owner.isSpawn)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            // Units on the owner's team are skipped outright, so this loop neither adds nor
            // removes them.
            if (ut.GetTeamIndex() == Owner.GetTeamIndex())
                continue;

            if (Owner.IsCanTarget(ut, false, true, false, true))
            {
                // Enemies that pass are added once. Enemies that stop passing are removed.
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
