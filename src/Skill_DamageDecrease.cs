/*
 * Passive skill that registers its owner as a target when it starts. It lowers incoming damage by
 * a fixed share of the original hit, and it reports itself as not a skill attack.
 */
using UnityEngine;

public class Skill_DamageDecrease : Skill
{
    const string name_DamageRate = "Skill_DamageDecrease_DamageRate";
	protected float fDecDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}

	private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 is a percentage, so 15 becomes 0.15.
        fDecDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
    }

    // Init is called when Skill is created 
    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0f;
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
        AddTarget(Owner, null, EPlayEffectPosition.Feet);
    }


	public override bool IsSkillAttack()
	{
        return false;
	}

	public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
	{
        // The cut is based on the original damage, not the current value. Example: original 200,
        // rate 0.15 and current 180 give 180 - 30 = 150. This method makes no owner or victim
        // check itself.
        fDamage = fDamage - (fOriDamage * fDecDamageRate);

		return true;
	}

}
