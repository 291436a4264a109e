/*
 * Fills the panel that describes what one death knight level grants and costs. SetData loads the
 * growth row for a group and level. It then sets the stat text, up to two upgraded-skill icons,
 * and the material slots, which are packed from the front of uiNeedsPriceList, and finally closes
 * any open skill popup. CheckEnoughPrice and GetMaterialHeroInfo read those slots afterwards, so
 * they reflect the most recent SetData call. OnClickSkillPlus opens the skill popup from the same
 * growth row, gated by bEnabedSkillInfoView, which the owner sets.
 */
using UnityEngine;
using System;


public class UIDeathKnight_LevelInfo : MonoBehaviour {
	[SerializeField]
	private UIGrid				PriceGrid;
	[SerializeField]
	private UINeedsPrice[]		uiNeedsPriceList;

	[SerializeField]
	private UIButton[]			BtSkillIcon;
	[SerializeField]
	private UILabel[]			LbSkillPlusDesc;
	[SerializeField]
	private UILabel				LbPlusStatDesc;

	[SerializeField]
	private UIDeathKnightSkillInfo	uiSkillInfo;

	private UIDeathKnightControl	uiDeathKnightControl;
	private ResDeathKnightGrowth	resDeathKnightGrowthInfo;
	private int						iDeathKnightLevel;

	/// <summary>
	/// Only this class can read the flag; the owner sets it before calling SetData.
	/// </summary>
	public bool bEnabedSkillInfoView { private get; set; }

	public void SetData(UIDeathKnightControl InDeathKnightControl, bool isCheckCounting, int InGroupIndex, int InDKLevel) {
		// The stored level is used again when skill levels are looked up and when the skill popup
		// opens.
		iDeathKnightLevel = InDKLevel;
		uiDeathKnightControl = InDeathKnightControl;
		resDeathKnightGrowthInfo = Singleton<ResourceManager>.instance.GetResDeathKnightGrowthInfo(InGroupIndex, InDKLevel);

		// Level 1 uses a different localization key for the stat bonus text than other levels.
		if (InDKLevel == 1) {
			// 전체 스텟 증가;
			LbPlusStatDesc.text = Localization.Get(LocKeys.DK_AllStatSuperUP);
		}
		else {
			// 전체 스텟 증가;
			LbPlusStatDesc.text = Localization.Get(LocKeys.DK_AllStatUP);
		}

		// Skill
		{
			ResSkill skillInfo = null;
			// 1
			bool isActive = false;
			// The first skill slot appears only when the growth row has a positive pre-skill index
			// and its replacement skill resolves to a resource. The shown level comes from the
			// enchant table for this group, level and skill.
			if (resDeathKnightGrowthInfo.iPreSkillIndex1 > 0) {
				skillInfo = Singleton<ResourceManager>.instance.GetResSkill(resDeathKnightGrowthInfo.iReplaceSkillIndex1);
				if (skillInfo != null) {
					int SkillLevel = Singleton<ResourceManager>.instance.GetDeathKnightEnchantSkillLevel(uiDeathKnightControl.iGroupIndex, iDeathKnightLevel, skillInfo.Index);
					LbSkillPlusDesc[0].text = Utility.Game.GetEnchantSkillNameFormatString(skillInfo, SkillLevel);
					BtSkillIcon[0].normalSprite = skillInfo.IconName;
					isActive = true;
				}
			}

			// The icon's visibility follows whether the slot was filled above.
			if (BtSkillIcon[0].cachedGameObject.activeSelf != isActive) {
				BtSkillIcon[0].cachedGameObject.SetActive(isActive);
			}

			// 2
			isActive = false;
			// isActive is reset so that the second slot does not inherit the first slot's result.
			if (resDeathKnightGrowthInfo.iPreSkillIndex2 > 0) {
				skillInfo = Singleton<ResourceManager>.instance.GetResSkill(resDeathKnightGrowthInfo.iReplaceSkillIndex2);
				if (skillInfo != null) {
					int SkillLevel = Singleton<ResourceManager>.instance.GetDeathKnightEnchantSkillLevel(uiDeathKnightControl.iGroupIndex, iDeathKnightLevel, skillInfo.Index);
					LbSkillPlusDesc[1].text = Utility.Game.GetEnchantSkillNameFormatString(skillInfo, SkillLevel);
					BtSkillIcon[1].normalSprite = skillInfo.IconName;
					isActive = true;
				}
			}

			if (BtSkillIcon[1].cachedGameObject.activeSelf != isActive) {
				BtSkillIcon[1].cachedGameObject.SetActive(isActive);
			}
		}

		// 재료
		{
			// The price row is found through the growth row's iRefResoureIndex, cast to int.
			ResDeathKnightPrice ResPriceInfo = Singleton<ResourceManager>.instance.GetResDeathKnightPriceInfo((int)resDeathKnightGrowthInfo.iRefResoureIndex);

			// 필요 금액 갱신;
			if (ResPriceInfo != null) {
				// index counts the filled slots, in the order death-material hero, gold, evolution
				// hero. For example, a row with no death index but with gold and an upgrade ID
				// fills slot 0 with gold and slot 1 with a hero. The array needs a slot for each
				// positive field, up to three.
				int index = 0;
				// 타각성;
				if (ResPriceInfo.iDeathIndex > 0) {
					// Hero materials require one hero. The grade comes from
					// HeroInfo.GetHeroBirthGrade for that hero index.
					uiNeedsPriceList[index++].InitPrice(ResItem.eType.Hero, isCheckCounting, 1, ResPriceInfo.iDeathIndex, HeroInfo.GetHeroBirthGrade(ResPriceInfo.iDeathIndex), ResPriceInfo.iDeathIndex);
				}
				// 골드;
				if (ResPriceInfo.iGold > 0) {
					uiNeedsPriceList[index++].InitPrice(ResItem.eType.Gold, isCheckCounting, ResPriceInfo.iGold, 0, 0, 120000);
				}
				// 진화;
				if (ResPriceInfo.iHeroUpgradeID > 0) {
					uiNeedsPriceList[index++].InitPrice(ResItem.eType.Hero, isCheckCounting, 1, ResPriceInfo.iHeroUpgradeID, ResPriceInfo.iHeroGrade, ResPriceInfo.iHeroUpgradeID);
				}

				// 활성;
				for (int i = 0; i < index; i++) {
					if (uiNeedsPriceList[i].cachedGameObject.activeSelf == false) {
						uiNeedsPriceList[i].cachedGameObject.SetActive(true);
					}
				}

				// Slots from index onward are hidden and cleared, so they keep nothing from a
				// previous level.
				for (int i = index; i < uiNeedsPriceList.Length; i++) {
					if (uiNeedsPriceList[i].cachedGameObject.activeSelf) {
						uiNeedsPriceList[i].cachedGameObject.SetActive(false);
					}
					uiNeedsPriceList[i].ClearPrice();
				}

				// The grid lays out again so the visible slots close up with no gaps.
				PriceGrid.repositionNow = true;
			}
			else {
				// Without a price row every slot is hidden, so CheckEnoughPrice then returns true.
				for (int i = 0; i < uiNeedsPriceList.Length; i++) {
					if (uiNeedsPriceList[i].cachedGameObject.activeSelf) {
						uiNeedsPriceList[i].cachedGameObject.SetActive(false);
					}
					uiNeedsPriceList[i].ClearPrice();
				}
			}
		}

		// An open popup may describe the previous level's skills, so it is closed after a refresh.
		if (uiSkillInfo.IsOpenedUI()) {
			uiSkillInfo.CloseUI();
		}
	}

