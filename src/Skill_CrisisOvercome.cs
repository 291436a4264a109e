
/// <summary>
/// 일정 체력 이하가 되면 자동으로 체력회복   스킬 능력치 상승
/// </summary>
public class Skill_CrisisOvercome : Skill
{
    static readonly string name_ActiveHPRate = "ActiveHPRate_CO";
    static readonly string name_BaseHpRegenValue = "BaseHpRege_CO";
    static readonly string name_HpRegen = "HPRegen_CO";

    /// <summary>
    /// GetAddHpRegen_Rate sets this, and GetAddHpRegen_Value and IsShowBuffIcon read it. Those two
    /// therefore report the state from the last rate call, whichever unit it was made for.
    /// </summary>
    bool isApplyBuff = false;

    CryptoFloat encryptedActiveHPRate = new CryptoFloat(name_ActiveHPRate, 0);
    CryptoFloat encryptedBaseHpRegenValue = new CryptoFloat(name_BaseHpRegenValue, 0);
    CryptoFloat encryptedHpRegenRate = new CryptoFloat(name_HpRegen, 0);

    private float fActiveHPRate { get { return encryptedActiveHPRate.value; } set { encryptedActiveHPRate.value = value; } }
    private float fBaseHpRegenValue { get { return encryptedBaseHpRegenValue.value; } set { encryptedBaseHpRegenValue.value = value; } }
    private float fHpRegenRate { get { return encryptedHpRegenRate.value; } set { encryptedHpRegenRate.value = value; } }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0.0f;
        TickTime_AutoAI = 0.0f;        
    }

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		// Param1 and Param3 are percentages (30 becomes 0.3). Param2 is divided by
		// Unit.fRegenDivision.
		fActiveHPRate = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		fBaseHpRegenValue = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel ) / Unit.fRegenDivision;
		fHpRegenRate = ( float )Utility.MathEvaluator.Evaluate( Res_Skill.Param3, fSkillLevel ) * 0.01f;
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

    public override float GetAddHpRegen_Rate(Unit ut)
    {         
        // Example: with fActiveHPRate 0.3 and 250 of 1000 HP, the ratio is 0.25, so the buff is
        // on. At exactly 0.3 it is also on, because the check uses >=.
        isApplyBuff = fActiveHPRate >= (ut.GetHP() / ut.GetMaxHP());

        if (isApplyBuff == true)
            return fHpRegenRate;

        return 0;
    }

    public override float GetAddHpRegen_Value(Unit ut)
    {        
        // The flat bonus follows the same switch as the rate bonus and is 0 while the HP condition
        // does not hold.
        if (isApplyBuff == true)
            return fBaseHpRegenValue;

        return 0;
    }

    public override bool IsShowBuffIcon(Unit ut)
    {
        // The icon is hidden while the condition does not hold; otherwise the base class decides.
        if (isApplyBuff == true)
            return base.IsShowBuffIcon(ut);

        return false;
    }
    
}
