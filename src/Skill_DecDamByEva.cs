/*
 * Reduces damage taken by the owner in proportion to the owner's evasion rating. StartSkill makes
 * the owner a target. TakeDamage subtracts the original damage times the configured fraction times
 * that rating.
 */
using UnityEngine;
using Utility;

public class Skill_DecDamByEva : Skill
{
    private static readonly string name_DamageRate = "Skill_DecDamByEva_DamageRate";

    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);

    /// <summary>
    /// 시전자의 회피력에 비례하여 대미지를 감소합니다.
    /// </summary>

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 is a percentage: 50 becomes 0.5.
        fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
    }
    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        this.TickTime = 0f;
        this.TickTime_AutoAI = 0f;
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
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }
    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        // Evasion is read from the owner, not from the victim, and is fetched fresh on every hit.
        // Example: fOriDamage 100, rate 0.5 and evasion 0.2 take 10 off fDamage.
        float fEvasion = CalculateGameManager.instance.GetCalculateGame().GetEvasionRating(Owner);
        fDamage = fDamage - (fOriDamage * this.fDamageRate * fEvasion);
        return true;
    }
}
