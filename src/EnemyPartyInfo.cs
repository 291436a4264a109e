using System;
using System.Collections.Generic;

/// <summary>
/// 상대 파티정보
/// : 서버로부터 받은 상대 파티의 정보를 저장하는 객체.
/// 서버로부터 받은 상태 그대로 저장해 사용.
/// </summary>
public class EnemyPartyInfo
{
	public enum eEnemyParty
	{
		ArenaNormal,		// 경기장
		ArenaInstructor,	// 경기장 강사(NPC 파티)
		ArenaFriendly,		// 경기장 친선전
		GuildWar,			// 타이탄의 탑
		ArenaCup,			// 아레나 컵[통합경기장]
		Arena = ArenaNormal,
		Hostile = ArenaNormal,
	};

	public eEnemyParty			ePartyKind;
	public long					UserSeq			= 0;
	public int					UserDbIndex		= 0;
	public	int				iLevel			= 0;
	public	string			strUserName;
	public	long			lLeaderHeroSeq	= 0;		// Leader uid
	public	long[]			HeroSeq			= null;		// hero uid
	public	bool[]			HeroIsBot		= null;		// hero isBot flag
	/// <summary>
	/// Set by InitParty from the party kind; the note says the server may lower it.
	/// </summary>
	public	int				iMaxPartyCount	= 0;		// 서버에서 줄어들 수 있음
	public DateTime			DtRecvTime		= DateTime.MinValue;
	public	int				iTrophy			= 0;
	public	PartyInfo.Formation eFormation;
	public Dictionary<long, HeroInfo> Heroes = new Dictionary<long, HeroInfo>();
	public KabbalahInfo	Kabbalah = new KabbalahInfo();
	public ConstellationBuff ConstellationBuffInfo = new EnemyConstellationBuff();
	public int				iBanHeroIndex	= 0;		// 밴 당할 대상 영웅 인덱스
	public long				HistoryIndex	= 0;		// 히스토리 인덱스
	public ResArenaLeague.eLeague eLeague;
	public int				iWinTrophy		= 0;			// 승리시 얻게되는 트로피 획득량
	public int				iLoseTrophy		= 0;			// 패배시 잃게 되는 트로피 감소량
	public int				iPartyVer		= 0;
	public int				iPower			= 0;
	public string			GuildName;
	public int				GuildMarkIndex = 0;
	public int				GuildBgIndex = 0;
	public int				GuildLineIndex = 0;
	public int				GuildColorIndex = 0;

	public int				iAvgHeroPower
	{
		get
		{
			// Every kind except GuildWar returns 1, and the result is never below 1, so it is safe
			// to divide by.
			if (ePartyKind != eEnemyParty.GuildWar)
				return 1;

			if (HeroSeq == null)
				return 1;

			int power = 0;
			for (int i = 0; i < HeroSeq.Length; ++i)
				power += GetHeroPower(HeroSeq[i]);

			float iHeroCount = 0;
			// Integer division truncates before the float conversion; for example, a total of 1003
			// over 10 heroes gives 100.
			if (HeroSeq.Length > 0)
				iHeroCount = power / HeroSeq.Length;
			
			return UnityEngine.Mathf.FloorToInt (iHeroCount) > 0 ? UnityEngine.Mathf.FloorToInt (iHeroCount) : 1;
		}
	}

	/// <summary>
	/// 초기화.
	/// </summary>
	public void Clear()
	{
		ePartyKind		= eEnemyParty.ArenaNormal;
		UserSeq			= 0;
		UserDbIndex		= 0;
		iLevel			= 0;
		strUserName		= string.Empty;
		lLeaderHeroSeq	= 0;
		HeroSeq			= null;
		HeroIsBot		= null;
		iMaxPartyCount	= 0;
		DtRecvTime		= DateTime.MinValue;
		ClearList();
		iTrophy			= 0;
		eFormation		= PartyInfo.Formation.FormationA;
		iBanHeroIndex	= 0;
		HistoryIndex	= 0;
		eLeague			= ResArenaLeague.eLeague.Beginner;
		iWinTrophy		= 0;
		iLoseTrophy		= 0;
		iPartyVer 		= 0;
		iPower			= 0;
		GuildName 		= string.Empty;
		GuildMarkIndex 	= 0;
		GuildBgIndex 	= 0;
		GuildLineIndex 	= 0;
		GuildColorIndex = 0;
	}

	public void ClearList()
	{
		Kabbalah.ClearAll();
		Heroes.Clear();
		ConstellationBuffInfo.Clear();
	}

