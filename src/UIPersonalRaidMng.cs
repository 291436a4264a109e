/*
 * Tab selection drives the screen. Opening clicks the last tab chosen, which a static field
 * remembers across openings, and OnSelectTab shows one page and refreshes it. The main page reads
 * the account's personal raid state. The rank page sends a rank request and, on success, copies
 * the net data's list into the raid's rank list, sorts it and prints it.
 */
using System.Text;
using UnityEngine;

/// <summary>
/// Personal raid screen with two tabs: the boss (time left, clears left, enter) and the ranking.
/// </summary>
public class UIPersonalRaidMng : MonoBehaviour, IManagerUI
{
	public enum ePersonalRaidTab
	{
		Main,
		Rank,
	}

	public static ePersonalRaidTab eLastTab = ePersonalRaidTab.Main;

	public SimpleTabs Tabs;
	public GameObject MainPage;
	public GameObject RankPage;
	public UIHeroInfo uiBoss;
	public UILabel LbBossName;
	public UILabel LbRemainTime;
	public UILabel LbClearCount;
	public UIButton BtEnter;
	public UILabel LbRankList;

	/// <summary>Clears left of the personal raid, as "left/max".</summary>
	public static void SetClearCount(UILabel label)
	{
		int max = Utility.Game.PersonalRaidMaxClearCount;
		// Max with 0 keeps the count from going negative. With a max of 3 and 5 clears, the label
		// shows 0 out of 3.
		label.text = Utility.Game.GetCountFormat(Mathf.Max(0, max - Singleton<AccountInfo>.instance.PersonalRaid.clearCount), max, true);
	}

	void Awake()
	{
		// The callback is set here, before OpenUI forces a click, so even the first forced click
		// reaches OnSelectTab.
		Tabs.Init(false);
		Tabs.SelectedCallback = OnSelectTab;
	}

	public void OpenUI()
	{
		gameObject.SetActive(true);
		Tabs.ForceClickTab((int)eLastTab);
	}

	public void CloseUI(bool bDontDestroy)
	{
		gameObject.SetActive(false);
	}

	public void OnSelectTab(int index)
	{
		// The tab index is cast straight to the enum, so the tab order must match Main as 0 and
		// Rank as 1.
		eLastTab = (ePersonalRaidTab)index;
		MainPage.SetActive(eLastTab == ePersonalRaidTab.Main);
		RankPage.SetActive(eLastTab == ePersonalRaidTab.Rank);
		if (eLastTab == ePersonalRaidTab.Main) UpdateMain();
		else UpdateRank();
	}

	void UpdateMain()
	{
		PersonalRaidInfo raid = Singleton<AccountInfo>.instance.PersonalRaid;
		ResCreature boss = raid.iBossIndex > 0 ? Singleton<ResourceManager>.instance.GetResCreature(raid.iBossIndex) : null;
		uiBoss.cachedGameObject.SetActive(boss != null);
		if (boss != null) uiBoss.SetData(raid.iBossIndex);
		LbBossName.text = boss != null ? boss.Name : string.Empty;
		System.TimeSpan left = raid.tsRemainTime;
		// Total hours is cast to an int, so 26 hours and 5 minutes reads "26:05:00" instead of
		// wrapping at a day.
		LbRemainTime.text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
		SetClearCount(LbClearCount);
		// Enter is enabled only when the raid allows entry, clears remain and a first map
		// resolves.
		BtEnter.isEnabled = raid.IsCanEnter && raid.HasRemainClearCount() && FirstMap() != null;
	}

	ResMap FirstMap()
	{
		ResPersonalRaidBoss res = Singleton<ResourceManager>.instance.GetPersonalRaidBoss(Singleton<AccountInfo>.instance.PersonalRaid.iBossIndex);
		// Returns null when there is no boss resource or its map list is missing or empty. That
		// disables Enter and makes OnClick_Enter do nothing.
		if (res == null || res.ListMapIndex == null || res.ListMapIndex.Count == 0) return null;
		return Singleton<ResourceManager>.instance.GetResMap(res.ListMapIndex[0]);
	}

	/// <summary>The ranking of best floor and time (the rank request's list), then the list shown.</summary>
	void UpdateRank()
	{
		NetWork_TreasureDungeonRank packet = (NetWork_TreasureDungeonRank)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_TREASUREDUNGEON_RANK, NetCallback_Rank);
		packet.Send();
	}

	void NetCallback_Rank(ErrorCode code)
	{
		if (code != ErrorCode.SUCCESS)
		{
			return;
		}
		PersonalRaidInfo raid = Singleton<AccountInfo>.instance.PersonalRaid;
		// The list is cleared first, so repeated rank replies do not stack duplicate entries.
		raid.ListRankInfo.Clear();
		if (NetDataManager.TreasureHellRankList != null)
		{
			foreach (TreasureHellRankInfo info in NetDataManager.TreasureHellRankList)
			{
				PersonalRaidRankInfo rank = new PersonalRaidRankInfo();
				rank.iRank = info.iRank;
				rank.UserSeq = info.UserSeq;
				rank.DbIndex = info.DbIndex;
				rank.iHeroIndex = info.iHeroIndex;
				rank.iHeroGrade = info.iHeroGrade;
				rank.iHeroLevel = info.iHeroLevel;
				rank.iHeroDeathKnightLevel = info.iHeroDeathKnightLevel;
				rank.iLevel = info.iLevel;
				rank.strNickName = info.strNickName;
				rank.strGuildName = info.strGuildName;
				rank.iFloor = info.iFloor;
				rank.lTime = info.lTime;
				raid.ListRankInfo.Add(rank);
			}
		}
		// Sorting with the SortRank comparer after copying makes the shown order follow that
		// comparer, not the order of the reply.
		raid.ListRankInfo.Sort(PersonalRaidRankInfo.SortRank);
		ShowRank();
	}

	void ShowRank()
	{
		StringBuilder sb = new StringBuilder();
		foreach (PersonalRaidRankInfo rank in Singleton<AccountInfo>.instance.PersonalRaid.ListRankInfo)
			sb.AppendFormat("{0}. {1} {2}F {3}\n", rank.iRank, rank.strNickName, rank.iFloor, rank.strGuildName);
		LbRankList.text = sb.ToString();
	}

	public void OnClick_Enter()
	{
		ResMap map = FirstMap();
		if (map != null)
			MainLobbyController.mc.OpenBattlePartyMng(map, eBattleMode.PERSONALRAID, eUI.UI_PARTY);
	}

	public void ReturnMenu()
	{
		if (MainLobbyController.mc != null)
			MainLobbyController.mc.PopUIStack();
	}
}
