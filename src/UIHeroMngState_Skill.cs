/*
 * Lists a hero's skills in a scroll of reusable row widgets and handles skill points and skill
 * reset. OpneUI may first divert into the hero-skill tutorial; otherwise it stores the hero,
 * closes an open skill-up popup, sets the skill-point label and activates the object, with
 * OnEnable (called directly or by Unity) running ResetSkillItems. ResetSkillItems gets a sorted
 * SSkillInfos list from MakeSkillListInfo, grows the widget pool as needed, and binds or hides
 * widgets by index. Rows report level-ups through callbackSkillUP. The reset flow runs from a
 * confirm popup, through a ticket check and a server request, to a refresh in NetSkillInit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIHeroMngState_Skill : MonoBehaviour
{
    protected GameObject mGo;

	public UIScrollView ScrollSkills;
	public GameObject TopButtons;
	public UIGrid SkillGrid;
	public UILabel LbSkillPoint;

	private HeroInfo hInfo;
	/// <summary>
	/// The pool only grows. Widgets beyond the current skill count are deactivated, not destroyed.
	/// </summary>
	private List<UIHeroSkillUpItem> SkillItems = new List<UIHeroSkillUpItem>();

	/// <summary>
	/// UsableGrade is 0 for race and ultimate skills, so they count as usable at any grade. iCount
	/// is the 1-based slot for hero and normal skills and 0 for the others; it breaks ties in the
	/// sort and is sent as the slot number when a normal skill is upgraded.
	/// </summary>
	public struct SSkillInfos
	{
		public ResSkill rs;
		public Skill.ESkillType Type;
		public int Level;
		public int UsableGrade;
		public int iCount;
	}

    [HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            if( mGo == null ) 
                mGo = gameObject;

            return mGo;
        }
    }

	public void OpneUI(HeroInfo info)
	{
		// Outside a visit, when no tutorial is running and the hero-skill tutorial is pending, the
		// method starts that tutorial and reopens the main hero UI instead. hInfo is left unset,
		// so nothing else is drawn.
		if (UIHeroMngMain.IsVisit == false && TutorialManager.isTutorial == false && TutorialManager.CheckTutorialContents(TutorialManager.eTutorial.HeroSkill) == true)
		{
			Singleton<TutorialManager>.instance.StartTutorial();
			UIHeroMngMain a = MainLobbyController.mc.GetUI(eUI.UI_HERO) as UIHeroMngMain;
			a.OpenUI();
			return;
		}
		hInfo = info;

		if (Popup_HeroSkillUp.IsOpen == true)
		{
			Popup_HeroSkillUp.instance.CloseWindow(false, true, false);
		}

		// sharedSB is a builder shared through Utility.Game. It is emptied before and after each
		// use so the next user gets an empty buffer.
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LOC_SkillPoint), hInfo.skillPoint);
		LbSkillPoint.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		// The top buttons are hidden while viewing a visited hero.
		TopButtons.SetActive(!UIHeroMngMain.IsVisit);

        if (cachedGameObject.activeSelf == false)
        {
            cachedGameObject.SetActive(true);
        }
		else
		{
			// Already active means Unity will not call OnEnable, so the list is rebuilt here.
			OnEnable();
		}
	}

	void OnEnable()
	{
		if (hInfo == null)
		{
			return;
		}

		ResetSkillItems();
	}

	public void CloseUI()
	{
		// Turns off every row's level-up effect so a reused row does not show it on the next open.
		for (int i = 0; i < SkillItems.Count; ++i)
		{
			SkillItems[i].FX_SkillUp.SetActive(false);
		}

		// With hInfo null, a later OnEnable does nothing until OpneUI sets a hero.
		hInfo = null;

		if (Popup_Tooltip.bActiveTooltip == true)
		{
			Singleton_AssetUI<Popup_Tooltip>.instance.Hide();
		}

		if (Popup_HeroSkillUp.IsOpen == true)
		{
			Popup_HeroSkillUp.instance.CloseWindow(false, true, false);
		}

        cachedGameObject.SetActive( false );
	}

	void ResetSkillItems()
	{
		List<SSkillInfos> skills = new List<SSkillInfos>();

		MakeSkillListInfo(ref skills);

		int skillCount = skills.Count;
		// Creates only the shortfall. For example, a pool of 5 with 7 skills adds 2 widgets.
		if (SkillItems.Count < skillCount)
		{
			Transform GridTransform = SkillGrid.transform;

			int needCreateCount = skillCount - SkillItems.Count;
			UnityEngine.Object prefab = UIHeroMngMain.GetPrefab_UIHeroSkillUpItem();
			for (int itemCount = 0; itemCount < needCreateCount; ++itemCount)
			{
				GameObject item = Instantiate(prefab) as GameObject;

				Transform itemTransform = item.transform;
				itemTransform.parent = GridTransform;
				itemTransform.localPosition = Vector3.zero;
				itemTransform.localRotation = Quaternion.identity;
				itemTransform.localScale = Vector3.one;
				UIHeroSkillUpItem skillItem = item.GetComponent<UIHeroSkillUpItem>();
				// Each new row reports level-ups back to this panel.
				skillItem.callback = this.callbackSkillUP;

				SkillItems.Add(skillItem);
			}
		}

		SkillGrid.repositionNow = true;
		for (int itemCount = 0; itemCount < SkillItems.Count; ++itemCount)
		{
			// Extra widgets are hidden. For example, with 7 widgets and 5 skills, indices 5 and 6
			// are deactivated.
			if (skills.Count <= itemCount)
			{
				SkillItems[itemCount].gameObject.SetActive(false);
			}
			else
			{
				SkillItems[itemCount].gameObject.SetActive(true);
				SkillItems[itemCount].SetData(skills[itemCount], hInfo);
			}
		}
	}

	void MakeSkillListInfo(ref List<SSkillInfos> skills)
	{
		// Collects skills in the order race, ultimate, leader, hero slots, then normal slots. Only
		// indices above 0 are used, each index is remapped by the hero's DeathKnightLevel, and any
		// index with no ResSkill is dropped.
		ResCreature rc = Singleton<ResourceManager>.instance.GetResCreature( hInfo.heroIndex );

		// 종족 스킬
		int Skillindex = rc.RaceSkill;
		if (Skillindex > 0)
		{
			Skillindex = UnitStat.GetUnitDeathKnightSkillIndex(rc, Skillindex, hInfo.DeathKnightLevel);
			ResSkill rs = Singleton<ResourceManager>.instance.GetResSkill(Skillindex);
			if (rs != null)
			{
				SSkillInfos instance;
				instance = new SSkillInfos();
				instance.rs = rs;
				instance.Type = Skill.ESkillType.Race;
				instance.UsableGrade = 0;
				instance.Level = hInfo.GetSkillLevel(Skillindex);
				instance.iCount = 0;
				skills.Add(instance);
			}
		}

		// 궁극기 스킬
		Skillindex = rc.UltimateSkill;
		if (Skillindex > 0)
		{
			Skillindex = UnitStat.GetUnitDeathKnightSkillIndex(rc, Skillindex, hInfo.DeathKnightLevel);
			ResSkill rs = Singleton<ResourceManager>.instance.GetResSkill(Skillindex);
			if (rs != null)
			{
				SSkillInfos instance;
				instance = new SSkillInfos();
				instance.rs = rs;
				instance.Type = Skill.ESkillType.Ultimate;
				instance.UsableGrade = 0;
				instance.Level = hInfo.GetSkillLevel(Skillindex);
				instance.iCount = 0;
				skills.Add(instance);
			}
		}

		// 리더 스킬
		Skillindex = rc.LeaderSkill;
		if (Skillindex > 0)
		{
			Skillindex = UnitStat.GetUnitDeathKnightSkillIndex(rc, Skillindex, hInfo.DeathKnightLevel);
			ResSkill rs = Singleton<ResourceManager>.instance.GetResSkill(Skillindex);
			if (rs != null)
			{
				SSkillInfos instance;
				instance = new SSkillInfos();
				instance.rs = rs;
				instance.Type = Skill.ESkillType.Leader;
				// Leader, hero and normal skills take their unlock grade from the creature data.
				instance.UsableGrade = rc.UsableGrade_LeaderSkill;
				instance.Level = hInfo.GetSkillLevel(Skillindex);
				instance.iCount = 0;
				skills.Add(instance);
			}
		}

		// 영웅 스킬
		for (int i = 0; i < ResCreature.HeroSkillNum; ++i)
		{
			Skillindex = rc.GetHeroSkill(i);
			if (Skillindex > 0)
			{
				Skillindex = UnitStat.GetUnitDeathKnightSkillIndex(rc, Skillindex, hInfo.DeathKnightLevel);
				ResSkill rs = Singleton<ResourceManager>.instance.GetResSkill(Skillindex);
				if (rs != null)
				{
					SSkillInfos instance;
					instance = new SSkillInfos();
					instance.rs = rs;
					instance.Type = Skill.ESkillType.Hero;
					instance.UsableGrade = rc.GetUsableGrade_HeroSkill(i);
					instance.Level = hInfo.GetSkillLevel(Skillindex);
					// Slot numbers are stored 1-based, so hero slot 0 becomes iCount 1.
					instance.iCount = i + 1;
					skills.Add(instance);
				}
			}
		}

		// 일반 스킬
		for (int i = 0; i < ResCreature.SkillNum; ++i)
		{
			Skillindex = rc.GetSkill(i);
			if (Skillindex > 0)
			{
				Skillindex = UnitStat.GetUnitDeathKnightSkillIndex(rc, Skillindex, hInfo.DeathKnightLevel);
				ResSkill rs = Singleton<ResourceManager>.instance.GetResSkill(Skillindex);
				if (rs != null)
				{
					SSkillInfos instance;
					instance = new SSkillInfos();
					instance.rs = rs;
					instance.Type = Skill.ESkillType.Normal;
					instance.UsableGrade = rc.GetUsableGrade_Skill(i);
					instance.Level = hInfo.GetSkillLevel(Skillindex);
					instance.iCount = i + 1;
					skills.Add(instance);
				}
			}
		}

		int HeroGade = hInfo.grade;
		// 정렬.
		// 1. 사용할 수 있는 스킬이 우선이고.
		skills.Sort( 
			delegate(SSkillInfos first, SSkillInfos second) 
			{
				// The comparator puts usable skills first, meaning UsableGrade <= grade. For
				// example, at grade 3 a normal skill needing grade 5 sorts after a race skill
				// needing 0. After that, Ultimate comes first, then the higher Type value, then
				// the lower iCount.
				if (first.UsableGrade <= HeroGade && second.UsableGrade > HeroGade)
					return -1;
				else if (first.UsableGrade > HeroGade && second.UsableGrade <= HeroGade)
					return 1;

				if (first.Type == Skill.ESkillType.Ultimate && second.Type != Skill.ESkillType.Ultimate)
					return -1;
				else if (first.Type != Skill.ESkillType.Ultimate && second.Type == Skill.ESkillType.Ultimate)
					return 1;

				// This ordering follows the numeric values declared in Skill.ESkillType.
				if (first.Type > second.Type)
					return -1;
				else if (first.Type < second.Type)
					return 1;

				if (first.iCount < second.iCount)
					return -1;
				else if (first.iCount > second.iCount)
					return 1;

				return 0;				
			}
		);
	}

	/// <summary>
	/// Called by a row after a level gain. It reads hInfo.skillPoint again for the label, shows the
	/// hero window's red dot while points remain, and locks input through WaitDisable.
	/// </summary>
	void callbackSkillUP(bool bResult)
	{
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LOC_SkillPoint), hInfo.skillPoint);
		LbSkillPoint.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		UIHeroMngMain UI = MainLobbyController.mc.GetUI(eUI.UI_HERO) as UIHeroMngMain;
        UI.HeroStateWindow.SkillUpRedDot.SetActive( hInfo.skillPoint > 0);
		StartCoroutine(WaitDisable());
	}

	bool IsSkillAnimating = false;

	/// <summary>
	/// For two seconds, it stops scrolling and sets UIButton.DisableAll, which
	/// UIHeroSkillUpItem.OnClick also checks before acting. It then restores both.
	/// </summary>
	IEnumerator WaitDisable()
	{
		ScrollSkills.enabled = false;
		UIButton.DisableAll = true;
		IsSkillAnimating = true;

		yield return new WaitForSeconds(2);

		IsSkillAnimating = false;
		UIButton.DisableAll = false;	
		ScrollSkills.enabled = true;
	}

	public void OnClickSkillReset()
	{
		// If the total points do not exceed the unspent points, nothing has been spent. In that
		// case only an information popup is shown.
		if (hInfo.GetTotalSkillPoint() <= hInfo.skillPoint)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, Localization.Get(LocKeys.LOC_SkillReset), Localization.Get(LocKeys.Msg_HeroNotSkillInit), null, null, false);
		}
		else
		{
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LOC_Msg_SkillInit));
			
			// The ticket line is tinted yellow when tickets are held and red when none are, using
			// the label markup's [RRGGBB] color tags.
			if (Singleton<AccountInfo>.instance.account.SkillResetTicket > 0)
				Utility.Game.sharedSB.Append("\n[FFFF00]");
			else
				Utility.Game.sharedSB.Append("\n[FF0000]");
			
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LOC_Msg_SkillInitTicket), Singleton<AccountInfo>.instance.account.SkillResetTicket);
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, ResultSkillReset, Localization.Get(LocKeys.LOC_SkillReset), Utility.Game.sharedSB.ToString(), null, null, false);
			Utility.Game.sharedSB.Length = 0;
		}
	}

	void ResultSkillReset(bool bResult)
	{
		if (bResult)
		{
			// Confirming without a ticket leads to a second popup that can open the shop through
			// ResultRowSkillTicket.
			if (Singleton<AccountInfo>.instance.account.SkillResetTicket <= 0)
			{
				Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, ResultRowSkillTicket, Localization.Get(LocKeys.LOC_SkillReset), Localization.Get(LocKeys.LOC_Msg_SkillLowTicket), null, null, false);
			}
			else
			{
				// The request carries the hero uid, and the server's answer arrives in
				// NetSkillInit.
				NetWork_HeroSkillInit p = (NetWork_HeroSkillInit)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_SKILL_INIT, this.NetSkillInit);
				p.Send(hInfo.uid);
			}
		}
	}

	void NetSkillInit(ErrorCode Code)
	{
		// Only success refreshes anything; any other code leaves the panel as it was.
		if (Code == ErrorCode.None)
		{
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LOC_SkillPoint), hInfo.skillPoint);
			LbSkillPoint.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;

			Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LOC_Msg_SkillInitComp));
			Utility.Game.sharedSB.Append("\n");
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LOC_SkillPoint), hInfo.skillPoint);
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, Localization.Get(LocKeys.LOC_SkillReset), Utility.Game.sharedSB.ToString(), null, null, false);
			Utility.Game.sharedSB.Length = 0;

			// Rebuilds the rows so they show the reset skill levels.
			ResetSkillItems();
		}
	}

	void ResultRowSkillTicket(bool bResult)
	{
		if (bResult)
		{
			// Opens the shop on the skill-reset item type.
			Popup_Shop.instance.OpenUI(ResItem.eType.Skillreset, EShopMainCategory.Key);
		}
	}
}
