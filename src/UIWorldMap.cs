/*
 * Runs the lobby world map screen. OpenUI lazily measures the scroll area and clones one continent
 * item per configured position. It then refreshes continent locks, the guild big boss and personal
 * raid markers, star reward progress, the treasure red mark and the guild raid text, and finally
 * consumes the static iAutoOpen request. Selecting a continent opens the story map popup and
 * springs the panel to frame the item; the popup's result springs it back no further left than
 * vScrollEnd. The boss and raid countdowns run as one coroutine each and restart whenever
 * AccountInfo raises its status events while this object is enabled.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class UIWorldMap : MonoBehaviour, IManagerUI
{
	/// <summary>
	/// Request codes for iAutoOpen. A continent is encoded as World plus its continent number, and
	/// a treasure map as Treasure plus an offset below treasureMaps.Length; AutoOpen decodes both.
	/// </summary>
	public enum eAutoOpen
	{
		None = 0,
		
		Arena = 1,
		
		GuildRaid = 2,
		
		World = 100,
		
		Treasure = 200,
	}
	
	/// <summary>
	/// Horizontal offset where AutoScroll places a selected continent: a quarter of the clip width,
	/// set in Init.
	/// </summary>
	private float fFocusPosX;
	private GameObject cachedGameObject;
	
	public UIScrollView ScrollView;
	public UISprite SpMainBg;
	public UISprite SpMainBg2;
	public UIWidget Wg_ExpandBg;
	
	public readonly static string BigbossFindSprName = "Atlas02/LobbyAtlas/wmap_20";
	public readonly static string BigbossOpenSprName = "Atlas02/LobbyAtlas/wmap_21";
	
	public static readonly string BigBossIcon 	= "Atlas01/CommonAtlas/ui_icon_bboss";
	public static readonly string PersonalRaidIcon 	= "Atlas02/LobbyAtlas/secretraid_icon_on";
	
	public UISprite SpBigBoss;
	public UILabel LbBigBossTime;
	/// <summary>
	/// Handle of the running big boss countdown, kept so a status change can stop it before
	/// starting a new one.
	/// </summary>
	private IEnumerator CorBigBossTime = null;
	
    public UISprite SpBigBossWarning;
    public UILabel LbBigBossWarning;

    public UISprite SpPersonalRaid_Close;
	public UISprite SpPersonalRaid_Find;
	public UISprite SpPersonalRaid_Open;
	public UILabel LbPersonalRaidTime;
	private IEnumerator CorPersonalRaidTime = null;
	
	/// <summary>
	/// Panel position the map springs back to after the story popup closes; only x is set, in Init.
	/// </summary>
	private Vector3 vScrollEnd = new Vector3();
	private bool bInit = false;
	
	/// <summary>
	/// Pending auto-open request, read by AutoOpen during OpenUI. Because it is public and static,
	/// it can be set before this screen is opened.
	/// </summary>
	public static int iAutoOpen = 0;
	
	/// <summary>
	/// Local positions of the continent items. Its length decides how many items MakeWorldMapItems
	/// creates, and entry n becomes continent n+1.
	/// </summary>
	public Vector2[] vWarldMapItemPos;
	public List<UIWorldMapItem> ListWorldMapItem;
	
	public UISprite SpStarProgress;
	public UILabel  LbStarCount;
	public GameObject FxStarReward;
	
	public UISprite SpTreasureRedMark;
	
	public UILabel LbGuildRaidStatus;
	
	private Popup_StorySelectMap SelectMapUI;
	
	void Awake()
	{
		cachedGameObject = gameObject;
	}
	
	void OnEnable()
	{
		AccountInfo.ChangeBigBossStatusNoti 			+= UpdateBigBossStatus;
		AccountInfo.ChangePersonalRaidBossStatus 		+= UpdatePersonalRaidStatus;
	}
	
	void OnDisable()
	{
		AccountInfo.ChangeBigBossStatusNoti 			-= UpdateBigBossStatus;
		AccountInfo.ChangePersonalRaidBossStatus 		-= UpdatePersonalRaidStatus;
	}
	
	void Init()
	{
		if(bInit)
			return;
		
		// The fitter must run before baseClipRegion is read, so that the widths below use the
		// fitted panel size.
		FitResolutionScrollView fitScrollView = ScrollView.GetComponent<FitResolutionScrollView>();
		
		if(!fitScrollView.bExecuted)
			fitScrollView.Execute();
		
		fFocusPosX = ScrollView.panel.baseClipRegion.z / 4.0f;
		// Panel x at which the two backgrounds' combined width ends at the clip width. Example: a
		// 1280-wide clip and two 1024-wide backgrounds give 1280 - 2048 = -768.
		vScrollEnd.x = ScrollView.panel.baseClipRegion.z - SpMainBg.width - SpMainBg2.width;
		
		MakeWorldMapItems();
		
		bInit = true;
	}
	
	void MakeWorldMapItems()
	{
		// The first entry is both the clone source and the item for continent 1.
		UIWorldMapItem cloneWorldMapItem = ListWorldMapItem[0];
		
		Vector3 pos = Vector3.zero;
		
		for(int i = 0; i < vWarldMapItemPos.Length; ++i)
		{
			// Missing items are cloned from the template, so the inspector list can hold just the
			// template.
			if(i >= ListWorldMapItem.Count)
			{
				GameObject objItem = Object.Instantiate(cloneWorldMapItem.cachedGameObject) as GameObject;
				ListWorldMapItem.Add(objItem.GetComponent<UIWorldMapItem>());
			}
			
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append(typeof(UIWorldMapItem).Name);
			Utility.Game.sharedSB.Append((i + 1).ToString());
			
			pos.x = vWarldMapItemPos[i].x;
			pos.y = vWarldMapItemPos[i].y;
			
			// This configures the last list entry, which is item i only while the list grows by
			// one per step, as it does when it starts with the single template. Example: i = 0
			// names it UIWorldMapItem1 as continent 1 at vWarldMapItemPos[0].
			ListWorldMapItem[ListWorldMapItem.Count - 1].Continent = i + 1;
			ListWorldMapItem[ListWorldMapItem.Count - 1].name = Utility.Game.sharedSB.ToString();
			ListWorldMapItem[ListWorldMapItem.Count - 1].cachedTransform.parent = cloneWorldMapItem.cachedTransform.parent;
			ListWorldMapItem[ListWorldMapItem.Count - 1].cachedTransform.localScale = cloneWorldMapItem.cachedTransform.localScale;
			ListWorldMapItem[ListWorldMapItem.Count - 1].cachedTransform.localPosition = pos;
		}
		
		// Leaves the shared builder empty for its next user.
		Utility.Game.sharedSB.Length = 0;
	}
	
	public void OpenUI()
	{
		Init();
		
		// Activated before the status updates below, because UpdateBigBossStatus and
		// UpdatePersonalRaidStatus return without doing anything while the object is inactive.
		cachedGameObject.SetActive(true);
		
		Wg_ExpandBg.cachedGameObject.SetActive(false);
		// Resets the scroll to its starting edge each time the map opens.
		ScrollView.SetDragAmount(0f, 0f, false);
		
		OpenBigBossWarning();
		
		UpdateBigBossStatus();
		UpdatePersonalRaidStatus();
		
		UpdateLockWorld();
		
		// Runs after the locks are refreshed, so an auto-opened continent is checked against its
		// current bLock.
		AutoOpen();
		
		UpdateStarReward(true);
		
		CheckTreasureRedMark();
		
        // The raid label loop runs only for guild members, and it ends when the object is
        // deactivated, as coroutines do.
        if (Singleton<AccountInfo>.instance.guild.uid > 0)
        {
            StartCoroutine(UpdateRemainRaid());
        }
        else
        {
			if (LbGuildRaidStatus.cachedGameObject.activeSelf)
				LbGuildRaidStatus.cachedGameObject.SetActive(false);
        }
	}
	
	void UpdateLockWorld()
	{
		for(int i = 0; i < ListWorldMapItem.Count; ++i)
			ListWorldMapItem[i].UpdateLockWorld();
		
		// The map-open lock's sub value counts the continents left open, and items from that index
		// on get the overlay. Example: a value of 5 keeps continents 1 to 5 and marks 6 onward as
		// coming soon. It runs after each item's own lock update, so the overlay wins.
		if(Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.STORYMODE_MAP_OPEN))
		{
			int iLockWorld = Singleton<ResourceManager>.instance.GetLockSubValue(GlobalLockInfo.CONTENTS_NAME.STORYMODE_MAP_OPEN);

			for(int i = iLockWorld; i < ListWorldMapItem.Count; ++i)
				ListWorldMapItem[i].SetGlobalLock();
		}
	}
	
	public void CloseUI(bool bDontDestroy)
	{
		cachedGameObject.SetActive(false);
		
		// Closes the story popup opened from this map and drops the reference, so a later close
		// does not close it again.
		if(SelectMapUI != null)
			SelectMapUI.CloseWindow(false);
        SelectMapUI = null;
	}
	
	void AutoOpen()
	{	
		// During tutorials or scenarios the request stays pending for a later open.
		if(TutorialManager.isTutorial || TutorialManager.isScenario) return;
		if(iAutoOpen == (int)eAutoOpen.None) return;
		
		switch(iAutoOpen)
		{
		case (int)eAutoOpen.Arena:
			OnClick_Arena();
			break;
		case (int)eAutoOpen.GuildRaid:
			OnClick_GuildRaid();
			break;
		default:
			// The treasure range runs from Treasure up to, but not including, Treasure plus the
			// number of treasure maps. Example: with 3 maps, 200 to 202 open the treasure house.
			if((int)eAutoOpen.Treasure <= iAutoOpen && (int)eAutoOpen.Treasure + Singleton<ResourceManager>.instance.treasureMaps.Length > iAutoOpen)
			{
				OnClick_Treasure();
			}
			else
			{
				// Other values are continent requests: 103 gives index 2, which is continent 3.
				// The request is cleared before selection so it fires once, and indices past the
				// list are dropped.
				int continent = iAutoOpen - (int)eAutoOpen.World - 1;
				iAutoOpen = (int)eAutoOpen.None;

				if(continent < ListWorldMapItem.Count)
					OnSelectContinent(ListWorldMapItem[continent]);
			} break;
		}
	}
	
	public void ReturnMenu()
	{
		if( MainLobbyController.mc != null )
			MainLobbyController.mc.PopUIStack();
	}
	
	public void OnSelectContinent(UIWorldMapItem SelectWorldMapItem)
	{
		if(SelectWorldMapItem.bLock)
		{
			Utility.Game.sharedSB.Length = 0;
			// The message receives Continent - 1 for both its number and its name placeholders.
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_CantEnterContinent), SelectWorldMapItem.Continent - 1, Utility.Game.GetContinentName(SelectWorldMapItem.Continent - 1));

			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Utility.Game.sharedSB.ToString(), null, null);
			Utility.Game.sharedSB.Length = 0;
			return;
		}
		
		// Only the chosen item gets the selection tween; every other item is reset.
		for(int i = 0; i < ListWorldMapItem.Count; ++i)
			ListWorldMapItem[i].SelectedEff((SelectWorldMapItem == ListWorldMapItem[i]));
		
		// The popup reports back through PopupResult_StorySelectMap, which undoes the scroll and
		// the highlight.
		Popup_StorySelectMap.instance.OpenWindow(SelectWorldMapItem.Continent, PopupResult_StorySelectMap);
		SelectMapUI = Popup_StorySelectMap.instance;
		
		AutoScroll(SelectWorldMapItem.transform.position);
	}
	
	public void AutoScroll(Vector3 WorldPosition)	
	{
		// Negating the point's panel-local position gives the panel offset that moves it to the
		// panel origin; adding fFocusPosX then shifts it right by a quarter of the clip width.
		Vector3 pos = - ScrollView.panel.cachedTransform.InverseTransformPoint(WorldPosition);
		
		pos.x += fFocusPosX;
		pos.y = 0.0f;
		
		// Clamped so the panel never moves right of its start. Example: with fFocusPosX 320, an
		// item at local x 100 gives 220, clamped to -1, while an item at 900 gives -580.
		if(pos.x >= -1.0f)
			pos.x = -1.0f;
		
		SpringPanel spring = SpringPanel.Begin(ScrollView.panel.cachedGameObject, pos, 13f);

		// SpringPanel.Begin reuses an existing spring, so a pending CloseSpringFinish callback
		// left by PopupResult_StorySelectMap has to be cleared.
		spring.onFinished = null;
		
		Wg_ExpandBg.cachedGameObject.SetActive(true);	
	}
	
	public void PopupResult_StorySelectMap(bool bResult)
	{
		// Only a panel further left than vScrollEnd springs back. Dragging stays off until
		// CloseSpringFinish runs at the spring's end; otherwise cleanup runs at once.
		if(ScrollView.panel.transform.localPosition.x < vScrollEnd.x)
		{
			SpringPanel spring = SpringPanel.Begin(ScrollView.panel.cachedGameObject, vScrollEnd, 13f);
			
			spring.onFinished     = CloseSpringFinish;
			ScrollView.enabled    = false;
		}
		else
		{
			CloseSpringFinish();
		}
		
		for(int i = 0; i < ListWorldMapItem.Count; ++i)
			ListWorldMapItem[i].SelectedEff(false);
	}
	
	void CloseSpringFinish()
	{
		ScrollView.enabled = true;
		Wg_ExpandBg.cachedGameObject.SetActive(false);
	}

	public void OnClick_StarDungeon()
	{
        iAutoOpen = (int)eAutoOpen.None;
		
		// The star dungeon opens with no week selected and on its Awaken tab.
		UIConstellationDungeon.iSelectWeek 		= -1;
		UIConstellationDungeon.eSelectTab		= UIConstellationDungeon.eTabs.Awaken;
		
		MainLobbyController.mc.OpenMenu(eUI.UI_STAR_DUNGEON);
	}
	
	public void OnClick_Arena()
	{	
		iAutoOpen = (int)eAutoOpen.None;
		
		// The arena always opens on these default tabs.
		UIArenaMng.eLastTab = UIArenaMng.eArenaTab.MyLeage;
		UIArena_Battle.eArenaBattleLastTab = UIArena_Battle.eArenaBattleTab.Normal;
		UIArena_Rank.eArenaRankLastTab = UIArena_Rank.eArenaRankTab.TopRanking;
		
		MainLobbyController.mc.OpenMenu(eUI.UI_ARENA);
	}

	public void OnClick_Treasure()
	{
        iAutoOpen = (int)eAutoOpen.None;
		
		MainLobbyController.mc.OpenMenu(eUI.UI_TREASURE_HOUSE);
	}
	
	void CheckTreasureRedMark()
	{
		// The red mark follows the stage's TodayResetTreasure flag.
		SpTreasureRedMark.cachedGameObject.SetActive(Singleton<AccountInfo>.instance.stage.TodayResetTreasure());
	}
	
	public void OnClick_GuildRaid()
	{
        iAutoOpen = (int)eAutoOpen.None;
		
		MainLobbyController.mc.OpenMenu(eUI.UI_GUILDRAID);
	}

	/// <summary>
	/// Polls once a second without end. Before the raid window it shows the practice text, during
	/// the window the raid text, and after the end it leaves the last text in place.
	/// </summary>
	private IEnumerator UpdateRemainRaid()
	{
		while(true)
		{
            DateTime StartTime;
            DateTime EndTime;
			Singleton<AccountInfo>.instance.guild.GetRaidTime(out StartTime, out EndTime);

			if(AccountInfo.ServerTime < StartTime)
			{
				LbGuildRaidStatus.text = Localization.Get(LocKeys.PraticeRaidProgress);
			}
			else if(AccountInfo.ServerTime < EndTime)
			{
				LbGuildRaidStatus.text = Localization.Get(LocKeys.RaidProgress);
			}

			yield return Utility.Game.WaitSeconds_1;
		}
	}
    
    private void OpenBigBossWarning()
    {
        // Hidden first, so an inactive or expired boss leaves no banner.
        SpBigBossWarning.cachedGameObject.SetActive(false);

        if (Singleton<AccountInfo>.instance.guild.BigBossInfo.Status == SBigBossInfo.eStatus.NULL
            || Singleton<AccountInfo>.instance.guild.BigBossInfo.tsRemainTime.TotalSeconds <= 0)
        {
            return;
        }

        SpBigBossWarning.cachedGameObject.SetActive(true);
        // Any status other than Find gets the Open sprite, while the message below uses the Open
        // text only for Open and the Find text otherwise.
        SpBigBossWarning.spriteName = (Singleton<AccountInfo>.instance.guild.BigBossInfo.Status == SBigBossInfo.eStatus.Find)
			? BigbossFindSprName : BigbossOpenSprName;

        string MsgKey = (Singleton<AccountInfo>.instance.guild.BigBossInfo.Status == SBigBossInfo.eStatus.Open)
            ? LocKeys.Msg_BigbossOpenState : LocKeys.Msg_BigbossFindState;

        LbBigBossWarning.text = Utility.Game.AppendForamtString(Localization.Get(MsgKey), Singleton<AccountInfo>.instance.guild.BigBossInfo.iContinent);
        // The banner hides again after about one second.
        StartCoroutine(CorBigBossWarning());
    }

    IEnumerator CorBigBossWarning()
    {
        yield return Utility.Game.WaitSeconds_1;
        SpBigBossWarning.cachedGameObject.SetActive(false);
    }
	
	public void UpdateBigBossStatus()
	{
		if(!cachedGameObject.activeSelf) return;
		
		// Only one countdown runs at a time; the old one is stopped before the status is checked
		// again.
		if(CorBigBossTime != null)
  		  StopCoroutine(CorBigBossTime);
		
		if(Singleton<AccountInfo>.instance.guild.BigBossInfo.Status == SBigBossInfo.eStatus.NULL ||
		   Singleton<AccountInfo>.instance.guild.BigBossInfo.tsRemainTime.TotalSeconds <= 0)
		{
			if(SpBigBoss.cachedGameObject.activeSelf)
				SpBigBoss.cachedGameObject.SetActive(false);
			
			return;
		}
		
		if(!SpBigBoss.cachedGameObject.activeSelf)
			SpBigBoss.cachedGameObject.SetActive(true);
		
		// iContinent is 1-based. The marker is reparented under that continent's button and keeps
		// its local offset.
		Transform parent = ListWorldMapItem[Singleton<AccountInfo>.instance.guild.BigBossInfo.iContinent - 1].BtSelect.transform;
		
		if(SpBigBoss.cachedTransform.parent != parent)
			SpBigBoss.cachedTransform.SetParent(parent, false);
		
		SpBigBoss.spriteName = (Singleton<AccountInfo>.instance.guild.BigBossInfo.Status == SBigBossInfo.eStatus.Find)
			? BigbossFindSprName : BigbossOpenSprName;
		
		StartCoroutine(CorBigBossTime = CorBigBossTimeFunc());
	}
	
	IEnumerator CorBigBossTimeFunc()
	{
		while(true)
		{
			TimeSpan Remain = Singleton<AccountInfo>.instance.guild.BigBossInfo.tsRemainTime;

			// Example: 1:05:30 remaining shows hours, minutes and seconds, and 0:59:59 shows
			// minutes and seconds. At zero the status is checked again, which hides the marker,
			// and this loop ends.
			if(Remain.TotalHours >= 1.0f)
			{
				LbBigBossTime.text = Utility.Game.GetTimeFormat(Remain.Hours, Remain.Minutes, Remain.Seconds);
			}
			else if(Remain.TotalSeconds > 0)				
			{
				LbBigBossTime.text = Utility.Game.GetTimeFormat(Remain.Minutes, Remain.Seconds);
			}
			else
			{
				UpdateBigBossStatus();
				yield break;
			}
		
			yield return Utility.Game.WaitSeconds_1;
		}
	}
	
	public void UpdatePersonalRaidStatus()
	{
		if(!cachedGameObject.activeSelf) 
			return;
		
		if(CorPersonalRaidTime != null)
  		  StopCoroutine(CorPersonalRaidTime);
		// Cleared so that a stale handle is not stopped later.
		CorPersonalRaidTime = null;

		// With no raid only the closed sprite shows; otherwise the timer shows together with
		// either the Find or the Open sprite.
		if(Singleton<AccountInfo>.instance.PersonalRaid.Status == SBigBossInfo.eStatus.NULL ||
		   Singleton<AccountInfo>.instance.PersonalRaid.tsRemainTime.TotalSeconds <= 0)
		{
			if(LbPersonalRaidTime.cachedGameObject.activeSelf)
				LbPersonalRaidTime.cachedGameObject.SetActive(false);
			
			if(SpPersonalRaid_Find.cachedGameObject.activeSelf)
				SpPersonalRaid_Find.cachedGameObject.SetActive(false);
			
			if(SpPersonalRaid_Open.cachedGameObject.activeSelf)
				SpPersonalRaid_Open.cachedGameObject.SetActive(false);
            
            if (!SpPersonalRaid_Close.cachedGameObject.activeSelf)
                SpPersonalRaid_Close.cachedGameObject.SetActive(true);
			
			return;
		}
		
		bool bFind = Singleton<AccountInfo>.instance.PersonalRaid.Status == SBigBossInfo.eStatus.Find;
		
		if(!LbPersonalRaidTime.cachedGameObject.activeSelf)
			LbPersonalRaidTime.cachedGameObject.SetActive(true);
		
		if(SpPersonalRaid_Find.cachedGameObject.activeSelf != bFind)
			SpPersonalRaid_Find.cachedGameObject.SetActive(bFind);
		
		if(SpPersonalRaid_Open.cachedGameObject.activeSelf == bFind)
			SpPersonalRaid_Open.cachedGameObject.SetActive(!bFind);

        if (SpPersonalRaid_Close.cachedGameObject.activeSelf)
            SpPersonalRaid_Close.cachedGameObject.SetActive(false);
		
		StartCoroutine(CorPersonalRaidTime = CorPersonalRaidTimeFunc());
	}
	
	IEnumerator CorPersonalRaidTimeFunc()
	{
		while(true)
		{
			// Uses the same formatting and zero handling as the big boss countdown.
			TimeSpan Remain = Singleton<AccountInfo>.instance.PersonalRaid.tsRemainTime;
			
			if(Remain.TotalHours >= 1.0f)
			{
				LbPersonalRaidTime.text = Utility.Game.GetTimeFormat(Remain.Hours, Remain.Minutes, Remain.Seconds);
			}
			else if(Remain.TotalSeconds > 0)				
			{
				LbPersonalRaidTime.text = Utility.Game.GetTimeFormat(Remain.Minutes, Remain.Seconds);
			}
			else
			{
				UpdatePersonalRaidStatus();
				yield break;
			}
			
			yield return Utility.Game.WaitSeconds_1;
		}
	}
	
	public void OnClick_PersonalRaid()
	{				
        iAutoOpen = (int)eAutoOpen.None;
		
		MainLobbyController.mc.OpenMenu(eUI.UI_PERSONALRAID);
	}

	public void OnClick_StarReward()
	{
		// Passes UpdateStarReward as the popup's callback, so the bar refreshes when the popup
		// reports back.
		Popup_StarReward.instance.OpenWindow(UpdateStarReward);
	}

	void UpdateStarReward(bool bResult)
	{
		int iCurStarCount = Singleton<AccountInfo>.instance.stage.GetAllStarCount();
		// Target used when the reward list is empty; it keeps the division below nonzero.
		int iTotalStarCount = 9999;
		bool bRewardExist = false;
		
		if(Singleton<ResourceManager>.instance.GetStageStarRewardList().Count > 0)
		{
			// 보상을 모두 다 채간 경우
			if(Singleton<ResourceManager>.instance.GetStageStarRewardList()[0].bRecvReward)
			{
				iTotalStarCount = Singleton<ResourceManager>.instance.GetStageStarRewardList()[Singleton<ResourceManager>.instance.GetStageStarRewardList().Count-1].iStarCount;
			}
			// 모든 보상을 다 채가지 않은 경우
			else
			{
				iTotalStarCount = Singleton<ResourceManager>.instance.GetStageStarRewardList()[0].iStarCount;
			}

			bRewardExist = !Singleton<ResourceManager>.instance.GetStageStarRewardList()[0].bRecvReward;
		}
		
		LbStarCount.text = Utility.Game.GetCurSlashMaxFormat(iCurStarCount, iTotalStarCount);
		SpStarProgress.fillAmount = Mathf.Max(0.0f, (float)iCurStarCount/(float)iTotalStarCount);
		// The effect shows only when the first entry is unclaimed and the stars reach its target.
		// Example: 30 stars toward 45 fills 0.67 with no effect, while 45 of 45 fills 1 and shows
		// it.
		FxStarReward.SetActive(bRewardExist && SpStarProgress.fillAmount >= 1.0f);
	}
    
    public void OnClickGuildWar()
    {
		// Players with no past guild membership get a message instead of the menu.
		if(!Singleton<AccountInfo>.instance.guild.joinedPast){
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.GuildWarCanNotEnter), null, null);
            return;
        }
        MainLobbyController.mc.OpenMenu(eUI.UI_GUILDWAR);
    }
}
