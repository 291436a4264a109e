/*
 * Grants a permanent, flat resistance to seven crowd-control kinds, with every resistance getter
 * returning fResistCC as fixed when parameters load. StartSkill adds the owner as a target. The
 * skill is always usable and has no action of its own.
 */
using UnityEngine;
using Utility;

public class Skill_CCImmunity : Skill
{
    private static readonly string name_Resist = "Skill_CCImmunity";

    private float fResistCC { get { return encryptedResist.value; } set { encryptedResist.value = value; } }

    private CryptoFloat encryptedResist = new CryptoFloat(name_Resist, 0f);

    private int iEffectCC;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage, so 40 becomes 0.4 resistance.
        fResistCC = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

        int temp = 0;
        // A failed parse leaves iEffectCC at its earlier value, which is zero on first load.
        if (int.TryParse(Res_Skill.Param2, out temp))
        {
            iEffectCC = temp;
        }

        PrecacheEffect(iEffectCC, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0f;
        TickTime_AutoAI = 0f;
    }
    protected override void StartSkill()
    {
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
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
    /// <summary>
    /// Nothing here depends on time or state: this getter and the six below always return the same
    /// value.
    /// </summary>
    public override float GetAddResistFreezing_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistParalysis_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistPetrifaction_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistStun_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistDistract_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistAirborne_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistOppression_Value(Unit ut)
    {
        return fResistCC;
    }
}
