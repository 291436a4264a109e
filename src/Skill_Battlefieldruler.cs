/*
 * Passive damage reduction that grows as the owner loses HP. The skill adds the owner as its own
 * target at start. For hits whose victim is the owner, TakeDamage lowers the damage by a share of
 * the original damage in proportion to the missing HP fraction. Other victims' damage passes
 * through unchanged.
 */
using UnityEngine;

public class Skill_Battlefieldruler : Skill
{
    static readonly string name_HpRate = "Skill_Battlefieldruler";
    static readonly string name_DecRate = "Skill_Battlefieldruler_Inc";

    CryptoFloat encryptedDecRate = new CryptoFloat(name_DecRate, 0);
    CryptoFloat encryptedHPRate = new CryptoFloat(name_HpRate, 0);

    float fDecRate { get { return encryptedDecRate.value; } set { encryptedDecRate.value = value; } }
    float fHPRate { get { return encryptedHPRate.value; } set { encryptedHPRate.value = value; } }
    
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fDecRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime_AutoAI = 0;
        TickTime = 0;
    }

    protected override void StartSkill()
    {
        base.StartSkill();
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false ); // add self
    }

    // 데미지를 받을때 결과처리.
    // 반환값이 false이면 스킬후처리 하지 않음.
    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        // Damage to other units is left untouched, and true still lets the usual post-processing
        // run.
        if(Owner != Victim) return true; // not victim

        float hp = (float)((double)Owner.GetHP() / Owner.GetMaxHP());
        hp = 1f - hp;
        // rate is the reduction per unit of missing HP fraction. Every fHPRate of missing health
        // removes fDecRate of the original damage.
        float rate = fDecRate / fHPRate;

        hp = rate * hp;
        
        // Example: with fHPRate 0.1 and fDecRate 0.05, rate is 0.5. At HP 400/1000 the missing
        // fraction is 0.6, giving 0.3, so a hit of 100 with original damage 100 becomes 70.
        fDamage = fDamage - fOriDamage * hp;

        return true;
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
}
