/*
 * The same low-HP damage bonus as Skill_Brutaldamage, but with a separate threshold and rate for
 * victims whose creature type is Boss. When the owner attacks, PreAttack picks the boss pair or
 * the ordinary pair by res_Creature.Type. It then adds a share of the original damage if the
 * victim's HP fraction is below that pair's threshold. StartSkill registers the owner as the
 * target.
 */
using System;
using UnityEngine;

public class Skill_BrutaldamageBoss : Skill
{
    protected float fMinHPRate { get { return encryptedMinHPRate.value; } set { encryptedMinHPRate.value = value; } }
    protected float fIncDamageRate { get { return encryptedIncDamageRate.value; } set { encryptedIncDamageRate.value = value; } }
    protected float fMinHPRateBoss { get { return encryptedMinHPRateBoss.value; } set { encryptedMinHPRateBoss.value = value; } }
    protected float fIncDamageRateBoss { get { return encryptedIncDamageRateBoss.value; } set { encryptedIncDamageRateBoss.value = value; } }

    CryptoFloat encryptedMinHPRate = new CryptoFloat(name_MinHPRate, 0);
    CryptoFloat encryptedIncDamageRate = new CryptoFloat(name_IncDamageRate, 0);
    CryptoFloat encryptedMinHPRateBoss = new CryptoFloat(name_MinHPRate_Boss, 0);
    CryptoFloat encryptedIncDamageRateBoss = new CryptoFloat(name_IncDamageRate_Boss, 0);

    static readonly string name_MinHPRate = "Skill_Brutaldamage_MinHPRate";
    static readonly string name_IncDamageRate = "Skill_Brutaldamage_IncDamageRate";
    static readonly string name_MinHPRate_Boss = "Skill_Brutaldamage_MinHPRateBoss";
    static readonly string name_IncDamageRate_Boss = "Skill_Brutaldamage_IncDamageRateBoss";

    // Property '설정값' //////////////////////////////////////////////////////
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Params 1 and 2 set the threshold and rate for ordinary victims, Params 3 and 4 those for
        // bosses. All four are percentages scaled to fractions.
        fMinHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fIncDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        fMinHPRateBoss = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
        fIncDamageRateBoss = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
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
        // Only attacks made by the owner are changed.
        if (Attacker != Owner)
            return true;
        // Current HP as a fraction of max HP, compared strictly below the chosen threshold.
        float fHightRate = (float)Victim.GetHP() / (float)Victim.GetMaxHP();
        // Bosses are checked only against the boss pair and all other victims only against the
        // ordinary pair. With thresholds of 0.1 for bosses and 0.3 otherwise, a boss at 20% HP
        // gets no bonus while an ordinary victim at 20% does.
        if (Victim.res_Creature.Type == ResCreature.eType.Boss)
        {
            if (fHightRate < fMinHPRateBoss)
                fDamage += fOrigDamage * fIncDamageRateBoss;
        }
        else
        {
            if (fHightRate < fMinHPRate)
                fDamage += fOrigDamage * fIncDamageRate;
        }
        return true;
    }
}
