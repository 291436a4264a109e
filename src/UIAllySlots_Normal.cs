/*
 * Shows the ally slot row for story, event map, guild raid, big boss and formation-select modes.
 * SetMode runs the base load and then lays out the five slots by mode: a four-slot diamond with a
 * fifth slot for a friend in story, a separate GuildSlots row for friend heroes in guild raid, and
 * fixed or player-chosen layouts from vecArenaFormationPos in the other modes. Friend members go
 * through the party model's friend slot calls and, depending on the mode, land in the fifth slot,
 * a guild slot or a regular slot. UpdateFXAura extends the base aura rule to the guild slots.
 */
using UnityEngine;

public class UIAllySlots_Normal : UIAllySlots_Base
{
    private static readonly string prefab_UIAllySlots_Normal = "UIAllySlots_Normal";

	/// <summary>
	/// Shown only when the mode is STORY.
	/// </summary>
	[SerializeField]protected GameObject	BtQuestion;
	/// <summary>
	/// Holds the friend-hero slots used in guild raid; GuildSlots is indexed by the slot number the
	/// model returns for a friend.
	/// </summary>
	[SerializeField]private GameObject GuildSlotParent;
	[SerializeField]private UIPartySlot[] GuildSlots;

#region Select_Fomation
	/// <summary>
	/// Opens the formation picker; shown only in modes Utility.Game.IsSelectFormationMode accepts.
	/// </summary>
	[SerializeField]private UIButton BtArenaFormation;
	[SerializeField]private UISprite SpSelectFormation;
	/// <summary>
	/// Indexed by the integer value of PartyInfo.Formation; the selected marker is moved under one
	/// of them.
	/// </summary>
	[SerializeField]private Transform[] BtFormations;

	// 선택된 파츠
	[SerializeField]private UISprite SpSelected;
	/// <summary>
	/// Rows are formations A to D as used by the OnClick_Formation handlers, columns are slot
	/// indices 0 to 4. Row 0 puts slots 0 and 1 at x=100 and slots 2 to 4 at x=-30; row 3 puts four
	/// slots at x=100 and one at x=-30. Row 0 is also the fixed layout for BIGBOSS.
	/// </summary>
	private readonly Vector3[,] vecArenaFormationPos = {
		{ new Vector3(100F, 58F, 0F), new Vector3(100F, -58F, 0F), new Vector3(-30F, 115F, 0F), new Vector3(-30F, 0F, 0F), new Vector3(-30F, -115F, 0F) },
		{ new Vector3(100F, 115F, 0F), new Vector3(100F, 0F, 0F), new Vector3(100F, -115F, 0F), new Vector3(-30F, 58F, 0F), new Vector3(-30F, -58F, 0F) },
		{ new Vector3(100F, 0F,  0F), new Vector3(-30F, 176F, 0F), new Vector3(-30F, 58F, 0F), new Vector3(-30F, -58F, 0F), new Vector3(-30F, -176F, 0F) },
		{ new Vector3(100F, 176F, 0F), new Vector3(100F, 58F, 0F), new Vector3(100F, -58F, 0F), new Vector3(100F, -176F, 0F), new Vector3(-30F, 0F, 0F) },
	};
#endregion

	/// <summary>
	/// Shown in the story layout and hidden while a friend occupies the fifth slot.
	/// </summary>
	public GameObject SpNum04;

	protected override void Awake()
	{
		base.Awake();
		for (int i = 0; i < GuildSlots.Length; ++i)
		{
			// Guild slots only hold friend heroes, so a click on one removes that friend.
			GuildSlots[i].OnSelectedSlot = RemoveFriendMember;

			GameObject FX_UI_SlotColor = ButtonConstellationBuff.GetPrefab_FX_UI_SlotColor(GuildSlots[i].cachedTransform, false);
			if (FX_UI_SlotColor != null)
				GuildSlots[i].AttachAuraFX(FX_UI_SlotColor);
		}
	}

