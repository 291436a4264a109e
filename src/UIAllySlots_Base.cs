/*
 * Shows the player's own party as a row of slot widgets and keeps it in step with the party held
 * in the account's PartyManager. Awake sets each slot's click callback to OnSelectedHero and
 * attaches an aura effect, and SetMode then fills the slots from the stored party. The add and
 * remove paths write the party model, redraw the slot, then refresh the constellation buff and
 * aura highlights so they match the new lineup. A leader-pick state, switched by
 * SetActiveLeaderChange and DisableLeaderChange, changes whether clicking a slot removes the hero
 * or reports it upward as leader.
 */
using UnityEngine;

public abstract class UIAllySlots_Base:MonoBehaviour
{
	/// <summary>
	/// Set by SetMode; subclasses choose their slot layout and friend handling from it.
	/// </summary>
	protected eBattleMode		PartyType;

	/// <summary>
	/// While true, clicking a filled slot nominates that hero as leader instead of removing it.
	/// </summary>
	private bool				bActiveLeader;

	/// <summary>
	/// Indexed by the party model's slot number, so it needs at least as many entries as the
	/// model's slot count.
	/// </summary>
	[SerializeField]protected UIPartySlot[]		Slots;
	/// <summary>
	/// Leader-candidate markers, one per slot index; entries beyond the model's slot count are
	/// always kept hidden.
	/// </summary>
	[SerializeField]private GameObject[]		CanSelectLeader;

	[SerializeField]protected Transform ConstellationPatryBuffIcon;

	protected virtual void Awake()
	{
		for (int i = 0; i < Slots.Length; ++i)
		{
			Slots[i].OnSelectedSlot = OnSelectedHero;

			// The aura effect is attached once here; later updates only switch it on or off
			// through SetEnableAura.
			GameObject FX_UI_SlotColor = ButtonConstellationBuff.GetPrefab_FX_UI_SlotColor(Slots[i].cachedTransform, false);
			if (FX_UI_SlotColor != null)
				Slots[i].AttachAuraFX(FX_UI_SlotColor);
		}
	}

