/*
 * Groups pictorial-book heroes for display. InitHeroFilter walks every creature resource once and
 * files each showable one into a filter bucket; each bucket nests constellation slot, race, group
 * ID and hero indices. Each bucket also counts, per constellation, the groups whose reward the
 * account can still take. The filter in eHeroFilter decides which bucket the getter and the reward
 * methods use. The buckets are null until InitHeroFilter runs, so it must come before any other
 * call.
 */
using UnityEngine;
using System.Collections.Generic;


public class PictorialBookHeroData
{
	/// <summary>
	/// One filter bucket: seven constellation slots, each mapping race to group ID to the hero
	/// indices in that group, plus a reward counter per slot.
	/// </summary>
	protected class PictoralBookRaceData
	{
		// 星座번호, 종족(51, 52, 53), 전직그룹 ID, 영웅목록
		public Dictionary<ResCreature.eRace, Dictionary<int, List<int>>> [] DicPictorials = null;
        //보상받은 인원
        public int[] iRewardCount = new int[7] ;

		public PictoralBookRaceData()
		{
			int iConstellationCount = 7;

			DicPictorials = new Dictionary<ResCreature.eRace, Dictionary<int, List<int>>>[iConstellationCount];
			for (int i = 0; i < DicPictorials.Length; ++i)
			{
				DicPictorials[i] = new Dictionary<ResCreature.eRace, Dictionary<int, List<int>>>();
                iRewardCount[i] = 0;
			}
		}

		public void AddData(ResCreature.eConstellation InConstellation, ResCreature.eRace InRace, int InGroupIndex, int InHeroIndex)
		{
			// Constellation enum values start at 1 here: constellation 1 lands in slot 0 and
			// constellation 7 in slot 6.
			int iConstellationIndex = (int)InConstellation - 1;
			Dictionary<ResCreature.eRace, Dictionary<int, List<int>>> DicRace = DicPictorials[iConstellationIndex];
			if (!DicRace.ContainsKey(InRace))
				DicRace.Add(InRace, new Dictionary<int, List<int>>());

            int iDic3BigKey = InGroupIndex;
            // The reward check runs only when a group is first seen, so a group adds at most one
            // to iRewardCount however many heroes it holds.
            if (!DicRace[InRace].ContainsKey(iDic3BigKey))
            {
                DicRace[InRace][iDic3BigKey] = new List<int>();
                ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(InHeroIndex);
                // The flag passed is whether the hero being added is of DeathKnight type; only the
                // group's first hero decides it.
                if(Singleton<AccountInfo>.instance.Pictorial.CanTakeReward_Group(iDic3BigKey, resCreature.Type == ResCreature.eType.DeathKnight))   //죽기정보는 기사정보로 저장함.
                {
                    iRewardCount[iConstellationIndex]++;
                }
            }
            // No duplicate check here, so a hero added twice is listed twice; callers test
            // isExistData first where repeats can occur.
            DicRace[InRace][iDic3BigKey].Add(InHeroIndex);

		}

		public void ClearData()
		{
			for (int i = 0; i < DicPictorials.Length; ++i)
			{
				DicPictorials[i].Clear();
			}
		}

		/// <summary>
		/// A missing race or group returns false without creating entries; otherwise the group list
		/// is scanned linearly.
		/// </summary>
		public bool isExistData(ResCreature.eConstellation InConstellation, ResCreature.eRace InRace, int InGroupIndex, int InHeroIndex)
		{
			Dictionary<ResCreature.eRace, Dictionary<int, List<int>>> DicRace = DicPictorials[(int)InConstellation - 1];
			if (!DicRace.ContainsKey(InRace))
				return false;

            int iDic3BigKey = InGroupIndex;
            if (!DicRace[InRace].ContainsKey(iDic3BigKey))
				return false;

            int iCount = DicRace[InRace][iDic3BigKey].Count;
			for (int i = 0; i < iCount; ++i)
			{
				if (DicRace[InRace][iDic3BigKey][i] == InHeroIndex)
					return true;
			}
			return false;
		}
	}


	// 영웅 조각모음 필터로 나눠서 별도 자료구조 가짐..
	protected PictoralBookRaceData[] mHeroFilterData = new PictoralBookRaceData[(int)EPictorialBookHeroFilter.Max];

	// 현재 유저가 선택해놓은 영웅필터옵션.
	EPictorialBookHeroFilter eHeroFilter = EPictorialBookHeroFilter.HeroBirthGrade_2;

	public PictorialBookHeroData()
	{
	}

