/*
 * Binds one SSkillInfos entry to a skill row: icon, name with level, type label, background and
 * lock, plus the upgrade and mastery markers. SetData stores the entry, treats the skill as usable
 * only when its Level is above zero, and dispatches on Type to a per-type setter that writes the
 * name and type labels. A click opens Popup_HeroSkillUp. A positive level gain returns through
 * CallbackSkillUp, which rebinds the row at the new level, plays the effect and notifies the
 * owning panel through callback.
 */
using UnityEngine;

public class UIHeroSkillUpItem : MonoBehaviour
{
	[HideInInspector]
	public ResultDelegate callback;

	[HideInInspector]
	public UIHeroMngState_Skill.SSkillInfos skill;

	private HeroInfo hInfo;
	/// <summary>
	/// True when Level is above zero. It drives the lock icon, the grey tint, the background and
	/// the upgrade marker.
	/// </summary>
	private bool bUsuable = false;
	/// <summary>
	/// Copy of iCount, sent as the slot number when a normal skill is upgraded.
	/// </summary>
	private int CountNormal = 0;

	private static readonly string strSkillBG_Default = "Atlas01/CommonAtlas/Win_Skill_BG";
	private static readonly string strSkillBG_Ultimate = "Atlas02/LobbyAtlas/leaderskill_bbg";

	public UISprite SpBackground;
	public UISprite SkillIcon;
	// 스킬 아이콘 배경.
	public UISprite SkillIconBG;
	public UILabel LbSkillName;
	// 스킬 종류 표시용.
	public UILabel LbSkillType;
	// 스킬 강화 가능 표시.
	public GameObject CanUpgrade;
	// 스킬 사용 불가일 경우 표시.
	public GameObject SpLock;
	// 스킬 완전강화 표시.
	public GameObject SpMaster;
	public GameObject FX_SkillUp;

	public void SetData(UIHeroMngState_Skill.SSkillInfos inSkill, HeroInfo heroInfo)
	{
		skill = inSkill;
		hInfo = heroInfo;

		SkillIcon.spriteName = skill.rs.IconName;

		bUsuable = (inSkill.Level > 0);

		CountNormal = inSkill.iCount;

		if (skill.Type == Skill.ESkillType.Ultimate)
		{
			SetUltimateSkill();
		}
		else if (skill.Type == Skill.ESkillType.Hero)
		{
			SetHeroSkill();
		}
		else if (skill.Type == Skill.ESkillType.Leader)
		{
			SetLeaderSkill();
		}
		else if (skill.Type == Skill.ESkillType.Race)
		{
			SetRaceSkill();
		}
		else if (skill.Type == Skill.ESkillType.Normal)
		{
			SetNormalSkill();
		}

		// Ultimate skills get their own icon frame; every other type uses the common one.
		SkillIconBG.spriteName = (skill.Type == Skill.ESkillType.Ultimate) ? strSkillBG_Ultimate : strSkillBG_Default;
		SkillIconBG.MakePixelPerfect();

		SpBackground.spriteName = (bUsuable == true) ? strBG_On : strBG_Off;
		SkillIcon.color = (bUsuable == true) ? Color.white : Color.gray;
        SpLock.SetActive(bUsuable == false);
	}

	void SetUltimateSkill()
	{
        // Shown once the level reaches Utility.Game.HeroSkillMaxLevel.
        SpMaster.SetActive(skill.Level >= Utility.Game.HeroSkillMaxLevel);

		if (hInfo != null)
		{
			// 강화치 받아와야 한다.
			int EnchantLevel = hInfo.GetEnchantSkillLevel(skill.rs.Index);
			// An unusable skill still reads as level 1, so Level 0 shows "Lv.1". With a hero set,
			// the name comes from the enchant-aware format for that skill's enchant level.
			Utility.Game.sharedSB.AppendFormat("Lv.{0} {1}", (bUsuable == true) ? skill.Level : 1, Utility.Game.GetEnchantSkillNameFormatString(skill.rs, EnchantLevel));
		}
		else
		{
			Utility.Game.sharedSB.AppendFormat("Lv.{0} {1}", (bUsuable == true) ? skill.Level : 1, skill.rs.Name);
		}
		LbSkillName.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

        // The upgrade marker appears only on ultimate and normal rows, and only when not visiting,
        // when the skill is usable and when it is below the max level.
        CanUpgrade.SetActive((UIHeroMngMain.IsVisit == false && bUsuable == true && skill.Level < Utility.Game.HeroSkillMaxLevel) ? true : false);
		LbSkillType.text = Localization.Get(LocKeys.LOC_SkillTypeUltimate);
	}