	// 갖고 있는 재료가 사용하기에 충분한가?
	public bool CheckEnoughPrice() {
		// Inactive slots are skipped. If no slot is active the method returns true, and the first
		// slot that falls short returns false.
		for (int i = 0; i < uiNeedsPriceList.Length; i++) {
			if (uiNeedsPriceList[i].cachedGameObject.activeSelf == true) {
				if (!uiNeedsPriceList[i].CheckEnoughPrice()) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Finds the next hero material starting at iStartIndex and moves iStartIndex just past it. For
	/// example, with slots [Hero, Gold, Hero] and a start of 0, slot 0 is returned and the start
	/// becomes 1. From 1, Gold and then Hero are counted, so the start becomes 3. The next call
	/// returns -1, 0 and 0. If no hero is found the start moves to Length.
	/// </summary>
	public void GetMaterialHeroInfo(ref int iStartIndex, out int InHeroIndex, out int InHeroGrade, out int InHeroLevel) {
		InHeroIndex = -1;
		InHeroGrade = 0;
		InHeroLevel = 0;

		// When the start is already past the end, the defaults are returned and iStartIndex is
		// left unchanged.
		if (iStartIndex >= uiNeedsPriceList.Length) {
			return;
		}

		int index = 0;
		for (int i = iStartIndex; i < uiNeedsPriceList.Length; i++) {
			index++;
			if (uiNeedsPriceList[i].eItemType == ResItem.eType.Hero) {
				InHeroIndex = uiNeedsPriceList[i].iItemIndex;
				InHeroGrade = uiNeedsPriceList[i].iSubValue2;
				InHeroLevel = Utility.Game.HeroMaxLevel[InHeroGrade - 1];
				break;
			}
		}
		iStartIndex += index;
	}

	// 스킬 버튼;
	public void OnClickSkillPlus(UIButton receiver) {
		// The owner turns this off while the hero is already a death knight.
		if (!bEnabedSkillInfoView) {
			return;
		}

		// The clicked button is matched by reference. Index 0 uses the first skill pair and any
		// other index uses the second.
		for (int i = 0; i < BtSkillIcon.Length; i++) {
			if (BtSkillIcon[i] == receiver) {
				int BasicSkillID = 0;
				int PlusSkillID = 0;

				if (i == 0) {
					BasicSkillID = resDeathKnightGrowthInfo.iPreSkillIndex1;
					PlusSkillID = resDeathKnightGrowthInfo.iReplaceSkillIndex1;
				} else {
					BasicSkillID = resDeathKnightGrowthInfo.iPreSkillIndex2;
					PlusSkillID = resDeathKnightGrowthInfo.iReplaceSkillIndex2;
				}

				ResCreature ResDeathKnightCreature = Singleton<ResourceManager>.instance.GetResDeathKnightCharInfo(uiDeathKnightControl.iGroupIndex);

				// The popup gets the control's current hero, which may be null, along with the
				// level stored by SetData.
				uiSkillInfo.OpenUI(uiDeathKnightControl.mRefHeroInfo, iDeathKnightLevel, ResDeathKnightCreature, BasicSkillID, PlusSkillID);
				break;
			}
		}
	}
}
