/*
 * Passive on the owner that raises its HP regen rate by a level-scaled fraction, only if its
 * HPRegen stat is positive, and scales each heal passed through PreHeal up by another fraction.
 */
using UnityEngine;

public  class Skill_HpRegenUpHealUp : Skill
{
    private CryptoFloat encryptedHpRegenRate = new CryptoFloat(name_HpRegen, 0f);
    private CryptoFloat encryptedHealUpRate = new CryptoFloat(name_HealUp, 0f);

    private static readonly string name_HpRegen = "Skill_HpRegenUpHealUp_HpRegen";
    private static readonly string name_HealUp = "Skill_AbsorbFightBack_HealUp";

    private float fHpRegenRate
    {
        get { return encryptedHpRegenRate.value; }
        set { encryptedHpRegenRate.value = value; }
    }
    private float fHealUpRate
    {
        get { return encryptedHealUpRate.value; }
        set { encryptedHealUpRate.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Owner.stat is read here, so Owner must already be set; a unit with no regen at this
        // moment gets 0.
        fHpRegenRate        = (Owner.stat.HPRegen > 0) ? (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f : 0;
        fHealUpRate         = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel)) * 0.01f;
    }

    public override void Action()
    {

    }

    public override bool IsUsable()     { return (true); }
    public override bool IsUsableAI()   { return (true); }

    public override float GetAddHpRegen_Rate(Unit ut) { return fHpRegenRate; }
    public override bool PreHeal(Unit InHelper, Unit InTarget, ref double fHealAmount, bool IsCritical, Skill sk, Unit BloodSuckTarget)
    {
        // Example: 1000 with a Param2 of 25 gives 1000 + 250 = 1250.
        fHealAmount = fHealAmount + fHealAmount * fHealUpRate;
        return true;
    }

    override protected void StartSkill()
    {
        AddTarget(Owner);
    }
}
