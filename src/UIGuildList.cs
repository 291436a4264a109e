/*
 * SGuildListInfo holds one guild's ranking data, plus two comparers that order guilds from most to
 * fewest last-week raid points or rank points. UIGuildList draws one such guild as a row. The
 * eRankType passed to SetData decides the score caption, rank colours, trophy counts, rank-point
 * label and visit icon. Its visit button does nothing for the player's own guild. For current raid
 * rankings it sends a raid-visit request. For other rank types it loads the guild's main data and,
 * on success, passes it to the guild UI's VisitGuild.
 */
using UnityEngine;

public class SGuildListInfo
{
	public int iRank;

	public long GuildSeq;

	public long LastWeekRaidPoint;

	public long RankPoint;

	public bool IsAuto;

	public string Name;

	public string Notice;

	public int MemberCount;

	public int Mark_Pattern;

	public int Mark_Bg;

	public int Mark_OutLine;

	public int Mark_Color;

	/// <summary>
	/// Six medal counters, shown in LbTrophies only for stacked rankings.
	/// </summary>
	public int[] Medals = new int[6];

	/// <summary>
	/// A negative result when g1 has more points sorts the higher total first. Equal points return
	/// 0, and List.Sort does not keep the original order of equal items.
	/// </summary>
	public static int ComparePointFunc(SGuildListInfo g1, SGuildListInfo g2)
	{
		if (g1.LastWeekRaidPoint > g2.LastWeekRaidPoint)
		{
			return -1;
		}
		if (g1.LastWeekRaidPoint < g2.LastWeekRaidPoint)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Same descending order as ComparePointFunc, but keyed on RankPoint.
	/// </summary>
	public static int CompareRankPointFunc(SGuildListInfo g1, SGuildListInfo g2)
	{
		if (g1.RankPoint > g2.RankPoint)
		{
			return -1;
		}
		if (g1.RankPoint < g2.RankPoint)
		{
			return 1;
		}
		return 0;
	}
}
public class UIGuildList : MonoBehaviour
{
	private static readonly string visit_icon = "ui_buttonicon_03visit";

	private static readonly string visit_current_icon = "ui_buttonicon_04visit";

	public static readonly string prefab_GuildList = "UIGuildList";

	public static readonly string prefab_GuildList_Rank = "UIGuildList_Rank";

	[HideInInspector]
	public GameObject cachedGameObject;

	[HideInInspector]
	public long GuildSeq;

	/// <summary>
	/// Set in SetData. It decides the score caption and the visit icon, and whether OnClick_Visit
	/// loads the guild or sends a raid visit.
	/// </summary>
	private UIGuildRaidMng_NowRank.eRankType RankType;

	public UIGuildMark GuildIcon;

	public UILabel LbGuildName;

	public UILabel LbGuildScore;

	public UILabel LbGuildNotice;

	public GameObject AutoJoin;

	public UILabel LbMemberCount;

	public UILabel LbRank;

	public UISprite SpRankLine;

	public GameObject Trophies;

	public UILabel[] LbTrophies;

	public UISprite SpVisitIcon;

	public UILabel LbRankPoint;

	/// <summary>
	/// Filled by OnClick_Visit for the load request and set back to null in NetLoadGuild whatever
	/// the result.
	/// </summary>
	private GuildInfo ReqGuildInfo;

	/// <summary>
	/// Score label position restored for stacked rankings, because the LastRaidRank branch moves
	/// the label to LbRankPoint's position.
	/// </summary>
	private Vector3 originalPos = new Vector3(-117f, -18.2f, 0f);

	private void Awake()
	{
		cachedGameObject = base.gameObject;
	}

