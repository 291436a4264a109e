/*
 * Caps incoming damage for the owner. While the cooldown is ready, a hit at or above the
 * level-scaled limit from Param1 is cut down to that limit, and the hit restarts the cooldown by
 * stamping StartTime. StartSkill attaches the owner as the skill's target; Param3 names a shield
 * effect that is only precached here.
 */
using UnityEngine;

public class Skill_StoneEffect : Skill
{
    private static readonly string name_Damaged = "SSE_Damage";
    private static readonly string name_ShieldRate = "SSE_ShieldRate";
    
    private CryptoFloat encryptedDamaged = new CryptoFloat(name_Damaged, 0);
    private CryptoFloat encryptedShieldRate = new CryptoFloat(name_ShieldRate, 0);

    private float fDamaged { get { return encryptedDamaged.value; } set { encryptedDamaged.value = value; } }
    private float fShieldAmount { get { return encryptedShieldRate.value; } set { encryptedShieldRate.value = value; } }

    private int iEffectShield;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamaged = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        int id = 0;

        if (int.TryParse(Res_Skill.Param3, out id))
        {
            iEffectShield = id;
        }
        PrecacheEffect(iEffectShield, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

	    TickTime = 0.0f;
        TickTime_AutoAI = 0f;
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
        // The cooldown restarts on every hit taken while it is ready, even one below the cap: with
        // a cap of 100, a hit of 250 becomes 100, but a hit of 40 passes unchanged and still uses
        // up the cooldown.
        if (IsUsableCoolTime())
        {
            float fCalcDamage = fDamage;
            if (fCalcDamage >= fDamaged)
            {
                fDamage = fDamaged;
            }

            StartTime = Time.time;
        }
        return true;
    }
}