	public virtual void SetMode(eBattleMode Mode)
	{
		// Stored before the refresh so UpdatePartySlotData overrides and subclass layout code read
		// the new mode.
		PartyType = Mode;
		//aura를 사용 할수 없을경우 비활성화 시켜줍니다.
		if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.CONSTALLATIONPARTY_BUFF))
		{
			if (ConstellationPatryBuffIcon.gameObject.activeSelf == true)
				ConstellationPatryBuffIcon.gameObject.SetActive(false);
		}

		UpdatePartySlotData();
	}
	public virtual void ClearSlots()
	{
		for (int i = 0; i < Slots.Length; ++i)
			Slots[i].SetData(0, null);
	}
	protected virtual void UpdatePartySlotData()
	{
		// Loops over the model's slot count, not Slots.Length; a positive UID draws that hero from
		// the account's hero table, and zero or less clears the slot.
		for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); ++i)
		{
			long hUid = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, true);
			if (hUid > 0)
				Slots[i].SetData(Singleton<NetWorkObject>.instance.m_UserSeq, Singleton<AccountInfo>.instance.Heroes[hUid]);
			else
				Slots[i].SetData(0, null);
		}

		// The buff info is refreshed before the aura pass because UpdateFXAura compares each hero
		// against its MaxConstellation.
		Singleton<AccountInfo>.instance.ConstellationBuffInfo.Update();
		UpdateFXAura();
	}

	public int AddPartySlot(long uid)
	{
		// The model picks the slot; a negative result is passed on and AddMyPartySlot then leaves
		// the view unchanged.
		int slotNum = Singleton<AccountInfo>.instance.PartyManager.party.AddPartySlot(uid);

		AddMyPartySlot(slotNum, Singleton<NetWorkObject>.instance.m_UserSeq, Singleton<AccountInfo>.instance.Heroes[uid]);	

		return slotNum;
	}

	/// <summary>
	/// Puts heroList[i] into slot i for each non-null entry up to Slots.Length; slots past a
	/// shorter list are left as they were. The equip sound plays once even when nothing was placed.
	/// </summary>
	public void AddPartySlot(HeroInfo[] heroList)
	{
		for (int i = 0; i < Slots.Length; i++)
		{
			if (heroList.Length > i && heroList[i] != null)
			{
				Singleton<AccountInfo>.instance.PartyManager.party.AddPartySlot(i, heroList[i].uid);

				Slots[i].OnSelectedSlot = OnSelectedHero;
				Slots[i].SetData(Singleton<NetWorkObject>.instance.m_UserSeq, heroList[i]);

				Singleton<AccountInfo>.instance.ConstellationBuffInfo.Update();
				UpdateFXAura();
			}
		}

		Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_combat_partyeauip, eSoundType.SoundsUI);
	}

	/// <summary>
	/// A negative SlotNum does nothing. With hInfo the slot shows an owned hero and a click removes
	/// it; without it the slot is drawn from the index, grade and level values and a click goes to
	/// RemoveFriendMember.
	/// </summary>
	protected void AddMyPartySlot(int SlotNum, long OwnerUID, HeroInfo hInfo = null, int HeroIndex = 0, int HeroGrade = 0, int HeroLevel = 0, int HeroDeathKnightLevel = 0)
	{
		if (SlotNum >= 0)
		{
			if (hInfo != null)
			{
				Slots[SlotNum].OnSelectedSlot = OnSelectedHero;
				Slots[SlotNum].SetData(OwnerUID, hInfo);
			}
			else
			{
				Slots[SlotNum].OnSelectedSlot = RemoveFriendMember;
				Slots[SlotNum].SetData(OwnerUID, HeroIndex, HeroGrade, HeroLevel, HeroDeathKnightLevel);
			}
			
			Singleton<AccountInfo>.instance.ConstellationBuffInfo.Update();
			UpdateFXAura();

			Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_combat_partyeauip, eSoundType.SoundsUI);
		}
	}

	/// <summary>
	/// Outside leader mode the hero is removed from the model and, if it was found, its slot is
	/// cleared and the slot number returned. In leader mode an allowed hero's UID is sent upward
	/// and leader mode ends; that path always returns -1.
	/// </summary>
	public int OnSelectedHero(HeroInfo hInfo, long OwnerUID,  int HeroIndex, int HeroGrade, int HeroLevel, int HeroDeathKnightLevel)
	{
		if (bActiveLeader == false)
		{
			int SlotNum = Singleton<AccountInfo>.instance.PartyManager.party.RemovePartySlot(hInfo.uid);
			if (SlotNum >= 0)
			{
				RemovePartySlot(SlotNum, hInfo.uid, UIPartyMng_Base.FuncRemovedHeroFromSlot);
				return SlotNum;
			}
		}
		else
		{
			if (Singleton<AccountInfo>.instance.PartyManager.party.CanLeaderSelect(hInfo.uid) == true)
			{
				SendMessageUpwards(UIPartyMng_Base.FuncSetLeaderHero, hInfo.uid, SendMessageOptions.DontRequireReceiver);
				DisableLeaderChange();
			}
		}
		return -1;
	}

	public virtual int CheckBanHero(HeroInfo hInfo, long OwnerUID, int HeroIndex = 0, int HeroGrade = 0, int HeroLevel = 0, int HeroDeathKnightLevel = 0, bool isRecover = false)
	{
		return -1;
	}

	/// <summary>
	/// Only updates the view: callers remove the hero from the model first. A null or empty
	/// CallbackFunc skips the upward message, which otherwise carries HeroUID.
	/// </summary>
	protected void RemovePartySlot(int SlotNum, long HeroUID, string CallbackFunc)
	{
		Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_combat_partyunequip, eSoundType.SoundsUI);

		Slots[SlotNum].SetData(0, null);

		Singleton<AccountInfo>.instance.ConstellationBuffInfo.Update();
		UpdateFXAura();

		if (string.IsNullOrEmpty(CallbackFunc) == false)
			SendMessageUpwards(CallbackFunc, HeroUID, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// These base versions change nothing and return -1; subclasses override them to handle friend
	/// heroes.
	/// </summary>
	public virtual int AddFriendMember(FriendHeroInfo.EType type, long OwnerUID, int HeroIndex, int HeroGrade, int HeroLevel, int HeroDeathKnightLevel)
	{
		return -1;
	}

	public virtual int RemoveFriendMember(HeroInfo hInfo, long OwnerUID, int HeroIndex, int HeroGrade, int HeroLevel, int HeroDeathKnightLevel)
	{
		return -1;
	}

	/// <summary>
	/// A marker shows on a slot only if it holds a hero that is not the current leader and
	/// CanLeaderSelect allows it. Example: 4 model slots and 5 markers with slot 0 as leader:
	/// marker 0 hidden, markers 1 to 3 follow CanLeaderSelect, marker 4 hidden by the second loop.
	/// </summary>
	public void SetActiveLeaderChange()
	{
		long leaderUID = Singleton<AccountInfo>.instance.PartyManager.party.GetLeaderHeroUID();
		int maxCount = Mathf.Min(Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(), CanSelectLeader.Length);

		int count = 0;
		for (count = 0; count < maxCount; ++count)
		{
			long slotHeroUid = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(count, true);

			if (leaderUID != slotHeroUid && slotHeroUid > 0 && Singleton<AccountInfo>.instance.PartyManager.party.CanLeaderSelect(slotHeroUid) == true)
				CanSelectLeader[count].SetActive(true);
			else
				CanSelectLeader[count].SetActive(false);
		}
		// Continues from where the first loop stopped so every marker is set.
		for (; count < CanSelectLeader.Length; ++count)
			CanSelectLeader[count].SetActive(false);

		bActiveLeader = true;
	}

	public void DisableLeaderChange()
	{
		bActiveLeader = false;

		// The two loops together hide every marker in the array.
		int maxCount = Mathf.Min(Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(), CanSelectLeader.Length);

		int count = 0;
		for (count = 0; count < maxCount; ++count)
		{
			CanSelectLeader[count].SetActive(false);
		}
		for (; count < CanSelectLeader.Length; ++count)
			CanSelectLeader[count].SetActive(false);
	}

	/// <summary>
	/// A slot glows only when its hero's creature constellation equals MaxConstellation; empty
	/// slots and unknown creatures are turned off. If the buff info is not an AllyConstellationBuff
	/// no slot is changed.
	/// </summary>
	protected virtual void UpdateFXAura()
	{
		//aura를 사용 할수 없을경우 아무 처리도하지 않습니다.
		if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.CONSTALLATIONPARTY_BUFF))
			return;

		AllyConstellationBuff CtBuffInfo = Singleton<AccountInfo>.instance.ConstellationBuffInfo as AllyConstellationBuff;
		if (CtBuffInfo != null)
		{
			for (int i = 0; i < Slots.Length; ++i)
			{
				int Heroindex = Slots[i].GetHeroIndex();
				if (Heroindex > 0)
				{
					ResCreature CreatureInfo = Singleton<ResourceManager>.instance.GetResCreature(Heroindex);
					if (CreatureInfo != null && CreatureInfo.Constellation == CtBuffInfo.MaxConstellation)
						Slots[i].SetEnableAura(true);
					else
						Slots[i].SetEnableAura(false);
				}
				else
				{
					Slots[i].SetEnableAura(false);
				}
			}
		}
	}

	protected void UpdateConstellationPartyBuff()
	{
		Singleton<AccountInfo>.instance.ConstellationBuffInfo.Update();
		UpdateFXAura();
	}
}
