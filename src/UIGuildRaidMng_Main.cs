/*
 * Shows the guild raid main page: a draggable boss model, boss HP and kill count, countdowns,
 * guild score and rank, the member list, and real and practice start buttons. BossMapList holds
 * one map id per week, CurrentBossIndex marks this week's entry and IndexBossList the browsed one;
 * OpenUI resets browsing to this week, and the next and previous handlers refresh through
 * UpdateBossInfo once the model finishes moving. UpdateBossInfo calls SetTimer, which alternates
 * two coroutines, one counting to the raid start and one to its end, the second calling SetTimer
 * again.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The UI guild raid mng_ main.
/// </summary>
public class UIGuildRaidMng_Main : MonoBehaviour 
{
	private GameObject mGo;
	private Camera uiCamera;
	
	[HideInInspector] public GameObject cachedGameObject{	get{ if(mGo == null) mGo = gameObject;	return mGo;	}}

	public Transform DragBoss_ViewportTL;
	public Transform DragBoss_ViewportBR;
	public UILabel LbBossname;
	public UILabel LbRaidRemainTime;
	public SimpleSlider BossHp;
	public UILabel LbBossHpPer;
	public UILabel LbBossDiedCount;
	public UIButton BtBattleStart;
	public UIButton BtPracticeStart;
	public GameObject RaidScoreInfo;
	public UILabel LbGuildTotalScore;
	public UILabel LbGuildRank;
	public UIGuildRaidMng_Members uiMembers;
	public GameObject HasNotGuild;
	public Transform ForwardCamera;
	
	[HideInInspector] public List<UIBossKlllMember.SBossKillInfo> ListBossKillInfos = new List<UIBossKlllMember.SBossKillInfo>();
	/// <summary>
	/// Index of this week's boss in BossMapList; the list must hold more entries than this before
	/// OpenUI or the start buttons index it.
	/// </summary>
	[HideInInspector] public int CurrentBossIndex = 3;
	[HideInInspector] public List<int> BossMapList = new List<int>();
	
	/// <summary>
	/// Current and maximum boss HP; fBossMaxHP is copied from the raid main packet in
	/// UpdateBossInfo, and a value of 0 keeps the real raid button disabled.
	/// </summary>
	[HideInInspector] public double fBossHp;
	[HideInInspector] public double fBossMaxHP;
	
	private IEnumerator RemainTimer;
	private IEnumerator EndTimer;
	
	[HideInInspector] public int MyGuildRank;
	[HideInInspector] public long MyGuildScore;
	
	/// <summary>
	/// Index of the boss being browsed; equal to CurrentBossIndex while the page shows this week's
	/// boss.
	/// </summary>
	private int IndexBossList;

	private void Awake()
	{
		uiCamera = GameObject.FindGameObjectWithTag(Singleton_StringKeys.UICamera).GetComponent<Camera>();
	}

	public void OpenUI()
	{
		cachedGameObject.SetActive(true);
		
		// Each opening starts on this week's boss; a null map or a monster index of 0 or below
		// leaves the model and boss labels untouched.
		IndexBossList = CurrentBossIndex;
		
		ResMap ResMapInfo = Singleton<ResourceManager>.instance.GetResMap(BossMapList[IndexBossList]);

		if (ResMapInfo != null)
		{
			int index = ResMapInfo.GetMonsterIndex(0);

			if (index > 0)
			{
				Singleton_AssetUI<ModelViewController>.instance.Attach_DragModel(index, uiCamera, DragBoss_ViewportTL, DragBoss_ViewportBR);
				UpdateBossInfo();
			}
		}

		// With no guild (uid 0 or below) the score block and member list are hidden, the join
		// prompt is shown and both start buttons are hidden.
		if (Singleton<AccountInfo>.instance.guild.uid > 0)
		{
			RaidScoreInfo.SetActive(true);
			UpdateGuildRankInfos();

			uiMembers.OpenUI(NetDataManager.ListRaidMembers);

			HasNotGuild.SetActive(false);
			ShowStartBtn(true);
		}
		else
		{
			RaidScoreInfo.SetActive(false);
			uiMembers.CloseUI();

			HasNotGuild.SetActive(true);
			ShowStartBtn(false);
		}
	}

	public void ClearDatas()
	{
		BossMapList.Clear();
		ListBossKillInfos.Clear();
	}

	public void CloseUI()
	{
		Singleton_AssetUI<ModelViewController>.instance.CloseDragModel();
		cachedGameObject.SetActive(false);
	}

	public void OnClickBossInfo()
	{
		ResMap ResMapInfo = Singleton<ResourceManager>.instance.GetResMap(BossMapList[IndexBossList]);
		
		if (ResMapInfo != null)
		{
			int index = ResMapInfo.GetMonsterIndex(0);
			if (index > 0)
			{
				// Describes the first monster slot of the browsed map as a guild raid NPC and
				// shows it in the hero info popup.
				NPCInfo info = new NPCInfo(eNPC_TYPE.GUILD_RAID, index);
				info.index = index;
				info.level = ResMapInfo.GetMonsterLevel(0);
				info.grade = ResMapInfo.GetMonsterGrade(0);
				info.allSkillLevel = ResMapInfo.GetMonsterSkillLevel(0);
				
				Singleton_AssetUI<Popup_HeroInfo>.instance.OpenPopup(index, ResMapInfo.GetMonsterLevel(0), 0, -1, info, null);
			}
		}
	}

	public void OnClickStart()
	{
		// Launches this week's boss from CurrentBossIndex, whichever boss is being browsed.
		ResMap map = Singleton<ResourceManager>.instance.GetResMap(BossMapList[CurrentBossIndex]);
		MainLobbyController.mc.OpenBattlePartyMng(map, eBattleMode.GUILDRAID, eUI.UI_PARTY);
	}
	
	public void OnClickPracticeMode()
	{
		ResMap map = Singleton<ResourceManager>.instance.GetResMap(BossMapList[CurrentBossIndex]);
		MainLobbyController.mc.OpenBattlePartyMng(map, eBattleMode.GUILDRAID_PRACTICE, eUI.UI_PARTY);
	}	

	private void ShowStartBtn(bool bVisible)
	{
		// Activation is changed only when it differs from the requested state.
		if (BtBattleStart.cachedGameObject.activeSelf != bVisible)
			BtBattleStart.cachedGameObject.SetActive(bVisible);
		if (BtPracticeStart.cachedGameObject.activeSelf != bVisible)
			BtPracticeStart.cachedGameObject.SetActive(bVisible);
	}

	/// <summary>
	/// Datas the setting.
	/// </summary>
	private void UpdateBossInfo()
	{
		ResMap ResMapInfo = Singleton<ResourceManager>.instance.GetResMap(BossMapList[IndexBossList]);
		
		if (ResMapInfo == null)
			return;
		
		int index = ResMapInfo.GetMonsterIndex(0);
		
		if (index <= 0)
			return;

		// GetPacket is called with no callback only to read BossMaxHP and BossKilledCount from the
		// raid main packet object.
		NetWork_LoadGuildRaidMain packet = (NetWork_LoadGuildRaidMain)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_GUILDRAID_MAIN, null);
		fBossMaxHP = packet.BossMaxHP;
		// The ratio is truncated to eight decimals and floored at 0; HP 333 of 1000 gives 33300000
		// / 1e8 = 0.333.
		float temp = Math.Max(0, (int)(fBossHp / packet.BossMaxHP * 100000000) / 100000000f);

		Utility.Game.sharedSB.Length = 0;
		
		// Only this week's boss uses fBossHp; any other browsed boss shows a full bar.
		float fHpRate = IndexBossList == CurrentBossIndex ? temp : 1;
		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(index);
		LbBossname.text = resCreature.Name;
		BossHp.SetSliderValue(fHpRate);
		
		// Truncates to two decimals of a percent: 0.33337 gives 3333 / 100 = 33.33, shown as
		// "33.33%"; the raw HP text is added only for this week's boss.
		float boosp_per = (int)(fHpRate * 10000) / 100f;
		Utility.Game.sharedSB.Length = 0;
		
		Utility.Game.sharedSB.AppendFormat("{0:F2}%", boosp_per);
		if (isThisWeekBossInfo == true)
			Utility.Game.sharedSB.AppendFormat(Localization.Get("GuildRaidBossHP"), this.fBossHp);

		LbBossHpPer.text = Utility.Game.sharedSB.ToString();
		
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append("x");
		Utility.Game.sharedSB.Append(packet.BossKilledCount.ToString());
		LbBossDiedCount.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		SetTimer();
	}

	private void SetTimer()
	{
		if (RemainTimer != null)
			StopCoroutine(RemainTimer);
		if (EndTimer != null)
			StopCoroutine(EndTimer);

		DateTime RaidDay;
		DateTime EndDay;
		Singleton<AccountInfo>.instance.guild.GetRaidTime(out RaidDay, out EndDay);
		
		// The start time moves 7 days per week between the browsed and current boss, wrapping
		// round the list: with 5 bosses, current 3 and browsed 1, week is -2, giving (5 - 2) * 7 =
		// 21 days; browsed 4 gives 7 days.
		int week = IndexBossList - CurrentBossIndex;
		
		if (week >= 0)
			week = week * 7;
		else
			week = (BossMapList.Count + week) * 7;

		RaidDay = RaidDay.AddDays(week);
		
		RemainTimer = UpdateRemainRaid(RaidDay);

		TimeSpan ts = RaidDay.Subtract(AccountInfo.ServerTime);

		// The real raid is enabled only once the start time has passed and the boss has a nonzero
		// max HP; practice is decided inside UpdateBtnStart.
		if (ts <= TimeSpan.Zero && fBossMaxHP > 0)
		{
			UpdateBtnStart(true, true);
		}
		else
		{
			UpdateBtnStart(false, true);
		}
		
		StartCoroutine(RemainTimer);
	}

	/// <summary>
	/// Updates the button start.
	/// </summary>
	/// <param name="bEnabledRealRaid">If set to <c>true</c> b enabled real raid.</param>
	/// <param name="bEanbeldPraticeRaid">If set to <c>true</c> b eanbeld pratice raid.</param>
	private void UpdateBtnStart(bool bEnabledRealRaid, bool bEanbeldPraticeRaid)
	{
		// The real raid needs bEnabledRealRaid and a remaining raid count; practice also needs the
		// guild resource flag, a remaining practice count and this week's boss on screen.
		if (bEnabledRealRaid)
		{
			if(Singleton<AccountInfo>.instance.guild.GetMyRaidCount() > 0)
				BtBattleStart.isEnabled = true;
			else
				BtBattleStart.isEnabled = false;
		}
		else
			BtBattleStart.isEnabled = false;	
		
		if (bEanbeldPraticeRaid && Singleton<ResourceManager>.instance.GetResGuildInfo().isEnabledOpenPratice)
		{
			if (Singleton<AccountInfo>.instance.guild.GetMyPracticeRaidCount() > 0 && isThisWeekBossInfo == true)
				BtPracticeStart.isEnabled = true;
			else
				BtPracticeStart.isEnabled = false;
		}
		else
			BtPracticeStart.isEnabled = false;
	}

	/// <summary>
	/// Refreshes the countdown label after each Utility.Game.WaitSeconds_0_2 wait until RaidDay;
	/// then sets the buttons, clears RemainTimer so SetTimer will not stop this coroutine, and
	/// hands over to CheckGuildRaidEndRemain.
	/// </summary>
	private IEnumerator UpdateRemainRaid(DateTime RaidDay)
	{
		TimeSpan ts = TimeSpan.Zero;

		while (true)
		{
			ts = RaidDay.Subtract(AccountInfo.ServerTime);
			if(ts <= TimeSpan.Zero)
			{
				if (fBossMaxHP > 0)
				{
					UpdateBtnStart(true, true);
				}
				else
				{
					// Without a boss max HP both buttons are disabled, practice included.
					UpdateBtnStart(false, false);
				}
				RemainTimer = null;
				EndTimer = CheckGuildRaidEndRemain();
				StartCoroutine(EndTimer);
				yield break;
			}
			
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append(Localization.Get(LocKeys.GuildRaidRemainTime));
			Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
			Utility.Game.sharedSB.Append(Utility.Game.GetTimeFormatEx(ts, true, Localization.Get(LocKeys.Previous)));
			LbRaidRemainTime.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
			
			yield return Utility.Game.WaitSeconds_0_2;
		}
	}
	
	/// <summary>
	/// Counts down to the raid end from GetRaidTime, not shifted by the browsed week; at the end it
	/// disables the real raid, clears EndTimer and calls SetTimer to start the next countdown.
	/// </summary>
	private IEnumerator CheckGuildRaidEndRemain()
	{
		DateTime StartTime;
		DateTime EndTime;
		Singleton<AccountInfo>.instance.guild.GetRaidTime(out StartTime, out EndTime);
		
		while (true)
		{
			TimeSpan ts = EndTime.Subtract(AccountInfo.ServerTime);
			if(ts <= TimeSpan.Zero)
			{
				UpdateBtnStart(false, true);
				EndTimer = null;
				SetTimer();
				yield break;
			}
			
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append(Localization.Get(LocKeys.GuildRaidEndTime));
			Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
			Utility.Game.sharedSB.Append(Utility.Game.GetTimeFormatEx(ts, true, Localization.Get(LocKeys.Previous)));
			LbRaidRemainTime.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
			
			yield return Utility.Game.WaitSeconds_0_2;
		}
	}

	public void OnClick_ShowBossKillInfo()
	{
		Popup_RaidBossDiedInfo.instance.OpenPopup(ListBossKillInfos);
	}

	private void UpdateGuildRankInfos()
	{
		LbGuildTotalScore.text = MyGuildScore.ToString("n0");
		Utility.Game.sharedSB.Length = 0;
		
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.GuildTotalRank), MyGuildRank);
		
		LbGuildRank.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
	}

	/// <summary>
	/// True while the page shows this week's boss; gates the raw HP text and the practice button.
	/// </summary>
	private bool isThisWeekBossInfo
	{
		get { return (CurrentBossIndex == IndexBossList) ? true : false; }
	}

	/// <summary>
	/// Bosses the move_ next.
	/// </summary>
	public void BossMove_Next()
	{
		// Ignored while the model is still moving or at the last entry; the index moves first, and
		// UpdateBossInfo runs from the model's completion callback.
		if (Singleton_AssetUI<ModelViewController>.instance.IsMovingSpring == true || IndexBossList+1 >= BossMapList.Count)
			return;

		IndexBossList++;
		
		ResMap ResMapInfo = Singleton<ResourceManager>.instance.GetResMap(BossMapList[IndexBossList]);
		if (ResMapInfo != null)
		{
			int index = ResMapInfo.GetMonsterIndex(0);

			if (index > 0)
			{
				Singleton_AssetUI<ModelViewController>.instance.DragModel_MoveNext(index, MoveNext_Finished);
			}
		}
	}

	/// <summary>
	/// Moves the next_ finished.
	/// </summary>
	private void MoveNext_Finished()
	{
		UpdateBossInfo();
	}

	/// <summary>
	/// Bosses the move_ previous.
	/// </summary>
	public void BossMove_Prev()
	{
		// Mirrors BossMove_Next, stopping at index 0.
		if (Singleton_AssetUI<ModelViewController>.instance.IsMovingSpring == true || IndexBossList - 1 < 0)
			return;

		IndexBossList--;
		ResMap ResMapInfo = Singleton<ResourceManager>.instance.GetResMap(BossMapList[IndexBossList]);
		
		if (ResMapInfo != null)
		{
			int index = ResMapInfo.GetMonsterIndex(0);

			if (index > 0)
			{
				Singleton_AssetUI<ModelViewController>.instance.DragModel_MovePrev(index, MovePrev_Finished);
			}
		}
	}
	
	/// <summary>
	/// Moves the prev_ finished.
	/// </summary>
	private void MovePrev_Finished()
	{
		UpdateBossInfo ();
	}

	/// <summary>
	/// Raises the click_ request guild event.
	/// </summary>
	public void OnClick_RequestGuild()
	{
		MainLobbyController.mc.OpenMenu(eUI.UI_GUILD);
	}

	public void OnClick_ShowReward()
	{
		Popup_RaidRewards.instance.OpenPopup();
	}
}
