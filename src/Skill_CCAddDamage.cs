/*
 * A passive skill that increases non-skill hits against a victim whose current crowd-control state
 * matches this skill's property. StartSkill adds the owner as target. PreAttack adds a share of
 * the original damage when the hit is not evaded, its skill is null or has IsSkillAttack false,
 * and the victim's CC_State equals GetSkillProperty.
 */
using System;
using UnityEngine;

public class Skill_CCAddDamage : Skill
{
    protected float fIncDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    static readonly string name_DamageRate = "Skill_CCAddDamage_DamageRate";

    // Property '설정값' //////////////////////////////////////////////////////
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 is a percentage scaled to a fraction, e.g. 25 becomes 0.25.
        fIncDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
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
    public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, 
                                        ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
    {
        // Evaded hits are left unchanged.
        if (bEvasion)
            return true;

        if (sk == null || sk.IsSkillAttack() == false)
        {
            // 연타기에 의해 무기공격 +n% 발동
            if (GetSkillProperty() != ESkillProperty.None && Victim.CC_State == GetSkillProperty())
            {
                // e.g. fOrigDamage 100 at a rate of 0.25 adds 25 to whatever fDamage already
                // holds.
                fDamage += fOrigDamage * fIncDamageRate;
            }
        }

        return true;
    }
}
