/*
 * Aura passive: every half second it adds each unit in the current area that the owner can target
 * and removes any listed unit it no longer can, and it reports a negative hit rating value for
 * every unit other than the owner. When the owner dies all targets are dropped.
 */
using UnityEngine;

public class Skill_HitRatingDebuffDown : Skill
{
    private CryptoFloat encHitRatingDebuffRate = new CryptoFloat(name_DebuffRate, 0f);
    private static readonly string name_DebuffRate = "SkillHitRatingDebuffRate";

    private float fHitRatingDebuffRate
    {
        get { return encHitRatingDebuffRate.value; }
        set { encHitRatingDebuffRate.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 is a percentage turned negative, so 20 becomes -0.2.
        fHitRatingDebuffRate = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * -0.01f;
    }

    public override void Action()
    {

    }

    public override bool IsUsable() { return (true); }
    public override bool IsUsableAI() { return (true); }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0.5f;
        TickTime_AutoAI = 0f;
    }

    public override float GetAddHitRating_Debuff_Value(Unit ut)
    {
        if (ut != Owner) { return fHitRatingDebuffRate; }
        else { return 0f; }
    }

    override protected void Tick()
    {
        if (owner.isDied == true)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit CurTarget = GC.GetCurrentAreaUnit(i);
            // The lookup runs before the check so both branches use it: add only if missing,
            // remove only if present, so this loop never adds a unit twice.
            Skill.TargetElement TempElement = FindTarget(CurTarget);

            if (Owner.IsCanTarget(CurTarget) == true)
            {
                if (TempElement == null)
                {
                    AddTarget(CurTarget, null, Skill.EPlayEffectPosition.Feet, false, false);
                }
            }
            else
            {
                if (TempElement != null)
                {
                    RemoveTarget(CurTarget);
                }
            }
        }
    }
}
