/*
 * Damage cap registered on the owner at skill start. When an incoming hit exceeds a fraction of
 * the victim's max HP and the cooldown is ready, the damage is replaced with a second fraction of
 * max HP and the cooldown restarts. For example, with 10000 max HP, Param1 of 30 and Param2 of 20,
 * any hit above 3000 becomes exactly 2000. Casting is stubbed out, since Action is empty and both
 * usability checks return true.
 */
using UnityEngine;
using Utility;

public class Skill_MaxDamagebyMaxHP : Skill
{

    static readonly string name_OverHPRate = "Skill_MaxDamagebyMaxHP_Over";
    static readonly string name_HPRate = "Skill_MaxDamagebyMaxHP";

    float fOverHPRate
    {
        get { return encryptedOverHPRate.value; }
        set { encryptedOverHPRate.value = value; }
    }
    float fHPRate
    {
        get { return encryptedHPRate.value; }
        set { encryptedHPRate.value = value; }
    }

    CryptoFloat encryptedOverHPRate = new CryptoFloat(name_OverHPRate, 0);
    CryptoFloat encryptedHPRate = new CryptoFloat(name_HPRate, 0);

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
        // Lists the owner as a target, with no effect, when the skill starts. No removal appears
        // in this class.
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fOverHPRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fHPRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
    }

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // Both tick intervals are set to zero after base initialisation.
        TickTime = 0.0f;
        TickTime_AutoAI = 0f;
	}
    
    /// <summary>
    /// The hit is only changed when fDamage is strictly greater than the threshold. If fHPRate is
    /// larger than fOverHPRate, the replacement raises the damage instead of lowering it. The
    /// method returns true in every case.
    /// </summary>
    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        if (false == IsUsableCoolTime())
            return true;

        double MaxHP = Victim.GetMaxHP();

        double OverDamage = MaxHP * fOverHPRate;
        double SetDamage = MaxHP * fHPRate;
        if (OverDamage < fDamage)
        {
            fDamage = (float)SetDamage;

            // The cooldown restarts only when the damage was actually replaced.
            StartTime = Time.time;
        }

        return true;
    }
}
