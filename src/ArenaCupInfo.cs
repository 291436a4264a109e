/*
 * Holds the client's arena cup state: per-user tournament rows with comparers for sorting them,
 * weekly ban picks, round time windows keyed by period, and the player's defense party as seven
 * hero sequences with a parallel bot flag array. Round windows are filled through AddRoundPeriod
 * and then checked against AccountInfo.ServerTime. CheckDoingRound also moves an ended window
 * forward by one week. The point properties send reads and writes to the field for the current
 * round, chosen by the eLastRound of the ArenaCup held on the AccountInfo singleton.
 * UpdateMyUserInfo and SyncMyDefPartyServerToClient copy the stored defense party into the local
 * user's row and into the party manager.
 */
using System;
using System.Collections.Generic;
using Utility;
using ClientNet;

// 리스트 기능을 이용한 데이터
//==========================================================================
public class ArenaCupUserInfo
{
	/// <summary>
	/// One hero of a user's party as shown in the cup lists; ComparePartySlot orders these
	/// ascending by party slot, and equal slots compare as 0.
	/// </summary>
	public class SHeroInfo
	{
		public int					iHeroIndex;
		public int					iPartySlot;
		public int					iGrade;
		public int					iLevel;
		public int					iDeathKnightLevel;

		//---------------------------------------------------------------------
		public SHeroInfo(int InHeroIndex, int InPartySlot, int InGrade, int InLevel, int InDeathKnightLevel)
		{
			iHeroIndex			= InHeroIndex;
			iPartySlot			= InPartySlot;
			iGrade				= InGrade;
			iLevel				= InLevel;
			iDeathKnightLevel	= InDeathKnightLevel;
		}

		//---------------------------------------------------------------------
		public static int ComparePartySlot(SHeroInfo lhs, SHeroInfo rhs)
		{
			if (lhs.iPartySlot < rhs.iPartySlot)
				return -1;
			else if (lhs.iPartySlot > rhs.iPartySlot)
				return 1;
			return 0;
		}
	}
	/// <summary>
	/// Extra detail for a user row; UpdateMyUserInfo creates an empty one for the local user when
	/// it is missing but fills none of its fields.
	/// </summary>
	public class SDetailInfo
	{
		public int						party_ver;
		public int						canAtkCount;
		public int						bestHitScore;
		public PartyInfo.Formation		eFormation;
		public long						lLeaderHeroSeq;
		public long[]					HeroSeq;
		public bool[]					HeroIsBot;
		public Dictionary<long, HeroInfo>	DicHeros;
		public KabbalahInfo					mKabbalahInfo;
	}
	public SDetailInfo				DetailInfo;

	public long						uid;
	public int						db_index;
	public string					userName;

	public int						iCurPoint;
	public int						iCurRank;

	public int						iMatchNum;		// 다른상대 대전 카운트

	public int						iArenaGrade;	// 리그 등급

	public int						iRoundOf16GroupNum;	// 16강 조번호

	public int						iLevel;

	/// <summary>
	/// For the local user's row this is copied from the account's cup state by UpdateMyUserInfo.
	/// </summary>
	public ArenaCupInfo.ERoundState	eLastRound	= ArenaCupInfo.ERoundState.None;

	/// <summary>
	/// Rebuilt from scratch by UpdateMyUserInfo; each entry keeps its party slot index, so skipped
	/// slots leave gaps in the slot numbers.
	/// </summary>
	public List<SHeroInfo>			ListHeroInfo = new List<SHeroInfo>();

	//---------------------------------------------------------------------
	public static int CompareTrophyPoint(ArenaCupUserInfo lhs, ArenaCupUserInfo rhs)
	{
		// Orders by match count descending, then group number ascending, then by name with
		// string.Compare. For example, users with iMatchNum 3 and 1 sort the 3 first, and only
		// ties on both numbers fall to the name.
		if (lhs.iMatchNum > rhs.iMatchNum)
			return -1;
		else if (lhs.iMatchNum < rhs.iMatchNum)
			return 1;

		if (lhs.iRoundOf16GroupNum < rhs.iRoundOf16GroupNum)
			return -1;
		else if (lhs.iRoundOf16GroupNum > rhs.iRoundOf16GroupNum)
			return 1;

		return string.Compare(lhs.userName, rhs.userName);
	}
	//---------------------------------------------------------------------
	public static int CompareMatchNum(ArenaCupUserInfo lhs, ArenaCupUserInfo rhs)
	{
		// Uses the same keys as CompareTrophyPoint, but match count is ascending here; group
		// number and name order are unchanged.
		if (lhs.iMatchNum < rhs.iMatchNum)
			return -1;
		else if (lhs.iMatchNum > rhs.iMatchNum)
			return 1;
		if (lhs.iRoundOf16GroupNum < rhs.iRoundOf16GroupNum)
			return -1;
		else if (lhs.iRoundOf16GroupNum > rhs.iRoundOf16GroupNum)
			return 1;
		return string.Compare(lhs.userName, rhs.userName);
	}
}

