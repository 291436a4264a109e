/*
 * SetData refreshes the cards and scrolls back to the start, while UpdateData refreshes without
 * moving the scroll. Cards are pooled: each valid skill takes the next card in a fixed order
 * (race, ultimate, leader, hero skills, normal skills), and cards past that count are hidden. A
 * skill with an index of 0 or below, or with no skill resource, takes no card.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hero's skills as cards (race, ultimate, leader, hero and normal skills) in a scrolled table:
/// an owned hero's levels, else level 1 or the max levels.
/// </summary>
public class UIHeroSkillList : MonoBehaviour
{
	public UIPanel pnSkillList;
	public UIScrollView ScrollView;
	public UITable Table;

	readonly List<UISkillDisplayItem> items = new List<UISkillDisplayItem>();

	public void SetData(bool bMax, int resIndex, int heroGrade, int iSkillLevel = 0, HeroInfo hInfo = null)
	{
		UpdateData(bMax, resIndex, heroGrade, iSkillLevel, hInfo);
		AllCloseSlide();
	}

	/// <summary>Levels: the owned hero's (hInfo), else iSkillLevel when given, else the max (bMax) or 1.</summary>
	public void UpdateData(bool bMax, int resIndex, int heroGrade, int iSkillLevel = 0, HeroInfo hInfo = null)
	{
		ResCreature resC = Singleton<ResourceManager>.instance.GetResCreature(resIndex);
		// An unknown creature returns early and leaves the existing cards as they were.
		if (resC == null) return;
		int count = 0;
		// Race, leader and hero skills are capped at 6, while ultimate and normal skills use the
		// game's HeroSkillMaxLevel.
		Add(ref count, resC.RaceSkill, Skill.ESkillType.Race, 6, bMax, iSkillLevel, resIndex, heroGrade, hInfo);
		Add(ref count, resC.UltimateSkill, Skill.ESkillType.Ultimate, Utility.Game.HeroSkillMaxLevel, bMax, iSkillLevel, resIndex, heroGrade, hInfo);
		Add(ref count, resC.LeaderSkill, Skill.ESkillType.Leader, 6, bMax, iSkillLevel, resIndex, heroGrade, hInfo);
		for (int i = 0; i < ResCreature.HeroSkillNum; ++i)
			Add(ref count, resC.GetHeroSkill(i), Skill.ESkillType.Hero, 6, bMax, iSkillLevel, resIndex, heroGrade, hInfo);
		for (int i = 0; i < ResCreature.SkillNum; ++i)
			Add(ref count, resC.GetSkill(i), Skill.ESkillType.Normal, Utility.Game.HeroSkillMaxLevel, bMax, iSkillLevel, resIndex, heroGrade, hInfo);
		// Hides cards left over from a hero that had more skills.
		for (int i = count; i < items.Count; ++i)
			items[i].gameObject.SetActive(false);
		Table.Reposition();
	}

	void Add(ref int count, int skillIndex, Skill.ESkillType type, int maxLevel, bool bMax, int iSkillLevel, int resIndex, int heroGrade, HeroInfo hInfo)
	{
		if (skillIndex <= 0 || Singleton<ResourceManager>.instance.GetResSkill(skillIndex) == null)
			return;
		// A new card is created only when count reaches the pool size. So count is both the next
		// slot to fill and the number of cards shown.
		if (items.Count <= count)
			items.Add(NGUITools.AddChild(Table.gameObject, ResourceManager.LoadData<GameObject>(AssetBundleNames.UIHeroMng, typeof(UISkillDisplayItem).Name)).GetComponent<UISkillDisplayItem>());
		UISkillDisplayItem item = items[count++];
		item.gameObject.SetActive(true);
		// The owned hero's level wins. Otherwise a given level is capped, so 9 against a cap of 6
		// gives 6; with no level given, bMax gives the cap and false gives 1.
		int level = hInfo != null ? hInfo.GetSkillLevel(skillIndex) : (iSkillLevel > 0 ? Mathf.Min(iSkillLevel, maxLevel) : (bMax ? maxLevel : 1));
		int enchant = hInfo != null ? hInfo.GetEnchantSkillLevel(skillIndex) : 0;
		item.SetData(resIndex, heroGrade, skillIndex, type, level, enchant, hInfo);
	}

	/// <summary>Back to the first card.</summary>
	public void AllCloseSlide()
	{
		ScrollView.ResetPosition();
	}
}
