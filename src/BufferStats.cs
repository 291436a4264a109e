/// <summary>
/// A unit's stat changes summed from the skills in its Buffer (rates are fractions, values are
/// flat), rebuilt by the battle calculation's UpdateBuffer.
/// </summary>
public class BufferStats
{
	/// <summary>
	/// Reset finds fields by reflection and sees only public ones, so every change declared here
	/// must stay public to be zeroed; a private field would keep its value across resets.
	/// </summary>
	public float fAdd_AttackPowerRating, fAdd_AttackPowerValue, fAdd_AttackSpeedRating;
	public float fAdd_DefenseRating, fAdd_DefenseValue, fAdd_MaxHPRating;
	/// <summary>
	/// This is the only double field. Reset sets it with a boxed 0.0, because FieldInfo.SetValue
	/// cannot put a boxed float into a double field.
	/// </summary>
	public double fAdd_MaxHPValue;
	public float fAdd_CriticalStrikeRating, fAdd_CriticalStrikeValue, fAdd_CriticalStrikeRate_Rating, fAdd_CriticalStrikeRate_Value;
	public float fAdd_EvasionRating, fAdd_EvasionValue, fAdd_HPRegenRating, fAdd_HPRegenValue, fAdd_ManaRegenRating, fAdd_ManaDecRating;
	public float fAdd_FightBackRating, fAdd_FightBackValue, fAdd_FightBackAmplificationRating;
	public float fAdd_AttackRangeValue, fAdd_MoveSpeed, fAdd_BloodSuckRating, fAdd_BloodSuckValue;
	public float fAdd_HitRate_Rating, fAdd_HitRate_Value, fAdd_HitRating_DebuffRating, fAdd_HitRating_Debuff_Value;
	public float fAdd_PiercingRating, fAdd_PiercingValue, fAdd_ResistPiercingRating, fAdd_ResistPiercingValue;
	public float fAdd_Resist_CriticalStrike_Value, fAdd_Resist_CriticalStrikeRate_Rating, fAdd_Resist_CriticalStrikeRate_Value;
	public float fAdd_Resist_DebuffRate, fAdd_Resist_Debuff_Value, fAdd_SkillAddManaDecRating;
	public float fAdd_ResistFreezing_Value, fAdd_ResistParalysis_Value, fAdd_ResistPetrifaction_Value, fAdd_ResistStun_Value;
	public float fAdd_ResistDistract_Value, fAdd_ResistAirborne_Value, fAdd_ResistOppression_Value;

	/// <summary>Sets every change back to zero.</summary>
	public void Reset()
	{
		// Each public field gets a boxed zero of its own type. Any field that is neither float nor
		// double would get a boxed float, and SetValue would throw on it.
		foreach (System.Reflection.FieldInfo f in typeof(BufferStats).GetFields())
			f.SetValue(this, f.FieldType == typeof(double) ? (object)0.0 : 0f);
	}
}
