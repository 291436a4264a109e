/*
 * Passive damage shield charged by the owner's ordinary hits. Each non-evaded hit that is not a
 * skill attack adds the original damage times the owner's blood suck, capped at max HP times
 * fHPRate. TakeDamage absorbs damage to the owner from the shield first. The shield effect's alpha
 * follows how full the shield is and the effect turns off when the shield is empty.
 */
using UnityEngine;

public class Skill_Bloodprotect : Skill
{
    private static readonly string name_HPRate = "Skill_Bloodprotect_HPRate";
    private static readonly string name_ShieldHPVal = "Skill_Bloodprotect_ShiledVal";

    private CryptoFloat encryptedHPRate = new CryptoFloat(name_HPRate, 0f);
    protected float fHPRate
    {
        get { return encryptedHPRate.value; }
        set { encryptedHPRate.value = value; }
    }
    private CryptoFloat encryptedShieldHPVal = new CryptoFloat(name_ShieldHPVal, 0f);
    protected float fShieldHPVal
    {
        get { return encryptedShieldHPVal.value; }
        set { encryptedShieldHPVal.value = value; }
    }

    private Effect effShield = null;
    private int iEffectIndex_Shield = 1038;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fHPRate = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
        // The effect id comes from a formula, truncated to int, rather than a TryParse as in the
        // other skills.
        iEffectIndex_Shield = (int)(Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel));
        // The shield starts empty every time parameters are set.
        fShieldHPVal = 0f;

        if (iEffectIndex_Shield > 0)
        {
            PrecacheEffect(iEffectIndex_Shield);
        }
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0f;
        TickTime_AutoAI = 0f;
    }

    public override void Action() // 스킬의 액션효과를 구현한다.
    {
    }

    public override bool IsUsable() // 사용 조건인지를 판단한다.
    {
        return true;
    }

    public override bool IsUsableAI() // 사용 조건인지를 판단한다.
    {
        return true;
    }

    protected override void StartSkill()
    {
        AddTarget(Owner, null, Skill.EPlayEffectPosition.Feet, true);
    }

    public override bool PostAttack(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        // Only attacks with no skill, or with a skill whose IsSkillAttack returns false, charge
        // the shield; Skill_Bloodcontract returns false there, so its attacks count.
        if (sk == null || !sk.IsSkillAttack())
        {
            if (!bEvasion)
            {
                // Example: an original damage of 300 with blood suck 0.1 adds 30. With max HP 1000
                // and fHPRate 0.2, the cap is 200.
                float fNewShieldHP = fOrigDamage * Owner.GetBloodSuck();
                float fMaxShieldHP = (float)(Owner.GetMaxHP() * fHPRate);

                fShieldHPVal = Mathf.Min(fShieldHPVal + fNewShieldHP, fMaxShieldHP);
                if (fShieldHPVal > 0f)
                {
                    if (effShield == null)
                    {
                        Skill.EPlayEffectPosition posAlign = Skill.EPlayEffectPosition.AttachBone;
                        effShield = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectIndex_Shield, Owner, out posAlign);
                        if (effShield != null)
                        {
                            // The effect is placed at the feet only when the pool did not report
                            // bone attachment.
                            if (posAlign != Skill.EPlayEffectPosition.AttachBone)
                            {
                                effShield.PlayEffect(Owner.GetFeetPosition());
                            }
                            // Alpha is 0.3 plus 0.7 times the fill fraction: an empty shield shows
                            // 0.3, half full shows 0.65 and full shows 1.0.
                            effShield.SetAlpha(Mathf.Max(0.3f, 0.3f + 0.7f * (fShieldHPVal / fMaxShieldHP)));
                        }
                    }
                    else
                    {
                        effShield.SetAlpha(Mathf.Max(0.3f, 0.3f + 0.7f * (fShieldHPVal / fMaxShieldHP)));
                    }
                }
            }
        }
        return true;
    }

    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        if (Owner != Victim)
        {
            return true;
        }

        if (fShieldHPVal > 0f)
        {
            float fOrigDamage = fDamage;
            // Example: with a shield of 50, a hit of 80 becomes 30 and the shield empties and its
            // effect turns off; a hit of 20 becomes 0 and the shield keeps 30.
            fDamage = Mathf.Max(0f, fOrigDamage - fShieldHPVal);
            fShieldHPVal = Mathf.Max(0f, fShieldHPVal - fOrigDamage);
            if (fShieldHPVal <= 0f)
            {
                fShieldHPVal = 0f;
                if (effShield != null)
                {
                    effShield.TurnOffEffect();
                    effShield = null;
                }
            }
            else if (effShield != null)
            {
                float fMaxShieldHP = (float)(Owner.GetMaxHP() * fHPRate);
                effShield.SetAlpha(Mathf.Max(0.3f, 0.3f + 0.7f * (fShieldHPVal / fMaxShieldHP)));
            }
        }
        return true;
    }
}
