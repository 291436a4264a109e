using System;
using System.Collections;
using System.Collections.Generic;
using Is = Utility.Is;
using Go = Utility.Go;

/// <summary>
/// 전투시 획득하는 아이템 정보
/// </summary>
public class BattleGainInfo
{
	/// <summary>
	/// Filled only by SetBattleHeroInfo and keyed by hero uid, so a duplicate uid in the array
	/// throws from Dictionary.Add.
	/// </summary>
	public Dictionary<long, HeroInfoBackup> DicPreHeroInfo = null;		// 전투 진입 전 영웅 정보 백업. 레벨업을 체크한다.

	/// <summary>
	/// One entry per battle area, indexed from 0; null until SetMaxArea is called with a positive
	/// count.
	/// </summary>
	private List<AreaInfo> ListAreaInfo = null;			// 전투맵 수 만큼 정보를 가진다.
	private Queue<int> QueueArenaItem = null;			// 경기장 특수 아이템

	public BattleGainInfo()
	{}

	/// <summary>
	/// 데이터 초기화 함수
	/// </summary>
	public void ClearAll()
	{
		if (null != ListAreaInfo)
		{
			for (int i = 0; i < ListAreaInfo.Count; ++i)
			{
				if (null == ListAreaInfo[i].DicLevelUpHero)
					continue;

				ListAreaInfo[i].DicLevelUpHero.Clear();
				ListAreaInfo[i].DicLevelUpHero = null;
			}

			ListAreaInfo.Clear();
			ListAreaInfo = null;
		}

		if (null != DicPreHeroInfo)
		{
			DicPreHeroInfo.Clear();
			DicPreHeroInfo = null;
		}

		if (null != QueueArenaItem)
		{
			QueueArenaItem.Clear();
			QueueArenaItem = null;
		}
	}

	/// <summary>
	/// 최대 맵 수를 설정한다.
	/// </summary>
	/// <param name="iAreaCount">I area count.</param>
	public void SetMaxArea(int iAreaCount)
	{
		// Clears all earlier state first, so the pre-battle backup and queued arena items are
		// dropped whenever the area count is reset.
		ClearAll();

		// A zero or negative count leaves ListAreaInfo null, so every later lookup returns null or
		// 0.
		if (0 >= iAreaCount)
			return;

		ListAreaInfo = new List<AreaInfo>();
		for (int i = 0; i < iAreaCount; ++i)
		{
			ListAreaInfo.Add(new AreaInfo());
		}
	}

	/// <summary>
	/// 영웅 정보들을 백업한다.
	/// </summary>
	/// <param name="hInfoArray">Hero info array.</param>
	public void SetBattleHeroInfo(HeroInfo[] hInfoArray)
	{
		// SetMaxArea has to run first; without the area list, no backup is taken and no level-ups
		// are computed.
		if (null == ListAreaInfo)
			return;

		// The backup is rebuilt on every call; null heroes are skipped, but a null array throws.
		DicPreHeroInfo = new Dictionary<long, HeroInfoBackup>();
		for (int i = 0; i < hInfoArray.Length; ++i)
		{
			if (null == hInfoArray[i])
				continue;

			DicPreHeroInfo.Add(hInfoArray[i].uid, new HeroInfoBackup(hInfoArray[i].exp, hInfoArray[i].level));
		}

		// Level-ups are computed from the backup taken just above, so the areas' iExp must already
		// be filled in by this point.
		CalculateLevelUp(hInfoArray);
	}

	/// <summary>
	/// 맵 진행 단계별 정보를 돌려준다.
	/// </summary>
	/// <returns>The area info.</returns>
	/// <param name="iArea">I area.</param>
	public AreaInfo GetAreaInfo(int iArea)
	{
		if (null == ListAreaInfo)
			return null;

		// Out-of-range indices return null rather than throwing, and callers treat null as
		// "nothing gained".
		if (0 > iArea || ListAreaInfo.Count <= iArea)
			return null;

		return ListAreaInfo[iArea];
	}

