/*
 * Guild war version of the ally slot row, where friend members go into the ordinary slot list and
 * their slots are flagged with a bot mark. A friend add writes the slot and a FriendHeroInfo
 * record into the party model before drawing; a removal undoes both and then clears the view
 * through the base RemovePartySlot. CreateComponent loads the prefab from the guild war bundle and
 * places it under a parent.
 */
using UnityEngine;

public class UIAllySlots_GuildWar : UIAllySlots_Base
{
    private static readonly string prefab_UIAllySlots_GuildWar = "UIAllySlots_GuildWar";

    /// <summary>
    /// One per slot index, shown while that slot holds a friend member; indexed by the model's slot
    /// number.
    /// </summary>
    [SerializeField]private GameObject[]	BotMarks;
	

	protected override void Awake()
	{
		base.Awake();
		// Marks start hidden and are hidden again on ClearSlots so no stale flag remains.
		ClearBotMark();
	}
	public override void ClearSlots()
	{
		base.ClearSlots();
		ClearBotMark();
	}

	private void ClearBotMark()
	{
		for (int i = 0; i < BotMarks.Length; ++i)
			BotMarks[i].SetActive(false);
	}

	protected override void UpdatePartySlotData()
	{
		for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); ++i)
		{
			// Passes false to GetPartySlotUID, and only an exact 0 clears a slot; a negative UID
			// leaves the slot as it was drawn.
			long hUid = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, false);
			if (hUid > 0)
				Slots[i].SetData(Singleton<NetWorkObject>.instance.m_UserSeq, Singleton<AccountInfo>.instance.Heroes[hUid]);
			else if (hUid == 0)
				Slots[i].SetData(0, null);
		}

		UpdateConstellationPartyBuff();
	}

	public override int AddFriendMember(FriendHeroInfo.EType type, long OwnerUID, int HeroIndex, int HeroGrade, int HeroLevel, int HeroDeathKnightLevel)
	{
		// The owner UID is used as the key for the slot, so removal later looks it up by owner
		// UID. A negative slot number means nothing is recorded or drawn.
		int SlotNum = Singleton<AccountInfo>.instance.PartyManager.party.AddPartySlot(OwnerUID);
		if (SlotNum >= 0)
		{
			FriendHeroInfo fInfo = new FriendHeroInfo();
			fInfo.type = type;
			fInfo.ownerUID = OwnerUID;
			fInfo.slotNum = SlotNum;
			fInfo.heroIndex = HeroIndex;
			Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Add(fInfo);

			AddMyPartySlot(SlotNum, OwnerUID, null, HeroIndex, HeroGrade, HeroLevel, HeroDeathKnightLevel);
		
			BotMarks[SlotNum].SetActive(true);
		}
		return SlotNum;
	}
	public override int RemoveFriendMember(HeroInfo hInfo, long OwnerUID,  int HeroIndex, int HeroGrade, int HeroLevel, int HeroDeathKnightLevel)
	{
		// Removes the owner from both the slot list and the friend list, then clears the slot and
		// sends FuncRemovedFriendSlot with the owner UID upward.
		int SlotNum = Singleton<AccountInfo>.instance.PartyManager.party.RemovePartySlot(OwnerUID);
		if (SlotNum >= 0)
		{
			Singleton<AccountInfo>.instance.PartyManager.party.RemoveFriendPartySlot(OwnerUID);

			RemovePartySlot(SlotNum, OwnerUID, UIPartyMng_Base.FuncRemovedFriendSlot);

			BotMarks[SlotNum].SetActive(false);
		}
		return SlotNum;
	}

	public static UIAllySlots_GuildWar CreateComponent(Transform parent)
	{
		GameObject gObj = Object.Instantiate(GetPrefab_UIAllySlots_GuildWar()) as GameObject;
		
		Transform trans = gObj.transform;
		// The local position, rotation and scale are reset after parenting so the prefab sits at
		// the parent's origin at unit scale.
		trans.parent = parent;
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;

		return gObj.GetComponent<UIAllySlots_GuildWar>();
	}
	
	private static Object GetPrefab_UIAllySlots_GuildWar()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UIGuildWar, prefab_UIAllySlots_GuildWar, ResourceManager.StringKeys.ext, false);
	}
}