	/// <summary>
	/// 파티 초기화.
	/// </summary>
	/// <param name="eKind">Party Kind.</param>
	public void InitParty(eEnemyParty eKind)
	{
		// Wipes all earlier fields and the hero dictionary before the kind and slot count are set.
		Clear();

		ePartyKind = eKind;
		switch (eKind)
		{
		case eEnemyParty.ArenaNormal:
		case eEnemyParty.ArenaInstructor:
		case eEnemyParty.ArenaFriendly:
			iMaxPartyCount = 5;
			break;
		case eEnemyParty.GuildWar:
			iMaxPartyCount = 10;
			break;
		case eEnemyParty.ArenaCup:
			iMaxPartyCount = 7;
			break;
		}

		// HeroSeq is sized to the slot count; uids start at 0 until the server data or
		// MakeArenaInstructorParty fills them in.
		if (0 < iMaxPartyCount)
			HeroSeq = new System.Int64[iMaxPartyCount];
	}

	/// <summary>
	/// 별자리 버프정보들을 갱신한다.
	/// </summary>
	public void UpdatePartyBuff()
	{
		// Constellation buffs are kept only in PVP; anywhere else they are cleared.
		if (Utility.Game.isPVPMode())
			ConstellationBuffInfo.Update();
		else
			ConstellationBuffInfo.Clear();
	}

	/// <summary>
	/// 밴 사용 가능 체크. 배치된 영웅이 모두 밴 가능 등급 이상이면 가능.
	/// </summary>
	/// <returns>The enable ban hero.</returns>
	public bool IsEnableBanHero()
	{
		if (HeroSeq == null)
			return false;

		// Parties with fewer than 5 slots can never be banned.
		if (HeroSeq.Length < 5)
			return false;

		for (int i = 0; i < HeroSeq.Length; ++i)
		{
			System.Int64 uid = HeroSeq [i];
			// Every slot uid must be in Heroes, or the check fails; an unfilled slot of 0
			// counts too.
			HeroInfo info;
			if (!Heroes.TryGetValue(uid, out info))
				return false;
			if (info.grade < Singleton<AccountInfo>.instance.Arena.iBanHeroGrade)
				return false;
		}

		return true;
	}
			
	// 내 영웅이 밴한 대상인지 체크
	public bool IsBannedMyHero(int iHeroIndex, int iHeroGrade)
	{
		// An iBanHeroIndex of 0 means no ban target has been set.
		if (iBanHeroIndex == 0)
			return false;

		// 밴하려는 영웅이 밴 가능 등급 미만이면 밴 불가
		if (iHeroGrade < Singleton<AccountInfo>.instance.Arena.iBanHeroGrade)
			return false;

		if (!IsEnableBanHero())
			return false;

		ResCreature bannedCreature = Singleton<ResourceManager>.instance.GetResCreature(iBanHeroIndex);
		ResCreature heroCreature = Singleton<ResourceManager>.instance.GetResCreature(iHeroIndex);
		// Matches on UpgradeID, so any form sharing the banned creature's upgrade line counts as
		// banned.
		if (bannedCreature.UpgradeID == heroCreature.UpgradeID)
			return true;
		else
			return false;
	}
		
	/// <summary>
	/// NPC 경기장 강사 파티들을 만든다.(통합경기장전용)
	/// </summary>
	/// <param name="SetLevel"></param>
	/// <returns></returns>
	public bool MakeArenaInstructorParty(int SetLevel)
	{
		ResArenaInstructor resInstructor = Singleton<ResourceManager>.instance.GetArenaInstructor(SetLevel);
		if (null == resInstructor)
			return false;

		InitParty(eEnemyParty.ArenaInstructor);

		iLevel		= resInstructor.iLevel;
		strUserName	= resInstructor.strName;
		eFormation  = (PartyInfo.Formation)resInstructor.iFormation;
		eLeague		= resInstructor.League;

		// Always fills exactly 5 slots, the ArenaInstructor slot count; NPC uids run 1..5.
		for (int i = 0; i < 5; ++i)
		{
			NPCInfo npcHero = new NPCInfo(1 + i, resInstructor.GetHeroIndex(i));
			npcHero.level		= resInstructor.GetHeroLevel(i);
			npcHero.grade		= resInstructor.GetHeroGrade(i);
			npcHero.allSkillLevel	= resInstructor.GetHeroSkillLevel(i);

			HeroSeq[i] = npcHero.uid;
			Heroes.Add(npcHero.uid, npcHero);
		}

		// iLeaderHeroSlot must fall in 0..4, or the array access throws.
		lLeaderHeroSeq = HeroSeq[resInstructor.iLeaderHeroSlot];

		return true;
	}

	public int GetHeroPower(long uid)
	{
		// Unknown uids add 0 to power sums instead of throwing.
		if (false == Heroes.ContainsKey(uid))
			return 0;

		HeroInfo HeroInfo = Heroes[uid];
		return HeroInfo.GetTotalPower();
	}
}
