/*
 * Fills one skill entry in the UI. SetData looks up the skill resource by index and stores the
 * hero and level data. It then writes the name, description and icon, and for each skill type a
 * type label and, for Ultimate and Normal, a mana or cooldown line. The name and description text
 * is built in the shared Game.sharedSB builder. Each helper empties that builder before and after
 * use, so the helpers must run one after another and never nested. If the resource lookup fails,
 * the name and type labels are blanked, and only heroIndex and heroGrade are updated.
 */
using System;
using UnityEngine;
using Utility;

public class UISkillDisplayItem : MonoBehaviour
{
	[SerializeField] private UISprite SpSkillIcon;
	[SerializeField] private UILabel LbSkillName;
	[SerializeField] private UILabel LbSkillType;
	[SerializeField] private UILabel LbSkillCoolTime;
	[SerializeField] private UILabel LbSkillDesc;

	private int heroIndex;
	/// <summary>
	/// Grade passed in by the caller. SetSkillDesc checks it as a second gate after the hInfo or
	/// base-grade test, and reads it through this.heroGrade because a local variable there has the
	/// same name.
	/// </summary>
	private int heroGrade;
	/// <summary>
	/// Set on each successful SetData, to the given info or to null. SetSkillDesc reads the grade
	/// from it when it is present.
	/// </summary>
	private HeroInfo hInfo;
	private ResSkill resSkill;
	private Skill.ESkillType skillType;
	private int iSkillLevel;
	private int iEnchantSkillLevel;

	public void SetData(int inHeroIndex, int inHeroGrade, int iResSkillIndex, Skill.ESkillType InType, int InSkillLevel, int InEnchantSkillLevel, HeroInfo inInfo = null)
	{
		resSkill = Singleton<ResourceManager>.instance.GetResSkill(iResSkillIndex);
		heroIndex = inHeroIndex;
		heroGrade = inHeroGrade;

		// Cleared first because only the Ultimate and Normal branches write this label. Otherwise
		// the other types would keep the previous skill's text.
		LbSkillCoolTime.text = string.Empty;

		if (resSkill == null)
		{
			if (SpSkillIcon != null)
				SpSkillIcon.spriteName = string.Empty;
			LbSkillName.text = string.Empty;
			LbSkillType.text = string.Empty;
			return;
		}

		// A null inInfo clears hInfo, so the grade check falls back to the creature's base grade.
		if (inInfo != null)
		{
			hInfo = inInfo;
		}
		else
		{
			hInfo = null;
		}

		// These fields must be stored before SetSkillName and SetSkillDesc run, because both read
		// them rather than taking parameters.
		skillType = InType;
		iSkillLevel = InSkillLevel;
		iEnchantSkillLevel = InEnchantSkillLevel;

		SetSkillName();
		SetSkillDesc();

		if (SpSkillIcon != null)
			SpSkillIcon.spriteName = resSkill.IconName;

		// A skill type not listed here leaves LbSkillType unchanged.
		switch (skillType)
		{
			case Skill.ESkillType.Ultimate:		SetUltimateSkill();		break;
			case Skill.ESkillType.Hero:			SetHeroSkill();			break;
			case Skill.ESkillType.Leader:		SetLeaderSkill();		break;
			case Skill.ESkillType.Race:			SetRaceSkill();			break;
			case Skill.ESkillType.Normal:		SetNormalSkill();		break;
		}
	}

	private void SetSkillName()
	{
		// A level of zero or below shows the enchant name with no level prefix.
		if (iSkillLevel <= 0)
		{
			LbSkillName.text = Game.GetEnchantSkillNameFormatString(resSkill, iEnchantSkillLevel);
			return;
		}

		Game.sharedSB.Length = 0;
		// If the maximum were 5, level 3 gives "Lv.3 name", and level 5 or higher gives "Lv.M
		// name".
		if (iSkillLevel >= Game.HeroSkillMaxLevel)
			Game.sharedSB.AppendFormat("Lv.M {0}", Game.GetEnchantSkillNameFormatString(resSkill, iEnchantSkillLevel));
		else
			Game.sharedSB.AppendFormat("Lv.{0} {1}", iSkillLevel, Game.GetEnchantSkillNameFormatString(resSkill, iEnchantSkillLevel));

		LbSkillName.text = Game.sharedSB.ToString();
		Game.sharedSB.Length = 0;
	}

	/// <summary>
	/// Builds "cooltime : N seconds, mana : M". Each part appears only when its value is above
	/// zero, so two zeros return an empty string. For example, (0, 30) gives only the mana part.
	/// </summary>
	private string MakeStringSkillInfo(int CoolTime = 0, int RequireMana = 0)
	{
		Game.sharedSB.Length = 0;

		if (CoolTime > 0)
		{
			Game.sharedSB.Append(Localization.Get(LocKeys.CoolTime));
			Game.sharedSB.Append(Game.stringSpace);
			Game.sharedSB.Append(Game.stringColon);
			Game.sharedSB.Append(Game.stringSpace);
			Game.sharedSB.AppendFormat(Localization.Get(LocKeys.SecondsFormat), CoolTime);

			// The separator is added only when both parts will be present.
			if (RequireMana > 0)
			{
				Game.sharedSB.Append(Game.stringComma);
				Game.sharedSB.Append(Game.stringSpace);
			}
		}

		if (RequireMana > 0)
		{
			Game.sharedSB.Append(Localization.Get(LocKeys.RequireMana));
			Game.sharedSB.Append(Game.stringSpace);
			Game.sharedSB.Append(Game.stringColon);
			Game.sharedSB.Append(Game.stringSpace);
			Game.sharedSB.Append(RequireMana);
		}

		return Game.sharedSB.ToString();
	}

