/*
 * Holds one creature's resource record. Most numeric, path and skill fields are stored as
 * encrypted strings and decoded through Utility.PacketCryptoServiceProvider.Decrypt on read, with
 * floats parsed in the invariant culture. Index is decoded with a shared static key. Every other
 * encrypted field uses a per-record key built from encryptedIndex followed by Key and cached after
 * first use. The mesh path, material path and take sound are cached after decoding, while numbers
 * are decoded on every access. Optional skill fields read as -1 and splash radius as 0 when empty.
 * Predicates map eType, eClass and flags to the features a creature may take part in.
 */
using System;
using System.Globalization;
using UnityEngine;

[Serializable]
public class ResCreature
{
	//중요: 서비스 중 수정하는 경우, [버저닝]먼저 할 것!
	public string Name { get { if (!string.IsNullOrEmpty (cachedName)) return Localization.Get (cachedName); else return string.Empty; } }
	/// <summary>
	/// Decoded once into a non-serialized cache; an empty decoded result is not cached and is
	/// decoded again on the next read.
	/// </summary>
	public string ResMeshPath { get { if (string.IsNullOrEmpty (cachedMeshPath)) cachedMeshPath = Utility.PacketCryptoServiceProvider.Decrypt (encryptedResMeshPath, currentKeyBytes); return cachedMeshPath; } }
	public string ResMtrlPath { get { if (string.IsNullOrEmpty (cachedMtrlPath)) cachedMtrlPath = Utility.PacketCryptoServiceProvider.Decrypt (encryptedResMtrlPath, currentKeyBytes); return cachedMtrlPath; } }
	/// <summary>
	/// Returns empty without decoding when no sound is stored; otherwise it is cached like the
	/// paths.
	/// </summary>
	public string Sound_Take { get { if (string.IsNullOrEmpty (encryptedSoundTake)) return string.Empty; if (string.IsNullOrEmpty (cachedSoundTake)) cachedSoundTake = Utility.PacketCryptoServiceProvider.Decrypt (encryptedSoundTake, currentKeyBytes); return cachedSoundTake; } }
	/// <summary>
	/// Static, so the encoded bytes are shared by every record once key has filled them.
	/// </summary>
	public static byte[] keyBytes;
	/// <summary>
	/// Text that key encodes on its own and that currentKeyBytes appends to encryptedIndex.
	/// </summary>
	public static readonly string Key = "RESOURCE_KEY_PLACEHOLDER";
	/// <summary>
	/// UTF-8 bytes of Key, built on first use.
	/// </summary>
	public static byte[] key { get { if (keyBytes == null) keyBytes = System.Text.Encoding.UTF8.GetBytes (Key); return keyBytes; } }
	/// <summary>
	/// Per-record key: UTF-8 of encryptedIndex followed by Key, so each record's fields need its
	/// own encrypted index. It throws NullReferenceException when encryptedIndex is empty. It is
	/// cached in CurrentKeyBytes, so a later change to encryptedIndex does not refresh it.
	/// </summary>
	public byte[] currentKeyBytes { get { if (string.IsNullOrEmpty (encryptedIndex)) throw new NullReferenceException (); if (CurrentKeyBytes == null) CurrentKeyBytes = System.Text.Encoding.UTF8.GetBytes (encryptedIndex + Key); return CurrentKeyBytes; } }
	/// <summary>
	/// Uses the shared key, not currentKeyBytes, and is decoded and parsed again on every access.
	/// </summary>
	public int Index { get { return int.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedIndex, key)); } }
	/// <summary>
	/// There is no empty-field shortcut here; text that is not an integer makes int.Parse throw
	/// FormatException.
	/// </summary>
	public int Grade { get { return int.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedGrade, currentKeyBytes)); } }
	/// <summary>
	/// An empty field reads as -1; InitNeedSkills relies on this being below its 0 &lt; test for
	/// the ultimate.
	/// </summary>
	public int UsableGrade_LeaderSkill { get { if (string.IsNullOrEmpty (encryptedLeaderSkillOpen)) return -1; return int.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedLeaderSkillOpen, currentKeyBytes)); } }
	public int LeaderSkill { get { if (string.IsNullOrEmpty (encryptedLeaderSkill)) return -1; return int.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedLeaderSkill, currentKeyBytes)); } }
	public int UltimateSkill { get { if (string.IsNullOrEmpty (encryptedUltimateSkill)) return -1; return int.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedUltimateSkill, currentKeyBytes)); } }
	public int RaceSkill { get { if (string.IsNullOrEmpty (encryptedRaceSkill)) return -1; return int.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedRaceSkill, currentKeyBytes)); } }
	/// <summary>
	/// aIndex is a hero slot, 0 to HeroSkillNum - 1 for the default arrays. An empty entry gives
	/// -1.
	/// </summary>
	public int GetUsableGrade_HeroSkill (int aIndex) { if (string.IsNullOrEmpty (encryptedHeroSkillOpens [aIndex])) return -1; return int.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedHeroSkillOpens [aIndex], currentKeyBytes)); }

	/// <summary>
	/// Maps a skill index to the unlock grade of the hero slot that holds it, or -1 if no slot
	/// holds it. Example: slots {501, 502} and 502 resolve to slot 1. Passing -1 matches the first
	/// empty slot.
	/// </summary>
	public int GetUsableGrade_HeroSKillIndex (int InSkillIndex)
	{
		for (int i = 0; i < HeroSkillNum; ++i) {
			if (InSkillIndex == GetHeroSkill (i)) {
				return GetUsableGrade_HeroSkill (i);
			}
		}
		return -1;
	}
	/// <summary>
	/// Empty slots read as -1, which InitNeedSkills filters out with its skillIndex &gt; 0 check.
	/// </summary>
	public int GetHeroSkill (int aIndex) { if (string.IsNullOrEmpty (encryptedHeroSkills [aIndex])) return -1; return int.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedHeroSkills [aIndex], currentKeyBytes)); }
	public int GetUsableGrade_Skill (int aIndex) { if (string.IsNullOrEmpty (encryptedSkillOpens [aIndex])) return -1; return int.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedSkillOpens [aIndex], currentKeyBytes)); }

	/// <summary>
	/// Same lookup as the hero version, over the SkillNum common slots.
	/// </summary>
	public int GetUsableGrade_SkillIndex (int InSkillIndex)
	{
		for (int i = 0; i < SkillNum; ++i) {
			if (InSkillIndex == GetSkill (i)) {
				return GetUsableGrade_Skill (i);
			}
		}
		return -1;
	}
	/// <summary>
	/// Slot i matches SkillAnims[i] by position.
	/// </summary>
	public int GetSkill (int aIndex) { if (string.IsNullOrEmpty (encryptedSkills [aIndex])) return -1; return int.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedSkills [aIndex], currentKeyBytes)); }
	/// <summary>
	/// Checks Ultimate, then Race, then Leader, then the hero slots; anything else, including
	/// unknown indices, is Normal. Because absent skills read as -1, passing -1 for a creature with
	/// no ultimate returns Ultimate.
	/// </summary>
	public Skill.ESkillType GetSkillType (int InSkillIndex)
	{
		if (UltimateSkill == InSkillIndex) {
			return Skill.ESkillType.Ultimate;
		} else if (RaceSkill == InSkillIndex) {
			return Skill.ESkillType.Race;
		} else if (LeaderSkill == InSkillIndex) {
			return Skill.ESkillType.Leader;
		} else {
			for (int i = 0; i < HeroSkillNum; ++i) {
				if (GetHeroSkill (i) == InSkillIndex) {
					return Skill.ESkillType.Hero;
				}
			}
		}
		return Skill.ESkillType.Normal;
	}

	/// <summary>
	/// A level of zero or less keeps the original index; otherwise UnitStat decides the
	/// replacement.
	/// </summary>
	public int GetReplaceDeathKnightSkillIndex (int InOriSkillIndex, int InDeathKnightLevel)
	{
		if (InDeathKnightLevel <= 0)
			return InOriSkillIndex;
		return UnitStat.GetUnitDeathKnightSkillIndex (this, InOriSkillIndex, InDeathKnightLevel);
	}

	/// <summary>
	/// Each predicate below allows a fixed set of eType values. For example, TranscendCharacter can
	/// serve as enchant or evolution material and in hero combine, but cannot itself be enchanted,
	/// evolved or sent to battle.
	/// </summary>
	public bool CanEnchant ()
	{
		return (Type == ResCreature.eType.Character) || (Type == ResCreature.eType.EXPCharacter) || (Type == ResCreature.eType.MaterialCharacter) || (Type == ResCreature.eType.EvolutionCharacter)
			|| (Type == ResCreature.eType.Wishcharacter) || (Type == ResCreature.eType.DeathKnight);
	}
	/// <summary>
	/// EXPCharacter and DeathKnight can be enchanted but not evolved.
	/// </summary>
	public bool CanEvolution ()
	{
		return (Type == ResCreature.eType.Character) || (Type == ResCreature.eType.EvolutionCharacter) || (Type == ResCreature.eType.MaterialCharacter) || (Type == ResCreature.eType.Wishcharacter);
	}
	public bool CanEnchantMaterial ()
	{
		return (Type == ResCreature.eType.Character) || (Type == ResCreature.eType.MaterialCharacter) || (Type == ResCreature.eType.EXPCharacter) || (Type == ResCreature.eType.TranscendCharacter);
	}
	public bool CanEvolutionMaterial ()
	{
		return (Type == ResCreature.eType.Character) || (Type == ResCreature.eType.MaterialCharacter) || (Type == ResCreature.eType.EvolutionCharacter) || (Type == ResCreature.eType.TranscendCharacter)
			|| (Type == ResCreature.eType.Wishcharacter);
	}
	public bool CanBattle ()
	{
		return (Type == ResCreature.eType.Character) || (Type == ResCreature.eType.MaterialCharacter) || (Type == ResCreature.eType.Wishcharacter) || (Type == ResCreature.eType.DeathKnight);
	}
	/// <summary>
	/// Only a plain Character can awaken.
	/// </summary>
	public bool CanAwake ()
	{
		return ResCreature.eType.Character == Type;
	}

	public bool CanHeroCombine ()
	{
		return (Type == ResCreature.eType.Character) || (Type == ResCreature.eType.MaterialCharacter) || (Type == ResCreature.eType.EXPCharacter) || (Type == ResCreature.eType.TranscendCharacter)
			|| (Type == ResCreature.eType.Wishcharacter);
	}

	/// <summary>
	/// Needs both the Character type and the bShowPictorial flag.
	/// </summary>
	public bool CanPictorialShow ()
	{
		return Type == ResCreature.eType.Character && bShowPictorial;
	}

	/// <summary>
	/// True only for Defense through Support; None (0) and MAX (5) are excluded. Example: MeleeDeal
	/// is 2, and 0 &lt; 2 &lt; 5 holds.
	/// </summary>
	public bool IsStatMasteryUpgradableClass ()
	{
		return 0 < (int)Class && (int)Class < (int)eClass.MAX;
	}

	public bool IsStatMasteryUpgradableType ()
	{
		return Type == ResCreature.eType.Character || ResCreature.eType.DeathKnight == Type;
	}

	/// <summary>
	/// Requires both an eligible class and an eligible type.
	/// </summary>
	public bool CanUpgradeStatMastery ()
	{
		return IsStatMasteryUpgradableClass () && IsStatMasteryUpgradableType ();
	}

	/// <summary>
	/// The invariant culture keeps decimal parsing independent of device locale. Unlike
	/// AttackSplashRadius, these stats have no empty-field shortcut.
	/// </summary>
	public float AttackPower { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedAttackPower, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float ManaRegen { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedManaRegen, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float CriticalStrike { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedCriticalStrike, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float CriticalStrikeRating { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedCriticalStrikeRating, currentKeyBytes), CultureInfo.InvariantCulture); } }

	public float HitRating { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedHitRating, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float Piercing { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedPiercing, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float Momentum { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedMomentum, currentKeyBytes), CultureInfo.InvariantCulture); } }

	public float HitRating_Debuff { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedHitRating_Debuff, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float FightBack { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedFightBack, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float AttackSpeed { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedAttackSpeed, currentKeyBytes), CultureInfo.InvariantCulture); } }

	public float Defense { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedDefense, currentKeyBytes), CultureInfo.InvariantCulture); } }
	/// <summary>
	/// HP alone is parsed as a double.
	/// </summary>
	public double HP { get { return double.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedHP, currentKeyBytes), CultureInfo.InvariantCulture); } }

	public float Sight { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedSight, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float AttackRange { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedAttackRange, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float AttackAngle { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedAttackAngle, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float SightAngle { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedSightAngle, currentKeyBytes), CultureInfo.InvariantCulture); } }

	public float AttackFrequency { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedAttackFrequency, currentKeyBytes), CultureInfo.InvariantCulture); } }

	/// <summary>
	/// An empty field reads as 0 without decoding.
	/// </summary>
	public float AttackSplashRadius {
		get {
			if (string.IsNullOrEmpty (encryptedAttackSplashRadius))
				return 0f;
			return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedAttackSplashRadius, currentKeyBytes), CultureInfo.InvariantCulture);
		}
	}

	public float MoveSpeed { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedMoveSpeed, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float RunSpeed { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedRunSpeed, currentKeyBytes), CultureInfo.InvariantCulture); } }

	public float BloodSuck { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedBloodSuck, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float HPRegen { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedHPRegen, currentKeyBytes), CultureInfo.InvariantCulture); } }

	public float ResistCriticalStrike { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedResistCriticalStrike, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float ResistCriticalStrikeRating { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedResistCriticalStrikeRating, currentKeyBytes), CultureInfo.InvariantCulture); } }

	public float Evasion { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedEvasion, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float Resist_Debuff { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedResist_Debuff, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float ResistPiercing { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedResistPiercing, currentKeyBytes), CultureInfo.InvariantCulture); } }

	public float ResistFreezing { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedResistFreezing, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float ResistParalysis { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedResistParalysis, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float ResistPetrifaction { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedResistPetrifaction, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float ResistStun { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedResistStun, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float ResistDistract { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedResistDistract, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float ResistAirborne { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedResistAirborne, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float ResistOppression { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedResistOppression, currentKeyBytes), CultureInfo.InvariantCulture); } }

	/// <summary>
	/// Source of Index and of the per-record key; it must be non-empty before any field that uses
	/// currentKeyBytes is read.
	/// </summary>
	public string encryptedIndex;
	public string cachedName;
	public int GroupID;
	public int UpgradeID;
	public float Scale;
	public float Weight;
	public eRace Race = eRace.Alliance;
	public eClass Class;
	public eType Type;

	public eConstellation Constellation = eConstellation.Crown;

	/// <summary>
	/// Bit values stored in PlaceFlag; no member uses value 1, and WorldMap (16) still fits in the
	/// byte.
	/// </summary>
	public enum EPlaceFlag
	{
		None = 0b0000,
		Summon = 0b0010,
		Combine = 0b0100,
		Constellation = 0b1000,
		WorldMap = 0b10000,
	}

	/// <summary>
	/// Non-serialized caches start empty after load and are refilled on first access.
	/// </summary>
	[NonSerialized]
	string
cachedMeshPath;
	public string encryptedResMeshPath;
	[NonSerialized]
	byte[]
		CurrentKeyBytes;
	[NonSerialized]
	string
		cachedMtrlPath;
	public string encryptedResMtrlPath;
	[NonSerialized]
	string
cachedSoundTake;
	public string encryptedSoundTake;
	public string[] Sound_Attack = new string[3];
	public string Sound_Die;
	public string Sound_MainVoice;
	/// <summary>
	/// These counts size the default slot arrays and bound every slot loop here and in
	/// Minion_Marionette.
	/// </summary>
	public const int HeroSkillNum = 2;
	public const int SkillNum = 4;
	public string encryptedGrade;
	public int ShowingGrade;
	public string encryptedLeaderSkillOpen;
	public string encryptedLeaderSkill;
	public string encryptedUltimateSkill;
	public string encryptedRaceSkill;
	public string LeaderSkill_Anim;
	public string UltimateSkill_Anim;
	public string RaceSkill_Anim;
	public string HeroSkill_Anim;
	/// <summary>
	/// Slots default to empty strings so unset ones read as -1 instead of being decoded.
	/// </summary>
	public string[] encryptedHeroSkillOpens = new string[HeroSkillNum] { string.Empty, string.Empty };
	public string[] encryptedHeroSkills = new string[HeroSkillNum] { string.Empty, string.Empty };

	public string[] encryptedSkillOpens = new string[SkillNum] { string.Empty, string.Empty, string.Empty, string.Empty };
	public string[] encryptedSkills = new string[SkillNum] { string.Empty, string.Empty, string.Empty, string.Empty };
	/// <summary>
	/// Parallel to encryptedSkills by slot; InitNeedSkills matches action names against these.
	/// </summary>
	public string[] SkillAnims = new string[SkillNum] { string.Empty, string.Empty, string.Empty, string.Empty };

	public string encryptedAttackPower;
	public string encryptedManaRegen;
	public string encryptedCriticalStrike;
	public string encryptedCriticalStrikeRating;

	public string encryptedHitRating;
	public string encryptedPiercing;
	public string encryptedMomentum;

	public string encryptedHitRating_Debuff;
	public string encryptedFightBack;
	public string encryptedAttackSpeed;

	public string encryptedDefense;
	public string encryptedHP;


	public string encryptedSight;
	public string encryptedAttackRange;
	public string encryptedAttackAngle;
	public string encryptedSightAngle;

	public string encryptedAttackFrequency;
	public string encryptedAttackSplashRadius;
	public string encryptedMoveSpeed;
	public string encryptedRunSpeed;

	public string encryptedBloodSuck;
	public string encryptedHPRegen;

	public string encryptedResistCriticalStrike;
	public string encryptedResistCriticalStrikeRating;

	public Color color;

	public string encryptedEvasion;
	public string encryptedResist_Debuff;
	public string encryptedResistPiercing;

	public string encryptedResistFreezing;
	public string encryptedResistParalysis;
	public string encryptedResistPetrifaction;
	public string encryptedResistStun;
	public string encryptedResistDistract;
	public string encryptedResistAirborne;
	public string encryptedResistOppression;
	public string IconName;
	//미리보기용
	public float viewScale;
	public float viewRotationY;
	/// <summary>
	/// Holds EPlaceFlag bits.
	/// </summary>
	public byte PlaceFlag;
	public bool bShowPictorial;

	/// <summary>
	/// Values are implicit, 0 to 17 in declaration order, so inserting or reordering members shifts
	/// every later value.
	/// </summary>
	public enum eType
	{
		None,
		Character,                  //일반 캐릭터
		Boss,                       //(deprecated)         deprecated by Off-line Tactical Quest
		Monster,                    //공격형 몬스터       deprecated by Off-line Tactical Quest
		EvolutionCharacter, //진화 재료용 캐릭터 - 실험체
		Minion,                     //공격형 소환수        deprecated by Off-line Tactical Quest
		TowerA,                     //(deprecated)         deprecated by Off-line Tactical Quest
		TowerB,                     //(deprecated)         deprecated by Off-line Tactical Quest
		EXPCharacter,           //EXP로 바로 변환되는 캐릭터
		MaterialCharacter,  //오브젝트
		TranscendCharacter, //초월을 위한 캐릭터
		Wishcharacter,          //전설을 기원하는 캐릭터
		Clone,                      //비주얼 전용        deprecated by Off-line Tactical Quest
		Dummy,                      //공격 타겟 전용       deprecated by Off-line Tactical Quest
		Turret,                     //소환수+공격 Monster  deprecated by Off-line Tactical Quest
		Minion_Marionette,  //비주얼 전용 - 수비만 하거나 
		Guildtower,         //대황혼의 제단 전용.    deprecated by Off-line Tactical Quest
		DeathKnight,
	}
	/// <summary>
	/// Same set as CanBattle plus EvolutionCharacter.
	/// </summary>
	public bool CanHaveSkinColor ()
	{
		return Type == eType.Character || Type == eType.EvolutionCharacter || Type == eType.MaterialCharacter || Type == eType.Wishcharacter || Type == eType.DeathKnight;
	}

	/// <summary>
	/// Each race is a bit set, not a sequence: Alliance 31, Nature 67, Emperor 967, Angel 385,
	/// Devil 787. Bit 0 is set in all five.
	/// </summary>
	public enum eRace
	{
		None,
		Alliance = 1 << 0 | 1 << 1 | 1 << 2 | 1 << 3 | 1 << 4,
		Nature = 1 << 0 | 1 << 1 | 1 << 6,
		Emperor = 1 << 0 | 1 << 1 | 1 << 2 | 1 << 6 | 1 << 7 | 1 << 8 | 1 << 9,
		Angel = 1 << 0 | 1 << 7 | 1 << 8,
		Devil = 1 << 0 | 1 << 1 | 1 << 4 | 1 << 8 | 1 << 9,
	}

	/// <summary>
	/// Notting aliases None (0); Max and End alias MAX (8).
	/// </summary>
	public enum eConstellation
	{
		None,                           // 점성술 스텟 EffectType IndexOf()
		Crown,                          // 공격력   0
		Arrow,                          // 마나회복 1
		Snake,                          // 치명타   2
		Wing,                           // 공격력   3
		Ironshoes,                      // 마나회복 4
		Scale,                          // 치명확률 5
		Horn,                           // 치명데미지 6
		MAX,
		Notting = None, Max = MAX, End = MAX,
	}

	/// <summary>
	/// None (0) and MAX (5) bracket the classes that IsStatMasteryUpgradableClass accepts.
	/// </summary>
	public enum eClass
	{
		None,
		Defense,
		MeleeDeal,
		RangeDeal,
		Support,
		MAX
	}
}
