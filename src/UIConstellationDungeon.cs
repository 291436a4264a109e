/*
 * Drives the constellation dungeon screen, where seven constellation buttons (indices 0 to 6) pick
 * which awaken or hero dungeon list is shown. Each index maps both to a constellation enum value
 * (index + 1) and to a DayOfWeek. OpenUI resets the visuals and calls ReqRefreshData, which
 * requests the awaken list; that callback requests the hero list, and the hero callback lights the
 * buttons from the data and restores the saved tab and selection. The two dictionaries keyed by
 * button index are filled by those requests and read by the list, selection and availability code.
 * Pooled item objects built in Awake are reparented into the table per selection, and coroutines
 * tick countdown labels each second against AccountInfo.ServerTime.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using ClientNet;

/// <summary>
/// 각성던전
/// 
/// 각 성좌 별로 던전이 정의됨 
/// 
/// 영웅 던전
/// 
/// 각성 던전 - 성좌별로 던전이 정의됨
/// 
/// </summary>

public class UIConstellationDungeon : MonoBehaviour, IManagerUI
{
	public static readonly string MapIndex = "Awake_MapIndex";
	/// <summary>
	/// Sprite names are built as ConstellationImage plus the constellation enum name, with
	/// ConstellationSelect appended for the enabled look; UIStarDGDropInfoItem builds the same
	/// enabled name.
	/// </summary>
	public static readonly string ConstellationImage = "star_";
	public static readonly string ConstellationSelect = "_01";

	public enum eTabs : int { Awaken = 0, Hero, }
	/// <summary>
	/// Static, so the chosen tab and button index survive closing and reopening; -1 in iSelectWeek
	/// means no constellation is selected, and NetLoadHeroDungeon then clicks the saved tab instead
	/// of restoring a selection.
	/// </summary>
	static public eTabs	eSelectTab = eTabs.Awaken;
	static public int	iSelectWeek = -1;

	Transform	mTrans;
	[HideInInspector] public new Transform cachedTransform { get { if (mTrans == null) mTrans = base.transform; return mTrans; } }
	protected GameObject	mGo;
	[HideInInspector] public new GameObject cachedGameObject { get { if (mGo == null) mGo = base.gameObject; return mGo; } }

	public UISprite	SpWoman;

	public UIButton[]   BtConstellation;
	public GameObject[]	EffEnable;

	public UISprite		SpSelect;
	public UILabel		LbDayOfWeek;		// 요일
	public UILabel		LbConstellation;	// 성좌
	

	public UISprite		SpListBG;
	public SimpleTabs	Tabs;
	public UIScrollView	ScrollAwaken;
	public UITable		Table;

	// 미 입장 영역
	public UILabel		LbDescTitle;		// 던전 이름
	public UILabel		LbDesc;				// 설명
	public UILabel		LbOpen;				// 몇 일이 남았습니다.
	public UILabel		LbTime;				// 며칠이 지났습니다.

	public UIButton BtResetCount;

	// 개방 여부에 따라 보여주는 것
	public GameObject	GoHeroDungeon;

	UIAwakeDGItem[]	AwakenItems;
	UIHeroDGItem[]	HeroItems;

	/// <summary>
	/// Target x for the SpWoman slide; the list's out position is read in Awake and its in position
	/// comes from fListPosX.
	/// </summary>
	float fWomanPosX = -600;
	float fListPosX;
	float fListOutPosX;

	/// <summary>
	/// Keyed by button index 0 to 6 and filled by the list requests; a key being present is what
	/// makes that constellation enterable.
	/// </summary>
	Dictionary<int, List<ResAwakenDungeon>>			DicAwakeMapDatas = new Dictionary<int, List<ResAwakenDungeon>>();
	Dictionary<int, List<ResHeroDungeon>>			DicHeroMapDatas = new Dictionary<int, List<ResHeroDungeon>>();

	/// <summary>
	/// Items are pooled before the tabs are wired, and the list background's current x is saved as
	/// its hidden position for MoveList(false).
	/// </summary>
	void Awake()
	{
		PrecacheAwakenItems();
		PrecacheHeroItems();

		Tabs.Init();
		Tabs.SelectedCallback = OnSelectTab;

		fListOutPosX = SpListBG.cachedTransform.localPosition.x;
	}	

	void MoveWoman()
	{
		// Skipping when already at the target avoids restarting the spring each time a
		// constellation is clicked.
		if (SpWoman.cachedTransform.localPosition.x == fWomanPosX)
			return;

		Vector3 vPos = SpWoman.cachedTransform.localPosition;
		vPos.x = fWomanPosX;
		SpringPosition.Begin(SpWoman.cachedGameObject, vPos, 10);
	}

	/// <summary>
	/// Slides the list background in (true) or out (false) with a spring of strength 10, doing
	/// nothing when it already sits at that x.
	/// </summary>
	void MoveList(bool bIn)
	{
		float fPos = bIn ? fListPosX : fListOutPosX;

		if (SpListBG.cachedTransform.localPosition.x == fPos)
			return;

		SpListBG.cachedGameObject.SetActive(false);
		SpListBG.cachedGameObject.SetActive(true);

		Vector3 vPos = SpListBG.cachedTransform.localPosition;
		vPos.x = fPos;
		SpringPosition.Begin(SpListBG.cachedGameObject, vPos, 10);
	}

	#region Open Dungeon Buff Func
	public GameObject	AllOpenBuffGruop;
	public GameObject	OpenLeftTime;

	public UILabel		LbAllOpenBuffLeftTime;
	public UILabel		LbOpenLeftTime;

	IEnumerator CorOpenDungeonTime;
	IEnumerator CorOpenDungeonBuffTime;
	IEnumerator CorOpenDungeonRemainTime;

	/// <summary>
	/// DtOpenDungeonTime is the midnight a closed constellation opens; DtDungeonTime is the
	/// midnight the remaining-time label counts down to.
	/// </summary>
	DateTime DtOpenDungeonTime;
	DateTime DtDungeonTime;
	#endregion
	
	public void OpenUI()
	{
		// On a first StarDungeon tutorial run the saved selection is cleared, so the screen opens
		// with no constellation chosen.
		if (TutorialManager.isTutorial == false)	
		if (TutorialManager.CheckTutorialContents(TutorialManager.eTutorial.StarDungeon))
		{
			iSelectWeek = -1;
			Singleton<TutorialManager>.instance.StartTutorial();
		}
			
		cachedGameObject.SetActive(true);

		// 영웅던전 차단
		if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.HERODUNGEON))
		{
			GoHeroDungeon.SetActive(false);
		}

		// 각성 던전 차단
		if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.CONSTELLATION_DUNGEON))
		{
			// Counts down to the next server midnight: at 14:30 on a given day, DtDungeonTime
			// becomes 00:00 of the following day, 9h30m ahead, which CorCalcRemainTime displays.
			DateTime dtDungeonTime = AccountInfo.ServerTime;
			dtDungeonTime = dtDungeonTime.AddDays(1);

			DtDungeonTime = new DateTime(dtDungeonTime.Year, dtDungeonTime.Month, dtDungeonTime.Day);
		}
		else
		{
			if (OpenLeftTime.activeSelf) OpenLeftTime.SetActive(false);
		}

		SpSelect.cachedGameObject.SetActive(false);
		LbDescTitle.cachedGameObject.SetActive(false);

		// Every button starts from the content-check result; NetLoadHeroDungeon later repaints
		// them from the loaded data.
		for (int i = 0; i <= 6; i++)
		{
			UpdateEnableBtImage(i, Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.CONSTELLATION_DUNGEON));
		}

		// Starts the request chain; button states and lists only become final in the two network
		// callbacks.
		ReqRefreshData();

		// 글로벌 버프
		if (CorOpenDungeonBuffTime != null) StopCoroutine(CorOpenDungeonBuffTime);
		CorOpenDungeonBuffTime = null;

		// The earlier buff countdown has just been stopped so two coroutines do not write the same
		// label; a new one starts only when the shop or event all-open buff is held.
		if (Singleton<AccountInfo>.instance.GlobalBuff.IsAlreadyHave(ResGlobalBuff.eType.shop, ResGlobalBuff.eClass.ConstellationDungeon_AllOpen) ||
			Singleton<AccountInfo>.instance.GlobalBuff.IsAlreadyHave(ResGlobalBuff.eType.Event, ResGlobalBuff.eClass.ConstellationDungeon_AllOpen))
		{
			StartCoroutine(CorOpenDungeonBuffTime = CorOpenDungeonBuffTimeFunc());
			if (AllOpenBuffGruop.activeSelf == false) AllOpenBuffGruop.SetActive(true);
		}
		else
		{
			if (AllOpenBuffGruop.activeSelf) AllOpenBuffGruop.SetActive(false);
		}
	}

	void ReqRefreshData()
	{
		// 각성던전 정보 갱신
		NetWork_AwakenDGList NetAwakenList = (NetWork_AwakenDGList)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_AWAKENDG_LIST, NetLoadAwakenDungeon);
		// Cleared before sending because the packet is handed this dictionary to fill.
		DicAwakeMapDatas.Clear();
		NetAwakenList.Send(DicAwakeMapDatas);
	}
	
	// 각성 던전 요청 콜백
	void NetLoadAwakenDungeon(ErrorCode Code)
	{
		// On failure the chain stops here, so the hero list is not requested and the buttons keep
		// their OpenUI state.
		if (Code != ErrorCode.Success)
		{
			return;
		}

		BtResetCount.cachedGameObject.SetActive(isShowResetButton);

		if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.CONSTELLATION_DUNGEON))
		{
			if (OpenLeftTime.activeSelf == false) OpenLeftTime.SetActive(true);

			CorOpenDungeonRemainTime = CorCalcRemainTime();
			StartCoroutine(CorOpenDungeonRemainTime);

			RefreshAwakeDGPlayCount();
		}
		CorOpenDungeonRemainTime = null;

		// 영웅 던전 정보 갱신
		NetWork_HeroDGList NetHeroList = (NetWork_HeroDGList)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_HERODG_LIST, NetLoadHeroDungeon);
		DicHeroMapDatas.Clear();
		NetHeroList.Send(DicHeroMapDatas);
	}

	// 영웅 던전 요청 콜백
	void NetLoadHeroDungeon(ErrorCode Code)
	{
		if (Code != ErrorCode.Success)
		{
			return;
		}

		// 개방 여부 갱신
		for (int i = 0; i <= 6; i++)
		{
			// A button is lit when either dictionary has an entry for its index.
			UpdateEnableBtImage(i, IsEnableStarDungeon(i));
		}
		
		// With no saved selection the saved tab is clicked, which rebuilds the list; otherwise
		// only the tab image is set and the saved button is replayed as if pressed.
		if (iSelectWeek == -1)
			Tabs.ForceClickTab((int)eSelectTab);
		else
		{
			// 리스트 갱신
			Tabs.ChangeTabImage((int)eSelectTab);

			UIButton.current = BtConstellation[iSelectWeek];
			// Reset first so OnClick_Constellation does not return early on finding the same index
			// already selected; UIButton.current is faked for the call and cleared after it.
			iSelectWeek = -1;
			OnClick_Constellation();
			UIButton.current = null;
		}
	}

	/// <summary>
	/// Index 2 with bEnable true gives star_ plus the name of enum value 3 plus _01; with bEnable
	/// false the suffix is left off. Out-of-range indices are ignored.
	/// </summary>
	void UpdateEnableBtImage(int iConstellation, bool bEnable)
	{
		if (iConstellation < 0 || iConstellation >= BtConstellation.Length)
			return;

		ResCreature.eConstellation eConstell = (ResCreature.eConstellation)iConstellation + 1;

		StringBuilder sb = Utility.Game.sharedSB;
		// sharedSB is shared across classes, so it is emptied before and after use.
		sb.Length = 0;
		sb.Append(ConstellationImage);
		sb.Append(eConstell.ToString());

		if (bEnable) sb.Append(ConstellationSelect);

		BtConstellation[iConstellation].normalSprite = sb.ToString();
		sb.Length = 0;

		EffEnable[iConstellation].SetActive(bEnable);
	}

	public bool IsEnableStarDungeon(int iWeeks)
	{
		return DicAwakeMapDatas.ContainsKey(iWeeks) || DicHeroMapDatas.ContainsKey(iWeeks);
	}

	public void CloseUI(bool bDontDestroy)
	{
		cachedGameObject.SetActive(false);
	}

	#region Buff
	/// <summary>
	/// Waits one frame, then prefers the shop buff over the event buff and updates the remaining
	/// time each second; when it runs out, the label shows zero, the group is hidden and the
	/// dungeon data is reloaded.
	/// </summary>
	IEnumerator CorOpenDungeonBuffTimeFunc()
	{
		yield return null;		

		BuffInfo buffInfo = null;

		if (Singleton<AccountInfo>.instance.GlobalBuff.IsAlreadyHave(ResGlobalBuff.eType.shop, ResGlobalBuff.eClass.ConstellationDungeon_AllOpen))
			buffInfo = Singleton<AccountInfo>.instance.GlobalBuff.DicShopType[ResGlobalBuff.eClass.ConstellationDungeon_AllOpen];
		else if (Singleton<AccountInfo>.instance.GlobalBuff.DicEventType.ContainsKey(ResGlobalBuff.eClass.ConstellationDungeon_AllOpen))
			buffInfo = Singleton<AccountInfo>.instance.GlobalBuff.DicEventType[ResGlobalBuff.eClass.ConstellationDungeon_AllOpen];

		if (buffInfo != null)
		{
			while (true)
			{
				TimeSpan tsRemain = buffInfo.DtEndTime.Subtract(AccountInfo.ServerTime);

				if (tsRemain.TotalSeconds <= 0)
				{
					LbAllOpenBuffLeftTime.text = Utility.Game.GetTimeFormatEx(TimeSpan.Zero, true);
					buffInfo = null;

					if (AllOpenBuffGruop.activeSelf) AllOpenBuffGruop.SetActive(false);

					ReqRefreshData();

					yield break;
				}
				else
				{
					LbAllOpenBuffLeftTime.text = Utility.Game.GetTimeFormatEx(tsRemain, true);
				}

				yield return Utility.Game.WaitSeconds_1;
			}
		}
	}
	#endregion

	#region Tab-item
	public void	OnSelectTab(int index)
	{
		eSelectTab = (eTabs)index;
		UpdateCurTab();
	}

	/// <summary>
	/// The scroll view is reset so a new list starts at its top; a drag in progress has its spring
	/// turned off.
	/// </summary>
	void UpdateCurTab()
	{
		ScrollAwaken.ResetPosition();
		if (ScrollAwaken.isDragging)	ScrollAwaken.DisableSpring();

		switch (eSelectTab)
		{
		case eTabs.Awaken: UpdateAwakenDungeonList(); break;
		case eTabs.Hero: UpdateHeroDungeonList(); break;
		}
	}

	void UpdateHeroDungeonList()
	{
		// The rebuild runs in the callback given to CheckSoulStoneSync, so it happens after that
		// check rather than immediately.
		Singleton<AccountInfo>.instance.CheckSoulStoneSync(Callback_UpdateHeroDungeonList);
	}

	void UpdateAwakenDungeonList()
	{
		// Every child in the table is moved back under this object and hidden, so items of either
		// tab are taken out before the chosen ones are put in.
		while (Table.transform.childCount > 0)
		{
			Transform child = Table.transform.GetChild(0);
			child.SetParent(cachedTransform, false);
			if (child.gameObject.activeSelf)
				child.gameObject.SetActive(false);
		}

		// With no selection (-1) or no data for that index, the table stays empty.
		if (DicAwakeMapDatas.ContainsKey(iSelectWeek) == false)
			return;

		// Items are filled in data order from a pool of 15, so a week's list must have at most 15
		// entries.
		for (int i = 0; i < DicAwakeMapDatas[iSelectWeek].Count; i++)
		{
			AwakenItems[i].cachedTransform.SetParent(Table.transform, false);
			AwakenItems[i].SetData(DicAwakeMapDatas[iSelectWeek][i]);
			if (AwakenItems[i].cachedGameObject.activeSelf == false)
				AwakenItems[i].cachedGameObject.SetActive(true);
		}

		for (int i = DicAwakeMapDatas[iSelectWeek].Count; i < AwakenItems.Length; i++)
		{
			if (AwakenItems[i].cachedGameObject.activeSelf)
				AwakenItems[i].cachedGameObject.SetActive(false);
		}

		// Asks the table to lay out its new children on its next update.
		Table.repositionNow = true;
	}

	void Callback_UpdateHeroDungeonList()
	{
		while (Table.transform.childCount > 0)
		{
			Transform child = Table.transform.GetChild(0);
			child.SetParent(cachedTransform, false);
			if (child.gameObject.activeSelf)
				child.gameObject.SetActive(false);
		}

		if (DicHeroMapDatas.ContainsKey(iSelectWeek) == false)
			return;

		// The hero pool holds 7 items, so a week's hero list must have at most 7 entries.
		for (int i = 0; i < DicHeroMapDatas[iSelectWeek].Count; i++)
		{
			HeroItems[i].cachedTransform.SetParent(Table.transform, false);
			HeroItems[i].SetData(DicHeroMapDatas[iSelectWeek][i]);
			if (HeroItems[i].cachedGameObject.activeSelf == false)
				HeroItems[i].cachedGameObject.SetActive(true);
		}

		for (int i = DicHeroMapDatas[iSelectWeek].Count; i < HeroItems.Length; i++)
		{
			if (HeroItems[i].cachedGameObject.activeSelf)
				HeroItems[i].cachedGameObject.SetActive(false);
		}

		Table.repositionNow = true;
	}
	#endregion

	/// <summary>
	/// Finds which button raised the click; clicking the selected one again does nothing, and a
	/// button not in BtConstellation leaves the selection as it was.
	/// </summary>
	public void OnClick_Constellation()
	{
		if (UIButton.current == null)
			return;

		for (int i = 0; i < BtConstellation.Length; i++)
		{
			if (BtConstellation[i] != UIButton.current)
				continue;

			if (iSelectWeek == i)
				return;

			iSelectWeek = i;
			break;
		}

		UpdateSelectConstellation();

		UpdateCurTab();

		MoveWoman();
	}

	public void OnClickResetConstellation()
	{
		// The reset is offered only when the content check is true, the same condition under which
		// isShowResetButton can show the button.
		if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.CONSTELLATION_DUNGEON) == false)
		{
			return;
		}

		// Prices are looked up by the next reset number: after two resets the row for 3 is used;
		// no row means no further reset and a notice is shown.
		ResConstellResetPrice resConstellResetPrice = Singleton<ResourceManager>.instance.GetConstellResetPriceInfo(Singleton<AccountInfo>.instance.account.constellationResetCount + 1);
		if (resConstellResetPrice == null)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.NotConstellResetDesc));
			return;
		}

		Singleton_AssetUI<PopupMessagebox_Consume>.instance.OpenPopup(resConstellResetPrice.consumeType, resConstellResetPrice.price, CallbackBuyReset, null, Localization.Get(LocKeys.ConstellResetDesc));
	}

	private void CallbackBuyReset(bool bResult)
    {
        // 젬 소모가 되었다면..
        if (bResult)
        {
            // The server reset is sent only when the consume popup reports true.
            NetWork_Reset_Awaken_Dungeon_Clear_Count netBuyReset = (NetWork_Reset_Awaken_Dungeon_Clear_Count)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_RESET_AWAKEN_DUNGEON_CLEAR_COUNT, NetCallback_ResetConstell);
            netBuyReset.Send();
        }
    }

	// 일단 데이터로 가지고있지 않고 있다가 ui 갱신 시점에 만들어줌.
	// 그리고 유아이에서 직접 호출하는 곳도 있어서 퍼블릭
	public void RefreshAwakeDGPlayCount(bool b = true)
	{
        // The day and constellation labels are reused for the remaining count: a weekly limit of 5
        // with 7 entries gives 0, since Mathf.Max keeps it from going negative.
        int iWeeklyCount = Singleton<ResourceManager>.instance.GetLockSubValue(GlobalLockInfo.CONTENTS_NAME.CONSTELLATION_DUNGEON);
        LbDayOfWeek.text = Localization.Get(LocKeys.RemainClearCount);
        int iRemain = Mathf.Max(0, iWeeklyCount - Singleton<AccountInfo>.instance.account.constellationEnterCount);
		LbConstellation.text = Utility.Game.GetCountFormat(iRemain, iWeeklyCount, false);

		if (OpenLeftTime.activeSelf == false) OpenLeftTime.SetActive(true);

		BtResetCount.cachedGameObject.SetActive(isShowResetButton);
    }

	// 리셋 회수
	bool isShowResetButton
	{
		// Shows only when entries exactly equal the weekly limit: with a limit of 5 it shows at 5
		// entries, not at 4 or 6.
		get
		{
			if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.CONSTELLATION_DUNGEON) == false)
			{
                return false;
			}

			int iMaxClearCnt = Singleton<ResourceManager>.instance.GetLockSubValue(GlobalLockInfo.CONTENTS_NAME.CONSTELLATION_DUNGEON);
			return iMaxClearCnt == Singleton<AccountInfo>.instance.account.constellationEnterCount;
		}
	}

    private void NetCallback_ResetConstell(ErrorCode Code)
    {
        if (Code != ErrorCode.Success)
            return;

		BtResetCount.cachedGameObject.SetActive(isShowResetButton);
		RefreshAwakeDGPlayCount();

        // sharedSB holds the formatted success message only until the popup takes its string, then
        // is emptied.
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_SuccessItemPurchase), Localization.Get(LocKeys.Init));
        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

	/// <summary>
	/// When the target passes, it moves one day later and waits a frame, so the label rolls over to
	/// the next midnight rather than showing a negative time; otherwise it refreshes every second.
	/// </summary>
	IEnumerator CorCalcRemainTime()
	{
		while (true)
		{
			if (tsRemainTime <= TimeSpan.Zero)
			{
				DtDungeonTime = DtDungeonTime.AddDays(1);
				yield return null;
			}	

			LbOpenLeftTime.text = Utility.Game.GetTimeFormatEx(tsRemainTime, false);
			yield return Utility.Game.WaitSeconds_1;
		}
	}

	TimeSpan tsRemainTime
	{
		get 
		{
			return DtDungeonTime.Subtract(AccountInfo.ServerTime);
		}
	}

	// 미개방 -------------------------------------------------------------
	void UpdateSelectConstellation()
	{
		// The highlight sprite is parented under the chosen button so it appears on it.
		SpSelect.cachedTransform.SetParent(BtConstellation[iSelectWeek].transform, false);
		if (SpSelect.cachedGameObject.activeSelf == false)
			SpSelect.cachedGameObject.SetActive(true);

		// 각성 던전 OPEN
		if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.CONSTELLATION_DUNGEON))
		{
			RefreshAwakeDGPlayCount();
		}
		else
		{
			// The index doubles as a day: 0 is DayOfWeek.Sunday, while the constellation enum
			// value is index + 1.
			LbConstellation.text = Utility.Game.GetConstellationName((ResCreature.eConstellation)iSelectWeek + 1);
			LbDayOfWeek.text = Utility.Game.GetDayOfWeekString((DayOfWeek)iSelectWeek);
		}

		bool bEnterDungeon = DicAwakeMapDatas.ContainsKey(iSelectWeek) || DicHeroMapDatas.ContainsKey(iSelectWeek);

		// 입장할 수 있음
		if (bEnterDungeon)
		{
			LbDescTitle.cachedGameObject.SetActive(false);

			MoveList(true);

			// The opening countdown belongs only to closed constellations, so it is stopped when
			// an open one is chosen.
			if (CorOpenDungeonTime != null)
			{
				StopCoroutine(CorOpenDungeonTime);
				CorOpenDungeonTime = null;
			}
		}
		// 입장할 수 없음
		else
		{
			// 다시 켰을 때 이름 복원하도록
			LbDescTitle.cachedGameObject.SetActive(false);
			LbDescTitle.cachedGameObject.SetActive(true);

			MoveList(false);

			UpdateNotOpenDesc();
		}
	}

	void UpdateNotOpenDesc()
	{
		ResCreature.eConstellation eConstell = (ResCreature.eConstellation)iSelectWeek + 1;

		// ui-title
		StringBuilder sb = Utility.Game.sharedSB;
		sb.Length = 0;
		sb.Append(Utility.Game.GetConstellationName(eConstell));
		sb.Append(Localization.Get(LocKeys.SpaceDungeon));
		LbDescTitle.text = sb.ToString();
		sb.Length = 0;

		// ui-description
		LbDesc.text = Utility.Game.GetConstellationDescription(eConstell);

		// ui-remain open
		sb.Append(Utility.Game.GetConstellationName(eConstell));
		sb.Append(Localization.Get(LocKeys.RemainSpaceDungeon));
		LbOpen.text = sb.ToString();
		sb.Length = 0;

		DayOfWeek Day = (DayOfWeek)iSelectWeek;
		DateTime dtTime = AccountInfo.ServerTime;

		// Steps a day at a time to the selected weekday: Tuesday 10:00 with index 5 reaches Friday
		// after three steps, and the time part is then dropped to give Friday 00:00. If today
		// already matches, today's midnight is used, which has passed, so the countdown shows zero
		// at once.
		while (dtTime.DayOfWeek != Day)
			dtTime = dtTime.AddDays(1);

		// 시간 이하 버림
		DtOpenDungeonTime = new DateTime(dtTime.Year, dtTime.Month, dtTime.Day);

		if (CorOpenDungeonTime != null)
			StopCoroutine(CorOpenDungeonTime);

		// Only one opening countdown runs; the previous one is stopped first.
		StartCoroutine(CorOpenDungeonTime = CorOpenDungeonTimeFunc());
	}
	
	// ui-입장 시간 갱신
	IEnumerator CorOpenDungeonTimeFunc()
	{
		// Ticks once a second until the opening time, then writes a zero time once and ends.
		while (true)
		{
			TimeSpan tsRemain = DtOpenDungeonTime.Subtract(AccountInfo.ServerTime);

			if (tsRemain.TotalSeconds <= 0)
			{
				LbTime.text = Utility.Game.GetTimeFormatEx(TimeSpan.Zero, true, Localization.Get(LocKeys.Previous));
				yield break;
			}
			
			LbTime.text = Utility.Game.GetTimeFormatEx(tsRemain, true, Localization.Get(LocKeys.Previous));

			yield return Utility.Game.WaitSeconds_1;
		}
	}

	// button
	public void OnClick_DropInfo()
	{
		Popup_StarDungeonDropInfo.instance.OpenWindow();
	}	

	#region _가-나 순서__ / factory for items
	void PrecacheAwakenItems()
	{
		// Fixed pool of 15 awaken items, parented under this object, hidden and named by type plus
		// index; the lists reuse them instead of creating new ones.
		AwakenItems = new UIAwakeDGItem[15];
		UnityEngine.Object Prefab = GetPrefab_AwakenItem();

		for (int i = 0; i < AwakenItems.Length; i++)
		{
			GameObject go = GameObject.Instantiate(Prefab) as GameObject;

			StringBuilder sb = Utility.Game.sharedSB;
			sb.Length = 0;
			sb.Append(typeof(UIAwakeDGItem).Name);
			sb.Append(i.ToString());
			go.name = sb.ToString();

			Transform transf = go.transform;
			transf.parent = cachedTransform;
			transf.localPosition = Vector3.zero;
			transf.localRotation = Quaternion.identity;
			transf.localScale = Vector3.one;

			AwakenItems[i] = go.GetComponent<UIAwakeDGItem>();
			AwakenItems[i].cachedGameObject.SetActive(false);
		}

		Utility.Game.sharedSB.Length = 0;
	}

	void PrecacheHeroItems()
	{
		// Seven hero items, one per hero list entry.
		HeroItems = new UIHeroDGItem[7];
		UnityEngine.Object Prefab = GetPrefab_HeroItem();

		for (int i = 0; i < HeroItems.Length; i++)
		{
			GameObject go = GameObject.Instantiate(Prefab) as GameObject;

            StringBuilder sb = Utility.Game.sharedSB;
			sb.Length = 0;
			sb.Append(typeof(UIHeroDGItem).Name);
			sb.Append(i.ToString());
			go.name = sb.ToString();

			Transform transf = go.transform;
			transf.parent = cachedTransform;
			transf.localPosition = Vector3.zero;
			transf.localRotation = Quaternion.identity;
			transf.localScale = Vector3.one;

			HeroItems[i] = go.GetComponent<UIHeroDGItem>();
			HeroItems[i].cachedGameObject.SetActive(false);
		}

		Utility.Game.sharedSB.Length = 0;
	}	

	/// <summary>
	/// Both prefabs are loaded from the UIConstellation asset bundle by their component type name.
	/// </summary>
	UnityEngine.Object GetPrefab_AwakenItem()
	{
		return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UIConstellation, typeof(UIAwakeDGItem).Name, ResourceManager.StringKeys.ext);
	}

	UnityEngine.Object GetPrefab_HeroItem()
	{
		return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UIConstellation, typeof(UIHeroDGItem).Name, ResourceManager.StringKeys.ext);
	}
	#endregion
}
