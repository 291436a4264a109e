/*
 * Passive critical modifier. For any unit, it reports fIncRate as added critical strike and
 * fResistRate as added critical-strike resistance, both computed from the skill's parameters in
 * SetParameters.
 */
using UnityEngine;

/// <summary>
/// 크리티컬 피해량 감소 저항 
/// </summary>
public class Skill_CriticalBothsides : Skill
{
    static readonly string name_ResistRate = "Skill_CriticalBothsides";
    static readonly string name_IncRate = "Skill_CriticalBothsides_Inc";

    CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0);
    CryptoFloat encryptedResistRate = new CryptoFloat(name_ResistRate, 0);

    private float fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }
    private float fResistRate { get { return encryptedResistRate.value; } set { encryptedResistRate.value = value; } }
    
	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		fIncRate = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		// The -0.01 factor turns a Param2 of 15 into -0.15, so positive parameters give a negative
		// resist value.
		fResistRate = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel ) * -0.01f;
	}

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime_AutoAI = 0.0f;
        TickTime = 0.0f;
    }

    protected override void StartSkill()
    {
        base.StartSkill();

        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }

    /// <summary>
    /// Both getters ignore ut and return the same value for every unit.
    /// </summary>
    public override float GetAddCriticalStrike_Value(Unit ut)
    {
        return fIncRate;
    }

    public override float GetAddResistCriticalStrike_Value(Unit ut)
    {
        return fResistRate;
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
