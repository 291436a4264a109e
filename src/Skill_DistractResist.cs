/*
 * Passive skill that grants fIncRate distraction resistance to any unit passed to
 * GetAddResistDistract_Value. StartSkill adds the owner as a target. Tick keeps the target list in
 * step with the area: each unit that passes the owner's IsCanTarget check with these flags is
 * added once, and each that fails is removed. All targets are dropped when the owner dies.
 */
using UnityEngine;


public class Skill_DistractResist : Skill
{
    enum ETargetType
    {
        ALL,
        OWNER,
    }

    private static readonly string name_Rate = "DistractResist";
    CryptoFloat encryptedIncRate = new CryptoFloat(name_Rate, 0f);
    float fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }


    ETargetType TargetType;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage: 25 gives fIncRate 0.25.
        fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        // TargetType starts as ALL, the first enum member; only an empty or missing Param4
        // switches it to OWNER.
        if (string.IsNullOrEmpty(Res_Skill.Param4))
            TargetType = ETargetType.OWNER;
    }
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        if (TargetType == ETargetType.ALL)
            TickTime = 0.5f;
        else
            TickTime = 0f;

        TickTime_AutoAI = 0.0f;
    }
    protected override void StartSkill()
    {
        AddTarget(Owner, null, EPlayEffectPosition.Feet);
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
    public override float GetAddResistDistract_Value(Unit ut)
    {
        return fIncRate;
    }
    protected override void Tick()
    {
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }
        for (int ii = 0; ii < GC.GetCurrentAreaUnitNum(); ++ii)
        {
            Unit u = GC.GetCurrentAreaUnit(ii);
            // The lookup happens before the check, so a unit is added only if it is not already a
            // target and removed only if it is.
            Skill.TargetElement e = FindTarget(u);

            if (Owner.IsCanTarget(u, true, true, false, true, false))
            {
                if (e == null)
                {
                    AddTarget(u, null, EPlayEffectPosition.Feet, false);
                }
            }
            else
            {
                if (e != null)
                {
                    RemoveTarget(u);
                }
            }
        }
    }
}