	/// <summary>
	/// 영웅 정보들을 맵 진행 단계 별로 경험치 합계를 구하고, 레벨업을 계산해서 넣어놓는다.
	/// </summary>
	/// <param name="hInfoArray">Hero info array.</param>
	private void CalculateLevelUp(HeroInfo[] hInfoArray)
	{
		if (null == ListAreaInfo)
			return;

		if (null == DicPreHeroInfo || 0 >= DicPreHeroInfo.Count)
			return;

		for (int i = 0; i < hInfoArray.Length; ++i)
		{
			HeroInfo hero = hInfoArray[i];
			if (null == hero)
				continue;

			int iCalculatExp = hero.exp;
			int iCalculatLevel = hero.level;
			// Exp and level carry over from area to area, so area N reports the hero's level after
			// the exp from areas 0..N, not just area N.
			for (int a = 0; a < ListAreaInfo.Count; ++a)
			{
				AreaInfo area = ListAreaInfo[a];
				// Areas that give no exp are skipped and never get a level-up entry.
				if (0 >= area.iExp)
					continue;

				iCalculatExp += area.iExp;
				// The result is treated as the number of levels gained from the current level, so
				// a result of 2 at level 10 becomes level 12.
				int iCalculatedLv = (int) Singleton<ResourceManager>.instance.CalcWillExpPercent(iCalculatExp, hero.grade, iCalculatLevel);
				if (0 < iCalculatedLv)
				{
					iCalculatLevel += iCalculatedLv;

					if (null == area.DicLevelUpHero)
						area.DicLevelUpHero = new Dictionary<long, int>();

					// Stores the absolute new level, not the increase; a hero with the same uid
					// appearing twice in the array would throw here.
					area.DicLevelUpHero.Add(hero.uid, iCalculatLevel);
				}
			}
		}
	}

	/// <summary>
	/// 영웅의 레벨업 정보를 돌려준다.
	/// </summary>
	/// <returns>The hero level up.</returns>
	/// <param name="iArea">I area.</param>
	/// <param name="HeroSeq">Hero seq.</param>
	public int IsHeroLevelUp(int iArea, long HeroSeq)
	{
		AreaInfo Info = GetAreaInfo(iArea);
		if (null == Info)
			return 0;

		if (null == Info.DicLevelUpHero)
			return 0;

		if (false == Info.DicLevelUpHero.ContainsKey(HeroSeq))
			return 0;

		// Returns the new level reached in that area, or 0 when the hero did not level up there.
		return Info.DicLevelUpHero[HeroSeq];
	}

	/// <summary>
	/// 메인 로비 관련 처리 함수
	/// 전투 진입 때 저장해둔 영웅 정보로 롤백
	/// </summary>
	public void RollbackHeroInfo()
	{
		// Only the level is restored; the backed-up exp is stored but not written back here.
		if (null == DicPreHeroInfo || 0 >= DicPreHeroInfo.Count)
			return;

		foreach (KeyValuePair<long, HeroInfoBackup> item in DicPreHeroInfo)
		{
			// The indexer throws if the account no longer holds a hero with this uid.
			HeroInfo hero = Singleton<AccountInfo>.instance.Heroes[item.Key];
			hero.level = item.Value.iLevel;
		}
	}

	/// <summary>
	/// 특수아이템 효과 추가
	/// </summary>
	/// <param name="iEffectIndex">I effect index.</param>
	public void AddArenaItem(int iEffectIndex)
	{
		if (null == QueueArenaItem)
			QueueArenaItem = new Queue<int>();

		QueueArenaItem.Enqueue(iEffectIndex);
	}

	/// <summary>
	/// 특수아이템 가져오기
	/// </summary>
	/// <returns>The arena item.</returns>
	public int GetArenaItem()
	{
		// 0 means the queue is empty; items are handed out in the order they were added.
		if (null == QueueArenaItem || 0 >= QueueArenaItem.Count)
			return 0;

		return QueueArenaItem.Dequeue();
	}

	///--------------------------
	/// 전투 진입 백업 정보 관련
	///--------------------------
	public class AreaInfo
	{
		public int iExp = 0;
		public int iGold = 0;
		public int iLuckyGold = 0;
		public int iCrystal = 0;
		public int iKey = 0;
		/// <summary>
		/// Null until some hero levels up in this area.
		/// </summary>
		public Dictionary<long, int> DicLevelUpHero = null;		// key=영웅 uid, value=레벨
	}

	public class HeroInfoBackup
	{
		public int iExp;				// 전투 진입 시 영웅 정보의 경험치
		public int iLevel;				// 전투 진입 시 영웅 정보의 레벨

		public HeroInfoBackup(int Exp, int Level)
		{
			Set(Exp, Level);
		}

		/// <summary>
		/// 백업 정보 설정
		/// </summary>
		/// <param name="Exp">Exp.</param>
		/// <param name="Level">Level.</param>
		public void Set(int Exp, int Level)
		{
			iExp = Exp;
			iLevel = Level;
		}
	}
}