	void SetHeroSkill()
	{
		SpMaster.SetActive(false);
		
		if (hInfo != null)
		{
			int EnchantLevel = hInfo.GetEnchantSkillLevel(skill.rs.Index);
			Utility.Game.sharedSB.AppendFormat("Lv.{0} {1}", (bUsuable == true) ? skill.Level : 1, Utility.Game.GetEnchantSkillNameFormatString(skill.rs, EnchantLevel));
		}
		else
		{
			Utility.Game.sharedSB.AppendFormat("Lv.{0} {1}", (bUsuable == true) ? skill.Level : 1, skill.rs.Name);
		}
		LbSkillName.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		CanUpgrade.SetActive(false);
		LbSkillType.text = Localization.Get(LocKeys.LOC_SkillTypeHero);
	}

	void SetLeaderSkill()
	{
		SpMaster.SetActive(false);
		
		if (hInfo != null)
		{
			int EnchantLevel = hInfo.GetEnchantSkillLevel(skill.rs.Index);
			Utility.Game.sharedSB.AppendFormat("Lv.{0} {1}", (bUsuable == true) ? skill.Level : 1, Utility.Game.GetEnchantSkillNameFormatString(skill.rs, EnchantLevel));
		}
		else
		{
			Utility.Game.sharedSB.AppendFormat("Lv.{0} {1}", (bUsuable == true) ? skill.Level : 1, skill.rs.Name);
		}
		LbSkillName.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		CanUpgrade.SetActive(false);
		LbSkillType.text = Localization.Get(LocKeys.LOC_SkillTypeLeader);
	}

	void SetRaceSkill()
	{
		SpMaster.SetActive(false);
		if (hInfo != null)
		{
			int EnchantLevel = hInfo.GetEnchantSkillLevel(skill.rs.Index);
			Utility.Game.sharedSB.AppendFormat("Lv.{0} {1}", (bUsuable == true) ? skill.Level : 1, Utility.Game.GetEnchantSkillNameFormatString(skill.rs, EnchantLevel));
		}
		else
		{
			Utility.Game.sharedSB.AppendFormat("Lv.{0} {1}", (bUsuable == true) ? skill.Level : 1, skill.rs.Name);
		}
		LbSkillName.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		CanUpgrade.SetActive(false);
		LbSkillType.text = Localization.Get(LocKeys.LOC_SkillTypeRace);
	}

	void SetNormalSkill()
	{
        SpMaster.SetActive(skill.Level >= Utility.Game.HeroSkillMaxLevel);

		if (hInfo != null)
		{
			int EnchantLevel = hInfo.GetEnchantSkillLevel(skill.rs.Index);
			Utility.Game.sharedSB.AppendFormat("Lv.{0} {1}", (bUsuable == true) ? skill.Level : 1, Utility.Game.GetEnchantSkillNameFormatString(skill.rs, EnchantLevel));
		}
		else
		{
			Utility.Game.sharedSB.AppendFormat("Lv.{0} {1}", (bUsuable == true) ? skill.Level : 1, skill.rs.Name);
		}
		LbSkillName.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

        CanUpgrade.SetActive((UIHeroMngMain.IsVisit == false && bUsuable == true && skill.Level < Utility.Game.HeroSkillMaxLevel) ? true : false);
		Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LOC_SkillTypeNormal));
		LbSkillType.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
	}

	void CallbackSkillUp(int IncLevel)
	{
		if (IncLevel > 0)
		{
			// SSkillInfos is a struct, so the copy is changed and rebound. For example, Level 3
			// with IncLevel 2 rebinds at 5.
			UIHeroMngState_Skill.SSkillInfos newSkill = skill;
			newSkill.Level = skill.Level + IncLevel;
			SetData(newSkill, hInfo);

			if (FX_SkillUp.activeSelf == false)
				FX_SkillUp.SetActive(false);
			// Activating the effect object plays the level-up effect on this row.
			FX_SkillUp.SetActive(true);

			if (callback != null)
				callback(true);
		}
	}


	private static readonly string strBG_On = "he_17";
	private static readonly string strBG_Off = "he_18";

	void OnClick()
	{
		// Clicks are ignored while buttons are globally disabled (such as during the two-second
		// WaitDisable), while the waiting indicator plays, or when no hero is bound.
		if (UIButton.DisableAll == true || WaitingIndicator.PlayIndicator == true || hInfo == null)
		{
			return;
		}

		int EnchantLevel = hInfo.GetEnchantSkillLevel(skill.rs.Index);

		if (skill.Type == Skill.ESkillType.Ultimate)
		{
			// Ultimate sends the hero uid with slot 0. Normal sends the uid with its slot number.
			// All other types send 0 for both.
			Popup_HeroSkillUp.instance.OpenPopup(hInfo.uid, 0, EnchantLevel, skill, this.CallbackSkillUp);
		}
		else if (skill.Type == Skill.ESkillType.Normal)
		{
			Popup_HeroSkillUp.instance.OpenPopup(hInfo.uid, CountNormal, EnchantLevel, skill, this.CallbackSkillUp);
		}
		else
		{
			Popup_HeroSkillUp.instance.OpenPopup(0, 0, EnchantLevel, skill, this.CallbackSkillUp);
		}
	}
}