	private void SetUltimateSkill()
	{
		LbSkillType.text = Localization.Get(LocKeys.LOC_SkillTypeUltimate);
		// Ultimate skills show mana only. The cast to int drops any fraction of the resource
		// value.
		LbSkillCoolTime.text = MakeStringSkillInfo(0, (int)resSkill.Mana);
	}

	private void SetHeroSkill()
	{
		LbSkillType.text = Localization.Get(LocKeys.LOC_SkillTypeHero);
	}

	private void SetLeaderSkill()
	{
		LbSkillType.text = Localization.Get(LocKeys.LOC_SkillTypeLeader);
	}

	private void SetRaceSkill()
	{
		LbSkillType.text = Localization.Get(LocKeys.LOC_SkillTypeRace);
	}

	private void SetNormalSkill()
	{
		// Normal skills show the cooldown only. The cast truncates, so 7.5 seconds displays as 7.
		LbSkillCoolTime.text = MakeStringSkillInfo((int)resSkill.CoolTime, 0);

		Game.sharedSB.Length = 0;
		Game.sharedSB.Append(Localization.Get(LocKeys.LOC_SkillTypeNormal));
		LbSkillType.text = Game.sharedSB.ToString();
		Game.sharedSB.Length = 0;
	}

	/// <summary>
	/// Grade-restriction notes apply only to Character and DeathKnight creature types.
	/// </summary>
	private bool IsUsableCharType(ResCreature.eType InType)
	{
		return InType == ResCreature.eType.Character || InType == ResCreature.eType.DeathKnight;
	}

	private void SetSkillDesc()
	{
		Game.sharedSB.Length = 0;

		if (resSkill != null) {
			Game.sharedSB.Append(resSkill.GetSkillDesc(iSkillLevel));
		}

		// The creature is looked up by the stored heroIndex. It supplies the base grade and the
		// per-skill usable grades.
		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(heroIndex);
		if (resSkill != null)
		{
			// This local shadows the field. It holds the current grade from hInfo, or the
			// creature's base grade when hInfo is null.
			int heroGrade;
			if (hInfo == null)
				heroGrade = resCreature.Grade;
			else
				heroGrade = hInfo.grade;

			switch (skillType)
			{
				case Skill.ESkillType.Leader:
					{
						int UsableGrade = resCreature.UsableGrade_LeaderSkill;
						// The note needs a usable grade above zero, a current grade below it, and
						// a qualifying type. The caller's grade must also be zero or below, or
						// also below the usable grade. Example: with usable grade 4 and base grade
						// 3, a caller grade of 5 shows no note, but a caller grade of 0 shows it.
						if(UsableGrade > 0 && heroGrade < UsableGrade && IsUsableCharType(resCreature.Type))
						{
							if(this.heroGrade <= 0 || 
								(this.heroGrade > 0 && this.heroGrade < UsableGrade))
							{
								// "[FF0000]" is NGUI colour markup, so the disabled message after
								// it renders red.
								Game.sharedSB.Append("\n[FF0000]");
								Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_DisabledSkill), UsableGrade);
							}
						}
					}
					break;
				case Skill.ESkillType.Normal:
					{
						// Normal skills look up their required grade by skill index. The Hero case
						// below uses a separate lookup.
						int UsableGrade = resCreature.GetUsableGrade_SkillIndex(resSkill.Index);
						if (UsableGrade > 0 && heroGrade < UsableGrade && IsUsableCharType(resCreature.Type))
						{
							if (this.heroGrade <= 0 ||
								(this.heroGrade > 0 && this.heroGrade < UsableGrade))
							{
								Game.sharedSB.Append("\n[FF0000]");
								Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_DisabledSkill), UsableGrade);
							}
						}
					}
					break;
				case Skill.ESkillType.Hero:
					{
						int UsableGrade = resCreature.GetUsableGrade_HeroSKillIndex(resSkill.Index);
						if (UsableGrade > 0 && heroGrade < UsableGrade && IsUsableCharType(resCreature.Type))
						{
							if (this.heroGrade <= 0 ||
								(this.heroGrade > 0 && this.heroGrade < UsableGrade))
							{
								Game.sharedSB.Append("\n[FF0000]");
								Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_DisabledSkill), UsableGrade);
							}
						}
					}
					break;
			}
		}

		// The final text is the description plus an optional note. Skill types other than Leader,
		// Normal and Hero never get a note.
		LbSkillDesc.text = Game.sharedSB.ToString();
		Game.sharedSB.Length = 0;
	}
}