	public override void SetMode(eBattleMode Mode)
	{
		{
			// Runs first so PartyType is set and slots are filled before the layout is chosen.
			// Modes not named in the switch keep their current slot positions unless they are
			// formation-select modes.
			base.SetMode(Mode);
			switch (PartyType)
			{
				case eBattleMode.STORY: case eBattleMode.EVENTMAP:		UpdatePosition_Story();		break;
				case eBattleMode.GUILDRAID:case eBattleMode.GUILDRAID_PRACTICE:
								UpdatePosition_GuildRaid();	break;
				case eBattleMode.BIGBOSS:
					UpdatePosition_CantSelectFormation();	break;
			}

			if (BtQuestion != null)
				BtQuestion.SetActive(PartyType == eBattleMode.STORY);

			bool bSelect = Utility.Game.IsSelectFormationMode(PartyType);
			BtArenaFormation.cachedGameObject.SetActive(bSelect);

			// The picker panel is closed first and reopened below only for the modes where it
			// stays fixed open.
			SpSelectFormation.cachedGameObject.SetActive(false);
			
			if (bSelect == true)
			{
				UpdatePosition_SelectFormation();

				SpSelectFormation.cachedGameObject.SetActive(isFixedSelectFormationUI());
			}
		}
	}

	/// <summary>
	/// Modes in which the picker panel is kept open and OnClick_ArenaFormation will not close it.
	/// </summary>
	private bool isFixedSelectFormationUI()
	{
		switch (PartyType)
		{
			case eBattleMode.ARENA_DEFENSEPARTY:
			case eBattleMode.TREASURE:
			case eBattleMode.ARENACUP_DEFENSEPARTY:
				return true;
		}

		return false;
	}

	public void OnClick_FriendInfo()
	{
		Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.FriendSlot), Localization.Get(LocKeys.FriendSlotDesc), 0, 3);
	}

	/// <summary>
	/// Places four slots in a diamond around the origin (right, top, bottom, left) and the fifth
	/// slot at the lower right, where a story friend is shown.
	/// </summary>
	private void UpdatePosition_Story()
	{
		//스토리에서는 파티목록 5번에 대한 처리가 없다.
		Slots[4].SetData(0, null);

		if (GuildSlotParent != null)
			GuildSlotParent.SetActive(false);

		if(SpNum04 != null)
			SpNum04.SetActive(true);

		Slots[0].cachedTransform.localPosition = new Vector3(100, 0, 0);
		Slots[1].cachedTransform.localPosition = new Vector3(0, 100, 0);
		Slots[2].cachedTransform.localPosition = new Vector3(0, -100, 0);
		Slots[3].cachedTransform.localPosition = new Vector3(-100, 0, 0);
		Slots[4].cachedTransform.localPosition = new Vector3(130, -122, 0);

		BtQuestion.transform.localPosition = new Vector3(92, 82, 0);
		ConstellationPatryBuffIcon.localPosition = new Vector3(100, 150, 0);
	}

	/// <summary>
	/// Hides the fifth slot's object rather than just clearing it, shows the guild slot row and
	/// clears the guild slots so friends from an earlier mode do not remain.
	/// </summary>
	private void UpdatePosition_GuildRaid()
	{
		Slots[4].cachedGameObject.SetActive(false);

		if (GuildSlotParent != null)
			GuildSlotParent.SetActive(true);

		if (SpNum04 != null)
			SpNum04.SetActive(false);

		Slots[0].cachedTransform.localPosition = new Vector3(100, 0, 0);
		Slots[1].cachedTransform.localPosition = new Vector3(0, 100, 0);
		Slots[2].cachedTransform.localPosition = new Vector3(0, -100, 0);
		Slots[3].cachedTransform.localPosition = new Vector3(-100, 0, 0);

		for (int i = 0; i < GuildSlots.Length; ++i)
		{
			GuildSlots[i].SetData(0, null);
		}

		//aura bg 위치를 상황에 맞게 조정합니다.
		ConstellationPatryBuffIcon.localPosition = new Vector3(100, 100, 0);
	}

	/// <summary>
	/// Used for BIGBOSS: applies formation A's positions without opening the picker.
	/// </summary>
	void UpdatePosition_CantSelectFormation()
	{
		if (GuildSlotParent != null)
			GuildSlotParent.SetActive(false);

		if (SpNum04 != null)
			SpNum04.SetActive(false);

		Slots[0].cachedTransform.localPosition = vecArenaFormationPos[0, 0];
		Slots[1].cachedTransform.localPosition = vecArenaFormationPos[0, 1];
		Slots[2].cachedTransform.localPosition = vecArenaFormationPos[0, 2];
		Slots[3].cachedTransform.localPosition = vecArenaFormationPos[0, 3];
		Slots[4].cachedTransform.localPosition = vecArenaFormationPos[0, 4];

		//aura bg 위치를 상황에 맞게 조정합니다.
		ConstellationPatryBuffIcon.localPosition = new Vector3(-150, 30, 0);
	}

	void UpdatePosition_SelectFormation()
	{
		if (GuildSlotParent != null)
			GuildSlotParent.SetActive(false);

		if (SpNum04 != null)
			SpNum04.SetActive(false);

		// Reapplies the stored formation through its click handler, which also writes the same
		// formation back to the model and animates the slots.
		switch (Singleton<AccountInfo>.instance.PartyManager.party.GetFormation())
		{
			case PartyInfo.Formation.FormationA:	OnClick_FormationA();	break;
			case PartyInfo.Formation.FormationB:	OnClick_FormationB();	break;
			case PartyInfo.Formation.FormationC:	OnClick_FormationC();	break;
			case PartyInfo.Formation.FormationD:	OnClick_FormationD();	break;
		}

		// Arena cup modes keep the buff icon where it already is.
		switch (PartyType)
		{
			case eBattleMode.ARENACUP:
			case eBattleMode.ARENACUP_DEFENSEPARTY:
				break;
			default:
				//aura bg 위치를 상황에 맞게 조정합니다.
				ConstellationPatryBuffIcon.localPosition = new Vector3(-150, 30, 0);
				break;
		}
	}

	/// <summary>
	/// Same four-slot diamond as story but with the fifth slot hidden and no guild row.
	/// </summary>
	private void UpdatePosition_Default()
	{
		Slots[4].cachedGameObject.SetActive(false);

		if (GuildSlotParent != null)
			GuildSlotParent.SetActive(false);

		if (SpNum04 != null)
			SpNum04.SetActive(false);

		Slots[0].cachedTransform.localPosition = new Vector3(100, 0, 0);
		Slots[1].cachedTransform.localPosition = new Vector3(0, 100, 0);
		Slots[2].cachedTransform.localPosition = new Vector3(0, -100, 0);
		Slots[3].cachedTransform.localPosition = new Vector3(-100, 0, 0);

		BtQuestion.transform.localPosition = new Vector3(92, 82, 0);
		
		ConstellationPatryBuffIcon.localPosition = new Vector3(100, 150, 0);
	}