/// <summary>
/// Two banned hero indices for the current week and two for the next; each array is fixed at two
/// entries, matching the two-argument setters and getters.
/// </summary>
public class ArenaCupBanPick
{
	public int[]	iThisWeekHeroIndex	= new int[2];
	public int[]	iNextWeekHeroIndex	= new int[2];
}

public class ArenaCupPeriod
{
	public DateTime		dtStartTime;
	public DateTime		dtEndTime;
}

public class ArenaCupInfo
{
	/// <summary>
	/// Keys for round windows in DicRoundPeriod; the round values 16, 8, 4 and 2 equal those of
	/// ERoundState for the same round, and Apply is 100 in both.
	/// </summary>
	public enum EPeriod
	{
		Apply		= 100,
		RoundOf16	= 16,
		QuarterFinals= 8,
		SemiFinals	= 4,
		Final		= 2,
		
		Max			= 5
	}

	public enum EUserState
	{
		None = 0,
		Apply,
		NoApply,
		Registered,
		CantBattle,
		Battle,
		Visit,
	}

	public enum ERoundState
	{
		None		= 0,
		RoundOf16	= 16,
		QuarterFinals= 8,
		SemiFinals	= 4,
		Final		= 2,
		Winner		= 1,

		Apply		= 100
	}

	public enum ELeagueRank
	{
		Waiting		= -1,
		None		= 0,
		Beginer		= 1,
		Bronze		= 2,
		Silver		= 3,
		Gold		= 4,
		Platinum	= 5,
		Diamond		= 6,
		Master		= 7,
	}
	public ELeagueRank	eLeagueRank		= ELeagueRank.Beginer;

	/// <summary>
	/// Gates IsHeroInDefParty: while this is false, no hero counts as being in the defense party.
	/// </summary>
	public bool					bSetDefParty		= false;
	public PartyInfo.Formation	eFormation			= 0;
	public long					lLeaderHeroSeq		= 0;
	/// <summary>
	/// Seven defense slots; HeroIsBot[i] marks whether HeroSeq[i] is a guild war bot id looked up
	/// through FindGuildWarBot rather than a key into AccountInfo.Heroes.
	/// </summary>
	public long[]				HeroSeq				= new long[7];
	public bool[]				HeroIsBot			= new bool[7];
	public int					iLeagueGrade		= (int)ResArenaLeague.eLeague.Beginner;
	public ERoundState			eLastRound			= ERoundState.None;

	public int					iRoundOf16GroupNum	= 0;

	public int					iRoundOf16Rank		= 0;	// 16강
	public int					iRoundOf16Point		= 0;	// 16강 라운드 점수
	public int					iQuarterFinalsPoint	= 0;    // 8강 최종 포인트
	public int					iQuarterFinalsMatchNum=0;
	public int					iSemiFinalsPoint	= 0;	// 4강 최종 포인트
	public int					iSemiFinalsMatchNum = 0;
	public int					iFinalPoint			= 0;	// 결승 최종 포인트

	
	public int					iBestHitPoint		= 0;	// 최대타격
	
