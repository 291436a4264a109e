/*
 * The party-setup screen for the arena cup. It builds either an attack party or the defence party,
 * depending on SceneController.Mode. ResetPartyState switches the shared party manager to that
 * mode, loading the stored defence party in defence mode. Saving sends the slots to the server,
 * and on success the acknowledgement copies them into the account's arena cup data and may also
 * save a kabbalah slot. Starting a battle runs local checks and a possible leader-skill warning,
 * then sends a start request that either loads the battle scene or refreshes a changed enemy party
 * and offers a retry.
 */
using System;
using UnityEngine;

internal class UIPartyMng_ArenaCup : UIPartyMng_Base
{
	[SerializeField]
	private UIEnemySlots_Normal EnemySlots;

	[SerializeField]
	protected UIButton BtStart;

	[SerializeField]
	private UIButton BtAddDefParty;

	[SerializeField]
	private UIArenaCupBanHeroList uiBanHeroList;

	public KabbalahSelectSlider slider;

	/// <summary>
	/// These fields hold the last defence party sent to the server so that the acknowledgement
	/// commits exactly those values. The arrays have seven entries, so slot indices must stay below
	/// 7.
	/// </summary>
	private long saved_leader_seq;

	private int[] saved_is_bot = new int[7];

	private long[] saved_heroSeq = new long[7];

	protected override void Awake()
	{
		AllySlots = UIAllySlots_ArenaCup.CreateComponent(AnchorMySlot);
		base.Awake();
	}

	public override void OpenUI()
	{
		base.OpenUI();
		EnemySlots.SetData();
	}

	/// <summary>
	/// The party type is switched first so that the sync and the slot mode act on this mode's
	/// party; the hero list, leader check, layout and ban list are refreshed after that.
	/// </summary>
	protected override void ResetPartyState()
	{
		Singleton<AccountInfo>.instance.PartyManager.ChangePartyType(SceneController.Mode);
		if (SceneController.Mode == eBattleMode.ARENACUP_DEFENSEPARTY)
		{
			DefencePartySyncFromServer();
		}
		AllySlots.SetMode(SceneController.Mode);
		HeroListBottom.OpenUI();
		CheckValidLeader();
		UpdateLayout();
		uiBanHeroList.Refresh();
	}

	/// <summary>
	/// Rebuilds the party from the copy held in ArenaCup: it clears every slot and sets the leader.
	/// Then, for each stored seq, it adds either a bot looked up in the guild-war bot table (as a
	/// friend member) or the player's own hero.
	/// </summary>
	private void DefencePartySyncFromServer()
	{
		Singleton<AccountInfo>.instance.PartyManager.party.RemoveAllSlot();
		Singleton<AccountInfo>.instance.PartyManager.party.SetLeaderHero(Singleton<AccountInfo>.instance.ArenaCup.lLeaderHeroSeq);
		for (int i = 0; i < Singleton<AccountInfo>.instance.ArenaCup.HeroSeq.Length; i++)
		{
			if (Singleton<AccountInfo>.instance.ArenaCup.HeroIsBot[i])
			{
				SGuildWarBot guildWarBot = Singleton<ResourceManager>.instance.FindGuildWarBot(Singleton<AccountInfo>.instance.ArenaCup.HeroSeq[i]);
				AllySlots.AddFriendMember(FriendHeroInfo.EType.NONE, guildWarBot.dummy_uid, guildWarBot.hero_index, guildWarBot.grade, guildWarBot.level, 0);
			}
			else
			{
				Singleton<AccountInfo>.instance.PartyManager.party.AddPartySlot(Singleton<AccountInfo>.instance.ArenaCup.HeroSeq[i]);
			}
		}
	}

	protected override void ChangedHeroSlot()
	{
		base.ChangedHeroSlot();
		HeroListBottom.UpdateFriendDisabled();
	}

	public override void CloseUI(bool bDontDestroy)
	{
		base.CloseUI(bDontDestroy);
		// In defence mode, ArenaCup's defence-party data is synced after the base close.
		if (SceneController.Mode == eBattleMode.ARENACUP_DEFENSEPARTY)
		{
			Singleton<AccountInfo>.instance.ArenaCup.SyncMyDefPartyServerToClient(eBattleMode.ARENACUP_DEFENSEPARTY);
		}
	}

