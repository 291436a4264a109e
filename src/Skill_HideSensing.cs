/*
 * Every two seconds, this passive gathers units on the owner's team whose feet lie within the
 * level-scaled distance of the owner's feet, drops those that moved out of range, and gives each
 * living one a detect time reaching one second past the next tick. Range membership and detection
 * both run through the Targets list, which StartSkill seeds with the owner.
 */
using UnityEngine;

public class Skill_HideSensing : Skill
{
    private CryptoFloat encryptedDistVal = new CryptoFloat(name_DistVal, 0f);

    private static readonly string name_DistVal = "Skill_HideSensing_DistVal";

    protected float fMaxDistVal
    {
        get { return encryptedDistVal.value; }
        set { encryptedDistVal.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is the reach in world units, compared against the feet-to-feet distance in Tick.
        fMaxDistVal = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel));
    }

    override public void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 2f;
        TickTime_AutoAI = 0f;
    }

    public override bool IsUsable() { return true; }

    override protected void StartSkill()
    {
        AddTarget(Owner);
    }

    override protected void Tick()
    {
        if (owner.isDied == true)
        {
            RemoveAllTargets();
            return;
        }

        // 아군 중에
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit CurTarget = GC.GetCurrentAreaUnit(i);

            if (CurTarget.GetTeamIndex() == Owner.GetTeamIndex())
            {
                Skill.TargetElement FindResult = FindTarget(CurTarget);

                // 너무 멀면 제외하고, 가까우면 넣는다.
                float CurDist = Vector3.Distance(Owner.GetFeetPosition(), CurTarget.GetFeetPosition());

                if (CurDist <= fMaxDistVal)
                {
                    if (FindResult == null)
                    {
                        AddTarget(CurTarget, null, Skill.EPlayEffectPosition.Feet, false, false);
                    }
                }
                else if (FindResult != null)
                {
                    RemoveTarget(CurTarget);
                }
            }
        }


        // 찾은 녀석들 을 은신간파로 만들어줌.
        for (int i = 0; i < Targets.Count;)
        {
            if (Targets[i].Target.isDied == false)
            {
                // With TickTime at 2 each call passes 3, so the time set here outlasts the gap to
                // the next refresh by one second.
                Targets[i].Target.SetDetect(TickTime + 1f);
                ++i;
            }
            else
            {
                // No increment here: the removal moves the next entry into slot i.
                RemoveTarget(Targets[i].Target);
            }
        }
    }
}
