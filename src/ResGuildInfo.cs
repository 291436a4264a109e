using UnityEngine;

public class ResGuildInfo
{
	public int MaxGuildMemeber;			// 길드 최대 인원
	public int MaxGuildWaiting;			// 길드 가입 요청 최대 인원
	public int HeartDonation;			// 하트 하루에 기부받는 수
	public int HeartCool;				// 하트 기부 쿨타임 (시간)
	public int GuildMakeCost;			// 길드 생성 비용
	/// <summary>
	/// The raid window runs from the start weekday and hour to the end weekday and hour, in server
	/// time. Both default to Saturday at 5.
	/// </summary>
	public System.DayOfWeek RaidStartWeek = System.DayOfWeek.Saturday;	// 레이드 기간 시작 요일
	public int RaidStartHour = 5;
	public System.DayOfWeek RaidEndWeek = System.DayOfWeek.Saturday;	// 레이드 기간 끝 요일
	public int RaidEndHour = 5;

	public int RaidSumCount;			// 레이드 횟수
	public int RaidJoinMax;				// 레이드 참여 가능 횟수
	public int PracticeRaidJoinMax;		// 연습모드 레이드 참여 가능
	public ResGuildReward[] HeartReward;
	/// <summary>
	/// Both values are hours, added to the boss time in SBigBossInfo.tsRemainTime.
	/// </summary>
	public int iBigBossRemainTime_Find;
	public int iBigBossRemainTime_Open;
	public int GuildOutMax;				// 길드 탈퇴 한 달 금지
	public bool isEnabledOpenPratice = false;	// 열림여부 스위치
}
