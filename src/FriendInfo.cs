using System;
using Is = Utility.Is;
using Go = Utility.Go;

/// <summary>
/// 친구 정보.
/// </summary>
public class FriendInfo
{
	public long		uid				= 0;		// 고유번호 (친구요청보낼 때 쓰임)
	public long		kakaoAppId		= 0;		// 카카오 앱아이디(친구요청보낼 때 쓰임)
    public int      db_index        = 0;            // 서버 DB Index
    public string	nickName        = null;		// 닉네임
	public int		AccountLevel;				// 계정 레벨
	public long		heroSeq			= 0;		// 영웅 시퀀스
	public int		heroIndex		= 0;		// 대표 영웅 인덱스
	public int		heroGrade		= 0;		// 대표 영웅 성급(초월단계)
	public int		heroLevel		= 0;		// 대표 영웅 레벨
	public int		heroTranscendLevel = 0;		// 대표 영웅 초월 레벨
	public int		heroDeckPoint	= 0;		// 대표 영웅 덱깍기 횟수
	public int		heroDeathKnightLevel = 0;	// 대표 영웅의 데스나이트 상태
	public byte		ArenaRank		= 0;		// 경기장 랭킹
	public byte		RaidRank		= 0;		// 레이드 랭금
	public string	GuildName		= null;		// 길드이름
	public DateTime LastConnectTime = DateTime.MinValue;	// 마지막 접속 시간
	public DateTime RecvHeartTime	= DateTime.MinValue;	// 하트 받은 시간
	public DateTime CanSendHeartTime = new DateTime();		// 하트 보낼 수 있는 시간
	public DateTime CallTime_Story	= DateTime.MinValue;	// 스토리 모드 호출 시간

	private enum eFriendType { Game, Facebook, Kakao }		// 친구 타입(SNS 별도분류하기위함)

	/// <summary>
	/// 하트 보내기까지의 쿨 시간 얻기
	/// </summary>
	public TimeSpan GetSendHeartCool()
	{
		// Can be negative once the send time has passed, because, unlike GetCoolTime, it is not
		// clamped at zero.
		TimeSpan Cool = CanSendHeartTime.Subtract(AccountInfo.ServerTime);

		return Cool;
	}

	/// <summary>
	/// 친구 영웅으로 호출 시 해당 친구의 쿨타임을 돌려준다. 단 스토리 모드만 체크
	/// </summary>
	public TimeSpan GetCoolTime(eBattleMode eMode)
	{
		switch( eMode )
		{
		case eBattleMode.STORY:
		case eBattleMode.EVENTMAP:
			// The cooldown runs from the last story call; for example, a call at 10:00 with a
			// 4-hour cooldown leaves 1h at 13:00.
			DateTime CoolTime = CallTime_Story.AddHours(ResFriendInfo.FriendStoryCoolTime);
			TimeSpan Cool = CoolTime.Subtract(AccountInfo.ServerTime);
			if(Cool < TimeSpan.Zero) Cool = TimeSpan.Zero;

			return Cool;
		default:
			{
				// 스토리, 이벤트 모드가 아니면 그냥 0 쿨타임 조오타!
				return TimeSpan.Zero;
			}
		}
	}
	/// <summary>
	/// 스토리르 위한 쿨타임을 정렬함 1차적으로는 쿨타임이며  그 담은 등금, 영웅레벨, 초월, 각성 순으로 정렬
	/// </summary>
	public static int SortStoryCoolTime(FriendInfo f1, FriendInfo f2)
	{
		// Friends with no cooldown come first; ties are broken by higher grade, level, transcend
		// and awake.
		if (f1.GetCoolTime(eBattleMode.STORY) < f2.GetCoolTime(eBattleMode.STORY))
			return -1;

		if (f1.GetCoolTime(eBattleMode.STORY) > f2.GetCoolTime(eBattleMode.STORY))
			return 1;

		if(f1.heroGrade > f2.heroGrade)
			return -1;
		
		if(f1.heroGrade < f2.heroGrade)
			return 1;

		if(f1.heroLevel > f2.heroLevel)
			return -1;
		
		if(f1.heroLevel < f2.heroLevel)
			return 1;
		
		if(f1.heroTranscendLevel > f2.heroTranscendLevel)
			return -1;
		
		if(f1.heroTranscendLevel < f2.heroTranscendLevel)
			return 1;

		// 각성을 체크한다
		int iHeroAwake1 = HeroInfo.GetHeroAwake(f1.heroIndex);
		int iHeroAwake2 = HeroInfo.GetHeroAwake(f2.heroIndex);
		if (iHeroAwake1 > iHeroAwake2)
			return -1;

		if (iHeroAwake1 < iHeroAwake2)
			return 1;

		return 0;
	}

	/// <summary>
	/// 기본적으로 하트 시간, 최근 접속 순으로 정렬.
	/// </summary>
	public static int SortFriendBase(FriendInfo f1, FriendInfo f2)
	{
		// Most recent heart first, then most recent connection, then nickname order;
		// DateTime.MinValue sorts last.
		if (f1.RecvHeartTime > f2.RecvHeartTime)
			return -1;
		
		if (f1.RecvHeartTime < f2.RecvHeartTime)
			return 1;

		if (f1.LastConnectTime > f2.LastConnectTime)
			return -1;
		
		if (f1.LastConnectTime < f2.LastConnectTime)
			return 1;

		return string.Compare (f1.nickName, f2.nickName);
	}
}


/// <summary>
/// 친구 리스트에 보여줄 타입만 정리해놓음
/// 주로 쿨타임에 관련된 정보는 사용하지 않는다.
/// </summary>
public class FriendInfo_Other
{
	public long uid = 0;
	public int db_index = 0;
	public string nickName;
	public int AccountLevel;
	public DateTime LastConnectTime;
	public int heroIndex;
	public	FriendInfo_Other()
	{
	}
}
