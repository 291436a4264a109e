/// <summary>
/// The hero data of a summoned minion: its own creature index, with the level, grade and skill
/// level of the owner and of the skill that summoned it.
/// </summary>
public class MinionInfo : HeroInfo
{
	readonly Unit Owner;
	readonly Skill OwnerSkill;

	public MinionInfo(long InUID, int iResIndex, Unit InOwner, Skill InSkill) : base(InUID, iResIndex)
	{
		Owner = InOwner;
		OwnerSkill = InSkill;
	}

	public override int level
	{
		get { return Owner != null && Owner.heroInfo != null ? Owner.heroInfo.level + Owner.heroInfo.transcendLevel : 1; }
		set { }
	}

	public override int grade
	{
		get { return Owner != null && Owner.heroInfo != null ? Owner.heroInfo.grade : 1; }
		set { }
	}

	public override int transcendLevel { get { return 0; } set { } }

	public override int GetSkillLevel(int index)
	{
		return OwnerSkill != null ? (int)OwnerSkill.level : 1;
	}
}
