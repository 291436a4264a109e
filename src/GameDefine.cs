/*
 * Defines shared enumerations: connection kinds, configuration option keys, shop categories,
 * character actions, hero picture-book filters, and numbered effect identifiers split into general
 * effects and crowd-control effects.
 */
using UnityEngine;

public enum ConnectionType
{
	Connection, ModifyNode
}

public enum ConfigType
{
	CT_GraphicQuality,
	CT_Resolution,
	CT_FrameRate,
	CT_BGMVolume,
	CT_EffectSoundVolume,	
	CT_AutoQuit,
	CT_VibrationAfterBattle,
	CT_Push_Boss,
	CT_Push_Key,
	CT_Push_BattleStones,	
	CT_Push_Trainer,	
	CT_VoiceVolume,
	CT_DoNotBossShow,
	CT_ShowDamageText,
	CT_AlwaysHPBar,
	CT_LowerEnergy,
    CT_GuildBoardNoti,
    CT_Push_Research,
    CT_LockScreen,
    CT_Push_FindBigBoss,
	/// <summary>
	/// CT_Max takes the next value after the options above, 20, so it equals their count; inserting
	/// an option before it shifts this value.
	/// </summary>
	CT_Max,
	/// <summary>
	/// MAX is an alias holding the same value as CT_Max.
	/// </summary>
	MAX = CT_Max
}

public enum EShopMainCategory 
{
	Package, Key, Gold, Crystal, Utility, Arena, Apple, Guild, Pet,
}

public enum ECharacterAction
{
	/// <summary>
	/// Idle = -1 makes Attack start at 0, so MAX ends at 10, the number of actions after Idle.
	/// </summary>
	Idle = -1, Attack, Died, Skill_01, Skill_02, Skill_03, Leader, Ultimate, Attack_A, Attack_B, Attack_C, MAX
}

public enum EPictorialBookHeroFilter
{
    /// <summary>
    /// None = -1 keeps DeathKnight at 0, so Max equals 5, the count of real filters.
    /// </summary>
    None = -1,
    DeathKnight,
    HeroBirthGrade_5,
	HeroBirthGrade_4,
	HeroBirthGrade_3,
	HeroBirthGrade_2,
    Max,
}

public static class EffectNumber
{
    /// <summary>
    /// Values are explicit, so reordering members keeps their numbers; some numbers skipped here
    /// (1003, 1008 to 1012) appear in eCrowdFX instead.
    /// </summary>
    public enum eFX
    {
        // 경험치 획득시 이펙트
        UnitLevelUp = 9,
        // 골드 획득시 이펙
		GoldDrop = 10,
		LuckyGoldDrop = 11,
        // 열쇠 획득
		KeyDrop = 12,
        //크리스탈 획득
		CrystalDrop = 13,
        TowerB = 20,
        TowerA = 21,
        TowerDie = 22,
		SkillRange = 23,
		SkillLine = 24,
        //스폰 이펙트
		Warp = 25,
		SkillArc = 26,
		GuildTowerDie = 28,

        Curse = 1000,
        Fire = 1001,
        Blind = 1002,
		BloodHeal = 1004,
		Invinciblity = 1005,
		CooltimeUP=1006,
        Ice = 1007,
        StateResist = 1013,
		Shield = 1014,
		ShieldLink = 1015,
		Blood = 1016, // 혈흔.
		Poison = 1017, // 독

		Slow = 1018,
		ElectricShock = 1019,
		Bomb = 1020,
		Sleep = 1021,
		AllTarget = 1022,
		Heal = 1023,
		Purify = 1024,
		VampireUp = 1025,
		Hide = 1026,
		DebuffResist = 1027,
		Manaburn = 1028,
		FireUp = 1029,
		SkillResist = 1030,
		Revive = 1031,
		Evasion = 1032,
		Taunts = 1033,
		Silence = 1034,
		Cumulative = 1035,
		DeadSoul = 1036,
		RemoveBuff = 1037,
		BloodShield = 1038,
        Seal = 1040,
		IceMan = 1041,
		IceSlow = 1042,
		LightningFetter = 1043,
		FightBackUP = 1044,
		HPRecovery = 1045,
		Seal2 = 1046,
		MoveSpeedUp = 1047,

        /// <summary>
        /// From 1500, even values are buffs and the next odd value is the matching debuff.
        /// </summary>
        BuffAttack = 1500,
        DebuffAttack = 1501,
        BuffAttackSpeed = 1502,
        DebuffAttackSpeed = 1503,
        BuffDef = 1504,
        DebuffDef = 1505,
        BuffHP = 1506,
        DebuffHP = 1507,
        BuffMana = 1508,
        DeBuffMana = 1509,
		BaseDamage = 2007,
		SummonDisappear = 3108,
	}

    public enum eCrowdFX
    {
        Levitation = 1003,
        Ice = 1007,
        Shock = 1008,
        Petrifaction = 1009,
        Stun = 1010,
        Distract = 1011,
        Chain = 1012,
        /// <summary>
        /// These aliases carry the same numbers as the members they name, so an alias compares
        /// equal to its original.
        /// </summary>
        Freeze = Ice, Stern = Stun, Petrification = Petrifaction, Airborne = Levitation,
        /// <summary>
        /// Casting from eFX keeps these equal to eFX.Silence, eFX.Poison and eFX.Blind (1034, 1017,
        /// 1002); changing those eFX values changes these as well.
        /// </summary>
        Silence = (int)eFX.Silence, Posion = (int)eFX.Poison, Blind = (int)eFX.Blind,
    }
}

internal class ss {
	public ss(){}
}
