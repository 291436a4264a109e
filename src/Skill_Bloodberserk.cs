/*
 * Passive attack-speed bonus that grows in whole steps as the owner loses HP. StartSkill registers
 * the owner as the skill's target. Each full fHPRate fraction of missing HP adds fIncRate. The
 * bonus is given only when the unit asked about is the owner; usability is always true and Action
 * does nothing.
 */
using UnityEngine;
using System;

public class Skill_Bloodberserk : Skill
{
    private static readonly string name_HpRate = "Skill_Bloodberserk";
    private static readonly string name_IncRate = "Skill_Bloodberserk_Inc";

    private CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0f);
    private float fIncRate // N%의 공격속도 증가
    {
        get { return encryptedIncRate.value; }
        set { encryptedIncRate.value = value; }
    }

    private CryptoFloat encryptedHPRate = new CryptoFloat(name_HpRate, 0f);
    /// <summary>
    /// Size of one step as a fraction of max HP; a parameter of 10 becomes 0.1.
    /// </summary>
    private float fHPRate // 해당 Hp%당 N%의 공증 증가, 100/fHpRate%가 증가량 최대치.
    {
        get { return encryptedHPRate.value; }
        set { encryptedHPRate.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime_AutoAI = 0f;
        TickTime = 0f;
    }

    protected override void StartSkill()
    {
        base.StartSkill();
        // The owner is registered with no effect object.
        AddTarget(Owner, null, Skill.EPlayEffectPosition.Feet, true);
    }

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        if (Owner != ut)
        {
            return 0f;
        }
        // Example: HP 35 of 100 gives 0.35, so 0.65 is missing. With fHPRate 0.1 that is 6.5,
        // floored to 6 steps; with fIncRate 0.05 the bonus is 0.3. Less than one full step gives
        // 0.
        float fHPVal = (float)(Owner.GetHP() / Owner.GetMaxHP());
        float fHPDiffVal = 1f - fHPVal;
        float fValidHPDiffVal = fHPDiffVal / fHPRate;
        if (fValidHPDiffVal < 1f)
        {
            return 0f;
        }
        return Mathf.Floor(fValidHPDiffVal) * fIncRate;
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
}
