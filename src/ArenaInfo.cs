using System;
using System.Collections.Generic;
using ClientNet;

public class SArenaRankInfo // 리그 로딩
{
	public int						iRank;					// 랭킹
	public long						UserSeq;
	public int						DbIndex;

	public int						iHeroIndex;				// 대표 영웅 인덱스
	public int						iHeroGrade;				// 대표 영웅 전직 차수
	public int						iHeroLevel;				// 대표 영웅 레벨
	public int						iHeroDeathKnightLevel;  // 대표영웅 각성 레벨

	public ResArenaLeague.eLeague	eLeague;				// (0 초급 1 중급 2 고급 3 특수 4 슈퍼특수 5 마스터)
	public int						iLevel;					// 리그 레벨
	public string					strNickName;			// 닉네임
	public string					strGuildName;			// 길드명

	public int						iTrophyCount;			// 트로피
	public int						iAtkCount;				// 공격회수
	public int						iDefCount;				// 방어회수

	public int						iBanHeroIndex;			// 금지된지
	/// <summary>
	/// Trophy count descending; equal counts return 0, so List.Sort leaves their order unspecified.
	/// </summary>
	public static int SortRank(SArenaRankInfo Rank1, SArenaRankInfo Rank2)
	{
		if (Rank1.iTrophyCount > Rank2.iTrophyCount)
			return -1;

		if (Rank2.iTrophyCount > Rank1.iTrophyCount)
			return 1;

		return 0;
	}

	/// <summary>
	/// Trophy count ascending.
	/// </summary>
	public static int SortRank_AscendingOrder(SArenaRankInfo Rank1, SArenaRankInfo Rank2)
	{
		if (Rank1.iTrophyCount < Rank2.iTrophyCount)
			return -1;

		if (Rank2.iTrophyCount < Rank1.iTrophyCount)
			return 1;

		return 0;
	}
}

public class SArenaNormalBattleInfo // 리그 로딩 - 일반 대전
{
	public long						UserSeq;
	public int						DbIndex;

	public int						iHeroIndex;				// 대표 영웅 인덱스
	public int						iHeroGrade;				// 대표 영웅 전직 차수
	public int						iHeroLevel;				// 대표 영웅 레벨
	public int						iHeroDeathKnightLevel;  // 대표영웅 각성 레벨

	public ResArenaLeague.eLeague	eLeague;				// (0 초급 1 중급 2 고급 3 특수 4 슈퍼특수 5 마스터)
	public int						iLevel;					// 리그 레벨
	public string					strNickName;			// 닉네임
	public string					strGuildName;			// 길드명

	public int						iTrophyCount;			// 트로피
	public int						iAtkCount;				// 공격회수
	public int						iDefCount;				// 방어회수

	public bool						bVictory;				// 승리가능여부

	public int						iBanHeroIndex;			// 금지된지
	/// <summary>
	/// Trophy count descending; ties compare equal.
	/// </summary>
	public static int SortRank(SArenaNormalBattleInfo Rank1, SArenaNormalBattleInfo Rank2)
	{
		if (Rank1.iTrophyCount > Rank2.iTrophyCount)
			return -1;

		if (Rank2.iTrophyCount > Rank1.iTrophyCount)
			return 1;

		return 0;
	}
}

public class SArenaInstructorBattleInfo // 리그 로딩 - 강사 대전
{
	public int						iIndex;					// 인덱스
	public bool						bFirstClear;			// 처음 클리어시 보상여부
	public DateTime					DtNextBattle;			// 다음 대전가능시간
}

public class SArenaHistoryInfo // 리그 로딩 - 전적
{
	public long						HistoryIndex;
	public long						UserSeq;
	public int						DbIndex;
	public bool						bDefenceSuccess;
	public int						iGetTrophyCount;

	public int						iHeroIndex;				// 대표 영웅 인덱스
	public int						iHeroGrade;				// 대표 영웅 전직 차수
	public int						iHeroLevel;				// 대표 영웅 레벨
	public int						iHeroDeathKnightLevel;	// 대표영웅 각성 레벨

