/*
 * Reflects part of each hit the owner takes back onto the attacker. PostTakeDamage scales the
 * damage by fDamageRate, caps it at fMaxDamage when that is positive, and applies it to the
 * attacker with the owner as the source.
 */
using UnityEngine;

/// <summary>
/// 적에게 공격을 당하면 X%대미지 만큼 되돌려줌.
/// </summary>
public class Skill_Counterdamage : Skill
{
    static readonly string name_DamageRate = "Skill_Counterdamage";
    static readonly string name_MaxDamage = "Skill_Counterdamage_Max";

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    CryptoFloat encryptedMaxDamage = new CryptoFloat(name_MaxDamage, 0);

    private float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
    private float fMaxDamage { get { return encryptedMaxDamage.value; } set { encryptedMaxDamage.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fMaxDamage = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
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

    public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        float fCurDamage = fDamage * fDamageRate;

        // Example: 400 damage at a 0.2 rate gives 80, and with fMaxDamage 50 it becomes 50. A
        // fMaxDamage of 0 or less means no clamp at all.
        if(fMaxDamage > 0)
            fCurDamage = Mathf.Clamp(fCurDamage, 0, fMaxDamage);

        bool bFakeDamage = false;
        bool bFakeCritical = false;
        bool bFakeEvasion = false;

        // The reflected amount is passed as both the damage and the original damage.
        float original = fCurDamage;

        Attacker.TakeDamage(Owner, ref fCurDamage, ref bFakeDamage, ref bFakeCritical, ref bFakeEvasion, this, ref original);

        return true;
    }
}
