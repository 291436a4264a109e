/*
 * Keeps stat penalties on the unit the owner is currently targeting: lower attack power, defense,
 * attack speed, debuff resistance and evasion. Action and StartSkill are empty and both usability
 * checks return true. Instead, Tick adds the owner's current target when it is missing and then
 * passes that target to RemoveAllTargets. The rating getters return the negative fractions set in
 * SetParameters, and GetEffect picks an optional debuff effect to show on the target.
 */
using UnityEngine;

public class Skill_Protectionbreak : Skill
{
    static readonly string name_DecAttackPowerRate = "Skill_Protectionbreak_APR";
    static readonly string name_DecDefRate = "Skill_Protectionbreak_DR";
    static readonly string name_DecAttackSpeedRate = "Skill_Protectionbreak_ASR";
    static readonly string name_DecResistDebuffRate = "Skill_Protectionbreak_RDR";
    static readonly string name_DecEvasionRate = "Skill_Protectionbreak_DER";
    
    CryptoFloat encryptedAttackPowerRate = new CryptoFloat(name_DecAttackPowerRate, 0.0f);
    CryptoFloat encryptedDefRate = new CryptoFloat(name_DecDefRate, 0.0f);
    CryptoFloat encryptedAttackSpeedRate = new CryptoFloat(name_DecAttackSpeedRate, 0.0f);
    CryptoFloat encryptedResistDebuffRate = new CryptoFloat(name_DecResistDebuffRate, 0.0f);
    CryptoFloat encryptedDecEvasionRate = new CryptoFloat(name_DecEvasionRate, 0.0f);

    protected float fDecAttackPowerRate { get { return encryptedAttackPowerRate.value; } set { encryptedAttackPowerRate.value = value; } }
    protected float fDecDefRate { get { return encryptedDefRate.value; } set { encryptedDefRate.value = value; } }
    protected float fDecAttackSpeedRate { get { return encryptedAttackSpeedRate.value; } set { encryptedAttackSpeedRate.value = value; } }
    protected float fDecResistDebuffRate { get { return encryptedResistDebuffRate.value; } set { encryptedResistDebuffRate.value = value; } }
    protected float fDecEvasionValue { get { return encryptedDecEvasionRate.value; } set { encryptedDecEvasionRate.value = value; } }

    bool bShowEffect = false;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Each table value is a positive percentage stored as a negative fraction: 15 becomes
        // -0.15.
        this.fDecAttackPowerRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * -0.01f;
        this.fDecDefRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * -0.01f;
        this.fDecAttackSpeedRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * -0.01f;
        this.fDecResistDebuffRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * -0.01f;
        this.fDecEvasionValue = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * -0.01f;

        // Param6 is optional. When it is present, any integer above 0 turns the debuff effect on;
        // otherwise bShowEffect stays false.
        if (!string.IsNullOrEmpty(Res_Skill.Param6))
            bShowEffect = (int.Parse(Res_Skill.Param6) > 0);

        // Only one effect is precached, chosen by the first negative value in the order attack
        // power, defense, attack speed. GetEffect uses the same order.
        if (fDecAttackPowerRate < 0.0f)
            Singleton<EffectPool>.instance.ForcePrecache(1501, 1);
        else if (fDecDefRate < 0.0f)
            Singleton<EffectPool>.instance.ForcePrecache(1505, 1);
        else if (fDecAttackSpeedRate < 0.0f)
            Singleton<EffectPool>.instance.ForcePrecache(1503, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // These are set after base.Init, so they replace whatever the base assigned.
        TickTime = 0.5f;
        TickTime_AutoAI = 0.0f;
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

    protected override void StartSkill()
    {
    }

    public override bool IsSkillAttack()
    {
        return false;
    }

    public override float GetAddAttackPower_Rating(Unit ut)
    { return fDecAttackPowerRate; }

    public override float GetAddDefense_Rating(Unit ut)
    { return fDecDefRate; }

    public override float GetAddAttackSpeed_Rating(Unit ut)
    { return fDecAttackSpeedRate; }

    public override float GetAddResistDebuff_Rating(Unit ut)
    { return fDecResistDebuffRate; }

    public override float GetAddEvasion_Value(Unit ut)
    { return fDecEvasionValue; }

    protected override void Tick()
    {
        // A dead or unspawned owner clears every target before anything else runs.
        if (Owner.isDied || !Owner.isSpawn)
        {
            RemoveAllTargets();
            return;
        }

        if (Owner.unitTarget != null)
        {
            // The current target is added, with the optional effect, only when FindTarget returns
            // null for it.
            if (FindTarget(Owner.unitTarget) == null)
            {
                EPlayEffectPosition pos = EPlayEffectPosition.AttachBone;
                AddTarget(Owner.unitTarget, GetEffect(Owner.unitTarget, out pos), pos, false, true);
            }
        }

        RemoveAllTargets(Owner.unitTarget);
    }
    Effect GetEffect(Unit ut, out EPlayEffectPosition pep)
    {
        // With effects turned off, the position is still assigned because it is an out parameter,
        // and null is returned.
        if (bShowEffect == false)
        {
            pep = EPlayEffectPosition.AttachBone;
            return null;
        }

        // If none of the three values is negative, eff stays at (eFX)0 and that value is passed to
        // CreateEffect.
        EffectNumber.eFX eff = (EffectNumber.eFX)0;
        if (fDecAttackPowerRate < 0.0f)
        {
            eff = EffectNumber.eFX.DebuffAttack;
        }
        else if (fDecDefRate < 0.0f)
        {
            eff = EffectNumber.eFX.DebuffDef;
        }
        else if (fDecAttackSpeedRate < 0.0f)
        {
            eff = EffectNumber.eFX.DebuffAttackSpeed;
        }

        pep = EPlayEffectPosition.AttachBone;
        Effect fx = Singleton<EffectPool>.instance.CreateEffect(eff, ut, out pep);

        return fx;
    }

}
