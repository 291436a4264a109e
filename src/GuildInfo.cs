/*
 * Holds the client's copy of the player's guild: identity, emblem, raid and big boss event data,
 * and a member table keyed by account sequence. The player's own grade and raid count are read
 * from that table using NetWorkObject's m_UserSeq, and static comparers order member lists.
 * Setting uid notifies ChatManager whenever the value changes. Clear resets uid, name and notice,
 * drops the member table and clears BigBossInfo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuildInfo
{
	public const int ElderMaxCount = 3;	// 장로 제한치

	public static readonly string IconMaster = "Icon_Guild_Master";
	public static readonly string IconElder = "Icon_Guild_Elder";
	public static readonly string IconMember = "Icon_Guild_Member";

    public enum eMemberGrade
    {
        NONE=0,
        MEMBER,
        ELDER,
        MASTER,
    }

	/// <summary>
	/// NormalNotice and BrokerNotice share the values of None and MasterOutDays, so each compares
	/// equal to its counterpart.
	/// </summary>
	public enum eConnectionState			//길드 해산 (3일, 7일)
	{
		None = 0,
		MasterOutDays,	// 3일 대표
		AllOutDays,		// 7일 전체
		NormalNotice = None,
		BrokerNotice = MasterOutDays,
	};

	public enum eBigBossSummonState
	{
		Impossible = 0,
		Normal_possible = 1,
		Event_impossible = 2,
		Event_possible = 3,
	}

	public eConnectionState ConnectionState;

	/// <summary>
	/// Only a real change notifies ChatManager, passing true when the previous value was 0;
	/// assigning gUID directly skips the notification, while Clear's reset to 0 goes through here.
	/// </summary>
	public long uid
	{
		get{ return gUID;}
		set {
			if(gUID != value){
				var bCreate = gUID == 0 ? true : false;
				gUID = value;
				Singleton<ChatManager>.instance.UpdateMyInfoChange(bCreate);
			}
		}
	}
	public long gUID;

	public string name;
	public int heartCount;
	public long MasterSeq;

	private bool HasWaitMemeber;
	/// <summary>
	/// Plain members see no pending join requests unless the state is AllOutDays; because
	/// GetMyGrade falls back to MEMBER, a player missing from the table, or with no table loaded,
	/// is treated the same way.
	/// </summary>
	public bool hasWaitMemeber
	{
		get
		{
			// 길드원이면 가입요청 보일 이유없음.
			if(GetMyGrade() == eMemberGrade.MEMBER && ConnectionState != eConnectionState.AllOutDays)
				return false;

			return HasWaitMemeber;
		}
		set{
			HasWaitMemeber = value;
		}
	}

	public bool hasLetterNotice;
	public bool joinedPast;
	public bool isAuto;

	public int lastWeekRaidRank;
	public long lastWeekRaidScore;

	public string notice;
	public string makeTime;

	public int memberCount;

	public int[] medals = new int[6];

	public int markPattern;
	public int markBG;
	public int markOutline;
	public int markColor;

	public bool isCanSummonBigBoss;

	public bool isCanSummonBigBossEvent;
	private eBigBossSummonState bigbossSummonEventState;
	public eBigBossSummonState BigBossSummonEventState { get { return bigbossSummonEventState; } }

	public int BigBossSummonCostOnEvent;

	public int bigbossEventID;

	public DateTime BigBossEventStartTime;
	public DateTime BigBossEventEndTime;
	public DateTime MyHeartDonateTime;
	public DateTime DtGiftBoxOpenTime;
	public DateTime BigBossSummonTime;		// 빅보스 소환 시간

	public Dictionary<long, SGuildMember> members;

	public SBigBossInfo BigBossInfo = new SBigBossInfo();
	public byte RaidExercisePlayCount;

	public void Clear()
	{
		uid = 0;
		name = string.Empty;
		notice = string.Empty;
		if(members != null)
		{
			members.Clear();
			members = null;
		}

		BigBossInfo.Clear();
	}

	public void SetBigBossSummonState()
	{
		if(!isCanSummonBigBoss)
		{
			bigbossSummonEventState = eBigBossSummonState.Impossible;
		}
		else
		{
			TimeSpan gap_end   = AccountInfo.ServerTime.Subtract(BigBossEventEndTime );
			TimeSpan gap_start = BigBossEventStartTime.Subtract(AccountInfo.ServerTime);

			// gap_end at or below zero means the event end has not passed, and gap_start at or
			// below zero means the start has been reached, so both bounds are inclusive; outside
			// that window a summonable boss is Normal_possible.
			if(gap_end <= TimeSpan.Zero && gap_start <= TimeSpan.Zero)
			{
				if(!isCanSummonBigBossEvent)
				{
					bigbossSummonEventState = eBigBossSummonState.Event_impossible;
				}
				else
				{
					bigbossSummonEventState = eBigBossSummonState.Event_possible;
				}
			}
			else
			{
				bigbossSummonEventState = eBigBossSummonState.Normal_possible;
			}
		}
	}

	/// <summary>
	/// Returns false and leaves the list untouched when no member table is loaded. Otherwise it
	/// clears the list and fills it with other members who have a hero set (heroIndex above 0),
	/// optionally limited to one creature class, where filter 0 means no filter, then sorts with
	/// CompareGuildMemberHero.
	/// </summary>
	public bool MakeGuildMemberHeroList(ref List<SGuildMember> heroList, ResCreature.eClass filter=0)
	{
		if(members == null)	return false;

		heroList.Clear();

		foreach(KeyValuePair<long, SGuildMember> kvp in members)
		{
			if(kvp.Value.uid == Singleton<NetWorkObject>.instance.m_UserSeq)
				continue;

			if(kvp.Value.heroIndex <= 0)
				continue;

			if(filter != 0)
			{
				ResCreature info = Singleton<ResourceManager>.instance.GetResCreature(kvp.Value.heroIndex);
				if(filter != info.Class)	continue;
			}

			heroList.Add(kvp.Value);
		}

		heroList.Sort(new System.Comparison<SGuildMember>(CompareGuildMemberHero));

		return true;
	}

	public SGuildMember GetGuildMemberInfo(long uid)
	{
		if(members == null)
			return null;

		if(members.ContainsKey(uid) == false)
			return null;

		return members[uid];
	}

	public static string GetMemberGradeIconName(eMemberGrade Grade)
	{
		switch(Grade)
		{
		case eMemberGrade.MASTER:
			return IconMaster;
		case eMemberGrade.ELDER:
			return IconElder;
		case eMemberGrade.MEMBER:
			return IconMember;
		}

		return string.Empty;
	}

	public static string GetMemberGradeString(eMemberGrade Grade)
	{
		switch(Grade)
		{
		case eMemberGrade.MASTER:
			return Localization.Get( LocKeys.Guild_Master );
		case eMemberGrade.ELDER:
            return Localization.Get( LocKeys.Guild_Elder );
		default:
            return Localization.Get( LocKeys.Guild_Member );
		}
	}

	// 설마 내가 없는게 들어오지는 않으리라.
	public eMemberGrade GetMyGrade()
	{
		// Falls back to MEMBER when the table is missing or lacks the player.
		if(members != null && members.ContainsKey(Singleton<NetWorkObject>.instance.m_UserSeq))
			return members[Singleton<NetWorkObject>.instance.m_UserSeq].GuildGrade;

		return eMemberGrade.MEMBER;
	}

	// 나의 현재 도전 횟수
	public byte GetMyRaidCount()
	{
		if(members != null && members.ContainsKey(Singleton<NetWorkObject>.instance.m_UserSeq))
			return members[Singleton<NetWorkObject>.instance.m_UserSeq].RaidPlayCount;

		return 0;
	}

	// 나의 현재 연습모드 도전 횟수
	public byte GetMyPracticeRaidCount()
	{
		return Singleton<AccountInfo>.instance.guild.RaidExercisePlayCount;
	}

	// 요일로 돌아오는 레이드 기간 구하기
	public void GetRaidTime(out DateTime StartTime, out DateTime EndTime)
	{
		// Each weekday is found by stepping forward from today, so a match today counts. Example:
		// start Monday 5:00, end Sunday 5:00, called on a Wednesday: the start lands on next
		// Monday and the end on this Sunday; the end has not passed, but it precedes the start, so
		// the start is pulled back 7 days to the Monday just gone.
		DateTime CurTime = AccountInfo.ServerTime;

		//시작시간
		while(CurTime.DayOfWeek != Singleton<ResourceManager>.instance.GetResGuildInfo().RaidStartWeek)
			CurTime = CurTime.AddDays(1);

		DateTime dtRaidStart = new DateTime(	CurTime.Year	, CurTime.Month, CurTime.Day,
												Singleton<ResourceManager>.instance.GetResGuildInfo().RaidStartHour, 0, 0);

		//종료 시간
		CurTime = AccountInfo.ServerTime;
		while(CurTime.DayOfWeek != Singleton<ResourceManager>.instance.GetResGuildInfo().RaidEndWeek)
			CurTime = CurTime.AddDays(1);

		DateTime dtRaidEnd = new DateTime(	CurTime.Year	, CurTime.Month	, CurTime.Day,
											Singleton<ResourceManager>.instance.GetResGuildInfo().RaidEndHour, 0, 0);

		// An end time already passed today (same weekday, later hour) moves the whole window a
		// week forward.
		if (dtRaidEnd < AccountInfo.ServerTime)
		{
			dtRaidStart = dtRaidStart.AddDays(7);
			dtRaidEnd = dtRaidEnd.AddDays(7);
		}

		if(dtRaidEnd < dtRaidStart)
			dtRaidStart = dtRaidStart.AddDays(-7);

		StartTime = dtRaidStart;
		EndTime = dtRaidEnd;
	}

	/// <summary>
	/// Orders by remaining cooldown ascending, so members free now come first; ties go to higher
	/// hero grade, level, transcend level, then awake value. BIGBOSS and GUILDRAID cooldowns are
	/// all-or-nothing: TimeSpan.MaxValue or zero.
	/// </summary>
	public static void SortCoolTime(ref List<SGuildMember> ListMembers, eBattleMode eMode)
	{
		if(ListMembers == null || ListMembers.Count < 2)
			return;

		ListMembers.Sort(
			delegate(SGuildMember Member1, SGuildMember Member2)
			{
				if(Member1.GetCoolTime(eMode) < Member2.GetCoolTime(eMode))	return -1;
				if(Member1.GetCoolTime(eMode) > Member2.GetCoolTime(eMode))	return 1;

				if(Member1.heroGrade > Member2.heroGrade)	return -1;
				if(Member1.heroGrade < Member2.heroGrade)	return 1;

				if(Member1.heroLevel > Member2.heroLevel)	return -1;
				if(Member1.heroLevel < Member2.heroLevel)	return 1;

				if(Member1.heroTranscendLevel > Member2.heroTranscendLevel)	return -1;
				if(Member1.heroTranscendLevel < Member2.heroTranscendLevel)	return 1;

				int Awake1 = HeroInfo.GetHeroAwake(Member1.heroIndex);
				int Awake2 = HeroInfo.GetHeroAwake(Member2.heroIndex);
				if(Awake1 > Awake2)	return -1;
				if(Awake1 < Awake2)	return 1;

				return 0;
			});
	}

	/// <summary>
	/// STORY resets CallTime_Story to DateTime.MinValue, which makes GetCoolTime report zero for
	/// it; the other listed modes clear their flags, and unlisted modes change nothing.
	/// </summary>
	public void ClearCoolTime(eBattleMode eMode)
	{
		if(members == null)		return;

		foreach(KeyValuePair<long, SGuildMember> kvp in members)
		{
			switch(eMode)
			{
			case eBattleMode.STORY:
				kvp.Value.CallTime_Story = System.DateTime.MinValue;
				break;
			case eBattleMode.BIGBOSS:
				kvp.Value.bBigBossCool = false;
				break;
			case eBattleMode.GUILDRAID:
				kvp.Value.bGuildRaidCool = false;
				break;
			}
		}
	}

	/// <summary>
	/// Ranking order: higher RaidScore, then more DonateHeart, then higher grade by enum value
	/// (MASTER above ELDER above MEMBER), then nickname ascending.
	/// </summary>
	public static int CompareGuildMember(SGuildMember g1, SGuildMember g2)
	{
		if(g1.RaidScore > g2.RaidScore)
			return -1;
		else if(g1.RaidScore < g2.RaidScore)
			return 1;

		if(g1.DonateHeart > g2.DonateHeart)
			return -1;
		else if(g1.DonateHeart < g2.DonateHeart)
			return 1;

		if(g1.GuildGrade > g2.GuildGrade)
			return -1;
		else if(g1.GuildGrade < g2.GuildGrade)
			return 1;
		return string.Compare(g1.nickName, g2.nickName);
	}

	public static int CompareGuildMemberHero(SGuildMember g1, SGuildMember g2)
	{
		if(g1.heroGrade > g2.heroGrade)
			return -1;
		else if(g1.heroGrade < g2.heroGrade)
			return 1;

		if(g1.heroLevel > g2.heroLevel)
			return -1;
		else if(g1.heroLevel < g2.heroLevel)
			return 1;

		// Takes the millions digit of heroIndex, for example 3105001 / 1000000 = 3 and 3 % 10 = 3;
		// this is compared after grade and level, with nickname as the final tie-break.
		int Awake1 = (g1.heroIndex / 1000000)%10;
		int Awake2 = (g2.heroIndex / 1000000)%10;

		if(Awake1 > Awake2)
			return -1;
		else if(Awake1 < Awake2)
			return 1;

		return string.Compare(g1.nickName, g2.nickName);
	}
}
