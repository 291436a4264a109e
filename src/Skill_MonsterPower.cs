using UnityEngine;

/// <summary>
/// Hero dungeon monster power (skill 900003, put on the first area-1 enemy by GameController_HeroDungeon):
/// every Param3 seconds of battle (the tick the battle screen's clock counts) the enemies' attack rises by
/// Param1 percent more, six ticks at most.
/// </summary>
public class Skill_MonsterPower : Skill_IncAtkAll
{
	const int MaxTicks = 6;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		GameController_HeroDungeon.fPowerTickSecond = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
	}

	public override float GetAddAttackPower_Rating(Unit ut)
	{
		if (GC.BattleStartTime <= 0f || GameController_HeroDungeon.fPowerTickSecond <= 0f) return 0f;
		int ticks = Mathf.Min((int)((Time.time - GC.BattleStartTime) / GameController_HeroDungeon.fPowerTickSecond), MaxTicks);
		return base.GetAddAttackPower_Rating(ut) * ticks;
	}
}
