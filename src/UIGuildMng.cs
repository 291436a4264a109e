/*
 * Hosts the guild screen's tabs and switches between the player's own guild and a visited one.
 * VisitGuild stores the visited guild in gInfo and opens the guild menu; OpenUI builds the visit
 * layout when gInfo is set and the own-guild layout otherwise, and CloseUI clears gInfo so the
 * next opening falls back to the own guild. Tab selections reported by SimpleTabs arrive at
 * OnSelectTab, and UpdateWindow closes the other panels before opening the chosen one. Creating a
 * guild from the manage tab runs through the create popup, a guild data refresh and NetLoadGuild,
 * which rebuilds the layout.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// The UI guild mng.
/// </summary>
public class UIGuildMng : MonoBehaviour, IManagerUI 
{
	private GameObject cachedGameObject;

	/// <summary>
	/// Values double as tab indices for OnSelectTab and TabObjs; the code toggles TabObjs 0 to 5
	/// only, so VISiT (6) has no tab object switched here.
	/// </summary>
	public enum eGuildTab { GUILD_INFO = 0, BOARD, HISTORY, GUILD_FIND, GUILD_RANK, MANAGE, VISiT };
	[HideInInspector] public List<SGuildMember> memberLists = new List<SGuildMember>();
	[HideInInspector] public List<SGuildMember> visitMemberLists = new List<SGuildMember>();

	public UIGuild_Info			GuildInfo;
	public UIGuild_Board		GuildBorad;
	public UIGuild_History		GuildHistory;
	public UIGuild_Find			GuildFind;
	public UIGuild_Manage		GuildManage;
	public UIGuildRaidMng_NowRank RankPage;
	
	public SimpleTabs Tabs;
	public GameObject[] TabObjs;
	
	public UIGrid Tabs_Grid;
	
	public UILabel LbTab_Modify;
	
	public GameObject HasWaitUser;
	
	/// <summary>
	/// Guild being visited; null means the screen shows the player's own guild, and it is what
	/// GuildInfo.OpenUI receives on the info tab in either mode.
	/// </summary>
	private GuildInfo gInfo;
	
	private void Awake() 
	{
		cachedGameObject = gameObject;

		Tabs.Init(false);
		Tabs.SelectedCallback = OnSelectTab;
	}

	public void OpenUI()
	{
		cachedGameObject.SetActive(true);

		if (gInfo != null)
			UpdateGuildMng_Visit();
		else
		{
			// The guild tutorial is started only in own-guild mode and only when no tutorial is
			// already running.
			if (!TutorialManager.isTutorial && TutorialManager.CheckTutorialContents(TutorialManager.eTutorial.Guild))
				Singleton<TutorialManager>.instance.StartTutorial();

			UpdateGuildMng();
		}
	}

	private void UpdateGuildMng()
	{
		// A uid of 0 or below means the player has no guild: only the find, rank and manage tabs
		// stay visible, the manage tab is relabelled for creation, and the find tab (3) is
		// selected.
		if (Singleton<AccountInfo>.instance.guild.uid <= 0)
		{
			LbTab_Modify.text = Localization.Get(LocKeys.GuildCreate);
			
			TabObjs[0].SetActive(false);
			TabObjs[1].SetActive(false);
			TabObjs[2].SetActive(false);
			TabObjs[3].SetActive(true);
			TabObjs[4].SetActive(true);
			TabObjs[5].SetActive(true);
			
			Tabs.ForceClickTab(3);
		}
		else
		{
			LbTab_Modify.text = Localization.Get(LocKeys.Manage);
			TabObjs[0].SetActive(true);
			TabObjs[1].SetActive(true);
			TabObjs[2].SetActive(true);
			TabObjs[3].SetActive(true);
			TabObjs[4].SetActive(true);

			// Plain members lose the manage tab unless the guild's connection state is AllOutDays;
			// every other grade keeps it.
			if (Singleton<AccountInfo>.instance.guild.GetMyGrade() == global::GuildInfo.eMemberGrade.MEMBER && Singleton<AccountInfo>.instance.guild.ConnectionState != global::GuildInfo.eConnectionState.AllOutDays)
				TabObjs[5].SetActive(false);
			else
				TabObjs[5].SetActive(true);
			
			Tabs.ForceClickTab(0);
		}

		// Tab visibility has just changed, so the grid is asked to lay the visible tabs out again.
		Tabs_Grid.repositionNow = true;
		
		// The waiting-member marker follows the guild flag only while the manage tab is visible;
		// otherwise it keeps its previous state.
		if (TabObjs[5].activeSelf)
			HasWaitUser.SetActive(Singleton<AccountInfo>.instance.guild.hasWaitMemeber);

		GuildBorad.UpdateHasLetterNotice();
		
		MainLobbyController.mc.TopInfo.ActiveReturn(true, Localization.Get(eUI.UI_GUILD.ToString()));
	}

	private void UpdateGuildMng_Visit()
	{
		// 전사 방문 메뉴 사용.
		if (!cachedGameObject.activeSelf)
			cachedGameObject.SetActive(true);

		// Visit mode exposes only the info tab, which then shows gInfo.
		TabObjs[0].SetActive(true);
		TabObjs[1].SetActive(false);
		TabObjs[2].SetActive(false);
		TabObjs[3].SetActive(false);
		TabObjs[4].SetActive(false);
		TabObjs[5].SetActive(false);

		Tabs.ForceClickTab(0);

		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(Localization.Get(LocKeys.Visit));
		Utility.Game.sharedSB.Append(Utility.Game.stringColon);
		Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
		Utility.Game.sharedSB.Append(gInfo.name);
		MainLobbyController.mc.TopInfo.ActiveReturn(true, Utility.Game.sharedSB.ToString());
		Utility.Game.sharedSB.Length = 0;
	}

	public void CloseUI(bool bDontDestroy)
	{ 
		gInfo = null;

		// A full release also clears memberLists and the board, history and find panels before
		// forcing a collection; with bDontDestroy only the visited guild is dropped and the screen
		// hidden.
		if (!bDontDestroy)
		{
			memberLists.Clear();

			GuildBorad.ClearObject();
			GuildHistory.ClearObject();
			GuildFind.ClearObject();

			System.GC.Collect();
		}

		cachedGameObject.SetActive(false); 
	}

	public void OnSelectTab(int index)
	{
		UpdateWindow((eGuildTab)index);
	}

	private void UpdateWindow(eGuildTab CurrentTab)
	{
		if (CurrentTab != eGuildTab.GUILD_INFO && GuildInfo.cachedGameObject.activeSelf)	GuildInfo.CloseUI();
		if (CurrentTab != eGuildTab.BOARD && GuildBorad.cachedGameObject.activeSelf)		GuildBorad.CloseUI();
		if (CurrentTab != eGuildTab.HISTORY && GuildHistory.cachedGameObject.activeSelf)	GuildHistory.CloseUI();
		if (CurrentTab != eGuildTab.GUILD_FIND && GuildFind.cachedGameObject.activeSelf)	GuildFind.CloseUI();
		if (CurrentTab != eGuildTab.GUILD_RANK && RankPage.cachedGameObject.activeSelf)		RankPage.CloseUI();
		if (CurrentTab != eGuildTab.MANAGE && GuildManage.cachedGameObject.activeSelf)		GuildManage.CloseUI();
		if (CurrentTab != eGuildTab.VISiT && GuildInfo.cachedGameObject.activeSelf)			GuildInfo.CloseUI();
		
		switch (CurrentTab)
		{
			case eGuildTab.GUILD_INFO: GuildInfo.OpenUI(gInfo); break;
			case eGuildTab.BOARD: GuildBorad.OpenUI(); break;
			case eGuildTab.HISTORY: GuildHistory.OpenUI(); break;
			case eGuildTab.GUILD_FIND: GuildFind.OpenUI(); break;
			case eGuildTab.GUILD_RANK: RankPage.OpenUI(UIGuildRaidMng_NowRank.eRankType.LastRaidRank); break;
			case eGuildTab.MANAGE: 
			{
				// Without a guild the manage tab opens the create popup instead; its result comes
				// back in Callback_CreateGuild.
				if (Singleton<AccountInfo>.instance.guild.uid > 0)
					GuildManage.OpenUI();
				else
					Popup_GuildMake.instance.OpenPopup(Popup_GuildMake.EUIState.CREATE, Callback_CreateGuild);
			}
			break;
		}
	}

	private void Callback_CreateGuild(bool bResult)
	{
		if (bResult)
		{
			Singleton<AccountInfo>.instance.RefreshGuildData(true, NetLoadGuild);
		} 
		else
		{
			// A cancelled or failed creation returns the player to the find tab.
			Tabs.ForceClickTab(3);
		}
	}
	
	private void NetLoadGuild(ErrorCode Code)
	{
		if (Code == ErrorCode.NONE)
		{
			UpdateGuildMng();
			// 전사탭 첫부분으로.
			Tabs.ForceClickTab(0);
		}
	}
	
	public void VisitGuild(GuildInfo InGuild)
	{
		gInfo = InGuild;
		
		MainLobbyController.mc.OpenMenu(eUI.UI_GUILD); 
	}
}
