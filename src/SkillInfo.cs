
/// <summary>
/// Holds a skill index and level as ints, each stored in a CryptoFloatWithString named by a
/// StringKey constant; setters cast to float and getters truncate back to int.
/// </summary>
public class SkillInfo
{
    public SkillInfo(){}

    public static class StringKey
    {
        public static readonly string Skill = "SI_Skill";
        public static readonly string Level = "SI_Level";
    }

    private CryptoFloatWithString Skill = new CryptoFloatWithString(StringKey.Skill);
    private CryptoFloatWithString Level = new CryptoFloatWithString(StringKey.Level);

	public int skillIndex
	{
		get
		{
			return (int)Skill.value;
		}
		set
		{
			Skill.value = (float)value;
		}
	}

	public int level
	{
		get
		{
			return (int)Level.value;
		}
		set
		{
			Level.value = (float)value;
		}
	}
}
