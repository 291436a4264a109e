/*
 * Same stepped attack-speed bonus as Skill_Bloodberserk, but driven by the missing HP of the
 * owner's current unitTarget instead of the owner's own HP. With no target the bonus is 0. The
 * encrypted values use the same CryptoFloat names as Skill_Bloodberserk.
 */
using UnityEngine;
using System;

public class Skill_BloodberserkTarget : Skill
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
        AddTarget(Owner, null, Skill.EPlayEffectPosition.Feet, true);
    }

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        if (Owner != ut)
        {
            return 0f;
        }

        // With no current target there is no HP to measure, so there is no bonus.
        if (ut.unitTarget == null)
        {
            return 0f;
        }

        // Example: a target at 20 of 80 HP gives 0.25, so 0.75 is missing. With fHPRate 0.25 that
        // is 3 steps, for a bonus of 3 * fIncRate. Steps are floored, and less than one step gives
        // 0.
        float fHPVal = (float)(ut.unitTarget.GetHP() / ut.unitTarget.GetMaxHP());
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