	public ResArenaLeague.eLeague	eLeague;				// (0 초급 1 중급 2 고급 3 특수 4 슈퍼특수 5 마스터)
	public int						iLevel;					// 리그 레벨
	public string					strNickName;			// 닉네임
	public string					strGuildName;			// 길드명

	public int						iTrophyCount;			// 트로피
	public DateTime					DtRecordTime;			// 전투일
	public int						iAtkCount;				// 공격회수
	public int						iDefCount;				// 방어회수

	public bool						bRevengeSuccess;		// 복수 성공여부

	public int						iBanHeroIndex;			// 금지된지
}

/// <summary>
/// League arena state: a five-slot defence party, the opponent and ranking lists, and the battle
/// cooldowns.
/// </summary>
public class ArenaInfo
{
	public bool							bSetDefParty			= false;
	public PartyInfo.Formation			eFormation				= 0;
	public int							iBanHeroIndex			= 0;
	public long							lLeaderHeroSeq			= 0;
	public long[]						HeroSeq					= new long[5];

	public int							iBanHeroGrade			= 6;
	public float						fManaRegenPer			= 1f;

	public ResArenaLeague.eLeague		eBestLeague				= ResArenaLeague.eLeague.Beginner;
	public int							iBestTrophyCount		= 0;

	SArenaRankInfo						curMyInfo				= null;

	/// <summary>
	/// Setting a non-null value also copies its league into account.ArenaRank; setting null leaves
	/// ArenaRank as it was.
	/// </summary>
	public SArenaRankInfo				CurMyInfo
	{
		get { return curMyInfo; }
		set
		{
			curMyInfo = value;
			if (null != curMyInfo)
			{
				Singleton<AccountInfo>.instance.account.ArenaRank = curMyInfo.eLeague;
			}
		}
	}

	//리그 변동
	public NetWork_League_Load.eLeagueStatus		eLeagueChange			= NetWork_League_Load.eLeagueStatus.LEAGUE_NONE;

	public List<SArenaRankInfo>							ListLeagueRanking		= new List<SArenaRankInfo>();

	public List<SArenaNormalBattleInfo>					ListNormalBattle		= new List<SArenaNormalBattleInfo>();// 리그 로딩 - 일반 대전
	// ListNormalBattle 갱신 시간
	public DateTime										DtRefreshTime			= DateTime.MinValue;

	public int											iNomalAllClearBonusArenaPt		= 0;		// 다전 전체 클리어 보상 포인트

	public int											iClearLevel			= -1;
	// 일반 대전 배틀 쿨타임
	public Dictionary<int, DateTime>					DicBattleCoolTime	= new Dictionary<int, DateTime>();
	// 대전 가능 시간
	public TimeSpan TsRemainRefreshTime
	{ 
		get { return DtRefreshTime.Subtract(AccountInfo.ServerTime); }
	}
	// 강사 대전 클리어 레벨
	public List<int>									ListInstructorBattle	= new List<int>();

	// 대전 전체 기록
	public List<SArenaHistoryInfo>						ListHistory				= new List<SArenaHistoryInfo>();

	public List<SArenaRankInfo>							ListTopRanking			= new List<SArenaRankInfo>();	// 리그 TOP 명단
	public List<SArenaRankInfo>							ListFriendRanking		= new List<SArenaRankInfo>();	// 리그 친구 명단

	public int							iDmgAmplificationSecond		= 0;
	public float						fDmgAmplificationPer		= 0;


