/*
 * Carries one guild member's profile, hero summary and raid stats, plus per-mode cooldown state
 * that GetCoolTime turns into a remaining TimeSpan.
 */
using UnityEngine;
using System;

public class SGuildMember
{
	public long uid;
	public int DbIndex;
	public string nickName;
	public long heroSeq;
	public int heroIndex;
	public int heroGrade;
	public int heroLevel;
	public int heroTranscendLevel;
	public int heroRentalCost;
	public GuildInfo.eMemberGrade GuildGrade;
	public byte ArenaRank;
	public byte RaidRank;
	public long RaidScore;
	public byte RaidPlayCount;
	public string ConnectTime;
	public int AccountLevel;
	public int heroDeathKnightLevel;

	public int DonateHeart;		// 기부한 하트
	public bool bBigBossCool;	// 빅보스 기획지속에 사용할 쿨타임 체크
	public bool bGuildRaidCool;	// 길드레이드 쿨타임 체크

	public System.DateTime CallTime_Story;

	public TimeSpan GetCoolTime(eBattleMode eMode)
	{
		switch(eMode)
		{
		case eBattleMode.STORY:
		case eBattleMode.EVENTMAP:
			{
				// STORY and EVENTMAP share the story call time: if the cool time were 12 hours and
				// the last call were 5 hours ago, 7 hours would remain; the result never goes
				// negative.
				System.DateTime dtCool = CallTime_Story.AddHours(ResFriendInfo.FriendStoryCoolTime);
				TimeSpan tsRemain = dtCool.Subtract(AccountInfo.ServerTime);
				if(tsRemain < TimeSpan.Zero)
					tsRemain = TimeSpan.Zero;
				return tsRemain;
			}
		case eBattleMode.BIGBOSS:
			return bBigBossCool ? TimeSpan.MaxValue : TimeSpan.Zero;
		case eBattleMode.GUILDRAID:
			return bGuildRaidCool ? TimeSpan.MaxValue : TimeSpan.Zero;
		}

		return TimeSpan.Zero;
	}

	public bool CheckConnection(int CheckOverDay=7)
	{
		System.DateTime dt = System.DateTime.MinValue;

		// A ConnectTime that cannot be parsed becomes DateTime.MinValue, so the member counts as
		// away for at least CheckOverDay days.
		if(System.DateTime.TryParse(ConnectTime, out dt) == false)
			dt = System.DateTime.MinValue;

		TimeSpan overTime = AccountInfo.ServerTime.Subtract(dt);

		return overTime.TotalDays >= CheckOverDay;
	}
}
