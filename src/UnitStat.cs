/*
 * Holds one hero's combat stats and derives them from creature resource data, per-hero mastery
 * values, DeathKnight growth tiers and equipped items. Most values sit in CryptoFloat,
 * CryptoFloatWithString or CryptoBigDoubleWithString wrappers, each built from a key string and
 * reached only through a matching property. The Mana, HP and MaxHP setters also copy into plain
 * Display fields. SetStats must run first: it copies fixed resource stats, sets Grade, gathers the
 * slot's equipment option totals into dicEquips, then calls UpdateStat, which recomputes the
 * level-scaled and equipment-adjusted stats from that shared state. The static helpers compute
 * base, equipment and DeathKnight parts from the same resource tables, and also handle skill-index
 * replacement and localized stat names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitStat
{
	/// <summary>
	/// Key strings passed to the stat wrappers' constructors below. Editing a value here changes
	/// what each wrapper is built with, but not the property names that callers use.
	/// </summary>
	public static class StringKey
	{
		public static readonly string Level = "Level";

		public static readonly string Grade = "Grade";

		public static readonly string Enchant = "Enchant";

		public static readonly string AttackPower = "AttackPower";

		public static readonly string ManaRegen = "ManaRegen";

		public static readonly string Mana = "Mana";

		public static readonly string CriticalStrike = "CriticalStrike";

		public static readonly string CriticalStrikeRating = "CriticalStrikeRating";

		public static readonly string HitRating = "HitRating";

		public static readonly string Piercing = "Piercing";

		public static readonly string HitRating_Debuff = "HitRating_Debuff";

		public static readonly string FightBack = "FightBack";

		public static readonly string AttackSpeed = "AttackSpeed";

		public static readonly string Defense = "Defense";

		public static readonly string HP = "HP";

		public static readonly string MaxHP = "MaxHP";

		public static readonly string Sight = "Sight";

		public static readonly string AttackRange = "AttackRange";

		public static readonly string SightAngle = "SightAngle";

		public static readonly string AttackFrequency = "AttackFrequency";

		public static readonly string AttackSplashRadius = "AttackSplashRadius";

		public static readonly string MoveSpeed = "MoveSpeed";

		public static readonly string RunSpeed = "RunSpeed";

		public static readonly string BloodSuck = "BloodSuck";

		public static readonly string HPRegen = "HPRegen";

		public static readonly string ResistCriticalStrike = "ResistCriticalStrike";

		public static readonly string ResistCriticalStrikeRating = "ResistCriticalStrikeRating";

		public static readonly string Evasion = "Evasion";

		public static readonly string ResistPiercing = "ResistPiercing";

		public static readonly string ResistHitRating_Debuff = "ResistHitRating_Debuff";

		public static readonly string ResistFreezing = "ResistFreezing";

		public static readonly string ResistParalysis = "ResistParalysis";

		public static readonly string ResistPetrifaction = "ResistPetrifaction";

		public static readonly string ResistStun = "ResistStun";

		public static readonly string ResistDistract = "ResistDistract";

		public static readonly string ResistAirborne = "ResistAirborne";

		public static readonly string ResistOppression = "ResistDistract";

		public static readonly string Momentum = "Momentum";

		public static readonly string MinAttackPower = "MinAttackPower";

		public static readonly string MinDefense = "MinDefense";

		public static readonly string MinMaxHP = "MinMaxHP";

		public static readonly string MinAttackSpeed = "MinAttackSpeed";

		public static readonly string SkillDamageEnhance = "SkillDamageEnhance";

		public static readonly string SkillHealEnhance = "SkillHealEnhance";
	}

	/// <summary>
	/// GetDisplayStatName uses each member's name as a localization key, so renaming a member
	/// changes the text that gets looked up. GetUnitStatValue and GetEquipStatValue also switch on
	/// these members.
	/// </summary>
	public enum EUnitStat
	{
		ATK,
		DEF,
		MP_REGEN,
		HP,
		CRITICAL,
		RESIST_CRITICAL,
		CRITICAL_RATE,
		RESIST_CRITICAL_RATE,
		HIT_RATING,
		EVASION,
		PIERCING,
		RESIST_PIERCING,
		HIT_RATING_DEBUFF,
		RESIST_DEBUFF,
		FIGHTBACK,
		BLOODSUCK,
		ATK_SPEED,
		HP_REGEN,
		ATK_RANGE,
		SK_ENHANCE_DMG,
		SK_ENHANCE_HEAL,
		/// <summary>
		/// No switch in this class has a case for MAX, so GetUnitStatValue and GetEquipStatValue
		/// return 0 for it.
		/// </summary>
		MAX
	}

	/// <summary>
	/// Each stat's value is held in a wrapper and read or written through its .value. The
	/// properties further down are the only accessors this class offers.
	/// </summary>
	private CryptoFloat encryptedResistPiercing = new CryptoFloat(StringKey.ResistPiercing);

	private CryptoFloat encryptedResist_Debuff = new CryptoFloat(StringKey.ResistHitRating_Debuff);

	private CryptoFloat encryptedBloodSuck = new CryptoFloat(StringKey.BloodSuck);

	private CryptoFloat encryptedHPRegen = new CryptoFloat(StringKey.HPRegen);

	private CryptoFloat encryptedResistFreezing = new CryptoFloat(StringKey.ResistFreezing);

	private CryptoFloat encryptedResistParalysis = new CryptoFloat(StringKey.ResistParalysis);

	private CryptoFloat encryptedResistPetrifaction = new CryptoFloat(StringKey.ResistPetrifaction);

	private CryptoFloat encryptedResistStun = new CryptoFloat(StringKey.ResistStun);

	private CryptoFloat encryptedResistDistract = new CryptoFloat(StringKey.ResistDistract);

	private CryptoFloat encryptedResistAirborne = new CryptoFloat(StringKey.ResistAirborne);

	private CryptoFloat encryptedResistOppression = new CryptoFloat(StringKey.ResistOppression);

	private CryptoFloat encryptedSight = new CryptoFloat(StringKey.Sight);

	private CryptoFloat encryptedAttackRange = new CryptoFloat(StringKey.AttackRange);

	private CryptoFloat encryptedSightAngle = new CryptoFloat(StringKey.SightAngle);

	private CryptoFloat encryptedAttackFrequency = new CryptoFloat(StringKey.AttackFrequency);

	private CryptoFloat encryptedAttackSplashRadius = new CryptoFloat(StringKey.AttackFrequency);

	private CryptoFloat encryptedMoveSpeed = new CryptoFloat(StringKey.MoveSpeed);

	private CryptoFloat encryptedRunSpeed = new CryptoFloat(StringKey.RunSpeed);

	private CryptoFloatWithString encryptedLevel = new CryptoFloatWithString(StringKey.Level);

	private CryptoFloatWithString encryptedGrade = new CryptoFloatWithString(StringKey.Grade);

	private CryptoFloat encryptedAttackPower = new CryptoFloat(StringKey.AttackPower);

	private CryptoFloat encryptedManaRegen = new CryptoFloat(StringKey.ManaRegen);

	private CryptoFloat encryptedMana = new CryptoFloat(StringKey.Mana);

	private CryptoFloat encryptedCriticalStrike = new CryptoFloat(StringKey.CriticalStrike);

	private CryptoFloat encryptedCriticalStrikeRating = new CryptoFloat(StringKey.CriticalStrikeRating);

	private CryptoFloat encryptedHitRating = new CryptoFloat(StringKey.HitRating);

	private CryptoFloat encryptedPiercing = new CryptoFloat(StringKey.Piercing);

	private CryptoFloat encryptedHitRating_Debuff = new CryptoFloat(StringKey.HitRating_Debuff);

	private CryptoFloat encryptedFightBack = new CryptoFloat(StringKey.FightBack);

	private CryptoFloat encryptedAttackSpeed = new CryptoFloat(StringKey.AttackSpeed);

	private CryptoFloat encryptedDefense = new CryptoFloat(StringKey.Defense);

	/// <summary>
	/// HP, MaxHP and MinMaxHP use the double-based wrapper because UpdateStat computes HP as a
	/// double rather than a float.
	/// </summary>
	private CryptoBigDoubleWithString encryptedHP = new CryptoBigDoubleWithString(StringKey.HP);

	private CryptoBigDoubleWithString encryptedMaxHP = new CryptoBigDoubleWithString(StringKey.MaxHP);

	private CryptoFloat encryptedResistCriticalStrike = new CryptoFloat(StringKey.ResistCriticalStrike);

	private CryptoFloat encryptedResistCriticalStrikeRating = new CryptoFloat(StringKey.ResistCriticalStrikeRating);

	private CryptoFloat encryptedEvasion = new CryptoFloat(StringKey.Evasion);

	private CryptoFloat encryptedMomentum = new CryptoFloat(StringKey.Momentum);

	private CryptoFloat encryptedSkillEnhanceDamage = new CryptoFloat(StringKey.SkillDamageEnhance);

	private CryptoFloat encryptedSkillEnhanceHeal = new CryptoFloat(StringKey.SkillHealEnhance);

	private CryptoFloat encryptedMinAttackPower = new CryptoFloat(StringKey.MinAttackPower);

	private CryptoFloat encryptedMinDefense = new CryptoFloat(StringKey.MinDefense);

	private CryptoFloat encryptedMinAttackSpeed = new CryptoFloat(StringKey.MinAttackSpeed);

	private CryptoBigDoubleWithString encryptedMinMaxHP = new CryptoBigDoubleWithString(StringKey.MaxHP);

	/// <summary>
	/// DisplayMana, DisplayHP and DisplayMaxHP are plain copies written by the Mana, HP and MaxHP
	/// setters. They are public, so other code can also change them without touching the wrapped
	/// value.
	/// </summary>
	public float DisplayMana;

	public double DisplayHP;

	public double DisplayMaxHP;

	/// <summary>
	/// Scale and Weight are copied from the creature resource in SetStats, and UpdateStat does not
	/// recompute them.
	/// </summary>
	public float Scale;

	public float Weight;

	/// <summary>
	/// Totals of equipment and set options for the slot, keyed by option. The field stays null
	/// until SetStats assigns it, and UpdateStat reads it without a null check, so calling
	/// UpdateStat first throws a NullReferenceException.
	/// </summary>
	private Dictionary<eITEMOPTION, float> dicEquips;

	/// <summary>
	/// Every stat property below simply forwards to its wrapper's value. Only Mana, HP and MaxHP
	/// add a second write, to their Display mirror.
	/// </summary>
	public float ResistPiercing
	{
		get
		{
			return encryptedResistPiercing.value;
		}
		set
		{
			encryptedResistPiercing.value = value;
		}
	}

	public float Resist_Debuff
	{
		get
		{
			return encryptedResist_Debuff.value;
		}
		set
		{
			encryptedResist_Debuff.value = value;
		}
	}

	public float BloodSuck
	{
		get
		{
			return encryptedBloodSuck.value;
		}
		set
		{
			encryptedBloodSuck.value = value;
		}
	}

	public float HPRegen
	{
		get
		{
			return encryptedHPRegen.value;
		}
		set
		{
			encryptedHPRegen.value = value;
		}
	}

	public float ResistFreezing
	{
		get
		{
			return encryptedResistFreezing.value;
		}
		set
		{
			encryptedResistFreezing.value = value;
		}
	}

	public float ResistParalysis
	{
		get
		{
			return encryptedResistParalysis.value;
		}
		set
		{
			encryptedResistParalysis.value = value;
		}
	}

	public float ResistPetrifaction
	{
		get
		{
			return encryptedResistPetrifaction.value;
		}
		set
		{
			encryptedResistPetrifaction.value = value;
		}
	}

	public float ResistStun
	{
		get
		{
			return encryptedResistStun.value;
		}
		set
		{
			encryptedResistStun.value = value;
		}
	}

	public float ResistDistract
	{
		get
		{
			return encryptedResistDistract.value;
		}
		set
		{
			encryptedResistDistract.value = value;
		}
	}

	public float ResistAirborne
	{
		get
		{
			return encryptedResistAirborne.value;
		}
		set
		{
			encryptedResistAirborne.value = value;
		}
	}

	public float ResistOppression
	{
		get
		{
			return encryptedResistOppression.value;
		}
		set
		{
			encryptedResistOppression.value = value;
		}
	}

	public float Sight
	{
		get
		{
			return encryptedSight.value;
		}
		set
		{
			encryptedSight.value = value;
		}
	}

	public float AttackRange
	{
		get
		{
			return encryptedAttackRange.value;
		}
		set
		{
			encryptedAttackRange.value = value;
		}
	}

	public float SightAngle
	{
		get
		{
			return encryptedSightAngle.value;
		}
		set
		{
			encryptedSightAngle.value = value;
		}
	}

	public float AttackFrequency
	{
		get
		{
			return encryptedAttackFrequency.value;
		}
		set
		{
			encryptedAttackFrequency.value = value;
		}
	}

	public float AttackSplashRadius
	{
		get
		{
			return encryptedAttackSplashRadius.value;
		}
		set
		{
			encryptedAttackSplashRadius.value = value;
		}
	}

	public float MoveSpeed
	{
		get
		{
			return encryptedMoveSpeed.value;
		}
		set
		{
			encryptedMoveSpeed.value = value;
		}
	}

	public float RunSpeed
	{
		get
		{
			return encryptedRunSpeed.value;
		}
		set
		{
			encryptedRunSpeed.value = value;
		}
	}

	public float Level
	{
		get
		{
			return encryptedLevel.value;
		}
		set
		{
			encryptedLevel.value = value;
		}
	}

	public float Grade
	{
		get
		{
			return encryptedGrade.value;
		}
		set
		{
			encryptedGrade.value = value;
		}
	}

	public float AttackPower
	{
		get
		{
			return encryptedAttackPower.value;
		}
		set
		{
			encryptedAttackPower.value = value;
		}
	}

	public float ManaRegen
	{
		get
		{
			return encryptedManaRegen.value;
		}
		set
		{
			encryptedManaRegen.value = value;
		}
	}

	public float Mana
	{
		get
		{
			return encryptedMana.value;
		}
		set
		{
			encryptedMana.value = value;
			// Keeps DisplayMana equal to the stored value whenever Mana is assigned through this
			// property.
			DisplayMana = value;
		}
	}

	public float CriticalStrike
	{
		get
		{
			return encryptedCriticalStrike.value;
		}
		set
		{
			encryptedCriticalStrike.value = value;
		}
	}

	public float CriticalStrikeRating
	{
		get
		{
			return encryptedCriticalStrikeRating.value;
		}
		set
		{
			encryptedCriticalStrikeRating.value = value;
		}
	}

	public float HitRating
	{
		get
		{
			return encryptedHitRating.value;
		}
		set
		{
			encryptedHitRating.value = value;
		}
	}

	public float Piercing
	{
		get
		{
			return encryptedPiercing.value;
		}
		set
		{
			encryptedPiercing.value = value;
		}
	}

	public float HitRating_Debuff
	{
		get
		{
			return encryptedHitRating_Debuff.value;
		}
		set
		{
			encryptedHitRating_Debuff.value = value;
		}
	}

	public float FightBack
	{
		get
		{
			return encryptedFightBack.value;
		}
		set
		{
			encryptedFightBack.value = value;
		}
	}

	public float AttackSpeed
	{
		get
		{
			return encryptedAttackSpeed.value;
		}
		set
		{
			encryptedAttackSpeed.value = value;
		}
	}

	public float Defense
	{
		get
		{
			return encryptedDefense.value;
		}
		set
		{
			encryptedDefense.value = value;
		}
	}

	public double HP
	{
		get
		{
			return encryptedHP.value;
		}
		set
		{
			encryptedHP.value = value;
			// Assigning HP also updates DisplayHP. UpdateStat relies on this when it refills HP to
			// MaxHP.
			DisplayHP = value;
		}
	}

	public double MaxHP
	{
		get
		{
			return encryptedMaxHP.value;
		}
		set
		{
			encryptedMaxHP.value = value;
			DisplayMaxHP = value;
		}
	}

	public float ResistCriticalStrike
	{
		get
		{
			return encryptedResistCriticalStrike.value;
		}
		set
		{
			encryptedResistCriticalStrike.value = value;
		}
	}

	public float ResistCriticalStrikeRating
	{
		get
		{
			return encryptedResistCriticalStrikeRating.value;
		}
		set
		{
			encryptedResistCriticalStrikeRating.value = value;
		}
	}

	public float Evasion
	{
		get
		{
			return encryptedEvasion.value;
		}
		set
		{
			encryptedEvasion.value = value;
		}
	}

	public float Momentum
	{
		get
		{
			return encryptedMomentum.value;
		}
		set
		{
			encryptedMomentum.value = value;
		}
	}

	public float SkillEnhance_DMG
	{
		get
		{
			return encryptedSkillEnhanceDamage.value;
		}
		set
		{
			encryptedSkillEnhanceDamage.value = value;
		}
	}

	public float SkillEnhance_Heal
	{
		get
		{
			return encryptedSkillEnhanceHeal.value;
		}
		set
		{
			encryptedSkillEnhanceHeal.value = value;
		}
	}

	public float MinAttackPower
	{
		get
		{
			return encryptedMinAttackPower.value;
		}
		set
		{
			encryptedMinAttackPower.value = value;
		}
	}

	public float MinDefense
	{
		get
		{
			return encryptedMinDefense.value;
		}
		set
		{
			encryptedMinDefense.value = value;
		}
	}

	public float MinAttackSpeed
	{
		get
		{
			return encryptedMinAttackSpeed.value;
		}
		set
		{
			encryptedMinAttackSpeed.value = value;
		}
	}

	public double MinMaxHP
	{
		get
		{
			return encryptedMinMaxHP.value;
		}
		set
		{
			encryptedMinMaxHP.value = value;
		}
	}

	/// <summary>
	/// Sets up the stats for the hero in slot iSlotNum. It copies the stats that do not scale with
	/// level from the creature resource, builds dicEquips, and finishes by calling UpdateStat for
	/// the derived values.
	/// </summary>
	public void SetStats(HeroInfo hInfo, int iSlotNum, int resIndex = 0)
	{
		// A resIndex of 0 means the hero's own heroIndex is used to find the resource.
		if (resIndex == 0)
		{
			resIndex = hInfo.heroIndex;
		}
		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(resIndex);
		// Grade is stored here, and UpdateStat later reads this property when it scales ATK, DEF
		// and HP. Setting it before UpdateStat runs is therefore required.
		Grade = hInfo.grade;
		Scale = resCreature.Scale;
		Weight = resCreature.Weight;
		ResistFreezing = resCreature.ResistFreezing;
		ResistParalysis = resCreature.ResistParalysis;
		ResistPetrifaction = resCreature.ResistPetrifaction;
		ResistStun = resCreature.ResistStun;
		ResistDistract = resCreature.ResistDistract;
		ResistAirborne = resCreature.ResistAirborne;
		ResistOppression = resCreature.ResistOppression;
		Sight = resCreature.Sight;
		SightAngle = resCreature.SightAngle;
		AttackRange = resCreature.AttackRange;
		AttackFrequency = resCreature.AttackFrequency;
		AttackSplashRadius = resCreature.AttackSplashRadius;
		MoveSpeed = resCreature.MoveSpeed;
		RunSpeed = resCreature.RunSpeed;
		// Mana is reset to 0 on every call, which also clears DisplayMana.
		Mana = 0f;
		Momentum = resCreature.Momentum;
		// dicEquips starts from the slot's equipment option totals. The set bonuses below are then
		// added into this same dictionary.
		dicEquips = hInfo.GetEquipmentsOptionValues_Slot(iSlotNum);
		// Set options are merged with the item options. If an option already exists its value is
		// added to the existing one; otherwise a new entry is created. For example, item ATK 5
		// plus set ATK 3 gives dicEquips[ATK] = 8.
		List<ResSetOption> heroEquipSetOption_Slot = hInfo.GetHeroEquipSetOption_Slot(iSlotNum, true);
		for (int i = 0; i < heroEquipSetOption_Slot.Count; i++)
		{
			for (int j = 0; j < heroEquipSetOption_Slot[i].StatOptions.Length; j++)
			{
				eITEMOPTION option = heroEquipSetOption_Slot[i].StatOptions[j].option;
				if (dicEquips.ContainsKey(option))
				{
					dicEquips[option] += heroEquipSetOption_Slot[i].StatOptions[j].Value;
				}
				else
				{
					dicEquips.Add(option, heroEquipSetOption_Slot[i].StatOptions[j].Value);
				}
			}
		}
		// UpdateStat is called without resIndex, so it looks up the resource by hInfo.heroIndex
		// even when SetStats was given a different resIndex.
		UpdateStat(hInfo);
	}

	/// <summary>
	/// Recomputes level-, grade-, mastery-, DeathKnight- and equipment-dependent stats using Grade
	/// and dicEquips as left by SetStats. It also refills HP to the new MaxHP.
	/// </summary>
	public void UpdateStat(HeroInfo hInfo, int resIndex = 0)
	{
		if (resIndex == 0)
		{
			resIndex = hInfo.heroIndex;
		}
		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(resIndex);
		// The effective level adds the transcend level. For example, level 30 with transcendLevel
		// 2 gives Level 32. Level is stored as a float and cast back to int for the DeathKnight
		// calls.
		Level = hInfo.level + hInfo.transcendLevel;
		// ATK is built as: the scaled base plus mastery, then the DeathKnight bonus, then the
		// percent option, then the flat option. Because the percent is applied before the flat
		// option, the flat option is not scaled. Example: 100+10=110, +20 DeathKnight =130,
		// ×(1+0.1)=143, +5 =148.
		float statValue = Utility.Math.GetCalcStat(resCreature.AttackPower, Level, Grade) + hInfo.GetStatMasteryValue(EUnitStat.ATK);
		// The DeathKnight bonus uses hInfo.grade directly, not the Grade property that the line
		// above uses.
		statValue += GetUnitDeathKnightStatValue(EUnitStat.ATK, resCreature, hInfo.DeathKnightLevel, (int)Level, hInfo.grade);
		statValue += statValue * ((!dicEquips.ContainsKey(eITEMOPTION.ATK_PERCENT)) ? 0f : dicEquips[eITEMOPTION.ATK_PERCENT]);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.ATK)) ? 0f : dicEquips[eITEMOPTION.ATK]);
		AttackPower = statValue;
		// MinAttackPower is a fixed fraction of the final AttackPower, taken from balanceData. It
		// therefore moves with every change to AttackPower.
		MinAttackPower = AttackPower * Singleton<ResourceManager>.instance.balanceData.fMinAttackLevel;
		// DEF follows the same order as ATK: scaled base plus mastery, then DeathKnight bonus,
		// then percent option, then flat option.
		statValue = Utility.Math.GetCalcStat(resCreature.Defense, Level, Grade) + hInfo.GetStatMasteryValue(EUnitStat.DEF);
		statValue += GetUnitDeathKnightStatValue(EUnitStat.DEF, resCreature, hInfo.DeathKnightLevel, (int)Level, hInfo.grade);
		statValue += statValue * ((!dicEquips.ContainsKey(eITEMOPTION.DEF_PERCENT)) ? 0f : dicEquips[eITEMOPTION.DEF_PERCENT]);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.DEF)) ? 0f : dicEquips[eITEMOPTION.DEF]);
		Defense = statValue;
		MinDefense = Defense * Singleton<ResourceManager>.instance.balanceData.fMinDefenseLevel;
		// HP is accumulated as a double to match the double wrapper. The percent option is
		// multiplied into that double, and the flat option is added last.
		double hpValue = Utility.Math.GetCalcStat_ToDouble(resCreature.HP, Level, Grade) + (double)hInfo.GetStatMasteryValue(EUnitStat.HP);
		hpValue += (double)GetUnitDeathKnightStatValue(EUnitStat.HP, resCreature, hInfo.DeathKnightLevel, (int)Level, hInfo.grade);
		hpValue += hpValue * (float)((!dicEquips.ContainsKey(eITEMOPTION.HP_PERCENT)) ? 0f : dicEquips[eITEMOPTION.HP_PERCENT]);
		hpValue += (double)((!dicEquips.ContainsKey(eITEMOPTION.HP)) ? 0f : dicEquips[eITEMOPTION.HP]);
		MaxHP = hpValue;
		// Every recompute sets current HP to the new MaxHP. Any damage taken before this call is
		// lost.
		HP = MaxHP;
		// MinMaxHP is the final MaxHP times balanceData.fMinHP.
		MinMaxHP = MaxHP * (double)Singleton<ResourceManager>.instance.balanceData.fMinHP;
		// The stats from here on do not scale with level or grade and have no percent option. Each
		// is the resource value plus mastery plus the flat equipment option, with 0 used when the
		// key is missing.
		statValue = resCreature.ResistPiercing + hInfo.GetStatMasteryValue(EUnitStat.RESIST_PIERCING);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.RESIST_PIERCING)) ? 0f : dicEquips[eITEMOPTION.RESIST_PIERCING]);
		ResistPiercing = statValue;
		statValue = resCreature.Resist_Debuff + hInfo.GetStatMasteryValue(EUnitStat.RESIST_DEBUFF);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.RESIST_DEBUFF)) ? 0f : dicEquips[eITEMOPTION.RESIST_DEBUFF]);
		Resist_Debuff = statValue;
		statValue = resCreature.BloodSuck + hInfo.GetStatMasteryValue(EUnitStat.BLOODSUCK);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.BLOODSUCK)) ? 0f : dicEquips[eITEMOPTION.BLOODSUCK]);
		BloodSuck = statValue;
		statValue = resCreature.HPRegen + hInfo.GetStatMasteryValue(EUnitStat.HP_REGEN);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.HP_REGEN)) ? 0f : dicEquips[eITEMOPTION.HP_REGEN]);
		// The summed regen is divided by 120 before it is stored. For example, resource 50 +
		// mastery 10 + equipment 0 = 60 gives an HPRegen of 0.5.
		HPRegen = statValue / 120f;
		statValue = resCreature.ManaRegen + hInfo.GetStatMasteryValue(EUnitStat.MP_REGEN);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.MP_REGEN)) ? 0f : dicEquips[eITEMOPTION.MP_REGEN]);
		// ManaRegen uses the same divisor of 120 as HPRegen, so the stored value is the sum
		// divided by 120.
		ManaRegen = statValue / 120f;
		statValue = resCreature.CriticalStrike + hInfo.GetStatMasteryValue(EUnitStat.CRITICAL);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.CRITICAL)) ? 0f : dicEquips[eITEMOPTION.CRITICAL]);
		CriticalStrike = statValue;
		statValue = resCreature.ResistCriticalStrike + hInfo.GetStatMasteryValue(EUnitStat.RESIST_CRITICAL);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.RESIST_CRITICAL)) ? 0f : dicEquips[eITEMOPTION.RESIST_CRITICAL]);
		ResistCriticalStrike = statValue;
		statValue = resCreature.CriticalStrikeRating + hInfo.GetStatMasteryValue(EUnitStat.CRITICAL_RATE);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.CRITICAL_RATE)) ? 0f : dicEquips[eITEMOPTION.CRITICAL_RATE]);
		CriticalStrikeRating = statValue;
		statValue = resCreature.ResistCriticalStrikeRating + hInfo.GetStatMasteryValue(EUnitStat.RESIST_CRITICAL_RATE);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.RESIST_CRITICAL_RATE)) ? 0f : dicEquips[eITEMOPTION.RESIST_CRITICAL_RATE]);
		ResistCriticalStrikeRating = statValue;
		statValue = resCreature.HitRating + hInfo.GetStatMasteryValue(EUnitStat.HIT_RATING);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.HIT_RATING)) ? 0f : dicEquips[eITEMOPTION.HIT_RATING]);
		HitRating = statValue;
		statValue = resCreature.Evasion + hInfo.GetStatMasteryValue(EUnitStat.EVASION);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.EVASION)) ? 0f : dicEquips[eITEMOPTION.EVASION]);
		Evasion = statValue;
		statValue = resCreature.Piercing + hInfo.GetStatMasteryValue(EUnitStat.PIERCING);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.PIERCING)) ? 0f : dicEquips[eITEMOPTION.PIERCING]);
		Piercing = statValue;
		statValue = resCreature.HitRating_Debuff + hInfo.GetStatMasteryValue(EUnitStat.HIT_RATING_DEBUFF);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.HIT_RATING_DEBUFF)) ? 0f : dicEquips[eITEMOPTION.HIT_RATING_DEBUFF]);
		HitRating_Debuff = statValue;
		statValue = resCreature.FightBack + hInfo.GetStatMasteryValue(EUnitStat.FIGHTBACK);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.FIGHTBACK)) ? 0f : dicEquips[eITEMOPTION.FIGHTBACK]);
		FightBack = statValue;
		statValue = resCreature.AttackSpeed + hInfo.GetStatMasteryValue(EUnitStat.ATK_SPEED);
		statValue += ((!dicEquips.ContainsKey(eITEMOPTION.ATK_SPEED)) ? 0f : dicEquips[eITEMOPTION.ATK_SPEED]);
		AttackSpeed = statValue;
		// MinAttackSpeed is a fraction of the final AttackSpeed, taken from
		// balanceData.fMinAttackSpeed.
		MinAttackSpeed = AttackSpeed * Singleton<ResourceManager>.instance.balanceData.fMinAttackSpeed;
		// The skill enhance stats come only from equipment. They have no resource or mastery part
		// and are 0 when the option is missing.
		statValue = ((!dicEquips.ContainsKey(eITEMOPTION.SK_ENHANCE_DMG)) ? 0f : dicEquips[eITEMOPTION.SK_ENHANCE_DMG]);
		SkillEnhance_DMG = statValue;
		statValue = ((!dicEquips.ContainsKey(eITEMOPTION.SK_ENHANCE_HEAL)) ? 0f : dicEquips[eITEMOPTION.SK_ENHANCE_HEAL]);
		SkillEnhance_Heal = statValue;
	}

	/// <summary>
	/// Returns the localized name for a stat, using the enum member's name (for example "ATK") as
	/// the lookup key.
	/// </summary>
	public static string GetDisplayStatName(EUnitStat stat)
	{
		return Localization.Get(stat.ToString());
	}

	/// <summary>
	/// Returns a stat's base value from the creature resource alone, with no mastery, DeathKnight
	/// or equipment parts. Only ATK, DEF and HP scale with Level and grade; the other stats return
	/// the raw resource field.
	/// </summary>
	public static float GetUnitStatValue(EUnitStat stat, ResCreature rc, int Level, int Grade = -1)
	{
		float result = 0f;
		// Passing a negative Grade (the default -1) falls back to the resource's own grade.
		float effectiveGrade = Grade;
		if (effectiveGrade < 0f)
		{
			effectiveGrade = rc.Grade;
		}
		switch (stat)
		{
		case EUnitStat.ATK:
			result = Utility.Math.GetCalcStat(rc.AttackPower, Level, effectiveGrade);
			break;
		case EUnitStat.DEF:
			result = Utility.Math.GetCalcStat(rc.Defense, Level, effectiveGrade);
			break;
		case EUnitStat.MP_REGEN:
			result = rc.ManaRegen;
			break;
		case EUnitStat.HP:
			// HP is calculated as a double and narrowed to float here, because this method returns
			// a float.
			result = (float)Utility.Math.GetCalcStat_ToDouble(rc.HP, Level, effectiveGrade);
			break;
		case EUnitStat.CRITICAL:
			result = rc.CriticalStrike;
			break;
		case EUnitStat.RESIST_CRITICAL:
			result = rc.ResistCriticalStrike;
			break;
		case EUnitStat.CRITICAL_RATE:
			result = rc.CriticalStrikeRating;
			break;
		case EUnitStat.RESIST_CRITICAL_RATE:
			result = rc.ResistCriticalStrikeRating;
			break;
		case EUnitStat.HIT_RATING:
			result = rc.HitRating;
			break;
		case EUnitStat.EVASION:
			result = rc.Evasion;
			break;
		case EUnitStat.PIERCING:
			result = rc.Piercing;
			break;
		case EUnitStat.RESIST_PIERCING:
			result = rc.ResistPiercing;
			break;
		case EUnitStat.HIT_RATING_DEBUFF:
			result = rc.HitRating_Debuff;
			break;
		case EUnitStat.RESIST_DEBUFF:
			result = rc.Resist_Debuff;
			break;
		case EUnitStat.FIGHTBACK:
			result = rc.FightBack;
			break;
		case EUnitStat.BLOODSUCK:
			result = rc.BloodSuck;
			break;
		case EUnitStat.ATK_SPEED:
			result = rc.AttackSpeed;
			break;
		case EUnitStat.HP_REGEN:
			result = rc.HPRegen;
			break;
		// ATK_RANGE is handled only here. SK_ENHANCE_DMG, SK_ENHANCE_HEAL and MAX have no case, so
		// they keep the initial 0.
		case EUnitStat.ATK_RANGE:
			result = rc.AttackRange;
			break;
		}
		return result;
	}

	/// <summary>
	/// Returns only the equipment contribution to a stat, given the unit's base value. For ATK, DEF
	/// and HP this is the flat option plus UnitStatValue times the percent option. Every other stat
	/// returns its flat option, or 0 when the key is missing or the stat has no case.
	/// </summary>
	public static float GetEquipStatValue(EUnitStat stat, float UnitStatValue, Dictionary<eITEMOPTION, float> dicEquips)
	{
		float result = 0f;
		switch (stat)
		{
		case EUnitStat.ATK:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.ATK)) ? 0f : dicEquips[eITEMOPTION.ATK]) + UnitStatValue * ((!dicEquips.ContainsKey(eITEMOPTION.ATK_PERCENT)) ? 0f : dicEquips[eITEMOPTION.ATK_PERCENT]);
			// The ATK, DEF and HP contributions are rounded to the nearest integer. For example,
			// flat 5 + 123 × 0.1 = 17.3, which is returned as 17.
			result = (float)Mathf.RoundToInt(result);
			break;
		case EUnitStat.DEF:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.DEF)) ? 0f : dicEquips[eITEMOPTION.DEF]) + UnitStatValue * ((!dicEquips.ContainsKey(eITEMOPTION.DEF_PERCENT)) ? 0f : dicEquips[eITEMOPTION.DEF_PERCENT]);
			result = (float)Mathf.RoundToInt(result);
			break;
		case EUnitStat.HP:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.HP)) ? 0f : dicEquips[eITEMOPTION.HP]) + UnitStatValue * ((!dicEquips.ContainsKey(eITEMOPTION.HP_PERCENT)) ? 0f : dicEquips[eITEMOPTION.HP_PERCENT]);
			result = (float)Mathf.RoundToInt(result);
			break;
		// From here on the values are returned unrounded, exactly as stored in dicEquips.
		case EUnitStat.MP_REGEN:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.MP_REGEN)) ? 0f : dicEquips[eITEMOPTION.MP_REGEN]);
			break;
		case EUnitStat.CRITICAL:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.CRITICAL)) ? 0f : dicEquips[eITEMOPTION.CRITICAL]);
			break;
		case EUnitStat.RESIST_CRITICAL:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.RESIST_CRITICAL)) ? 0f : dicEquips[eITEMOPTION.RESIST_CRITICAL]);
			break;
		case EUnitStat.CRITICAL_RATE:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.CRITICAL_RATE)) ? 0f : dicEquips[eITEMOPTION.CRITICAL_RATE]);
			break;
		case EUnitStat.RESIST_CRITICAL_RATE:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.RESIST_CRITICAL_RATE)) ? 0f : dicEquips[eITEMOPTION.RESIST_CRITICAL_RATE]);
			break;
		case EUnitStat.HIT_RATING:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.HIT_RATING)) ? 0f : dicEquips[eITEMOPTION.HIT_RATING]);
			break;
		case EUnitStat.EVASION:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.EVASION)) ? 0f : dicEquips[eITEMOPTION.EVASION]);
			break;
		case EUnitStat.PIERCING:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.PIERCING)) ? 0f : dicEquips[eITEMOPTION.PIERCING]);
			break;
		case EUnitStat.RESIST_PIERCING:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.RESIST_PIERCING)) ? 0f : dicEquips[eITEMOPTION.RESIST_PIERCING]);
			break;
		case EUnitStat.HIT_RATING_DEBUFF:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.HIT_RATING_DEBUFF)) ? 0f : dicEquips[eITEMOPTION.HIT_RATING_DEBUFF]);
			break;
		case EUnitStat.RESIST_DEBUFF:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.RESIST_DEBUFF)) ? 0f : dicEquips[eITEMOPTION.RESIST_DEBUFF]);
			break;
		case EUnitStat.FIGHTBACK:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.FIGHTBACK)) ? 0f : dicEquips[eITEMOPTION.FIGHTBACK]);
			break;
		case EUnitStat.BLOODSUCK:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.BLOODSUCK)) ? 0f : dicEquips[eITEMOPTION.BLOODSUCK]);
			break;
		case EUnitStat.ATK_SPEED:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.ATK_SPEED)) ? 0f : dicEquips[eITEMOPTION.ATK_SPEED]);
			break;
		case EUnitStat.HP_REGEN:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.HP_REGEN)) ? 0f : dicEquips[eITEMOPTION.HP_REGEN]);
			break;
		case EUnitStat.SK_ENHANCE_DMG:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.SK_ENHANCE_DMG)) ? 0f : dicEquips[eITEMOPTION.SK_ENHANCE_DMG]);
			break;
		case EUnitStat.SK_ENHANCE_HEAL:
			result = ((!dicEquips.ContainsKey(eITEMOPTION.SK_ENHANCE_HEAL)) ? 0f : dicEquips[eITEMOPTION.SK_ENHANCE_HEAL]);
			break;
		}
		return result;
	}

	/// <summary>
	/// Returns the extra ATK, DEF or HP granted by the first InDeathKnightLevel growth tiers of the
	/// creature's group. Any other stat gets 0.
	/// </summary>
	public static float GetUnitDeathKnightStatValue(EUnitStat stat, ResCreature rc, int InDeathKnightLevel, int Level, int Grade)
	{
		// Zero or negative levels skip the table lookup entirely and contribute nothing.
		if (InDeathKnightLevel <= 0)
		{
			return 0f;
		}
		switch (stat)
		{
		default:
			return 0f;
		case EUnitStat.ATK:
		case EUnitStat.DEF:
		case EUnitStat.HP:
		{
			float result = 0f;
			// A negative Grade falls back to the resource grade, in the same way as
			// GetUnitStatValue.
			float effectiveGrade = Grade;
			if (effectiveGrade < 0f)
			{
				effectiveGrade = rc.Grade;
			}
			// If the creature's group has no growth entry, result stays 0.
			if (Singleton<ResourceManager>.instance.dicDeathKnightGrowthInfo.ContainsKey(rc.GroupID))
			{
				List<ResDeathKnightGrowth> list = Singleton<ResourceManager>.instance.dicDeathKnightGrowthInfo[rc.GroupID];
				// Levels higher than the number of tiers are clamped, so only existing tiers are
				// applied. For example, level 5 with 3 tiers applies 3 tiers.
				int tierCount = Mathf.Min(InDeathKnightLevel, list.Count);
				float runningBase = 0f;
				// The starting base is the level- and grade-scaled resource stat: ATK and DEF use
				// GetCalcStat, and HP uses the double version narrowed to float.
				runningBase = ((stat == EUnitStat.ATK) ? Utility.Math.GetCalcStat(rc.AttackPower, Level, effectiveGrade) : ((stat != EUnitStat.DEF) ? ((float)Utility.Math.GetCalcStat_ToDouble(rc.HP, Level, effectiveGrade)) : Utility.Math.GetCalcStat(rc.Defense, Level, effectiveGrade)));
				float tierBonus = 0f;
				for (int i = 0; i < tierCount; i++)
				{
					switch (stat)
					{
					case EUnitStat.ATK:
						// A unit of 1 makes the UP value a multiplier of the running base; any
						// other unit makes it a flat amount. Each bonus is added to the base, so
						// percentage tiers compound. Example: base 100, tiers 0.1 (unit 1), 5
						// (flat), 0.1 (unit 1) give 10, 5 and 11.5, for a total of 26.5.
						tierBonus = ((list[i].iAtkUnit != 1) ? list[i].fAtkUP : (runningBase * list[i].fAtkUP));
						result += tierBonus;
						runningBase += tierBonus;
						break;
					case EUnitStat.DEF:
						tierBonus = ((list[i].iDefUnit != 1) ? list[i].fDefUP : (runningBase * list[i].fDefUP));
						result += tierBonus;
						runningBase += tierBonus;
						break;
					case EUnitStat.HP:
						tierBonus = ((list[i].iHPUnit != 1) ? list[i].fHPUP : (runningBase * list[i].fHPUP));
						result += tierBonus;
						runningBase += tierBonus;
						break;
					}
				}
			}
			return result;
		}
		}
	}

	/// <summary>
	/// Returns the skill index after applying the replacements granted by the first
	/// InDeathKnightLevel growth tiers. If the group is missing, or the level is zero or negative,
	/// the input index is returned unchanged.
	/// </summary>
	public static int GetUnitDeathKnightSkillIndex(ResCreature rc, int InSkillIndex, int InDeathKnightLevel)
	{
		int result = InSkillIndex;
		if (Singleton<ResourceManager>.instance.dicDeathKnightGrowthInfo.ContainsKey(rc.GroupID))
		{
			List<ResDeathKnightGrowth> list = Singleton<ResourceManager>.instance.dicDeathKnightGrowthInfo[rc.GroupID];
			// The tier count is clamped to the table length, as in GetUnitDeathKnightStatValue. A
			// level of zero or below makes the loop run zero times.
			int tierCount = Mathf.Min(InDeathKnightLevel, list.Count);
			for (int i = 0; i < tierCount; i++)
			{
				// Each tier can replace the index at most once, and slot 1 is checked before slot
				// 2. The result carries forward, so replacements chain across tiers. Example: 100
				// becomes 200 at tier 0, and 200 becomes 300 at tier 1, giving 300.
				if (list[i].iPreSkillIndex1 == result)
				{
					result = list[i].iReplaceSkillIndex1;
				}
				else if (list[i].iPreSkillIndex2 == result)
				{
					result = list[i].iReplaceSkillIndex2;
				}
			}
		}
		return result;
	}
}
