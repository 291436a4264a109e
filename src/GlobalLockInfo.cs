using UnityEngine;

public class GlobalLockInfo
{
	public enum CONTENTS_NAME
	{
		NONE = 0,
		HERO_EVOLUTION_RANDOM,	// 랜덤진화		// 실사용 안 함 // testmode
		HERO_MAXLEVEL_KEY,		// 소울스톤
		GUILDWAR,				// 길드대전
		DEATHKNIGHT,			// 데스나이트	// 실사용 안 함 // subvalue = 최고 층수 	// testmode
		COMBINATION,			// 융합
		PERSONALRAID,			// 개인레이드	// 실 사용 안 함.
		RESEARCH,				// 연구소
		ITEM_PULSSLOT,			// 고대룬		// testmode
		STORYMODE_MAP_OPEN,		// 악몽
		STORYMODE_HELL,			// 스토리모드 하드
		TREASUREMAP_HELL,		// 보물지도 하드
		SUMMON_POINT,			// 지명소환
		CONSTALLATIONPARTY_BUFF,// 별자리던전
		TREASUREMAP_AUTOMOVE,	// 보물지도 자동이동
		KABBALAH_HERO,			// 카발라
		ITEM_SPELL,				// 주문
		STATMASTERY,			// 마스터리
		ITEM_COMBINATION,		// 아이템 융합
		ALL_UNDRESS,			// 해탈진행		// testmode
		HEROSTORY,				// 영웅의 기억
		SPECIALENCHANT,			// 특수마법
		CONSTELLATION_DUNGEON, 	// 별자리던전
		HERODUNGEON,			// 영웅던전
		KABBALAH_EXPAND,		// 카발라확장
		HERODUNGEON_COIN,		// 영웅던전코인 // testmode
		WINNERSCUP,				// WINNER'S CUP
	}

	public CONTENTS_NAME lockType;
	/// <summary>
	/// The server sends an int; any value of 1 or more counts as locked, and 0 or a negative value
	/// counts as open.
	/// </summary>
	public bool isLock;			// 기본적으로 서버에서 받은 정보는 잠금 여부이므로 사용하기에는 불편하다. 클라이언트에서는 단순하게 bool 값으로 알려준다.
	public int subValue;
	public GlobalLockInfo(GlobalLockInfo.CONTENTS_NAME inType, int inLock, int inSubValue)
	{
		lockType = inType;
		isLock = (inLock >= 1) ? true : false;
		subValue = inSubValue;
	}
}
