/*
 * Drives the guild war party screen in one of two modes chosen by SceneController.Mode: building a
 * defense party that is saved to the server, or picking an attack party and starting a battle
 * against the loaded enemy party. ResetPartyState applies the mode, loads the stored defense party
 * into the shared PartyManager party when needed, and decides which button is shown. Every slot
 * change ends in ChangedHeroSlot, which recomputes the deck power label. Saving copies the slots
 * into the saved_ fields before sending, and the acknowledgement writes those same values back
 * into the load packet; the auto-party coroutine rebuilds the party from the strongest heroes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

class UIPartyMng_GuildWar : UIPartyMng_Base
{
	#region Variables
	[SerializeField] UIEnemySlots_GuildWar EnemySlots;
	[SerializeField] UIButton BtStart;
	[SerializeField] UILabel LbBattleCount;
	[SerializeField] GameObject BtAddDefParty;
	[SerializeField] UILabel LbAllyDeckPower;
	public KabbalahSelectSlider slider;
	/// <summary>
	/// Leader, bot flags and hero ids captured when the save is sent, so the acknowledgement can
	/// copy them into the load packet; the arrays hold one entry per party slot, up to ten.
	/// </summary>
	long saved_leader_seq;
	int[] saved_is_bot = new int[10];
	long[] saved_heroSeq = new long[10];

	#endregion

	protected override void Awake()
	{
		base.Awake();
		// The ally slot component is created under AnchorMySlot here, so every later call on
		// AllySlots depends on Awake having run.
		this.AllySlots = UIAllySlots_GuildWar.CreateComponent(this.AnchorMySlot) as UIAllySlots_Base;
	}

	public override void OpenUI()
	{
		base.OpenUI();
		EnemySlots.SetData();

		// The shared StringBuilder is emptied before use and again after, so other users of it
		// start from a blank buffer; the label reads remaining/max, e.g. "2/3".
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat("{0}/{1}", Singleton<AccountInfo>.instance.account.GuildWarRemainCount, UIGuildWar.Max_Atk_Count);
		LbBattleCount.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
	}

	protected override void ResetPartyState()
	{
		Singleton<AccountInfo>.instance.PartyManager.ChangePartyType(SceneController.Mode);

		// Only the defense mode loads the stored party; the attack mode keeps whatever the party
		// manager already holds.
		if (SceneController.Mode == eBattleMode.GUILDWAR_DEFENSEPARTY)
		{
			this.DefencePartySyncFromServer();
		}

		AllySlots.SetMode(SceneController.Mode);
		HeroListBottom.OpenUI();
		CheckValidLeader();

		// The save-defense button and the start button are never shown together: the start button
		// mirrors the other one's active state.
		BtAddDefParty.SetActive(SceneController.Mode == eBattleMode.GUILDWAR_DEFENSEPARTY);
		BtStart.cachedGameObject.SetActive(!BtAddDefParty.activeSelf);
	}

	protected override void ChangedHeroSlot()
	{
		base.ChangedHeroSlot();
		UpdateDeckPoint();
		HeroListBottom.UpdateFriendDisabled();
	}

	void UpdateDeckPoint()
	{
		int power = 0;

		// Own heroes have positive uids; uids below -10000 mark friend or bot slots, whose power
		// comes from the guild war bot table; uids from -10000 to 0 add nothing.
		for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); ++i)
		{
			long uid = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, false);
			if (uid > 0)
			{
				power += Singleton<AccountInfo>.instance.Heroes[uid].GetTotalPower();
			}
			else if (uid < -10000L)
			{
				var index = Singleton<AccountInfo>.instance.PartyManager.party.GetFriendHeroIndex(uid);
				// Friend slots with no hero index or no creature resource are skipped rather than
				// counted as zero.
				if (index <= 0)
					continue;

				var rc = Singleton<ResourceManager>.instance.GetResCreature(index);
				if (rc == null)
					continue;
				var b = Singleton<ResourceManager>.instance.FindGuildWarBot(index);
				power += b.power;
			}
		}

		// "n0" adds group separators with no decimals, e.g. 12345 shows as "12,345" under an
		// English culture.
		LbAllyDeckPower.text = power.ToString("n0");
	}

	protected override void OnSelectedFriendHero(long OwnerUID, int HeroIndex, int HeroGrade, int HeroLevel, int HeroDeathKnightLevel)
	{
		// Selecting a hero that is already in the party removes it; only when removal finds
		// nothing (negative index) is it added instead.
		int idx = AllySlots.RemoveFriendMember(null, OwnerUID, HeroIndex, HeroGrade, HeroLevel, HeroDeathKnightLevel);

		if (idx >= 0)
		{
			// The remove path only clears the check mark and does not call ChangedHeroSlot here.
			UIHeroInfo_Helper.current.ClearCheckMark();
			return;
		}

		idx = AllySlots.AddFriendMember(FriendHeroInfo.EType.NONE, OwnerUID, HeroIndex, HeroGrade, HeroLevel, HeroDeathKnightLevel);
		if (idx >= 0)
		{
			this.ChangedHeroSlot();
		}
	}

	public override void RemovedFriendSlot()
	{
		ChangedHeroSlot();
	}

	void DefencePartySyncFromServer()
	{
		var p = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_DEFENCEPARTY_LOAD, null) as NetWork_GuildWar_DefencPartyLoad;
		// The party is emptied first so the server's list fully replaces the current slots.
		Singleton<AccountInfo>.instance.PartyManager.party.RemoveAllSlot();
		Singleton<AccountInfo>.instance.PartyManager.party.SetLeaderHero(p.leader_uid);
		for (int i = 0; i < p.heros.Length; i++)
		{
			// Bot entries hold a bot id, resolved through the bot table and added as a friend
			// member under its dummy uid; other entries are own hero uids.
			if (p.is_bots[i])
			{
				SGuildWarBot b = Singleton<ResourceManager>.instance.FindGuildWarBot(p.heros[i]);
				AllySlots.AddFriendMember(FriendHeroInfo.EType.NONE, b.dummy_uid, b.hero_index, b.grade, b.level, 0);
			}
			else
			{
				Singleton<AccountInfo>.instance.PartyManager.party.AddPartySlot(p.heros[i]);
			}
		}
	}

	void DefencePartySyncFromData()
	{
		var p = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_DEFENCEPARTY_LOAD, null) as NetWork_GuildWar_DefencPartyLoad;
		// Writes the just-saved party into the load packet so a later DefencePartySyncFromServer
		// shows it without reloading; own heroes in it are marked as held.
		p.leader_uid = saved_leader_seq;
		for (int i = 0; i < p.heros.Length; i++)
		{
			p.heros[i] = saved_heroSeq[i];
			p.is_bots[i] = saved_is_bot[i] > 0;
			if (Singleton<AccountInfo>.instance.Heroes.ContainsKey(p.heros[i]))
				Singleton<AccountInfo>.instance.Heroes[p.heros[i]].IsHoldHero = true;
		}
	}

	public void OnClick_AddDefense()
	{
		// Only a full party can be saved as a defense party.
		if (!Singleton<AccountInfo>.instance.PartyManager.party.IsFullPartySlot())
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
				MessageBoxType.MBT_Confirm, null, string.Empty,
				Localization.Get("GW_LowDefence"));
			return;
		}
		for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); i++)
		{
			long uid = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, false);
			if (uid < -10000L)
			{
				// For bot slots the friend hero index is stored in place of the negative slot uid,
				// and the flag is set to 1.
				saved_is_bot[i] = 1;
				saved_heroSeq[i] = Singleton<AccountInfo>.instance.PartyManager.party.GetFriendHeroIndex(uid);
			}
			else
			{
				saved_is_bot[i] = 0;
				saved_heroSeq[i] = uid;
			}
		}

		saved_leader_seq = Singleton<AccountInfo>.instance.PartyManager.party.GetLeaderHeroUID();
		// NetAck_SaveDefParty runs when the server answers; the saved_ fields must stay unchanged
		// until then.
		var p = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_DEFENCEPARTY_SAVE, NetAck_SaveDefParty) as NetWork_GuildWar_DefencPartySave;
		p.Send(saved_leader_seq, saved_heroSeq, saved_is_bot);
	}

	void NetAck_SaveDefParty(ErrorCode Code)
	{
		// On any error nothing is written back and no popup is shown here.
		if (Code != ErrorCode.OK)
			return;

		DefencePartySyncFromData();

		{
			bool lockKabbalah = Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.KABBALAH_EXPAND);
			bool unlockAccountSkill = Singleton<ResourceManager>.instance.CheckContentsUnlock(ResLockContents.eContents.UI_ACCOUNT_SKILL);

			// With kabbalah expansion available and account skill unlocked, the success popup
			// waits for the kabbalah defense slot save; otherwise it is shown at once.
			if (!lockKabbalah && unlockAccountSkill)
			{
				var p = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_SET_KAVALA_DEFENCE_SLOT, NetCallback_SaveKabbalah) as NetWork_Set_Kavala_Defence_Slot;
				// The slider index is zero-based and is sent as one-based, e.g. index 2 is sent as
				// 3.
				p.Send(10, slider.selectedIndex + 1);
			}
			else
			{
				Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
					MessageBoxType.MBT_Confirm, null, string.Empty,
					Localization.Get(LocKeys.Msg_DefensePartySaveSuccess));
			}
		}
	}

	void NetCallback_SaveKabbalah(ErrorCode Code)
	{
		if (Code != ErrorCode.OK)
			return;

		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
			MessageBoxType.MBT_Confirm, null, string.Empty,
			Localization.Get(LocKeys.Msg_DefensePartySaveSuccess));
	}

	public void OnClick_BattleStart()
	{
		Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_start, eSoundType.SoundsUI);

		if (Singleton<AccountInfo>.instance.account.GuildWarRemainCount < 1)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
				MessageBoxType.MBT_Confirm, null, string.Empty,
				Localization.Get(LocKeys.GW_LowAttackCount));
			return;
		}

		// The party check receives Callback_BattleStart, and a false return stops the flow here.
		if (!Singleton<AccountInfo>.instance.PartyManager.CheckPartyForBattle(this.Callback_BattleStart))
			return;

		if (Singleton<AccountInfo>.instance.EnemyParty.Heroes.Count <= 0)
			return;

		// The leader skill warning appears at most once a day through the daily popup; its answer
		// goes to Callback_BattleStart, and without it the battle starts directly.
		if (Singleton<AccountInfo>.instance.PartyManager.CheckLeaderSkillWarning() &&
			PopupMessagebox_Daily.CanOpenDailyPopup(Utility.PrefKeys.LeaderSkillCheck))
		{
			Singleton_AssetUI<PopupMessagebox_Daily>.instance.OpenPopup(Utility.PrefKeys.LeaderSkillCheck, MessageBoxType.MBT_Both, Callback_BattleStart, string.Empty,
				Localization.Get(LocKeys.Msg_LeaderWarning), Localization.Get(LocKeys.Msg_ForceBattle));
		}
		else
		{
			Callback_BattleStart(true);
		}
	}

	void Callback_BattleStart(bool bResult)
	{
		if (!bResult)
			return;

		var p = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_START, NetBattleStart) as NetWork_GuildWarStart;
		// Sends the current map index and the enemy's user seq; the scene changes only after
		// NetBattleStart gets OK.
		p.Send(SceneController.MapInfo.Index, Singleton<AccountInfo>.instance.EnemyParty.UserSeq);
	}

	void NetBattleStart(ErrorCode Code)
	{
		if (Code == ErrorCode.OK)
		{
			MainLobbyController.StackOpenUI.Pop();

			Singleton<MusicManager>.instance.StopAllMusic(1);
			// CompletedFadeOut runs once the 0.3 second fade finishes, then cleans the battle pool
			// and loads the loading scene with the current map info.
			ScreenChanger.GetScreenChanger().FadeOut(0.3f, CompletedFadeOut);
		}
	}

	void CompletedFadeOut()
	{
		Utility.Game.CleanBattlePool();

		LoadingController.SetLoadSceneInfo(SceneController.MapInfo);
		UnityEngine.SceneManagement.SceneManager.LoadScene(LoadingController.LoadingScene);
	}

	public void OnClick_AutoParty()
	{
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackAutoParty, null, Localization.Get("AutoPartyMsg"));
	}

	private void CallbackAutoParty(bool bResult)
	{
		if (bResult == false)
			return;

		StartCoroutine(CalcMostPowerHeroes(10));
	}

	IEnumerator CalcMostPowerHeroes(int needCount)
	{
		// Input stays blocked for the whole coroutine and is released at its end.
		Singleton_AssetUI<WaitingIndicator>.instance.ForceBlock();

		Singleton<AccountInfo>.instance.PartyManager.party.RemoveAllSlot();
		AllySlots.ClearSlots();

		// Six lists, one per grade: grade 1 goes to index 0, grade 6 to index 5; heroes whose
		// creature cannot battle are left out.
		List<HeroInfo>[] heroDatas = new List<HeroInfo>[6];
		for (int i = 0; i < heroDatas.Length; ++i)
		{
			heroDatas[i] = new List<HeroInfo>();
		}

		foreach (KeyValuePair<long, HeroInfo> datas in Singleton<AccountInfo>.instance.Heroes)
		{
			HeroInfo hInfo = datas.Value;
			ResCreature rc = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex);

			if (rc.CanBattle() == false)
				continue;

			heroDatas[hInfo.grade - 1].Add(hInfo);
		}

		int addCount = 0;
		Dictionary<long, int> dicCachedPower = new Dictionary<long, int>();

		HeroInfo[] listHeroes = new HeroInfo[needCount];

		// Grades are walked from highest to lowest, and the yield at the end of each candidate
		// that is not skipped spreads the work over frames.
		for (int grade = heroDatas.Length - 1; grade >= 0; --grade)
		{
			for (int i = 0; i < heroDatas[grade].Count; ++i)
			{
				int targetPower = 0;
				int selectPower = 0;

				// After each sort the array runs strongest first with nulls last, so
				// listHeroes[addCount] is the first empty slot or, once full, the weakest pick; a
				// candidate not stronger than it is skipped.
				var id = listHeroes[addCount];
				if (id != null)
				{
					targetPower = dicCachedPower[listHeroes[addCount].uid];
					selectPower = heroDatas[grade][i].GetTotalPower();

					if (targetPower >= selectPower)
						continue;
				}

				var rcSelect = Singleton<ResourceManager>.instance.GetResCreature(heroDatas[grade][i].heroIndex);
				int newgroup = rcSelect.GroupID;
				int j;
				for (j = 0; j < listHeroes.Length; ++j)
				{
					if (listHeroes[j] == null)
						continue;

					var rcTarget = Singleton<ResourceManager>.instance.GetResCreature(listHeroes[j].heroIndex);
					if (rcTarget.GroupID == newgroup)
						break;
				}

				// 동일 종족이 발견된 경우
				if (j < listHeroes.Length)
				{
					if (dicCachedPower[listHeroes[j].uid] >= (selectPower != 0 ? selectPower : heroDatas[grade][i].GetTotalPower()))
						continue;

					listHeroes[j] = heroDatas[grade][i];
				}
				else
				{
					listHeroes[addCount] = heroDatas[grade][i];

					// addCount stops at needCount - 1, so with ten slots a full list keeps placing
					// new heroes over slot 9, which holds the weakest after sorting.
					if (addCount < needCount - 1)
						addCount++;
				}

				// Powers are cached by uid, so each hero's total power is computed at most once
				// and reused by the sort comparer.
				if (dicCachedPower.ContainsKey(heroDatas[grade][i].uid) == false)
					dicCachedPower.Add(heroDatas[grade][i].uid, (selectPower != 0 ? selectPower : heroDatas[grade][i].GetTotalPower()));

				Array.Sort(listHeroes, delegate (HeroInfo h1, HeroInfo h2) {
					if (h1 != null && h2 == null)
						return -1;
					else
						if (h1 == null && h2 != null)
						return 1;
					else
						if (h1 == null && h2 == null)
						return 0;

					int power1 = dicCachedPower[h1.uid];
					int power2 = dicCachedPower[h2.uid];
					if (power1 > power2) { return -1; }
					if (power1 < power2) { return 1; }
					return 0;
				});

				yield return null;
			}

			if (addCount >= needCount)
				break;
		}

		AllySlots.AddPartySlot(listHeroes);

		// Friend entries are cleared because the auto party uses only own heroes.
		Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Clear();

		ChangedHeroSlot();

		// The leader is recomputed after the slots change, since the previous leader may no longer
		// be in the party.
		UpdateNewLeader();
		UpdateLeaderCount();

		Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();
	}

}
