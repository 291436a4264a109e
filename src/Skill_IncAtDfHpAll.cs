/// <summary>
/// Team stat boost. SetParameters turns Param1 to Param3 into attack, defense and max-HP fractions.
/// StartSkill adds every unit from GetUnit whose real team index equals the owner's. The three
/// rating getters return those fractions for any unit, and EnterUnit calls ChangeMaxHP on each unit
/// the base hook accepts. No code here removes targets once they are added.
/// </summary>
public class Skill_IncAtDfHpAll : Skill
{
	// SkillData 
	// nAbilityType
	// Param1 = 전투 시작시 공격력 증가량 (ex : 50 = 50%)
    // Param2 = 전투 시작시 방어력 증가량 (ex : 50 = 50%)
    // Param3 = 전투 시작시 Hp 증가량 (ex : 50 = 50%)

    static readonly string strAtkRate = "Skill_IncAtDfHpAll_AtkRate";
    static readonly string strDefRate = "Skill_IncAtDfHpAll_DefRate";
    static readonly string strMaxHPRate = "Skill_IncAtDfHpAll_MaxHPRate";

    CryptoFloat encryptedAtkRate = new CryptoFloat(strAtkRate, 0.0f);
    private float fAtkRate
    {
        get { return encryptedAtkRate.value; }
        set { encryptedAtkRate.value = value; }
    }

    CryptoFloat encryptedDefRate = new CryptoFloat(strDefRate, 0.0f);
    private float fDefRate
    {
        get { return encryptedDefRate.value; }
        set { encryptedDefRate.value = value; }
    }

    CryptoFloat encryptedMaxHPRate = new CryptoFloat(strMaxHPRate, 0.0f);
    private float fMaxHPRate
    {
        get { return encryptedMaxHPRate.value; }
        set { encryptedMaxHPRate.value = value; }
    }

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters(fSkillLevel);
        // Each parameter is multiplied by 0.01, so a value of 3 becomes 0.03.
        fAtkRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fDefRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        fMaxHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
	}
	public override void Init( ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC,float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
		TickTime = 0.0f;
        TickTime_AutoAI = 0.0f;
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
		// When all three rates are zero, no target is added at all.
		if (fAtkRate == 0.0f && fDefRate == 0.0f && fMaxHPRate == 0.0f)
			return;

        // This scans the full unit list from GetUnit rather than the current area. The owner is
        // included whenever it appears in that list, since its team index matches its own.
        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit ut = GC.GetUnit(i);
            if (Owner.GetRealTeamIndex() != ut.GetRealTeamIndex())
                continue;

            // Units that are already targets are skipped, so calling StartSkill again does not add
            // duplicates.
            if (FindTarget(ut) != null)
                continue;

            AddTarget(ut, null, EPlayEffectPosition.Feet, false);
        }
	}
	
    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut))
            return false;

        // ChangeMaxHP runs only after the base hook has accepted the unit; a rejected unit returns
        // false untouched.
        ut.ChangeMaxHP();

        return true;
    }

    public override float GetAddAttackPower_Rating(Unit ut)
    {
        return fAtkRate;
    }

    public override float GetAddDefense_Rating(Unit ut)
    {
        return fDefRate;
    }

    public override float GetAddMaxHP_Rating(Unit ut)
    {
        return fMaxHPRate;
    }
      
}
