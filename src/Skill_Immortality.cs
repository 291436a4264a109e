/*
 * Passive that cuts incoming non-skill damage by a level-scaled share whenever the hit would leave
 * the victim at or below a set fraction of max HP, and only while the cooldown check allows it.
 */
using UnityEngine;

public class Skill_Immortality : Skill
{
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    private CryptoFloat encryptedHPRate = new CryptoFloat(name_HPRate, 0f);

    private static readonly string name_DamageRate = "Skill_Immortality_DamageRate";
    private static readonly string name_HPRate = "Skill_Immortality_HPRate";

    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    private float fHPRate
    {
        get { return encryptedHPRate.value; }
        set { encryptedHPRate.value = value; }
    }

    public override void Action()
    {

    }

    public override bool IsUsable()
    {
        return (true);
    }

    public override bool IsUsableAI()
    {
        return (true);
    }

    override protected void StartSkill()
    {
        AddTarget(Owner);
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 is the percent cut, kept as a multiplier: 70 gives 0.3, and 100 or more gives 0,
        // so the hit is fully absorbed.
        fDamageRate = Mathf.Max(0, 1.0f - (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f);
        fHPRate = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel)) * 0.01f;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0.0f;
        TickTime_AutoAI = 0f;
    }

    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        // 데미지 계열이면 패스
        if ( sk != null && sk.IsSkillAttack())
        {
            return true;
        }

        // 쿨타임 중이면 패스
        if (!IsUsableCoolTime())
        {
            return true;
        }

        // 체력이 일정 %이하이면 상시데미지 감소
        double fMAXHP = Victim.GetMaxHP();
        double fHP = Victim.GetHP();
        fHP -= fDamage;
        if (fHP < 0)
        {
            fHP = 0;
        }
        // The ratio uses HP after this hit, floored at 0: max 1000, HP 300 and damage 150 give
        // 0.15, so with fHPRate 0.2 and fDamageRate 0.3 the hit drops to 45.
        float fHPR = (float)(fHP / fMAXHP);

        if (fHPR <= this.fHPRate)
        {
            fDamage = fDamage * fDamageRate;
            // StartTime is stamped each time the cut fires.
            StartTime = Time.time;
        }

        return true;
    }
}