	/// <summary>
	/// Replaces every bucket with a new one, discarding earlier hero maps and reward counts, before
	/// filing creatures again.
	/// </summary>
	public void InitHeroFilter()
	{
		// 영웅 자료구조. 모든 영웅 필터 미리 만들어 놓음.
		for (int i = 0; i < (int)EPictorialBookHeroFilter.Max; ++i)
		{
			mHeroFilterData[i] = new PictoralBookRaceData();
		}

		Dictionary<int, ResCreature>.Enumerator it = Singleton<ResourceManager>.instance.GetResCreatureList();
		while (it.MoveNext())
		{
			ResCreature creature = it.Current.Value;

			// 화보에 출력할 영웅인지 검사.
			if (creature.CanPictorialShow() == false)
				continue;

			// Example: Constellation 0 gives -1 and is skipped, as is any value at or past
			// eConstellation.MAX.
			int iConstellationIndex = (int)creature.Constellation - 1;

			// 유효하지 않은 수호성 번호
			if (iConstellationIndex < 0 || iConstellationIndex >= (int)ResCreature.eConstellation.MAX)
				continue;


            // 죽기전직 처리
            int iGroupID = 0;
            //죽음기사가 있는지 보고
            if (Singleton<ResourceManager>.instance.GetResDeathKnightCharInfo(creature.GroupID) != null)
            {
                // The death knight is filed under the base creature's constellation, race and
                // group but with its own index. Every creature sharing that GroupID reaches this
                // point, so the isExistData check keeps it to one entry.
                ResCreature deathcreature = Singleton<ResourceManager>.instance.GetResDeathKnightCharInfo(creature.GroupID);
                bool bData = mHeroFilterData[(int)EPictorialBookHeroFilter.DeathKnight].isExistData(creature.Constellation, creature.Race, creature.GroupID, deathcreature.Index);
                if (bData == false)
                {
                    mHeroFilterData[(int)EPictorialBookHeroFilter.DeathKnight].AddData(creature.Constellation, creature.Race, creature.GroupID, deathcreature.Index);
                }
            }
            // Birth grades 3 and 4 get their own buckets; 2 and every other grade fall into
            // HeroBirthGrade_2. A creature whose group has a death knight therefore adds entries
            // to two buckets.
            int iGrade = HeroInfo.GetHeroBirthGrade(creature.Index);
			if (iGrade == 2)				// 블라드
                iGroupID = (int)EPictorialBookHeroFilter.HeroBirthGrade_2;
			else if (iGrade == 3)			// 신화
                iGroupID = (int)EPictorialBookHeroFilter.HeroBirthGrade_3;
			else if (iGrade == 4)			// 레전드
                iGroupID = (int)EPictorialBookHeroFilter.HeroBirthGrade_4;
			else							// 레어, 에픽, 전설
                iGroupID = (int)EPictorialBookHeroFilter.HeroBirthGrade_2;

			mHeroFilterData[iGroupID].AddData(creature.Constellation, creature.Race, creature.GroupID, creature.Index);
		}
	}

	/// <summary>
	/// Empties the hero maps of every bucket but leaves the reward counts as they are.
	/// </summary>
	public void ClearHeroFilter()
	{
		for (int i = 0; i < (int)EPictorialBookHeroFilter.Max; ++i)
		{
			mHeroFilterData[i].ClearData();
		}
	}

	public void DoSelectHeroFilter(EPictorialBookHeroFilter InHeroFilter)
	{
		eHeroFilter = InHeroFilter;
	}

	public EPictorialBookHeroFilter GetSelectedHeroFilter()
	{
		return eHeroFilter;
	}

	public Dictionary<ResCreature.eRace, Dictionary<int, List<int>>> GetPictorialBookHeroData(ResCreature.eConstellation InConstellation)
	{
		// Indexes DicPictorials by the enum value as given, without the -1 used by AddData and the
		// reward methods.
		return mHeroFilterData[(int)eHeroFilter].DicPictorials[(int)InConstellation];
	}

    public bool CanRewardConstellation(ResCreature.eConstellation InConstellation)
    {
        int iIndex = (int)InConstellation - 1;
        return mHeroFilterData[(int)eHeroFilter].iRewardCount[iIndex] > 0;
    }

    public void CompleteRewardConstellation(ResCreature.eConstellation InConstellation)
    {
        int iIndex = (int)InConstellation - 1;
        // No floor at zero: a call at 0 leaves -1, and CanRewardConstellation stays false until
        // InitHeroFilter rebuilds the counts.
        mHeroFilterData[(int)eHeroFilter].iRewardCount[iIndex]--;
    }

}
