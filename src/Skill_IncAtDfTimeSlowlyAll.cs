/*
 * Team buff that grows over the course of a battle. SetParameters reads an interval in seconds and
 * two percentages turned into fractions. StartSkill checks the interval and that at least one rate
 * is non-zero, then adds each unit of the owner's real team index once. The attack and defense
 * getters work out the bonus on every call from the whole seconds elapsed since
 * BattleBeginStartTime, divided by the interval in whole seconds, and return 0 outside the
 * BattleBegin state. No stored value is updated over time; integer division makes the bonus rise
 * in steps.
 */
using UnityEngine;

public class Skill_IncAtDfTimeSlowlyAll : Skill
{
	// SkillData 
	// nAbilityType
	// Param1 = 전투 중 n초당 1회   (25 = 25초)
    // Param2 공격력 증가량 (ex : 3 = 3%)
    // Param3 방어력 증가량 (ex : 3 = 3%)

    static readonly string strIncTime = "Skill_IncAtDfTimeSlowlyAll_IncTime";
    static readonly string strAtkRate = "Skill_IncAtDfTimeSlowlyAll_AtkRate";
    static readonly string strDefRate = "Skill_IncAtDfTimeSlowlyAll_DefRate";

    CryptoFloat encryptedIncTime = new CryptoFloat(strIncTime, 0.0f);
    private float fIncTime
    {
        get { return encryptedIncTime.value; }
        set { encryptedIncTime.value = value; }
    }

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

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters(fSkillLevel);
        fIncTime = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fAtkRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        fDefRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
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
		// An interval that truncates to zero whole seconds returns here. The division in the rating
		// getters would otherwise divide by zero.
		if ((int)fIncTime == 0)
			return;

		// When both rates are zero, no target is added.
		if (fAtkRate == 0.0f && fDefRate == 0.0f)
			return;
        
        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit ut = GC.GetUnit(i);
            if (Owner.GetRealTeamIndex() != ut.GetRealTeamIndex())
                continue;

            // Units that are already targets are skipped, so a unit is never added twice.
            if (FindTarget(ut) != null)
                continue;

            AddTarget(ut, null, EPlayEffectPosition.Feet, false);
        }
	}

    public override float GetAddAttackPower_Rating(Unit ut)
    {
        // Outside BattleBegin the bonus is zero, even for units already added as targets.
        if (GC.battleState != GameController.BattleState.BattleBegin)
            return 0.0f;

        // Both times are truncated to whole seconds before subtracting. Example: begin 3.7 and now
        // 53.2 give 53 - 3 = 50; 50 / 25 = 2 steps, so fAtkRate 0.03 returns 0.06.
        int diffTick = (int)Time.time - (int)GC.BattleBeginStartTime;
        // fIncTime is also truncated, so an interval of 25.9 acts as 25.
        int iValue = diffTick / (int)fIncTime;

        return (fAtkRate * iValue);
    }

    public override float GetAddDefense_Rating(Unit ut)
    {
        if (GC.battleState != GameController.BattleState.BattleBegin)
            return 0.0f;

        // This uses the same step count as the attack getter; for example, 49 elapsed seconds over
        // a 25-second interval give 1 step.
        int diffTick = (int)Time.time - (int)GC.BattleBeginStartTime;
        int iValue = diffTick / (int)fIncTime;

        return (fDefRate * iValue);

    }
      
}
