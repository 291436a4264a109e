/*
 * Runs the guild war lobby screen. OpenUI calls ReloadServerData, which sends the main-lobby
 * packet and blanks the notices. Its callback, NetLoadGuildWar, reruns UpdateState from the
 * current GuildWarState, and UpdateState redraws the notice, guild crests, register button, war
 * board and star share. The public lists and the attack status table are read by those redraws,
 * the board, the star share and the status-table popup. FakeUpdateGuildWidgets folds the status
 * table into per-guild star and attack totals. Refreshes go through a 60-second throttle held in
 * the static NextStatusTableUpdateTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utility;

/// <summary>
/// Implements IManagerUI through OpenUI and CloseUI, and keeps the lobby state and data that child
/// widgets receive as arguments.
/// </summary>
public class UIGuildWar : MonoBehaviour, IManagerUI
{
	/// <summary>
	/// The numeric values are listed in order. Any WAR_ERROR or unlisted value reaches
	/// UpdateNotice's default branch.
	/// </summary>
	public enum EGuildWarState
	{
		WAR_NONE = 0,
		WAR_APPLY = 1,
		WAR_DATA_COPY = 2,
		WAR_ING = 3,
		WAR_CALCULATE = 4,
		WAR_REWARD = 5,
		WAR_ERROR = 6
	}

	/// <summary>
	/// Guilds is sized with a literal 5 instead of this constant.
	/// </summary>
	public const int MaxGuildCount = 5;

	public const int EliteGuardNum = 5;

	public const int NormalGuardNum = 15;

	/// <summary>
	/// Serves as two timers in seconds: the refresh throttle in NetLoadGuildWar and the wait
	/// between ticks in TickRegisterTimer.
	/// </summary>
	public const float StatusTableUpdateCycle = 60f;

	[HideInInspector]
	public UIGuildWar.EGuildWarState GuildWarState;

	[HideInInspector]
	public bool is_Applied;

	[HideInInspector]
	public ResMap resMap;

	[SerializeField]
	private UIGuildCrest[] Guilds = new UIGuildCrest[5];

	[HideInInspector]
	public UIGuildWar_Board WarBoard;

	private UIGuildWarMap WarMap;

	[SerializeField]
	private UIGuildWar_StarShare StarShare;

	[SerializeField]
	private UISprite SpNoticeConstellation;

	[SerializeField]
	private UILabel LbWarNotice;

	[SerializeField]
	private UILabel LbWarSubNotice;

	[SerializeField]
	private UIButton BtRegisterWar;

	[SerializeField]
	private UILabel LbRegisterWar;

	[SerializeField]
	private UILabel LbRegisterWarSub;

	[SerializeField]
	private UILabel LbMyAttackCount;

	[SerializeField]
	private GameObject WarMainUI;

	[HideInInspector]
	public List<GuildCrestInfo> ListGuilds = new List<GuildCrestInfo>();

	[HideInInspector]
	public List<GuildWarMemberInfo> ListMembers = new List<GuildWarMemberInfo>();

	[HideInInspector]
	public List<GuildWarLogInfo> ListAttackLog = new List<GuildWarLogInfo>();

	[HideInInspector]
	public List<GuildWarLogInfo> ListDefenceLog = new List<GuildWarLogInfo>();

	private GuildCrestInfo SelectedGuildInfo;
    [SerializeField]
    private GameObject _statusTableButton;
    /// <summary>
    /// Static, so the throttle is shared by every instance and survives this object being
    /// destroyed. It is compared against RealTime.time.
    /// </summary>
    public static float NextStatusTableUpdateTime = 0f;

	public GameObject BtRefresh;

	public static int GuardStarPoint = 6;

	public static int Max_Atk_Count = 3;

	/// <summary>
	/// With the current values this is 15 × 6 × 5 = 450 stars, which is the defence stars of five
	/// guilds.
	/// </summary>
	public static int WorldTotlaStarPoint
	{
		get
		{
			return NormalGuardNum * GuardStarPoint * 5;
		}
	}

    /// <summary>
    /// Keyed by attacking guild sequence. Each value holds records keyed by defending guild
    /// sequence.
    /// </summary>
    public Dictionary<long, GuildWarStatusInfo> _attackStatusTable = new Dictionary<long, GuildWarStatusInfo>();
    /// <summary>
    /// Both totals tables are rebuilt from scratch by each FakeUpdateGuildWidgets call and are
    /// keyed by guild uid.
    /// </summary>
    private Dictionary<long, int> _remainStarCountsInStatusTable = new Dictionary<long, int>(); 
    private Dictionary<long, int> _attackCountsInStatusTable = new Dictionary<long, int>(); 

    private void Awake()
	{
		// The board exists from the start so UpdateWarBoard can always call OpenUI or CloseUI on
		// it.
		WarBoard = UIGuildWar_Board.CreateComponent(base.transform);
		WarBoard.CloseUI();
		// Shows the "none" notice and hides the state-dependent widgets until the server responds.
		UpdateState(UIGuildWar.EGuildWarState.WAR_NONE);
	}

	public void OpenUI()
	{
		// Skips the reload while the war map is shown, so returning from it keeps the current
		// data. A map that was never created always triggers a reload.
		if (WarMap == null || !WarMap.gameObject.activeSelf)
		{
			ReloadServerData();
		}
		base.gameObject.SetActive(true);
	}

	public void ReloadServerData()
	{
		// Registers NetLoadGuildWar as the callback for this packet before sending.
		NetWork_GuildWar_LoadMainLobby netWork_GuildWar_LoadMainLobby = (NetWork_GuildWar_LoadMainLobby)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_LOADMAINLOBBY, NetLoadGuildWar);
		netWork_GuildWar_LoadMainLobby.Send(Singleton<AccountInfo>.instance.guild.uid);
		LbWarNotice.text = string.Empty;
		SpNoticeConstellation.cachedGameObject.SetActive(false);
		// Hiding the sub notice lets UpdateNotice start a fresh TickRegisterTimer once the
		// response arrives in the apply state.
		LbWarSubNotice.cachedGameObject.SetActive(false);
		// Re-shows the main UI, which ActiveWarMapUI hides when the map opens.
		WarMainUI.SetActive(true);
    }

    private void NetLoadGuildWar(ErrorCode Code)
    {
        // Set before the error check, so even a failed load blocks RefreshStatusTableData for 60
        // seconds.
        NextStatusTableUpdateTime = UIGuildWar.StatusTableUpdateCycle + RealTime.time;
        if (Code != 0)
        {
            return;
        }
        // Passes the field back in to redraw every section. GuildWarState itself is not assigned
        // in this method.
        UpdateState(GuildWarState);
        if (GuildWarState != UIGuildWar.EGuildWarState.WAR_DATA_COPY && !TutorialManager.isTutorial && TutorialManager.CheckTutorialContents(TutorialManager.eTutorial.GuildWar))
        {
            TutorialObject[] tutObjects = gameObject.GetComponentsInChildren<TutorialObject>(true);
            foreach (var tut in tutObjects)
            {
                tut.PushObject();
            }
            Singleton<TutorialManager>.instance.StartTutorial();
        }

        Game.sharedSB.Length = 0;
        Game.sharedSB.Append(Localization.Get("AttackCount"));

        // The count switches to red when zero attacks remain and to green otherwise.
        if (Singleton<AccountInfo>.instance.account.GuildWarRemainCount == 0)
            Game.sharedSB.Append("[FF0000]");  // red
        else
            Game.sharedSB.Append("[00FF00]");  // green

        Game.sharedSB.Append(Game.GetCountFormat(Singleton<AccountInfo>.instance.account.GuildWarRemainCount, Max_Atk_Count, false));
        LbMyAttackCount.text = Game.sharedSB.ToString();
        Game.sharedSB.Length = 0;

        // The status table button and refresh button are usable only when at least one guild is
        // listed.
        _ActivateStatusTableButton(ListGuilds.Count > 0);

        // Refreshes an already open status popup with the reloaded table.
        if (Popup_GuildWarStatusTable.IsInstanceOpened())
        {
	        Popup_GuildWarStatusTable.instance.OpenPopup(_attackStatusTable);
        }

    }

    /// <summary>
    /// Restores the top info bar that this screen covers before hiding itself. Unity stops this
    /// behaviour's running coroutines when the object is deactivated.
    /// </summary>
    public void CloseUI(bool bDontDestroy)
	{
		if (MainLobbyController.mc != null && MainLobbyController.mc.TopInfo != null)
		{
			MainLobbyController.mc.TopInfo.cachedGameObject.SetActive(true);
		}
		base.gameObject.SetActive(false);
	}

	private void UpdateState(UIGuildWar.EGuildWarState InGuildWarState)
	{
		// The state is stored first because every Update call below reads GuildWarState.
		GuildWarState = InGuildWarState;
		UpdateNotice();
		UpdateGuilds();
		UpdateRegisterButton();
		UpdateWarBoard();
		UpdateStarShare();
	}

	private void UpdateNotice()
	{
		switch (GuildWarState)
		{
		case UIGuildWar.EGuildWarState.WAR_APPLY:
			LbWarNotice.text = Localization.Get(LocKeys.GW_Ntc_Register);
			SpNoticeConstellation.cachedGameObject.SetActive(false);
			// The timer switches this label on while it runs, so an active label means a timer is
			// already counting. If the deadline has passed, the coroutine exits at once and the
			// label stays hidden.
			if (!LbWarSubNotice.cachedGameObject.activeSelf)
			{
				StartCoroutine(TickRegisterTimer());
			}
			return;
		case UIGuildWar.EGuildWarState.WAR_ING:
		{
			// The continent value is cast directly to a constellation, which picks both the notice
			// name and the sprite.
			ResCreature.eConstellation constellationType = (ResCreature.eConstellation)resMap.Continent;
			Game.sharedSB.Length = 0;
			Game.sharedSB.AppendFormat(Localization.Get(LocKeys.GW_Ntc_Start), Game.GetConstellationName(constellationType));
			LbWarNotice.text = Game.sharedSB.ToString();
			Game.sharedSB.Length = 0;
			Game.sharedSB.Append(Localization.Get("GW_MyRoll"));
			Game.sharedSB.Append(Game.stringColon);
			Game.sharedSB.Append(Game.GetGuildWarRollName(Singleton<AccountInfo>.instance.account.GuildWarRoll));
			LbWarSubNotice.text = Game.sharedSB.ToString();
			LbWarSubNotice.cachedGameObject.SetActive(true);
			Game.sharedSB.Length = 0;
			SpNoticeConstellation.cachedGameObject.SetActive(true);
			SpNoticeConstellation.spriteName = ButtonConstellation.GetIconName(constellationType);
			return;
		}
		case UIGuildWar.EGuildWarState.WAR_NONE:
			LbWarNotice.text = Localization.Get(LocKeys.GW_Ntc_None);
			SpNoticeConstellation.cachedGameObject.SetActive(false);
			LbWarSubNotice.cachedGameObject.SetActive(false);
			return;
		case UIGuildWar.EGuildWarState.WAR_DATA_COPY:
			LbWarNotice.text = Localization.Get("GW_Ntc_Copy");
			break;
		case UIGuildWar.EGuildWarState.WAR_CALCULATE:
			LbWarNotice.text = Localization.Get("GW_Ntc_Calculate");
			break;
		case UIGuildWar.EGuildWarState.WAR_REWARD:
			LbWarNotice.text = Localization.Get("GW_Ntc_Reward");
			break;
		// The default branch leaves LbWarNotice's text unchanged but still hides the sprite and
		// sub notice below.
		default:
			break;
		}
		SpNoticeConstellation.cachedGameObject.SetActive(false);
		LbWarSubNotice.cachedGameObject.SetActive(false);
	}

	private IEnumerator TickRegisterTimer()
	{
		// Counts down to one minute after the apply end time.
		DateTime CheckEndTime = Singleton<AccountInfo>.instance.GW_ApplyEndTime.AddMinutes(1.0);
		if (AccountInfo.ServerTime > CheckEndTime)
		{
			yield break;
		}
		LbWarSubNotice.cachedGameObject.SetActive(true);
		while (true)
		{
			// Hours and Minutes are span components, not totals, and seconds are dropped. For
			// example, a remaining 1:30:40 shows 1 and 30.
			TimeSpan ts = CheckEndTime.Subtract(AccountInfo.ServerTime);
			if (ts <= TimeSpan.Zero)
			{
				// When time runs out, the lobby reloads, which brings the new state and ends this
				// coroutine.
				ReloadServerData();
				yield break;
			}
			Game.sharedSB.Length = 0;
			Game.sharedSB.AppendFormat(Localization.Get(LocKeys.GW_RegisterTime), ts.Hours, ts.Minutes);
			LbWarSubNotice.text = Game.sharedSB.ToString();
			Game.sharedSB.Length = 0;
			yield return new WaitForSeconds(UIGuildWar.StatusTableUpdateCycle);
		}
	}

	private void UpdateGuilds()
	{
		// Crests without a matching guild get null. Guilds beyond the array length are not drawn.
		for (int i = 0; i < Guilds.Length; i++)
		{
			if (ListGuilds.Count <= i)
			{
				Guilds[i].SetData(null);
				continue;
			}
			Guilds[i].SetData(ListGuilds[i]);
		}
	}

	private void OnSelectGuild(GuildCrestInfo GuildInfo)
	{
		if (WarMap == null)
		{
			// The map is created once on demand and kept hidden until the fade reaches its
			// midpoint callback.
			WarMap = UIGuildWarMap.CreateComponent(base.transform);
			WarMap.gameObject.SetActive(false);
		}
		SelectedGuildInfo = GuildInfo;
		// ActiveWarMapUI runs during the fade and reads SelectedGuildInfo, so the selection is
		// stored before this call.
		ScreenChanger.GetScreenChanger().FadeOutIn(ActiveWarMapUI, null, 0.2f, 0.05f, null, null);
	}

	private void ActiveWarMapUI(bool bResult)
	{
		WarMainUI.SetActive(false);
		WarMap.OpenUI(this, SelectedGuildInfo);
		// The map has already received the selection, so the field is cleared.
		SelectedGuildInfo = null;
	}

	/// <summary>
	/// A linear search that returns the first guild with a matching uid, or null.
	/// </summary>
	public GuildCrestInfo FindGuildInfo(long uid)
	{
		for (int i = 0; i < ListGuilds.Count; i++)
		{
			if (ListGuilds[i].uid == uid)
			{
				return ListGuilds[i];
			}
		}
		return null;
	}

	private void UpdateRegisterButton()
	{
		// The button is shown only during the apply state, and only to players whose guild uid is
		// non-zero.
		if (GuildWarState != UIGuildWar.EGuildWarState.WAR_APPLY || Singleton<AccountInfo>.instance.guild.uid == 0L)
		{
			BtRegisterWar.cachedGameObject.SetActive(false);
			return;
		}
		LbRegisterWar.text = ((!is_Applied) ? Localization.Get("GW_Register") : Localization.Get("GW_Cancel"));
		LbRegisterWarSub.text = ((!is_Applied) ? Localization.Get("GW_RegisterUsers") : Localization.Get("GW_CancelUsers"));
		BtRegisterWar.cachedGameObject.SetActive(true);
	}

	public void OnClick_RegisterWar()
	{
		// Checks run in order: guild membership, then grade (plain members are refused), then on
		// apply only, at least 20 members.
		if (Singleton<AccountInfo>.instance.guild.uid <= 0L)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_not_guild_member));
			return;
		}
		if (Singleton<AccountInfo>.instance.guild.GetMyGrade() == GuildInfo.eMemberGrade.MEMBER)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_GUILDWAR_NOT_MEMBER_GRADE));
			return;
		}
		if (!is_Applied)
		{
			if (Singleton<AccountInfo>.instance.guild.memberCount < 20)
			{
				Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get("GW_LowMember"));
				return;
			}
			Popup_GuildWarRequest.instance.OpenPopup(this, SuccessApplyWar);
		}
		else
		{
			// Cancel needs a confirm dialog, whose callback RequestCancelWar sends the request.
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, RequestCancelWar, null, Localization.Get("GW_CancelWar"), null, null, false);
		}
	}

	private void SuccessApplyWar(bool bResult)
	{
		if (!bResult)
		{
			return;
		}
		// Only the local flag is set here, and the button labels flip from register to cancel.
		is_Applied = true;
		UpdateRegisterButton();
	}

	private void RequestCancelWar(bool bResult)
	{
		if (!bResult)
		{
			return;
		}
		// Sends the cancel only when the dialog result is true.
		NetWork_GuildWar_Cancel netWork_GuildWar_Cancel = (NetWork_GuildWar_Cancel)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_CANCEL_WAR, NetCancelWar);
		netWork_GuildWar_Cancel.Send(Singleton<AccountInfo>.instance.guild.uid);
	}

	private void NetCancelWar(ErrorCode Code)
	{
		if (Code != 0)
		{
			return;
		}
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get("GW_CancelSuccess"));
		// After a successful cancel, the flag is cleared and the button returns to its register
		// labels.
		is_Applied = false;
		UpdateRegisterButton();
	}

	public eGuildWarRoll GetRollMembers(string name)
	{
		// Uses an ordinal name comparison and returns the first match. An unknown name yields
		// Collector.
		for (int i = 0; i < ListMembers.Count; i++)
		{
			if (string.Equals(name, ListMembers[i].name))
			{
				return ListMembers[i].roll;
			}
		}
		return eGuildWarRoll.Collector;
	}

	private void UpdateWarBoard()
	{
		// The board is hidden for players outside a guild and during the data copy state.
		if (Singleton<AccountInfo>.instance.guild.uid != 0L && GuildWarState != UIGuildWar.EGuildWarState.WAR_DATA_COPY)
		{
			WarBoard.OpenUI(ListGuilds, ListMembers, ListAttackLog, ListDefenceLog);
		}
		else
		{
			WarBoard.CloseUI();
		}
	}

	private void UpdateStarShare()
	{
		// Star sharing is shown only while the war is running.
		if (Singleton<AccountInfo>.instance.guild.uid != 0L && GuildWarState == UIGuildWar.EGuildWarState.WAR_ING)
		{
			StarShare.OpenUI(ListGuilds);
		}
		else
		{
			StarShare.CloseUI();
		}
	}

	public void OnClick_GuildBoard()
	{
		if (Singleton<AccountInfo>.instance.guild.uid <= 0L)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_not_guild_member));
		}
		else
		{
			Popup_GuildBoard.instance.OpenPopup();
		}
	}

	public void OnClick_DefenceParty()
	{
		if (GuildWarState == UIGuildWar.EGuildWarState.WAR_DATA_COPY)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_GUILDWAR_COPY_NOT_DEF_PARTY));
			return;
		}
		// On success, NetLoadDefParty_GuildWar opens the party manager in guild war defence mode.
		NetWork_GuildWar_DefencPartyLoad netWork_GuildWar_DefencPartyLoad = (NetWork_GuildWar_DefencPartyLoad)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_DEFENCEPARTY_LOAD, NetLoadDefParty_GuildWar);
		netWork_GuildWar_DefencPartyLoad.Send();
	}

	private void NetLoadDefParty_GuildWar(ErrorCode Code)
	{
		if (Code != 0)
		{
			return;
		}
		MainLobbyController.mc.OpenBattlePartyMng(null, eBattleMode.GUILDWAR_DEFENSEPARTY, eUI.UI_GUILDWAR_PARTY);
	}

	public void OnClick_ShowReward()
	{
		if (Singleton<AccountInfo>.instance.guild.uid <= 0L)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_not_guild_member));
		}
		else
		{
			Popup_GuildWarRank.instance.OpenPopup();
		}
	}

	public GuildWarStatusInfo.Record GetGuildWarAttackRecord(long attacker, long defender)
	{
		return _GetGuildWarBattleRecord(_attackStatusTable, attacker, defender);
	}

	private GuildWarStatusInfo.Record _GetGuildWarBattleRecord(Dictionary<long, GuildWarStatusInfo> table, long main, long sub)
	{
		// Returns null if the attacker has no entry or has no record against this defender.
		if (!table.ContainsKey(main))
			return null;

		var guildStatus = table[main];

		if (!guildStatus.records.ContainsKey(sub))
			return null;

		return guildStatus.records[sub];
	}

    public void AddGuildWarStatusInfo(GuildWarStatusInfo attackStatusInfo)
    {
	    // Inserts or replaces by guildSequence, so each guild keeps at most one entry.
	    if (false == _attackStatusTable.ContainsKey(attackStatusInfo.guildSequence))
	    {
		    _attackStatusTable.Add(attackStatusInfo.guildSequence, attackStatusInfo);
	    }
	    else
	    {
		    _attackStatusTable[attackStatusInfo.guildSequence] = attackStatusInfo;
	    }
    }

	public void ClearGuildWarStatusTable()
	{
		_attackStatusTable.Clear();
	}

	public void OnClick_StatusTable()
	{
		if (Singleton<AccountInfo>.instance.guild.uid <= 0L)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_not_guild_member));
        }
		else
		{
			Popup_GuildWarStatusTable.instance.OpenPopup(_attackStatusTable);
		}
	}

	private void NetworkCallbackGuildWarStatusTable(ErrorCode result)
	{
		if (result != ErrorCode.NONE)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(result));
		}
		else
			Popup_GuildWarStatusTable.instance.OpenPopup(_attackStatusTable);
	}

	/// <summary>
	/// Finds the first 2D collider, including inactive ones, and disables it. It also tints every
	/// child widget gray when inactive and white when active.
	/// </summary>
	void _ActivateStatusTableButton(bool active)
	{
		if (null != _statusTableButton)
		{
			var colider = _statusTableButton.GetComponentInChildren<Collider2D>(true);
			if (null != colider)
			{
				colider.enabled = active;
			}

			var widgets = _statusTableButton.GetComponentsInChildren<UIWidget>(true);
			if (null != widgets)
			{
				for (int i = 0; i < widgets.Length; ++i)
				{
					widgets[i].color = active ? Color.white : Color.gray;
				}
			}
		}

		if (null != BtRefresh)
		{
			BtRefresh.SetActive(active);
		}
	}

	/// <summary>
	/// 길드 스테이터스 테이블 소모수량표시/별개수 갱신을 위해 UIGuildCrest SetData()호출시
	/// 서버에서 받아온 정보와 게임에서 예측한 정보가 다를 수 있으므로, 서버가 보내주지 않은 정보는
	/// 로컬에서 직접 계산할 수 밖에 없다.
	/// 단 신뢰성을 위해서 길드간 전(UIGuildWar-UIGuildWar_Board-UIGuildWar_BoardDetail) 의 별/횟수 소모계산은
	/// 이 코드로 하지 않고 서버에서 계산된 정보를 100% 신뢰한다.
	/// </summary>
	public void FakeUpdateGuildWidgets()
	{
		_remainStarCountsInStatusTable.Clear();
		_attackCountsInStatusTable.Clear();

		// Each guild starts at 15 × 6 = 90 stars.
		int initialStarCount = NormalGuardNum * GuardStarPoint; // 길드인원 * 방어별
		int initialAttackCount = 20 * Max_Atk_Count; // 길드인원 * 공격횟수

		for (int ii = 0; ii < ListGuilds.Count; ++ii)
		{
			GuildCrestInfo info = ListGuilds[ii];

			// Add throws if ListGuilds contains the same uid twice.
			_remainStarCountsInStatusTable.Add(info.uid, initialStarCount);
			_attackCountsInStatusTable.Add(info.uid, 0);
		}

		Dictionary<long, GuildWarStatusInfo>.Enumerator statusIter = _attackStatusTable.GetEnumerator();
		while (statusIter.MoveNext())
		{
			GuildWarStatusInfo status = statusIter.Current.Value;
			long attackerUID = status.guildSequence;

			Dictionary<long, GuildWarStatusInfo.Record>.Enumerator recordIter = status.records.GetEnumerator();
			while (recordIter.MoveNext())
			{
				GuildWarStatusInfo.Record record = recordIter.Current.Value;
				long defenderUID = record.guildSequence;

				// Looted stars move from defender to attacker. For example, if A loots 4 from B in
				// 2 attacks, A shows 94 stars and 2 attacks, and B shows 86. Either uid missing
				// from ListGuilds throws KeyNotFoundException.
				_remainStarCountsInStatusTable[attackerUID] += record.lootingStarCount;
				_remainStarCountsInStatusTable[defenderUID] -= record.lootingStarCount;

				_attackCountsInStatusTable[attackerUID] += record.attackCount;
			}
		}

		// 위젯 갱신
		for (int ii = 0; ii < ListGuilds.Count; ++ii)
		{
			GuildCrestInfo info = ListGuilds[ii];
			// Indexes Guilds by list position, so ListGuilds must not be longer than the Guilds
			// array.
			Guilds[ii].UpdateCountWidgets(_remainStarCountsInStatusTable[info.uid], _attackCountsInStatusTable[info.uid]);
		}
	}

	public void OnClickRefresh()
	{
		RefreshStatusTableData();
	}

	public void RefreshStatusTableData()
	{
		// Ignored until 60 seconds after the last load response. OpenUI and the register timer
		// call ReloadServerData directly and bypass this check.
		if (UIGuildWar.NextStatusTableUpdateTime > RealTime.time)
		{
			return;
		}
		ReloadServerData();
	}

	public void ClearStatusTableData()
	{
		// Has the same effect as ClearGuildWarStatusTable. The derived star and attack totals are
		// left as they are.
		_attackStatusTable.Clear();
	}
}
