/*
 * Tracks a guild big boss through None, Find and Open, with DtTime marking when the current phase
 * began. The time left comes from the phase's hour length in the guild resource. Entry is allowed
 * only for the finder during Find, and for anyone while more than 2 seconds of Open remain.
 */
using System;

public class SBigBossInfo
{
	public enum eStatus
	{
		None,
		Find,
		Open,
		NULL = None,
	}

	public eStatus Status;
	public int iContinent;
	public long iBossIndex;
	public DateTime DtTime; // 최근 소환 시간
	public long FinderSeq;
	public string FinderName;

	public TimeSpan tsRemainTime
	{
		get
		{
			if(Status == eStatus.None)
				return TimeSpan.Zero;

			int iRemainTime = Singleton<ResourceManager>.instance.GetResGuildInfo().iBigBossRemainTime_Find;
			if(Status == eStatus.Open)
				iRemainTime = Singleton<ResourceManager>.instance.GetResGuildInfo().iBigBossRemainTime_Open;

			// If the Open length were 24 hours and DtTime were 10:00, the boss would stay open
			// until 10:00 the next day; after that zero is returned rather than a negative span.
			DateTime dtRemain = DtTime.AddHours(iRemainTime);

			if(dtRemain < AccountInfo.ServerTime)
				return TimeSpan.Zero;

			return dtRemain.Subtract(AccountInfo.ServerTime);
		}
	}

	public bool IsCanEnter
	{
		get
		{
			if(Status == eStatus.None)
				return false;

			// 내가 발견자
			if(Status == eStatus.Find)
				return FinderSeq == Singleton<NetWorkObject>.instance.m_UserSeq;

			// 타인이 발견자
			return tsRemainTime.TotalSeconds > 2;
		}
	}

	public void Clear()
	{
		Status = eStatus.None;
		iContinent = 0;
		iBossIndex = 0;
		DtTime = DateTime.MinValue;
		FinderSeq = 0;
		FinderName = string.Empty;
	}

	public void Found(int InContinent)
	{
		Status = eStatus.Find;
		FinderSeq = Singleton<NetWorkObject>.instance.m_UserSeq;
		DtTime = AccountInfo.ServerTime;
		FinderName = Singleton<AccountInfo>.instance.account.Nickname;
		iContinent = InContinent;
	}

	public bool IsIFound()
	{
		if(Status == eStatus.Find && FinderSeq == Singleton<NetWorkObject>.instance.m_UserSeq)
			return true;

		return false;
	}

	// 내가 찾은 것이라면 즉시 입장 가능하도록 처리 (타인이 찾은 것은 시간 지나기 전에는 빅보스 던전으로 이동 못함)
	public void CheckEnter_IFound()
	{
		if(Status != eStatus.Find)		return;
		if(FinderSeq != Singleton<NetWorkObject>.instance.m_UserSeq)	return;

		// Restarting DtTime gives the finder a full Open window counted from this moment.
		Status = eStatus.Open;
		DtTime = AccountInfo.ServerTime;
	}
}
