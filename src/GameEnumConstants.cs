// Names the files compare with values of the game's own enums: constants of those enum types.

public static class Databox
{
	public static class LockState { public const SBigBossInfo.eStatus inactive = SBigBossInfo.eStatus.None; }
}

public static class ESkillProperty
{
	public const Unit.ECrowdControl None = Unit.ECrowdControl.None;
	/// <summary>A skill whose property is no crowd control kind.</summary>
	public const Unit.ECrowdControl Active = Unit.ECrowdControl.Max;
}

public static class eGuildGrade { public const GuildInfo.eMemberGrade Deputy = GuildInfo.eMemberGrade.ELDER; }

public static class ePersonalRaidState { public const SBigBossInfo.eStatus None = SBigBossInfo.eStatus.None; }

public static class eRaceType { public const ResCreature.eRace None = ResCreature.eRace.None; }

public static class eRoomFormationType { public const PartyInfo.Formation eRoomFormationType_Normal = PartyInfo.Formation.FormationA; }