#region On_Click_Event
	public void OnClick_ArenaFormation()
	{
		if (isFixedSelectFormationUI() == true)
			return ;

		// Toggles the picker panel, except in the fixed-open modes.
		SpSelectFormation.cachedGameObject.SetActive(!SpSelectFormation.cachedGameObject.activeSelf);
	}

	/// <summary>
	/// Saves formation A in the model, moves the selected marker, then springs each slot to row 0
	/// of vecArenaFormationPos with strength 15; the B, C and D handlers do the same with rows 1, 2
	/// and 3.
	/// </summary>
	public void OnClick_FormationA()
	{
		Singleton<AccountInfo>.instance.PartyManager.party.SetFormation(PartyInfo.Formation.FormationA);
		UpdateSelectFormation(PartyInfo.Formation.FormationA);

		SpringPosition.Begin(Slots[0].cachedGameObject, vecArenaFormationPos[0, 0], 15);
		SpringPosition.Begin(Slots[1].cachedGameObject, vecArenaFormationPos[0, 1], 15);
		SpringPosition.Begin(Slots[2].cachedGameObject, vecArenaFormationPos[0, 2], 15);
		SpringPosition.Begin(Slots[3].cachedGameObject, vecArenaFormationPos[0, 3], 15);
		SpringPosition.Begin(Slots[4].cachedGameObject, vecArenaFormationPos[0, 4], 15);
	}

	public void OnClick_FormationB()
	{
		Singleton<AccountInfo>.instance.PartyManager.party.SetFormation(PartyInfo.Formation.FormationB);
		UpdateSelectFormation(PartyInfo.Formation.FormationB);

		SpringPosition.Begin(Slots[0].cachedGameObject, vecArenaFormationPos[1, 0], 15);
		SpringPosition.Begin(Slots[1].cachedGameObject, vecArenaFormationPos[1, 1], 15);
		SpringPosition.Begin(Slots[2].cachedGameObject, vecArenaFormationPos[1, 2], 15);
		SpringPosition.Begin(Slots[3].cachedGameObject, vecArenaFormationPos[1, 3], 15);
		SpringPosition.Begin(Slots[4].cachedGameObject, vecArenaFormationPos[1, 4], 15);
	}

	public void OnClick_FormationC()
	{
		Singleton<AccountInfo>.instance.PartyManager.party.SetFormation(PartyInfo.Formation.FormationC);
		UpdateSelectFormation(PartyInfo.Formation.FormationC);

		SpringPosition.Begin(Slots[0].cachedGameObject, vecArenaFormationPos[2, 0], 15);
		SpringPosition.Begin(Slots[1].cachedGameObject, vecArenaFormationPos[2, 1], 15);
		SpringPosition.Begin(Slots[2].cachedGameObject, vecArenaFormationPos[2, 2], 15);
		SpringPosition.Begin(Slots[3].cachedGameObject, vecArenaFormationPos[2, 3], 15);
		SpringPosition.Begin(Slots[4].cachedGameObject, vecArenaFormationPos[2, 4], 15);
	}

	public void OnClick_FormationD()
	{
		Singleton<AccountInfo>.instance.PartyManager.party.SetFormation(PartyInfo.Formation.FormationD);
		UpdateSelectFormation(PartyInfo.Formation.FormationD);

		SpringPosition.Begin(Slots[0].cachedGameObject, vecArenaFormationPos[3, 0], 15);
		SpringPosition.Begin(Slots[1].cachedGameObject, vecArenaFormationPos[3, 1], 15);
		SpringPosition.Begin(Slots[2].cachedGameObject, vecArenaFormationPos[3, 2], 15);
		SpringPosition.Begin(Slots[3].cachedGameObject, vecArenaFormationPos[3, 3], 15);
		SpringPosition.Begin(Slots[4].cachedGameObject, vecArenaFormationPos[3, 4], 15);
	}

	private void UpdateSelectFormation( PartyInfo.Formation eFormation )
	{
		// Out-of-range enum values are ignored. SetParent with false keeps the marker's local
		// offset, so it sits the same way on each button.
		int slotNo = (int)eFormation;
		if (slotNo < 0 || slotNo >= BtFormations.Length)
			return;

		SpSelected.cachedTransform.SetParent(BtFormations[slotNo].transform, false);
	}
