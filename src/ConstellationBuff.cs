/*
 * Works out a party's constellation bonus. Update counts the party's heroes by constellation and
 * finds the largest count. It then picks the buff row with the highest HeroCount that count
 * reaches, and adds that row's options into a fresh Stats. Subclasses only supply the heroes: the
 * player's party slots or the enemy party.
 */
using System.Collections.Generic;

/// <summary>
/// The constellation party bonus: the constellation most heroes of a party share picks the
/// largest ResConstellationBuff whose HeroCount they reach, and its options become Stat.
/// </summary>
public abstract class ConstellationBuff
{
	/// <summary>
	/// Totals of the chosen row's options, one field per option kind; fields with no option stay 0.
	/// </summary>
	public class Stats
	{
		public float fAdd_AttackPowerRating, fAdd_DefenseRating, fAdd_MaxHPRating, fAdd_AttackSpeedRating;
		public float fAdd_CriticalStrikeValue, fAdd_CriticalStrikeRateRating, fAdd_EvasionRating, fAdd_HitRateRating, fAdd_HitRatingDebuff;
		public float fAdd_HPRegenRating, fAdd_ManaRegenRating, fAdd_FightBackRating, fAdd_BloodSuckRating, fAdd_PiercingRating;
		public float fAdd_ResistCriticalStrikeValue, fAdd_ResistCriticalStrikeRateRating, fAdd_ResistHitRatingDebuff, fAdd_ResistPiercingRating;
		public float fAdd_ResistStateRating, fAdd_SkillDamageRating, fAdd_SkillHealRating;
	}

	public Stats Stat = new Stats();
	public ResConstellationBuff SelectedBuffInfo;
	/// <summary>
	/// The constellation with the most heroes, or the enum default when there are none.
	/// </summary>
	public ResCreature.eConstellation MaxConstellation;

	/// <summary>The heroes of the party the bonus belongs to.</summary>
	protected abstract IEnumerable<HeroInfo> GetHeroes();

	public void Clear()
	{
		Stat = new Stats();
		SelectedBuffInfo = null;
		MaxConstellation = default(ResCreature.eConstellation);
	}

	/// <summary>
	/// Clear runs first, so a party that no longer qualifies ends with zero stats and no selected
	/// row.
	/// </summary>
	public void Update()
	{
		Clear();
		Dictionary<ResCreature.eConstellation, int> counts = new Dictionary<ResCreature.eConstellation, int>();
		int max = 0;
		foreach (HeroInfo h in GetHeroes())
		{
			// Null heroes and heroes with no resource row are skipped and not counted.
			ResCreature res = h == null ? null : Singleton<ResourceManager>.instance.GetResCreature(h.heroIndex);
			if (res == null) continue;
			int n;
			counts.TryGetValue(res.Constellation, out n);
			counts[res.Constellation] = ++n;
			// Strict > means the first constellation to reach a count keeps it; for A, B, A, B, A
			// reaches 2 first and B's 2 does not replace it.
			if (n > max) { max = n; MaxConstellation = res.Constellation; }
		}
		// Picks the largest HeroCount not above max; rows of 2, 3 and 5 with max 4 pick 3, and an
		// equal later HeroCount keeps the first row.
		foreach (ResConstellationBuff b in NetDataManager.ConstellationBuffList)
			if (b.HeroCount <= max && (SelectedBuffInfo == null || b.HeroCount > SelectedBuffInfo.HeroCount))
				SelectedBuffInfo = b;
		if (SelectedBuffInfo == null) return;
		for (int i = 0; i < SelectedBuffInfo.OptionTypes.Length; ++i)
			AddOption(SelectedBuffInfo.GetItemOptionType(i), SelectedBuffInfo.GetItemOptionValue(i));
	}

	/// <summary>
	/// Flat and percent options of attack, defence and HP add to the same rating; unlisted option
	/// types are ignored.
	/// </summary>
	void AddOption(eITEMOPTION type, float v)
	{
		switch (type)
		{
		case eITEMOPTION.ATK: case eITEMOPTION.ATK_PERCENT: Stat.fAdd_AttackPowerRating += v; break;
		case eITEMOPTION.DEF: case eITEMOPTION.DEF_PERCENT: Stat.fAdd_DefenseRating += v; break;
		case eITEMOPTION.HP: case eITEMOPTION.HP_PERCENT: Stat.fAdd_MaxHPRating += v; break;
		case eITEMOPTION.ATK_SPEED: Stat.fAdd_AttackSpeedRating += v; break;
		case eITEMOPTION.CRITICAL: Stat.fAdd_CriticalStrikeValue += v; break;
		case eITEMOPTION.CRITICAL_RATE: Stat.fAdd_CriticalStrikeRateRating += v; break;
		case eITEMOPTION.EVASION: Stat.fAdd_EvasionRating += v; break;
		case eITEMOPTION.HIT_RATING: Stat.fAdd_HitRateRating += v; break;
		case eITEMOPTION.HIT_RATING_DEBUFF: Stat.fAdd_HitRatingDebuff += v; break;
		case eITEMOPTION.HP_REGEN: Stat.fAdd_HPRegenRating += v; break;
		case eITEMOPTION.MP_REGEN: Stat.fAdd_ManaRegenRating += v; break;
		case eITEMOPTION.FIGHTBACK: Stat.fAdd_FightBackRating += v; break;
		case eITEMOPTION.BLOODSUCK: Stat.fAdd_BloodSuckRating += v; break;
		case eITEMOPTION.PIERCING: Stat.fAdd_PiercingRating += v; break;
		case eITEMOPTION.RESIST_CRITICAL: Stat.fAdd_ResistCriticalStrikeValue += v; break;
		case eITEMOPTION.RESIST_CRITICAL_RATE: Stat.fAdd_ResistCriticalStrikeRateRating += v; break;
		case eITEMOPTION.RESIST_DEBUFF: Stat.fAdd_ResistHitRatingDebuff += v; break;
		case eITEMOPTION.RESIST_PIERCING: Stat.fAdd_ResistPiercingRating += v; break;
		case eITEMOPTION.SK_ENHANCE_DMG: Stat.fAdd_SkillDamageRating += v; break;
		case eITEMOPTION.SK_ENHANCE_HEAL: Stat.fAdd_SkillHealRating += v; break;
		}
	}
}

/// <summary>The bonus of the player's own party.</summary>
public class AllyConstellationBuff : ConstellationBuff
{
	protected override IEnumerable<HeroInfo> GetHeroes()
	{
		PartyInfo party = Singleton<AccountInfo>.instance.PartyManager.party;
		// Empty slots (uid 0 or less) and uids missing from the hero list are skipped.
		for (int i = 0; i < party.GetSlotCount(); ++i)
		{
			long uid = party.GetPartySlotUID(i, true);
			HeroInfo h;
			if (uid > 0 && Singleton<AccountInfo>.instance.Heroes.TryGetValue(uid, out h)) yield return h;
		}
	}
}

/// <summary>The bonus of the enemy party (arena, guild war, arena cup).</summary>
public class EnemyConstellationBuff : ConstellationBuff
{
	protected override IEnumerable<HeroInfo> GetHeroes()
	{
		// Every hero of the enemy party counts, with no slot check.
		return Singleton<AccountInfo>.instance.EnemyParty.Heroes.Values;
	}
}
