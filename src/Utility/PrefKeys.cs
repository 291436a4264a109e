/*
 * Holds the string keys under which the game saves its local settings and party slots, plus one
 * call that drops a device's sign-in data. Keys containing {0} are patterns filled by
 * string.Format before use, so each slot number gets its own entry. The other keys are used as
 * they stand.
 */
namespace Utility
{
	/// <summary>PlayerPrefs keys: each key's string is its own name; a party's slot key holds {0} for the slot number.</summary>
	public static class PrefKeys
	{
		/// <summary>
		/// The saved entry is found by this string, so changing a value here leaves whatever
		/// devices saved under the old string unreachable.
		/// </summary>
		public const string ArenaCupDefLeaderSlotKey = "ArenaCupDefLeaderSlotKey";
		/// <summary>
		/// This is a pattern, not a key: string.Format(ArenaCupDefSlotKey, 2) gives
		/// "ArenaCupDefSlotKey2". Passing the constant unformatted addresses an entry literally
		/// named with "{0}".
		/// </summary>
		public const string ArenaCupDefSlotKey = "ArenaCupDefSlotKey{0}";
		public const string ArenaCupLeaderSlotKey = "ArenaCupLeaderSlotKey";
		public const string ArenaCupSlotKey = "ArenaCupSlotKey{0}";
		public const string ArenaDefLeaderHeroKey = "ArenaDefLeaderHeroKey";
		public const string ArenaDefSlotKey = "ArenaDefSlotKey{0}";
		public const string ArenaLeaderHeroKey = "ArenaLeaderHeroKey";
		public const string ArenaSlotKey = "ArenaSlotKey{0}";
		public const string AutoRestart = "AutoRestart";
		public const string AutoSkillFlagKey = "AutoSkillFlagKey";
		public const string BattleSpeedKey = "BattleSpeedKey";
		public const string BigBossLeaderHeroKey = "BigBossLeaderHeroKey";
		public const string BigBossSlotKey = "BigBossSlotKey{0}";
		public const string ChatOption = "ChatOption";
		public const string ChatOptionLang = "ChatOptionLang";
		public const string EQItemSetFlag = "EQItemSetFlag";
		public const string EQItemSlotFlag = "EQItemSlotFlag";
		public const string EnchantPopupState = "EnchantPopupState";
		public const string EquipSort = "EquipSort";
		public const string GuildRaidLeaderHeroKey = "GuildRaidLeaderHeroKey";
		public const string GuildRaidSlotKey = "GuildRaidSlotKey{0}";
		public const string GuildWarDefLeaderSlotKey = "GuildWarDefLeaderSlotKey";
		public const string GuildWarDefSlotKey = "GuildWarDefSlotKey{0}";
		public const string GuildWarLeaderSlotKey = "GuildWarLeaderSlotKey";
		public const string GuildWarSlotKey = "GuildWarSlotKey{0}";
		public const string HasSpellFlag = "HasSpellFlag";
		public const string HeroCategoryState = "HeroCategoryState";
		public const string HeroConstellationFlag = "HeroConstellationFlag";
		public const string HeroListCategory = "HeroListCategory";
		public const string HeroRaceFlag = "HeroRaceFlag";
		public const string Laboratory_HeroGradeFilter = "Laboratory_HeroGradeFilter";
		public const string LanguageValue = "LanguageValue";
		public const string LastContinentOfStory = "LastContinentOfStory";
		public const string LastDifficultyOfStoryContinent = "LastDifficultyOfStoryContinent";
		public const string LeaderSkillCheck = "LeaderSkillCheck";
		public const string LinkType = "LinkType";
		public const string Memorandum = "Memorandum";
		public const string NoticeEnter = "NoticeEnter";
		public const string NoticeVersionKey = "NoticeVersionKey";
		public const string PartyCategoryState = "PartyCategoryState";
		public const string PartyFormationKey = "PartyFormationKey";
		public const string PartyListCategory = "PartyListCategory";
		public const string PersonalRaidLeaderSlotKey = "PersonalRaidLeaderSlotKey";
		public const string PersonalRaidSlotKey = "PersonalRaidSlotKey{0}";
		public const string PlatformSeq = "PlatformSeq";
		public const string RedFrescaCycle = "RedFrescaCycle";
		public const string RedFrescaNotToday = "RedFrescaNotToday";
		public const string ScenarioBoss = "ScenarioBoss";
		public const string ScenarioStart = "ScenarioStart";
		public const string ShowLobbyHero = "ShowLobbyHero";
		public const string SpellGradeFlag = "SpellGradeFlag";
		public const string SpellOptionFlag = "SpellOptionFlag";
		public const string StarDLeaderHeroKey = "StarDLeaderHeroKey";
		public const string StarDSlotKey = "StarDSlotKey{0}";
		public const string StoryLeaderHeroKey = "StoryLeaderHeroKey";
		public const string StorySlotKey = "StorySlotKey{0}";
		public const string TreasureLeaderHeroKey = "TreasureLeaderHeroKey";
		public const string TreasureSlotKey = "TreasureSlotKey{0}";
		/// <summary>Key of the camera mode saved per battle mode ({0}).</summary>
		public const string Format_CameraMode = "CameraMode_{0}";

		/// <summary>Forgets the saved sign-in of this device (on leave or unlink).</summary>
		public static void ClearUserPrefs()
		{
			// Only these four keys are removed, through EncryptedPlayerPrefs; every other key
			// above keeps its saved value.
			EncryptedPlayerPrefs.DeleteKey(LinkType);
			EncryptedPlayerPrefs.DeleteKey(PlatformSeq);
			EncryptedPlayerPrefs.DeleteKey(NoticeVersionKey);
			EncryptedPlayerPrefs.DeleteKey(NoticeEnter);
		}
	}
}