#endregion

	public override int AddFriendMember(FriendHeroInfo.EType type, long OwnerUID, int HeroIndex, int HeroGrade, int HeroLevel, int HeroDeathKnightLevel)
	{
		// The model picks the slot; in modes not named below the model is updated but nothing is
		// drawn. Returns the slot number, or a negative value when the model refused.
		int SlotNum = Singleton<AccountInfo>.instance.PartyManager.party.AddFriendPartySlot(type, OwnerUID, HeroIndex);
		
		if (SlotNum >= 0)
		{
			switch (PartyType)
			{
				case eBattleMode.STORY: case eBattleMode.EVENTMAP:
					AddFriend_StoryMode(OwnerUID, HeroIndex, HeroGrade, HeroLevel, HeroDeathKnightLevel, SlotNum);	break;
				case eBattleMode.GUILDRAID:case eBattleMode.GUILDRAID_PRACTICE:
					AddFriend_GuildRaid(OwnerUID, HeroIndex, HeroGrade, HeroLevel, HeroDeathKnightLevel, SlotNum);	break;
				case eBattleMode.BIGBOSS:
					AddMyPartySlot(SlotNum, OwnerUID, null, HeroIndex, HeroGrade, HeroLevel, HeroDeathKnightLevel);	break;

			}
		}
		return SlotNum;
	}

	public override int RemoveFriendMember(HeroInfo hInfo, long OwnerUID, int HeroIndex, int HeroGrade, int HeroLevel, int HeroDeathKnightLevel)
	{
		// Only the friend list is touched here. The unequip sound and the FuncRemovedFriendSlot
		// message with the slot number are sent for every mode; the BIGBOSS path passes an empty
		// callback name so RemovePartySlot sends no second message.
		int SlotNum = Singleton<AccountInfo>.instance.PartyManager.party.RemoveFriendPartySlot(OwnerUID);
		
		if (SlotNum >= 0)
		{
			switch (PartyType)
			{
				case eBattleMode.STORY: case eBattleMode.EVENTMAP:
						RemoveFriend_StoryMode();	break;
				case eBattleMode.GUILDRAID:case eBattleMode.GUILDRAID_PRACTICE:
						RemoveFriend_GuildRaid(SlotNum);	break;
				case eBattleMode.BIGBOSS:
					RemovePartySlot(SlotNum, 0, string.Empty);	break;
			}

			Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_combat_partyunequip, eSoundType.SoundsUI);
			SendMessageUpwards(UIPartyMng_Base.FuncRemovedFriendSlot, SlotNum, SendMessageOptions.DontRequireReceiver);
		}
		return SlotNum;
	}


	private void AddFriend_GuildRaid(long OwnerUID, int HeroIndex, int HeroGrade, int HeroLevel, int HeroDeathKnightLevel, int SlotNum)
	{
		// A slot number beyond GuildSlots leaves the view unchanged even though the model holds
		// the friend.
		if (SlotNum < GuildSlots.Length)
		{
			GuildSlots[SlotNum].SetData(OwnerUID, HeroIndex, HeroGrade, HeroLevel, HeroDeathKnightLevel);

			UpdateConstellationPartyBuff();
		}
	}

	private void AddFriend_StoryMode(long OwnerUID, int HeroIndex, int HeroGrade, int HeroLevel, int HeroDeathKnightLevel, int SlotNum)
	{
		SpNum04.SetActive(false);

		// The friend is drawn at the index equal to the model's slot count, the first index past
		// the own-hero slots; with 4 model slots it lands in Slots[4].
		int SlotIndex = Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount();

		Slots[SlotIndex].OnSelectedSlot = RemoveFriendMember;
		Slots[SlotIndex].SetData(OwnerUID, HeroIndex, HeroGrade, HeroLevel, HeroDeathKnightLevel);

		UpdateConstellationPartyBuff();
	}

	private void RemoveFriend_GuildRaid(int SlotNum)
	{
		if (SlotNum < GuildSlots.Length)
		{
			// Setting the index form to zeros empties the guild slot.
			GuildSlots[SlotNum].SetData(0, 0, 0, 0, 0);

			UpdateConstellationPartyBuff();
		}
	}
	private void RemoveFriend_StoryMode()
	{
		SpNum04.SetActive(true);

		// Uses the same index as AddFriend_StoryMode, so it clears the slot the friend was drawn
		// in.
		int SlotIndex = Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount();

		Slots[SlotIndex].SetData(0, null);

		UpdateConstellationPartyBuff();
	}

	protected override void UpdateFXAura()
	{
		//aurea를 사용할 수 없을경우, 빨리 나갑니다.
		if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.CONSTALLATIONPARTY_BUFF))
			return;

		// After the regular slots, the same constellation rule is applied to the guild slots; a
		// null GuildSlots array is skipped.
		base.UpdateFXAura();

		AllyConstellationBuff CtBuffInfo = Singleton<AccountInfo>.instance.ConstellationBuffInfo as AllyConstellationBuff;
		if (CtBuffInfo != null && GuildSlots != null)
		{
			for (int i = 0; i < GuildSlots.Length; ++i)
			{
				int Heroindex = GuildSlots[i].GetHeroIndex();
				if (Heroindex > 0)
				{
					ResCreature CreatureInfo = Singleton<ResourceManager>.instance.GetResCreature(Heroindex);
					if (CreatureInfo != null && CreatureInfo.Constellation == CtBuffInfo.MaxConstellation)
						GuildSlots[i].SetEnableAura(true);
					else
						GuildSlots[i].SetEnableAura(false);
				}
				else
				{
					GuildSlots[i].SetEnableAura(false);
				}
			}
		}
	}

	public static UIAllySlots_Normal CreateComponent(Transform parent)
	{
		// Same setup as the guild war version, but the prefab comes from the world map bundle.
		GameObject gObj = Object.Instantiate(GetPrefab_UIAllySlots_Normal()) as GameObject;
		
		Transform trans = gObj.transform;
		trans.parent = parent;
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;

		return gObj.GetComponent<UIAllySlots_Normal>();
	}
	
	private static Object GetPrefab_UIAllySlots_Normal()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UIWorldMap, prefab_UIAllySlots_Normal, ResourceManager.StringKeys.ext, false);
	}
}