	/// <summary>
	/// Also sends the arena UI tabs back to their default tabs.
	/// </summary>
	public void Clear()
	{
		UIArenaMng.eLastTab = UIArenaMng.eArenaTab.MyLeage;
		UIArena_Battle.eArenaBattleLastTab = UIArena_Battle.eArenaBattleTab.Normal;
		UIArena_Rank.eArenaRankLastTab = UIArena_Rank.eArenaRankTab.TopRanking;
		bSetDefParty = false;
		eFormation = PartyInfo.Formation.FormationA;
		iBanHeroIndex = 0;
		lLeaderHeroSeq = 0;
		Array.Clear(HeroSeq, 0, HeroSeq.Length);
		eBestLeague = ResArenaLeague.eLeague.Beginner;
		iBestTrophyCount = 0;
		CurMyInfo = null;
		eLeagueChange= NetWork_League_Load.eLeagueStatus.LEAGUE_NONE;
		ListLeagueRanking.Clear();
		ListNormalBattle.Clear();
		DtRefreshTime = DateTime.MinValue;
		iNomalAllClearBonusArenaPt = 0;
		iClearLevel = -1;
		DicBattleCoolTime.Clear();
		ListInstructorBattle.Clear();
		ListHistory.Clear();
		ListTopRanking.Clear();
		ListFriendRanking.Clear();
	}
	//---------------------------------------------------------------------
	public void SyncMyDefPartyServerToClient(eBattleMode BattleMode)
	{
		Singleton<AccountInfo>.instance.PartyManager.ChangePartyType(BattleMode);
		Singleton<AccountInfo>.instance.PartyManager.party.RemoveAllSlot();

		Singleton<AccountInfo>.instance.PartyManager.party.SetFormation(eFormation);
		// Sets the ban selection that the party UI shows, so the selector opens on the stored ban.
		UIParty_SelectBanHero.iSelectedBanHeroIndex = iBanHeroIndex;
		Singleton<AccountInfo>.instance.PartyManager.party.SetLeaderHero(lLeaderHeroSeq);

		for (int index = 0; index < HeroSeq.Length; index++)
		{
			Singleton<AccountInfo>.instance.PartyManager.party.AddPartySlot(HeroSeq[index]);
		}
	}
	//---------------------------------------------------------------------
	public void MakeInstructorList()
	{
		int max_level = iClearLevel + 1 - 10;//강사전 시작 레벨 min인덱스
		max_level = UnityEngine.Mathf.Max(0, max_level);
		// If GetMaxArenaInstructorLevel is below 10 the start goes negative, because this Min runs
		// after the clamp to 0.
		max_level = UnityEngine.Mathf.Min(max_level, Singleton<ResourceManager>.instance.GetMaxArenaInstructorLevel() - 10);//강사 10명

		int InstructorCount = Math.Min(iClearLevel + 1, 10);
		ListInstructorBattle.Clear();
		for (int i = 1; i <= InstructorCount; i++)
			ListInstructorBattle.Add(max_level + i);
	}
	//---------------------------------------------------------------------
	public bool IsHeroInDefParty(long lHeroSeq)
	{
		if (false == bSetDefParty)
			return false;

		for (int index = 0; index < HeroSeq.Length; index++)
		{
			if (HeroSeq[index] != lHeroSeq)
				continue;
			return true;
		}
		return false;
	}

	//---------------------------------------------------------------------
	public bool CanEvolutionByBanned(long InHeroSeq)
	{
		//금지된지가 없다면 무조건 진화할 수 있다.
		if (iBanHeroIndex == 0)
			return true;

		//현재 진화대상인 영웅이 방어 파티에 없으면 진화 할 수 있다.
		if (IsHeroInDefParty(InHeroSeq) == false)
			return true;

		//없는 영웅이면 진화 못한다.
		if (Singleton<AccountInfo>.instance.Heroes.ContainsKey(InHeroSeq) == false)
			return false;

		HeroInfo hero_info = Singleton<AccountInfo>.instance.Heroes[InHeroSeq];

		//금지 영웅 리소스를 받아 온다.
		ResCreature ban_res = Singleton<ResourceManager>.instance.GetResCreature(iBanHeroIndex);

		//현재 진화대상인 영웅의 리소스를 받아온다.
		ResCreature my_hero_res = Singleton<ResourceManager>.instance.GetResCreature(hero_info.heroIndex);

		if (ban_res == null || my_hero_res == null)
			return false;

		//서로의 체인이 다르면 당연히 진화 할수 있다.
		if(ban_res.UpgradeID != my_hero_res.UpgradeID)
			return true;

		//체인이 같으면 진화 후 차수가 금지된 차수보다 낮은지 확인한다.
		if( hero_info.grade+1 < Singleton<AccountInfo>.instance.Arena.iBanHeroGrade)
			return true;//진화 가능

		//체인이 같으면서 경기장 밴된 차수 이상이다.
		return false;
	}
}