	// 최종 점수
	public int					iArenaCupPoint
	{
		// Picks the point field for the round in the account's ArenaCup.eLastRound, not this
		// instance's own eLastRound. Any round other than 16, 8 or 4 (None, Final, Winner, Apply)
		// maps to iFinalPoint. For example, with eLastRound QuarterFinals, a read returns
		// iQuarterFinalsPoint.
		get			
		{
			if (Singleton<AccountInfo>.instance.ArenaCup.eLastRound == ERoundState.RoundOf16)
				return iRoundOf16Point;
			else if (Singleton<AccountInfo>.instance.ArenaCup.eLastRound == ERoundState.QuarterFinals)
				return iQuarterFinalsPoint;
			else if (Singleton<AccountInfo>.instance.ArenaCup.eLastRound == ERoundState.SemiFinals)
				return iSemiFinalsPoint;
			else
				return iFinalPoint;
		}
		// Writes go to the same field the getter reads, so a set followed by a get within the same
		// round returns the value that was set.
		set	
		{
			if (Singleton<AccountInfo>.instance.ArenaCup.eLastRound == ERoundState.RoundOf16)
				iRoundOf16Point = value;
			else if (Singleton<AccountInfo>.instance.ArenaCup.eLastRound == ERoundState.QuarterFinals)
				iQuarterFinalsPoint = value;
			else if (Singleton<AccountInfo>.instance.ArenaCup.eLastRound == ERoundState.SemiFinals)
				iSemiFinalsPoint = value;
			else
				iFinalPoint = value;
		}
	}

	public int					iHitBestArenaCupPoint
	{
		get			
		{
			// In the round of 16 the best-hit score is used; in any other round this falls back to
			// iArenaCupPoint and so to that round's point field.
			if (Singleton<AccountInfo>.instance.ArenaCup.eLastRound == ERoundState.RoundOf16)
				return iBestHitPoint;
			else
				return iArenaCupPoint;
		}
		set	
		{
			if (Singleton<AccountInfo>.instance.ArenaCup.eLastRound == ERoundState.RoundOf16)
				iBestHitPoint = value;
			else
				iArenaCupPoint = value;
		}
	}

	/// <summary>
	/// Filled by AddRoundPeriod and emptied by Clear; dicRoundPeriod hands out this live
	/// dictionary, so callers see and can change its period objects.
	/// </summary>
	Dictionary<EPeriod, ArenaCupPeriod>	DicRoundPeriod = new Dictionary<EPeriod, ArenaCupPeriod>();
	public Dictionary<EPeriod, ArenaCupPeriod>	dicRoundPeriod
	{
		get { return DicRoundPeriod; }
	}

	ArenaCupBanPick				mHeroBanPick = new ArenaCupBanPick();

	//---------------------------------------------------------------------
	public void Clear()
	{
		// Resets the round windows and the defense party; ban picks, points, league and round
		// state are left as they are.
		DicRoundPeriod.Clear();
		bSetDefParty = false;
		lLeaderHeroSeq = 0;
		Array.Clear(HeroSeq, 0, HeroSeq.Length);
		Array.Clear(HeroIsBot, 0, HeroIsBot.Length);
	}
	//---------------------------------------------------------------------
	public void AddRoundPeriod(EPeriod InType, DateTime InStartTime, DateTime InEndTime)
	{
		// Creates the entry once and then overwrites its times, so repeated calls for one period
		// update it in place.
		if (false == DicRoundPeriod.ContainsKey(InType))
		{
			DicRoundPeriod.Add(InType, new ArenaCupPeriod());
		}

		DicRoundPeriod[InType].dtStartTime = InStartTime;
		DicRoundPeriod[InType].dtEndTime = InEndTime;
	}
	//---------------------------------------------------------------------
	public bool CheckDoingRound(EPeriod InType)
	{
		// Periods that were never added always count as not running.
		if (false == DicRoundPeriod.ContainsKey(InType))
			return false;

		// An ended window is moved forward by exactly seven days, once, and the change is kept.
		// For example, a window that ended two days ago becomes next week's window, and the test
		// below yields false until it starts. A window more than a week old still lies in the past
		// after one shift.
		if (DicRoundPeriod[InType].dtEndTime < AccountInfo.ServerTime)
		{
			DicRoundPeriod[InType].dtStartTime = DicRoundPeriod[InType].dtStartTime.AddDays(7);
			DicRoundPeriod[InType].dtEndTime = DicRoundPeriod[InType].dtEndTime.AddDays(7);
		}

		// Both bounds are inclusive.
		if (DicRoundPeriod[InType].dtStartTime <= AccountInfo.ServerTime && AccountInfo.ServerTime <= DicRoundPeriod[InType].dtEndTime)
			return true;

		return false;
	}
	//---------------------------------------------------------------------
	public TimeSpan GetRoundStartLeftTime(EPeriod InType)
	{
		// The dictionary indexer throws KeyNotFoundException if the period was never added; the
		// span is negative once the start has passed.
		TimeSpan left_time = DicRoundPeriod[InType].dtStartTime - AccountInfo.ServerTime;
		return left_time;
	}
	//---------------------------------------------------------------------
	public TimeSpan GetRoundEndLeftTime(EPeriod InType)
	{
		TimeSpan left_time = DicRoundPeriod[InType].dtEndTime - AccountInfo.ServerTime;
		return left_time;
	}
	
