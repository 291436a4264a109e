/*
 * A passive skill that raises the damage its owner deals to victims whose remaining HP fraction is
 * below a threshold. StartSkill registers the owner as target, and PreAttack adds a bonus based on
 * the original damage whenever the owner is the attacker.
 */
using System;
using UnityEngine;

public class Skill_Brutaldamage : Skill
{
    protected float fMinHPRate { get { return encryptedMinHPRate.value; } set { encryptedMinHPRate.value = value; } }
    protected float fIncDamageRate { get { return encryptedIncDamageRate.value; } set { encryptedIncDamageRate.value = value; } }

    CryptoFloat encryptedMinHPRate = new CryptoFloat(name_MinHPRate, 0);
    CryptoFloat encryptedIncDamageRate = new CryptoFloat(name_IncDamageRate, 0);

    static readonly string name_MinHPRate = "Skill_Brutaldamage_MinHPRate";
    static readonly string name_IncDamageRate = "Skill_Brutaldamage_IncDamageRate";

    // Property '설정값' //////////////////////////////////////////////////////
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Both parameters are percentages scaled to fractions, e.g. a Param1 of 30 applies the
        // bonus below 30% HP.
        fMinHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fIncDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
    }
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0f;
        TickTime_AutoAI = 0;
    }
    // 버튼 활성화 조건 /////////////////////////////////////////////////
    public override bool IsUsable()
    {
        return true;
    }

    // AI 활성화 조건 ///////////////////////////////////////////////////
    public override bool IsUsableAI()
    {
        return true;
    }

    // 버튼조작 //////////////////////////////////////////////////////////
    public override void Action()
    {
    }

    // 동작시작 //////////////////////////////////////////////////////////
    protected override void StartSkill()
    {
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }
    // 발동////////////////////////////////////////////////////////////
    public override bool IsSkillAttack()
    {
        return false;
    }

    // 전처리 항목 : 피해량 변경 ///////////////////////////////////////////
    public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing,
                                        ref Skill sk, ref float fOrigDamage, ref int iStep)
    {
        // Attacks made by other units pass through unchanged.
        if (Attacker != Owner)
            return true;
        // Fraction of HP the victim has left, e.g. 250 of 1000 gives 0.25. The test is strict, so
        // a victim exactly at the threshold gets no bonus.
        float fHightRate = (float)Victim.GetHP() / (float)Victim.GetMaxHP();
        if (fHightRate < fMinHPRate)
            fDamage += fOrigDamage * fIncDamageRate;
        return true;
    }
}
