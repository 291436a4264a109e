// The game's shared enums.

public enum eUI
{
	UI_UNKOWN = -2,
	None = -1,
	NONE = 0,
	UI_MainLobby,
	UI_LOBBY,
	UI_WORLD_MAP,
	UI_PARTY,
	UI_HERO,
	UI_HERO_SUMMON,
	UI_HERO_COMBINE,
	UI_HERO_STATISTICS,
	UI_PICTORIAL_BOOK,
	UI_ARENA,
	UI_ARENA_CUP,
	UI_ARENA_CUP_PARTY,
	UI_GUILD,
	UI_GUILDRAID,
	UI_GUILDWAR,
	UI_GUILDWAR_PARTY,
	UI_PERSONALRAID,
	UI_STAR_DUNGEON,
	UI_TREASURE_HOUSE,
	UI_TREASURE_SHOP,
	UI_LABORATORY,
	UI_DESTINY_TEMPLE,
	UI_DEATH_KNIGHT,
	UI_FRIENDS,
	UI_KAKAOFRIEND,
	UI_FRIENDVIST,
	UI_ACCOUNT_SKILL,
	UI_SPELL_HOUSE,
	UI_CREATOR,
}

public enum eBattleMode
{
	NONE = 0,
	STORY = 1,
	TUTORIAL,
	EVENTMAP,
	BIGBOSS,
	STAR_HERO_DUNGEON,
	STAR_AWAKEN_DUNGEON,
	TREASURE,
	ARENA,
	ARENA_DEFENSEPARTY,
	ARENACUP,
	ARENACUP_DEFENSEPARTY,
	GUILDRAID,
	GUILDRAID_PRACTICE,
	GUILDWAR,
	GUILDWAR_DEFENSEPARTY,
	PERSONALRAID,
	MAX,
}

/// <summary>Mode number the server takes for an instant clear; the same numbers as StageMapType.</summary>
public enum eBattleMode_Server
{
	MODE_STORY = 1,
	MODE_AWAKEN = 2,
}

public enum StageMapType
{
	STORY = 1,
	ASCEND = 2,
	DANGER = 3,
}

/// <summary>What a price is paid in; 0 (None) also stands for a cancelled choice.</summary>
public enum eConsumeType
{
	None = 0,
	Gold,
	Crystal,
	Cash,
	Key,
	Heart,
	BattleStone,
	Arenapoint,
	Arenapoint_OnKabbalah,
	Raidpoint,
	Checkpoint,
	Clearticket,
	EnchantStone,
	HeroExpDrug,
	EquipmentUnseal,
	HeroDungeonTicket,
	AccountScore,
	Arcanum,
}

public enum eGetItemLoc { None = 0, Battle, CollectStars, GuildBox }

public enum eGuildWarRoll { None = 0, Collector }

/// <summary>Item option kinds; ATK..SK_ENHANCE_HEAL are the Utility.Game.MaxItemOptionCount (25) option slots.</summary>
public enum eITEMOPTION
{
	Null = -1,
	NONE = 0,
	ATK,
	DEF,
	HP,
	ATK_PERCENT,
	DEF_PERCENT,
	HP_PERCENT,
	ATK_SPEED,
	ATK_RATE,
	CRITICAL,
	CRITICAL_RATE,
	EVASION,
	HIT_RATING,
	HIT_RATING_DEBUFF,
	HP_REGEN,
	MP_REGEN,
	FIGHTBACK,
	BLOODSUCK,
	PIERCING,
	RESIST_CRITICAL,
	RESIST_CRITICAL_RATE,
	RESIST_DEBUFF,
	RESIST_PIERCING,
	SK_ENHANCE_DMG,
	SK_ENHANCE_HEAL,
	PREVIEW_GRADE,
}

/// <summary>Equipment slots 1..8 (slot_weapon..slot_accesory); an item's slot is its index % 10.</summary>
public enum eITEMSLOT
{
	NONE = 0,
	EARRING = 1,
	NECKLACE,
	RING,
	BELT,
	BROOCH,
	ROYALSEAL,
	CROWN,
	INSIGNIA,
	slot_weapon = EARRING,
	slot_accesory = INSIGNIA,
}

public enum eITEM_BONUS_KIND { NONE = 0, GOLD = 3 }

public enum eMissionGroupType { }

public enum eMissionGroupRewardType { NONE = 0, MESSAGE }

public enum eMissionRewardType { NONE = 0, MESSAGE }

public enum eNPC_TYPE { NONE = 0, GUILD_RAID }

public enum ePackagePopupType { Normal = 0, Big, Image }

/// <summary>Arena party slots; MAX is their count.</summary>
public enum ePartySlot { Index1 = 0, MAX = 5 }

public enum eQuestType
{
	NONE = 0,
	STORYMODE_ENTER,
	STORYMODE_GOLD,
	STORYMODE_BOSSKILL,
	CLEAR_STAGE_INDEX,
	BIGBOSSMODE_ENTER,
	ARENA_LEAGUEGRADE,
	GUILDRAID_GRADE,
	ENCHANT_ITEMGRADE,
	COMBINE_ITEMGRADE,
	BUY_SHOP,
}

public enum eSoundType { Sounds = 0, SoundsUI, SoundsVoice }

/// <summary>Index of the spell slot the tutorial points at.</summary>
public enum eTutorialSpellPos { TutorialSpell = 0 }

/// <summary>Tutorial object indices (TutorialManager.TutorialObject_HeroSelectConfirm).</summary>
public enum eTutorialTouch { HeroSelect_Choose = 50412 }

/// <summary>Tutorial object indices (TutorialManager.TutorialObject_Spell).</summary>
public enum TargetObjectKind { Equipment__Spell = 50106 }

[System.Flags]
public enum eAdShowType { Enter = 1, Exit = 2 }

public enum eCalcType { }

public enum ETypeRewards { }

/// <summary>Spell grades E..SS; MAX is one past Utility.Game.SpellMaxGrade (SS), the bound of the grade loops.</summary>
public enum SpellGrade { E = 0, MAX = 7 }

/// <summary>Spell option indices; the first filterable one is UISpellFilter.OptionStartCount.</summary>
public enum SpellOptionType { AttackStartNear = 2 }

/// <summary>Guild big boss status as a number (SBigBossInfo.eStatus.None is closed).</summary>
public enum BigbossStatusType { Close = 0 }

/// <summary>Minutes between spell list refreshes.</summary>
public enum DateRefreshTerm { Spell = 1 }

public enum MessageBoxType { MBT_Confirm = 0, MBT_YesAndNo, MBT_Both }

/// <summary>Tooltip width: 0 keeps the default.</summary>
public static class MessageBoxButtons { public const int Btn_OK = 0; }

public static class GameEnums
{
	public enum CameraMode { LOW = 0 }
}

/// <summary>Unity layer index of the 3D models shown in the UI.</summary>
public enum GameLayer { MaterialModel = 18 }

/// <summary>Slots per row of the death knight lists.</summary>
public static class HeroFortuneActionKind { public const int DeathKnight = 5; }

/// <summary>Spell slots shown in the spell window.</summary>
public enum MaxCount { SpellGrid = 6 }
