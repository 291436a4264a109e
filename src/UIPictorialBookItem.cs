/*
 * Renders one row of the pictorial book list: either a race header (SetDataRace) or a hero group
 * (SetDataHero) with up to four hero slots and a reward box. Group rows tint each slot by
 * ownership and set the box to closed, open or completed from the account's pictorial data. The
 * death knight and open-box transforms are moved between death knight anchors and trHeroInfo, so
 * Init must run first to record their positions in the hero layout. Clicking the box sends a
 * reward request for death knight groups and opens the reward popup for hero groups; a successful
 * request refreshes the UIPictorialBook.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPictorialBookItem : MonoBehaviour
{
	protected GameObject mGo;
	protected Transform mTr;

	public GameObject DeathKnightType;
	public GameObject HeroType;
	public UILabel RaceType;

	public UISprite SpBoxClose;
	public UISprite SpBoxOpen;

	public UILabel LbRewardCount;

   public GameObject GmHerogTitleGroup;
   public GameObject GmDeathKnightTitleGroup;

   public Transform TrDeathKnightCharDummyPos;
   public Transform TrDeathKnightBoxDummyPos;

	public Transform TrDeathKnight;
   public Transform TrBoxOpen;

   public Transform trHeroInfo;

   /// <summary>
   /// Local positions captured by Init and restored when the transforms move back under trHeroInfo.
   /// </summary>
   Vector3 oldDeathKnightPos;
   Vector3 oldBoxOepnPos;

   private static readonly string SpriteName_RewardBox = "heroguide_11";
   private static readonly string SpriteName_HeroMaster = "heroguide_01";

	/// <summary>
	/// Slots beyond the group's hero count are hidden; heroes beyond the fourth are not shown.
	/// </summary>
	public UIHeroInfo[] heroInfos = new UIHeroInfo[4];

	List<int> list_hero_index;
	/// <summary>
	/// Index of the data this row shows; it stays -1 until a Set method runs.
	/// </summary>
	[HideInInspector] public int DataIndex = -1;

	[HideInInspector]
	public GameObject cachedGameObject { get { if (mGo == null) { mGo = gameObject; } return mGo; } }
	[HideInInspector]
	public Transform cachedTransform { get { if (mTr == null) { mTr = transform; } return mTr; } }

   public void Init()
   {
      oldDeathKnightPos = TrDeathKnight.localPosition;
      oldBoxOepnPos = TrBoxOpen.localPosition;
   }

   public void SetDataRace(EPictorialBookHeroFilter InHeroFilter, int data_index, ResCreature.eRace race)
	{
		DataIndex = data_index;
      // Header rows keep no hero list, so the reward and death knight checks apply only to group
      // rows.
      list_hero_index = null;

		HeroType.SetActive(false);
		DeathKnightType.SetActive(false);
		RaceType.cachedGameObject.SetActive(true);
      RaceType.text = Localization.Get(ButtonRace.GetRaceNameKey(race));

      if (InHeroFilter == EPictorialBookHeroFilter.DeathKnight)
      {
         GmHerogTitleGroup.SetActive(false);
         GmDeathKnightTitleGroup.SetActive(true);
      }
      else
      {
         GmHerogTitleGroup.SetActive(true);
         GmDeathKnightTitleGroup.SetActive(false);
      }
	}

	public void SetDataHero(EPictorialBookHeroFilter InHeroFilter, int data_index, int groupID, List<int> hero_indexs)
	{
		DataIndex = data_index;
		list_hero_index = hero_indexs;

      RaceType.cachedGameObject.SetActive(false);

      if (InHeroFilter == EPictorialBookHeroFilter.DeathKnight)
		{
			HeroType.SetActive(false);
			DeathKnightType.SetActive(true);

			UpdateFilter_DeathKnight(groupID);

         // Reparents only when needed, and zeroes the position so the transform sits exactly on
         // its anchor.
         if (TrDeathKnight.parent != TrDeathKnightCharDummyPos)
         {
            TrDeathKnight.parent = TrDeathKnightCharDummyPos;
            TrDeathKnight.localPosition = Vector3.zero;
         }

         if (TrBoxOpen.parent != TrDeathKnightBoxDummyPos)
         {
            TrBoxOpen.parent = TrDeathKnightBoxDummyPos;
            TrBoxOpen.localPosition = Vector3.zero;
         }
      }
		else
		{
			HeroType.SetActive(true);
			DeathKnightType.SetActive(false);

			UpdateFilter_Hero(groupID);

			// Moving back restores the positions recorded by Init.
			if (TrDeathKnight.parent != trHeroInfo)
         {
            TrDeathKnight.parent = trHeroInfo;
            TrDeathKnight.localPosition = oldDeathKnightPos;
         }

         if (TrBoxOpen.parent != trHeroInfo)
         {
            TrBoxOpen.parent = trHeroInfo;
            TrBoxOpen.localPosition = oldBoxOepnPos;
         }
      }
	}

	void UpdateRewardInfo_HasHero(int index, bool hasHero)
	{
		// Owned heroes are drawn white and missing ones gray.
		Color color = (hasHero ? Color.white : Color.gray);

		heroInfos[index].SpGradeSlot.color = color;
		heroInfos[index].SpUnitIcon.color = color;
		heroInfos[index].SpGrade.color = color;
		heroInfos[index].SpClassIcon.color = color;
	}

	void UpdateRewardInfo_TakeReward(bool hasAllHero, bool canTakeReward)
	{
		// The box is shown open only while a reward is claimable.
		SpBoxClose.cachedGameObject.SetActive(!canTakeReward);
		SpBoxOpen.cachedGameObject.SetActive(canTakeReward);

		// Completed means every hero is owned and no reward waits; the closed box then switches to
		// the master sprite and hides the count. If every hero is owned and a reward is pending,
		// the open box shows; if any hero is missing, the closed reward box shows.
		bool bComplete = (hasAllHero && !canTakeReward);
		if (!bComplete)
		{
			SpBoxClose.spriteName = SpriteName_RewardBox;

			if (isDeathKnight())
			{
				var creature = Singleton<ResourceManager>.instance.GetResCreature(list_hero_index[0]);
				// The count is shown only for death knight groups, taken from the reward table for
				// the birth grade of the first hero's group.
				LbRewardCount.text = Singleton<ResourceManager>.instance.GetPictorialRewards(HeroInfo.GetHeroBirthGrade(creature.GroupID), 4, true).ToString();

				ShowRewardCount(true);
			}
			else
			{
            ShowRewardCount(false);
         }
		}
		else
		{
			SpBoxClose.spriteName = SpriteName_HeroMaster;
         ShowRewardCount(false);
      }
	}

   void ShowRewardCount(bool bVisible)
   {
      if (bVisible != LbRewardCount.cachedGameObject.activeSelf)
      {
         LbRewardCount.cachedGameObject.SetActive(bVisible);
      }
   }

   bool isDeathKnight()
	{
		// A row counts as death knight when its first hero is one; an empty list gives false.
		if (list_hero_index.Count > 0)
		{
			var creature = Singleton<ResourceManager>.instance.GetResCreature(list_hero_index[0]);
			if (creature.Type == ResCreature.eType.DeathKnight)
				return true;
		}
		return false;
	}

	void UpdateFilter_Hero(int groupID)
	{
		bool hasAllHero = true;

		for (int i = 0; i < heroInfos.Length; ++i)
		{
			if (list_hero_index.Count <= i)
			{
				if (heroInfos[i].cachedGameObject.activeSelf)
					heroInfos[i].cachedGameObject.SetActive(false);
				continue;
			}

			heroInfos[i].cachedGameObject.SetActive(true);

			heroInfos[i].SetData(list_hero_index[i],
				1, 0, HeroInfo.GetHeroBirthGrade(list_hero_index[i]), false, false, true);

			// Ownership is checked by group and by the awaken level of each slot's hero.
			var has = Singleton<AccountInfo>.instance.Pictorial.HasHero(groupID, HeroInfo.GetHeroAwake(list_hero_index[i]));
			// Once a missing hero is found, hasAllHero stays false.
			if (hasAllHero)
				hasAllHero = has;
			UpdateRewardInfo_HasHero(i, has);
		}
		var canTakeReward = Singleton<AccountInfo>.instance.Pictorial.CanTakeReward_Group(groupID, false);
		UpdateRewardInfo_TakeReward(hasAllHero, canTakeReward);
	}

	void UpdateFilter_DeathKnight(int groupID)
	{
		bool hasAllHero = true;
		for (int i = 0; i < heroInfos.Length; i++)
		{
			if (list_hero_index.Count <= i)
			{
				if (heroInfos[i].cachedGameObject.activeSelf)
					heroInfos[i].cachedGameObject.SetActive(false);
				continue;
			}

			heroInfos[i].cachedGameObject.SetActive(true);

			// Death knight slots use fixed display values instead of each hero's own level and
			// grade.
			heroInfos[i].SetData(list_hero_index[i],
				Utility.Game.HeroMaxLevel[5], 1, 6, false, false, true);

			// Death knight ownership is checked per hero index rather than per group.
			var has = Singleton<AccountInfo>.instance.Pictorial.HasDeathKnight(list_hero_index[i]);
			if (hasAllHero)
				hasAllHero = has;
			UpdateRewardInfo_HasHero(i, has);
		}
		var canTakeReward = Singleton<AccountInfo>.instance.Pictorial.CanTakeReward_Group(groupID, true);
		UpdateRewardInfo_TakeReward(hasAllHero, canTakeReward);
	}

	public void OnClickRewardInfo()
	{
		// Death knight rewards are claimed directly here; hero groups go through the reward popup.
		if(isDeathKnight())
		{
			var creature = Singleton<ResourceManager>.instance.GetResCreature(list_hero_index[0]);
			if(Singleton<AccountInfo>.instance.Pictorial.CanTakeReward_Group(creature.GroupID, true))
			{
				int rewardGroupID = creature.GroupID;
				int rewardHeroIndex = list_hero_index[0];
				var packet = (NetWork_PictorialBookReward)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_PICTORIAL_BOOK_REWARD, (ErrorCode Code) => NetCallbackReward(Code, rewardGroupID, rewardHeroIndex));
				packet.Send(creature.GroupID, 0, 1);
			}
		}
		else
		{
			Popup_PictorialBookReward.instance.OpenPopup(list_hero_index);
		}
	}

	// Uses the group and hero captured when the request was sent, so a recycled row is not read.
	private void NetCallbackReward(ErrorCode Code, int groupID, int heroIndex)
	{
		if (Code == ErrorCode.Success)
		{
			var pictorialBook = (UIPictorialBook)MainLobbyController.mc.GetUI(eUI.UI_PICTORIAL_BOOK);
			if (pictorialBook != null)
			{
				// Passing awaken 0 with the death knight flag makes Callback_TakeReward skip the
				// story popup, and UpdateHeroInfo then reloads the detail panel for the claimed
				// hero.
				pictorialBook.Callback_TakeReward(groupID, 0, true);
				pictorialBook.UpdateHeroInfo(heroIndex);
			}
		}
	}
}