	//---------------------------------------------------------------------
	public void SetThisWeekBanPick(int InHeroIndex1, int InHeroIndex2)
	{
		// Only indices 0 and 1 exist; each call overwrites the whole pair.
		mHeroBanPick.iThisWeekHeroIndex[0] = InHeroIndex1;
		mHeroBanPick.iThisWeekHeroIndex[1] = InHeroIndex2;
	}
	//---------------------------------------------------------------------
	public void SetNextWeekBanPick(int InHeroIndex1, int InHeroIndex2)
	{
		mHeroBanPick.iNextWeekHeroIndex[0] = InHeroIndex1;
		mHeroBanPick.iNextWeekHeroIndex[1] = InHeroIndex2;
	}
	//---------------------------------------------------------------------
	public void GetThisWeekBanPick(out int oHeroIndex1, out int oHeroIndex2)
	{
		oHeroIndex1 = mHeroBanPick.iThisWeekHeroIndex[0];
		oHeroIndex2 = mHeroBanPick.iThisWeekHeroIndex[1];
	}
	//---------------------------------------------------------------------
	public void GetNextWeekBanPick(out int oHeroIndex1, out int oHeroIndex2)
	{
		oHeroIndex1 = mHeroBanPick.iNextWeekHeroIndex[0];
		oHeroIndex2 = mHeroBanPick.iNextWeekHeroIndex[1];
	}
	//---------------------------------------------------------------------
	public bool IsExistBanHero()
	{
		long		HeroUId			= 0;
		ResCreature res_creature	= null;
		// Walks party slots 0 to 6, taking the count from HeroSeq.Length, of the party manager's
		// current party rather than HeroSeq itself, and turns each slot id into a creature
		// resource.
		for (int index = 0; index < HeroSeq.Length; index++)
		{
			HeroUId = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(index, false);
			if (-10000 > HeroUId)//guildwar bot (-10001, 10000)
				res_creature = Singleton<ResourceManager>.instance.GetResCreature(Singleton<AccountInfo>.instance.PartyManager.party.GetFriendHeroIndex(HeroUId));
			else if (Singleton<AccountInfo>.instance.Heroes.ContainsKey(HeroUId))
				res_creature = Singleton<ResourceManager>.instance.GetResCreature(Singleton<AccountInfo>.instance.Heroes[HeroUId].heroIndex);

			if (null != res_creature)
			{
				for (int ban_index = 0; ban_index < mHeroBanPick.iThisWeekHeroIndex.Length; ban_index++)
				{
					// Compares each ban entry with the creature's UpgradeID rather than with its
					// hero index.
					if (mHeroBanPick.iThisWeekHeroIndex[ban_index] == res_creature.UpgradeID)
						return true;
				}
			}
		}
		return false;
	}
	//---------------------------------------------------------------------
	public void UpdateMyUserInfo()
	{
		// Finds the local user's row in ArenaCupDatas by matching uid with the network user
		// sequence; if there is no such row, nothing is changed.
		ArenaCupUserInfo user_info = null;
		for (int i = 0; i < Singleton<ArenaCupDatas>.instance.ListUserInfo.Count; i++)
		{
			if (Singleton<ArenaCupDatas>.instance.ListUserInfo[i].uid == Singleton<NetWorkObject>.instance.m_UserSeq)
			{
				user_info = Singleton<ArenaCupDatas>.instance.ListUserInfo[i];
				break;
			}
		}
		if (null != user_info)
		{
			if (null == user_info.DetailInfo)
				user_info.DetailInfo = new ArenaCupUserInfo.SDetailInfo();

			user_info.eLastRound		= Singleton<AccountInfo>.instance.ArenaCup.eLastRound;
			user_info.iArenaGrade		= (int)Singleton<AccountInfo>.instance.account.ArenaRank;
			user_info.uid				= Singleton<NetWorkObject>.instance.m_UserSeq;
			user_info.db_index			= Singleton<NetWorkObject>.instance.m_db_index;
			user_info.userName			= Singleton<AccountInfo>.instance.account.Nickname;

			// Cleared before refilling so heroes removed from the defense party do not linger in
			// the row.
			user_info.ListHeroInfo.Clear();

			long hero_seq				= 0;
			for (int index = 0; index < HeroSeq.Length; index++)
			{
				hero_seq = HeroSeq[index];

				// Bots come from guild war bot data with an awakening level of 0; non-bot ids
				// missing from AccountInfo.Heroes add no entry.
				if (true == HeroIsBot[index])
				{
					SGuildWarBot bot_info = Singleton<ResourceManager>.instance.FindGuildWarBot(hero_seq);
					user_info.ListHeroInfo.Add(new ArenaCupUserInfo.SHeroInfo(bot_info.hero_index, index, bot_info.grade, bot_info.level, 0));
				}
				else if (Singleton<AccountInfo>.instance.Heroes.ContainsKey(hero_seq))
				{
					HeroInfo hero_info = Singleton<AccountInfo>.instance.Heroes[hero_seq];
					user_info.ListHeroInfo.Add(new ArenaCupUserInfo.SHeroInfo(hero_info.heroIndex, index, hero_info.grade, hero_info.level, hero_info.DeathKnightLevel));
				}
			}
		}
	}
	//---------------------------------------------------------------------
	public void SyncMyDefPartyServerToClient(eBattleMode BattleMode)
	{
		// The mode is switched before the slots are emptied and refilled, so those calls apply to
		// whatever party the manager exposes after the switch.
		Singleton<AccountInfo>.instance.PartyManager.ChangePartyType(BattleMode);
		Singleton<AccountInfo>.instance.PartyManager.party.RemoveAllSlot();

		Singleton<AccountInfo>.instance.PartyManager.party.SetFormation(eFormation);
		Singleton<AccountInfo>.instance.PartyManager.party.SetLeaderHero(lLeaderHeroSeq);

		for (int hero = 0; hero < HeroSeq.Length; hero++)
		{
			// Real heroes are added by sequence. A bot first gets a friend slot from its dummy uid
			// and hero index, and is placed only when that call returns a slot of 0 or more.
			if (false == HeroIsBot[hero])//real user
			{
				Singleton<AccountInfo>.instance.PartyManager.party.AddPartySlot(HeroSeq[hero]);
			}
			else//bot
			{
				SGuildWarBot bot_info = Singleton<ResourceManager>.instance.FindGuildWarBot(HeroSeq[hero]);

				int party_slot = Singleton<AccountInfo>.instance.PartyManager.party.AddFriendPartySlot(FriendHeroInfo.EType.NONE, bot_info.dummy_uid, bot_info.hero_index);
				if (0 <= party_slot)
					Singleton<AccountInfo>.instance.PartyManager.party.AddPartySlot(party_slot, bot_info.dummy_uid);
			}
		}
	}
	//---------------------------------------------------------------------
	public bool IsHeroInDefParty(long lHeroSeq)
	{
		// Returns false whenever no defense party is set, even if HeroSeq still holds ids.
		if (false == bSetDefParty)
			return false;

		for (int index = 0; index < HeroSeq.Length; ++index)
		{
			if (HeroSeq[index] != lHeroSeq)
				continue;
			return true;
		}
		return false;
	}
	//---------------------------------------------------------------------
	public bool IsExistSoldierInDefParty()
	{
		// Reads the account singleton's ArenaCup flags rather than this instance's, and returns
		// true as soon as any slot is a bot.
		for (int i=0;i< Singleton<AccountInfo>.instance.ArenaCup.HeroIsBot.Length; ++i)
		{
			if(Singleton<AccountInfo>.instance.ArenaCup.HeroIsBot[i] == true)
			{
				return true;
			}
		}
		return false;
	}
	//---------------------------------------------------------------------
	public bool IsRoundPeriod(EPeriod InType)
	{
		// Same inclusive window test as CheckDoingRound, but without moving an ended window
		// forward, so it changes nothing.
		if (DicRoundPeriod.ContainsKey(InType)
			&& DicRoundPeriod[InType].dtStartTime <= AccountInfo.ServerTime 
			&& AccountInfo.ServerTime <= DicRoundPeriod[InType].dtEndTime)
		{
			return true;
		}
		return false;
	}
}