	public void SetData(SGuildListInfo guild, UIGuildRaidMng_NowRank.eRankType InRankType = UIGuildRaidMng_NowRank.eRankType.LastRaidRank, int iRank = 0)
	{
		GuildSeq = guild.GuildSeq;
		RankType = InRankType;
		GuildIcon.SetData(guild.Mark_Pattern, guild.Mark_Bg, guild.Mark_OutLine, guild.Mark_Color);
		LbGuildName.text = guild.Name;
		Utility.Game.sharedSB.Length = 0;
		// Stacked rankings caption the score as trophy score and all other types as raid score.
		// Both show LastWeekRaidPoint with grouping, so 1234567 becomes "1,234,567".
		Utility.Game.sharedSB.AppendFormat("{0}: {1:#,##0}", (RankType != UIGuildRaidMng_NowRank.eRankType.StackedRank) ? Localization.Get(LocKeys.GuildRaidScore) : Localization.Get(LocKeys.GuildTrophyScore), guild.LastWeekRaidPoint);
		LbGuildScore.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		// The notice label and auto-join marker are only filled when they are assigned.
		if (LbGuildNotice != null)
		{
			LbGuildNotice.text = guild.Notice;
		}
		if (AutoJoin != null)
		{
			AutoJoin.SetActive(guild.IsAuto);
		}
		// Shows the member count against the configured maximum, for example "12/30" when the
		// maximum is 30.
		Utility.Game.sharedSB.AppendFormat("{0}/{1}", guild.MemberCount, Singleton<ResourceManager>.instance.GetResGuildInfo().MaxGuildMemeber);
		LbMemberCount.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		// Ranks 1 to 3 each get their own bottom gradient colour, and higher ranks share one. The
		// default rank of 0 leaves the rank label and line untouched.
		if (iRank > 0 && LbRank != null)
		{
			LbRank.text = iRank.ToString();
			if (iRank == 1)
			{
				LbRank.gradientBottom = new Color32(byte.MaxValue, 216, 0, byte.MaxValue);
			}
			else if (iRank == 2)
			{
				LbRank.gradientBottom = new Color32(83, 205, byte.MaxValue, byte.MaxValue);
			}
			else if (iRank == 3)
			{
				LbRank.gradientBottom = new Color32(byte.MaxValue, 28, 0, byte.MaxValue);
			}
			else
			{
				LbRank.gradientBottom = new Color32(94, 64, 0, byte.MaxValue);
			}
			if (SpRankLine != null)
			{
				// Rank 5 gives the sprite name "ui_rank_05".
				Utility.Game.sharedSB.AppendFormat("ui_rank_{0:D2}", iRank);
				SpRankLine.spriteName = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
			}
		}
		if (RankType == UIGuildRaidMng_NowRank.eRankType.StackedRank)
		{
			if (Trophies != null)
			{
				Trophies.SetActive(true);
				// Only as many medals are written as there are labels; extra medal counts are
				// skipped.
				for (int i = 0; i < guild.Medals.Length; i++)
				{
					if (LbTrophies.Length > i)
					{
						LbTrophies[i].text = guild.Medals[i].ToString();
					}
				}
			}
		}
		else if (Trophies != null)
		{
			Trophies.SetActive(false);
		}
		SpVisitIcon.spriteName = ((RankType == UIGuildRaidMng_NowRank.eRankType.CurrentRaidRank) ? visit_current_icon : visit_icon);
		// CurrentRaidRank matches neither branch, so the rank-point label and score position stay
		// as an earlier call left them.
		if (InRankType == UIGuildRaidMng_NowRank.eRankType.StackedRank)
		{
			LbRankPoint.cachedGameObject.SetActive(true);
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.GuildRaidRankingPoint), guild.RankPoint);
			LbRankPoint.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
			LbGuildScore.transform.localPosition = originalPos;
		}
		else if (InRankType == UIGuildRaidMng_NowRank.eRankType.LastRaidRank)
		{
			if (LbRankPoint.cachedGameObject.activeSelf)
			{
				LbRankPoint.cachedGameObject.SetActive(false);
			}
			// With the rank-point label hidden, the score label takes its position.
			LbGuildScore.transform.localPosition = LbRankPoint.transform.localPosition;
		}
	}

	public void OnClick_Visit()
	{
		if (Singleton<AccountInfo>.instance.guild.uid == GuildSeq)
		{
			return;
		}
		if (RankType == UIGuildRaidMng_NowRank.eRankType.CurrentRaidRank)
		{
			OnClick_ShowGuildInfo();
			return;
		}
		ReqGuildInfo = new GuildInfo();
		ReqGuildInfo.uid = GuildSeq;
		NetWork_LoadGuildMain netWork_LoadGuildMain = (NetWork_LoadGuildMain)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOADGUILD_MAIN, NetLoadGuild, 0f);
		netWork_LoadGuildMain.Send(ReqGuildInfo);
	}

	private void NetLoadGuild(ErrorCode Code)
	{
		if (Code == ErrorCode.ERR_NO)
		{
			UIGuildMng uIGuildMng = (UIGuildMng)MainLobbyController.mc.GetUI(eUI.UI_GUILD);
			uIGuildMng.VisitGuild(ReqGuildInfo);
		}
		ReqGuildInfo = null;
	}

	private void OnClick_ShowGuildInfo()
	{
		// No reply callback is given, so nothing in this class reacts to the raid-visit response.
		NetWork_LoadGuildRaidVisit netWork_LoadGuildRaidVisit = (NetWork_LoadGuildRaidVisit)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDRAID_VISIT, null, 0f);
		netWork_LoadGuildRaidVisit.Send(GuildSeq);
	}

	public static Object GetPrefab_UIGuildList()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UIGuild, prefab_GuildList, ResourceManager.StringKeys.ext, false);
	}

	public static Object GetPrefab_UIGuildList_Rank()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UIGuild, prefab_GuildList_Rank, ResourceManager.StringKeys.ext, false);
	}
}
