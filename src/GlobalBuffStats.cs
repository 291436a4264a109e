/// <summary>
/// The account's global buffs (lobby buffs) as they apply to a unit of the player's team.
/// </summary>
public class GlobalBuffStats
{
	public float fAdd_AttackPowerRating, fAdd_DefenseRating, fAdd_MaxHPRating, fAdd_AttackSpeedRating;
	public float fAdd_HitRating_DebuffValue, fAdd_HitRateValue, fAdd_CriticalStrikeRatingValue, fAdd_CriticalStrikeValue, fAdd_PiercingValue;

	/// <summary>True when any buff is set.</summary>
	public bool bValid
	{
		get
		{
			return fAdd_AttackPowerRating != 0 || fAdd_DefenseRating != 0 || fAdd_MaxHPRating != 0 || fAdd_AttackSpeedRating != 0
				|| fAdd_HitRating_DebuffValue != 0 || fAdd_HitRateValue != 0 || fAdd_CriticalStrikeRatingValue != 0
				|| fAdd_CriticalStrikeValue != 0 || fAdd_PiercingValue != 0;
		}
	}
}