	/// <summary>
	/// Picking a hero that is already selected runs the ban check in recover mode and stops without
	/// touching the slots here. A ban-check result of -2 blocks the add. An added hero with a
	/// leader skill becomes leader only if no leader is set yet, but the leader count is updated
	/// either way.
	/// </summary>
	protected override void OnSelectedHero(HeroInfo hInfo)
	{
		if (HeroListBottom.IsSelectedHero(hInfo.uid))
		{
			AllySlots.CheckBanHero(hInfo, Singleton<NetWorkObject>.instance.m_UserSeq, 0, 0, 0, 0, isRecover: true);
			return;
		}
		if (AllySlots.CheckBanHero(hInfo, Singleton<NetWorkObject>.instance.m_UserSeq) == -2)
		{
			return;
		}
		int slotIndex = AllySlots.AddPartySlot(hInfo.uid);
		if (slotIndex >= 0)
		{
			ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex);
			if (resCreature.LeaderSkill > 0)
			{
				if (LeaderHeroUID == 0L)
				{
					SetLeaderHero(hInfo.uid);
				}
				UpdateLeaderCount();
			}
			ChangedHeroSlot();
		}
	}

	/// <summary>
	/// Friend heroes toggle. If removal finds the friend in a slot, only the check mark is cleared
	/// and ChangedHeroSlot is not called; otherwise the friend is added and, on success, the
	/// slot-change handling runs.
	/// </summary>
	protected override void OnSelectedFriendHero(long OwnerUID, int HeroIndex, int HeroGrade, int HeroLevel, int HeroDeathKnightLevel)
	{
		int slotIndex = AllySlots.RemoveFriendMember(null, OwnerUID, HeroIndex, HeroGrade, HeroLevel, HeroDeathKnightLevel);
		if (slotIndex >= 0)
		{
			UIHeroInfo_Helper.current.ClearCheckMark();
			return;
		}
		slotIndex = AllySlots.AddFriendMember(FriendHeroInfo.EType.NONE, OwnerUID, HeroIndex, HeroGrade, HeroLevel, HeroDeathKnightLevel);
		if (slotIndex >= 0)
		{
			ChangedHeroSlot();
		}
	}

	public override void RemovedFriendSlot()
	{
		ChangedHeroSlot();
	}

	/// <summary>
	/// Saving needs a full party and no banned hero.
	/// </summary>
	public void OnClickAddDefParty()
	{
		if (!Singleton<AccountInfo>.instance.PartyManager.party.IsFullPartySlot())
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.ArenaCupLowDefParty));
			return;
		}
		if (Singleton<AccountInfo>.instance.ArenaCup.IsExistBanHero())
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_Arenabanpick_to_defparty_));
			return;
		}
		for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); i++)
		{
			long partySlotUID = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i);
			// A slot UID below -10000 marks a friend or bot entry. Its hero index is sent with bot
			// flag 1; any other UID is the player's own hero seq, sent with flag 0.
			if (-10000 > partySlotUID)
			{
				saved_is_bot[i] = 1;
				saved_heroSeq[i] = Singleton<AccountInfo>.instance.PartyManager.party.GetFriendHeroIndex(partySlotUID);
			}
			else
			{
				saved_is_bot[i] = 0;
				saved_heroSeq[i] = partySlotUID;
			}
		}
		saved_leader_seq = Singleton<AccountInfo>.instance.PartyManager.party.GetLeaderHeroUID();
		// The reply goes to NetAck_DefPartySave, which reads saved_heroSeq and saved_is_bot, so
		// these arrays must not change before it arrives.
		NetWork_WinnersCup_DefenceParty_Save netWork_WinnersCup_DefenceParty_Save = (NetWork_WinnersCup_DefenceParty_Save)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_WINNERSCUP_DEFENCEPARTY_SAVE, NetAck_DefPartySave);
		netWork_WinnersCup_DefenceParty_Save.Send((int)Singleton<AccountInfo>.instance.PartyManager.party.GetFormation(), saved_heroSeq, saved_is_bot, saved_leader_seq);
	}

	/// <summary>
	/// A nonzero code leaves the account data untouched. On success, the formation and leader are
	/// read again from the party manager, and every saved seq that is one of the player's own
	/// heroes is marked IsHoldHero.
	/// </summary>
	private void NetAck_DefPartySave(ErrorCode Code)
	{
		if (Code != 0)
		{
			return;
		}
		Singleton<AccountInfo>.instance.ArenaCup.bSetDefParty = true;
		Singleton<AccountInfo>.instance.ArenaCup.eFormation = Singleton<AccountInfo>.instance.PartyManager.party.GetFormation();
		Singleton<AccountInfo>.instance.ArenaCup.lLeaderHeroSeq = Singleton<AccountInfo>.instance.PartyManager.party.GetLeaderHeroUID();
		for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); i++)
		{
			Singleton<AccountInfo>.instance.ArenaCup.HeroSeq[i] = saved_heroSeq[i];
			Singleton<AccountInfo>.instance.ArenaCup.HeroIsBot[i] = saved_is_bot[i] > 0;
			if (Singleton<AccountInfo>.instance.Heroes.ContainsKey(Singleton<AccountInfo>.instance.ArenaCup.HeroSeq[i]))
			{
				Singleton<AccountInfo>.instance.Heroes[Singleton<AccountInfo>.instance.ArenaCup.HeroSeq[i]].IsHoldHero = true;
			}
		}
		// If the kabbalah expansion is not locked and account skills are unlocked, the slider
		// choice is saved too. The request takes the zero-based selectedIndex plus one, and the
		// success message waits for that reply; otherwise the message appears at once.
		if (!Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.KABBALAH_EXPAND) && Singleton<ResourceManager>.instance.CheckContentsUnlock(ResLockContents.eContents.UI_ACCOUNT_SKILL))
		{
			NetWork_Set_Kavala_Defence_Slot netWork_Set_Kavala_Defence_Slot = (NetWork_Set_Kavala_Defence_Slot)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_SET_KAVALA_DEFENCE_SLOT, NetCallback_SaveKabbalah);
			netWork_Set_Kavala_Defence_Slot.Send(11, slider.selectedIndex + 1);
		}
		else
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.Msg_DefensePartySaveSuccess));
		}
	}

	private void NetCallback_SaveKabbalah(ErrorCode Code)
	{
		if (Code != 0)
		{
			return;
		}
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.Msg_DefensePartySaveSuccess));
	}

	private void UpdateLayout()
	{
		// Attack mode shows Start and hides the save button, and defence mode does the reverse;
		// each moves the ban list to its own position. Any other mode only hides the save button.
		switch (SceneController.Mode)
		{
		case eBattleMode.ARENACUP:
			BtAddDefParty.cachedGameObject.SetActive(value: false);
			BtStart.cachedGameObject.SetActive(value: true);
			uiBanHeroList.transform.localPosition = new Vector3(-100f, 245f, 0f);
			break;
		case eBattleMode.ARENACUP_DEFENSEPARTY:
			BtAddDefParty.cachedGameObject.SetActive(value: true);
			BtStart.cachedGameObject.SetActive(value: false);
			uiBanHeroList.transform.localPosition = new Vector3(-106f, 165f, 0f);
			break;
		default:
			BtAddDefParty.cachedGameObject.SetActive(value: false);
			break;
		}
	}

	/// <summary>
	/// The checks run in order: one battle stone, no banned hero, a full party. Only then is the
	/// leader-skill warning considered, and it appears only when PopupMessagebox_Daily allows;
	/// otherwise the start goes ahead directly.
	/// </summary>
	public void OnClick_BattleStart()
	{
		Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_start, eSoundType.SoundsUI);
		eConsumeType consumeType = eConsumeType.BattleStone;
		if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(consumeType, 1))
		{
			return;
		}
		if (Singleton<AccountInfo>.instance.ArenaCup.IsExistBanHero())
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_WINNERSCUP_INCLUDE_BANPICK_HERO));
			return;
		}
		if (!Singleton<AccountInfo>.instance.PartyManager.IsFullParty())
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.ArenaCupLowAtkParty));
			return;
		}
		if (Singleton<AccountInfo>.instance.PartyManager.CheckLeaderSkillWarning() && PopupMessagebox_Daily.CanOpenDailyPopup(Utility.PrefKeys.LeaderSkillCheck))
		{
			Singleton_AssetUI<PopupMessagebox_Daily>.instance.OpenPopup(Utility.PrefKeys.LeaderSkillCheck, MessageBoxType.MBT_Both, Callback_BattleStart, string.Empty, Localization.Get(LocKeys.Msg_LeaderWarning), Localization.Get(LocKeys.Msg_ForceBattle));
		}
		else
		{
			Callback_BattleStart(bResult: true);
		}
	}

	/// <summary>
	/// The request carries the current round, the enemy party version, the map index and the enemy
	/// identifiers. A false bResult, meaning the warning was declined, sends nothing.
	/// </summary>
	private void Callback_BattleStart(bool bResult)
	{
		if (bResult)
		{
			NetWork_WinnersCup_Battle_Start netWork_WinnersCup_Battle_Start = (NetWork_WinnersCup_Battle_Start)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_WINNERSCUP_BATTLE_START, NetBattleStart);
			netWork_WinnersCup_Battle_Start.Send((int)Singleton<AccountInfo>.instance.ArenaCup.eLastRound, Singleton<AccountInfo>.instance.EnemyParty.iPartyVer, SceneController.MapInfo.Index, Singleton<AccountInfo>.instance.EnemyParty.UserSeq, Singleton<AccountInfo>.instance.EnemyParty.UserDbIndex, Singleton<AccountInfo>.instance.EnemyParty.HeroSeq);
		}
	}

	/// <summary>
	/// On success, the lobby UI stack is popped and the scene loads inside the fade-out callback.
	/// If the target party changed, the enemy slots are refreshed and confirming resends the start
	/// request; other codes do nothing here.
	/// </summary>
	private void NetBattleStart(ErrorCode Code)
	{
		if (Code == ErrorCode.NONE)
		{
			Singleton<MusicManager>.instance.StopAllMusic(1f);
			MainLobbyController.StackOpenUI.Pop();
			ScreenChanger.GetScreenChanger().FadeOut(0.3f, delegate
			{
				Utility.Game.CleanBattlePool();
				LoadingController.SetLoadSceneInfo(SceneController.MapInfo);
				UnityEngine.SceneManagement.SceneManager.LoadScene(LoadingController.LoadingScene);
			});
		}
		else if (Code == ErrorCode.ERROR_WINNERSCUP_CHANGE_TARGET_PARTY)
		{
			EnemySlots.SetData();
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackChangeEnemyParty, Localization.Get(LocKeys.LOC_Notice), Localization.Get(LocKeys.ArenaCupStartChangeEnemyParty));
		}
	}

	private void CallbackChangeEnemyParty(bool bResult)
	{
		if (bResult)
		{
			Callback_BattleStart(bResult: true);
		}
	}
}
