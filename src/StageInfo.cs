/*
 * Holds client-side progress and lookup state. StageInfo tracks story progress per difficulty and
 * continent, per-stage star counts, treasure-stage arrays and event maps; StatMasteryInfo holds
 * per-order and per-stat mastery points; TreasureShopInfo keeps a product slot buffer; the
 * WikiInfo singleton keeps wiki and comment paging. StageInfo needs SetStoryContinentNum before
 * any call that touches the normal, hard or hell arrays, and SetAllStarInfo for a difficulty
 * before star counts for it are read or written. Difficulties unlock in a chain: finishing a
 * continent in easy opens normal, normal opens hard and hard opens hell, each by writing 1 into
 * that continent's entry for the next tier.
 */
using System.Collections.Generic;
using UnityEngine;

using System;


public class StageInfo
{
    #region VAR - Variables(Member Function)
    /// <summary>
    /// Result of CompeleteStoryStage: what a clear newly unlocked, from nothing, through the next
    /// stage or the next continent, to a higher difficulty tier for the continent.
    /// </summary>
    public enum eNewOpen
    {
        None,
        NewStage,
        Continent,
        Hard,
        Hell
    }

    /// <summary>
    /// Easy progress is a running count across continents, and easy map indices are that count
    /// offset by this base, so LastStateEasy 13 gives map index 1013.
    /// </summary>
    public const int StartEasyStage = 1000;
    public const int StoryStageNumPerContinent = 9;
    /// <summary>
    /// Also used as the per-continent stride when GetStarArray indexes star arrays.
    /// </summary>
    public const int TreasureMapCountPerPageNormal = 10;
    public const int TreasureMapCountPerPageHell = 5;

    /// <summary>
    /// Replaced by SetStoryContinentNum, which also sizes the three per-continent arrays.
    /// </summary>
    public int ContinentNum = 14;

    /// <summary>
    /// A 1-based running easy stage counter across all continents: value 13 means continent 2,
    /// sub-stage 4, with 9 stages per continent.
    /// </summary>
    private int LastStateEasy = 1;
    /// <summary>
    /// Per-continent frontier stage (1..9), indexed by continent minus 1; 0 means this difficulty
    /// is still locked for that continent.
    /// </summary>
    private int[] LastStageNormal;
    private int[] LastStageHard;
    private int[] LastStageHell;

    /// <summary>
    /// Star counts keyed by difficulty, one char per stage. After SetAllStarInfo converts it, each
    /// char holds the numeric count, not a digit.
    /// </summary>
    private Dictionary<int,char[]> DicStageStar = new Dictionary<int, char[]>();
    private int iTotalStarCount = 0;

    public List<EventMap> ListEventMapInfo = new List<EventMap>();

    public int treasureHellClearedStage = 0;
    public long treasureHellClearedTime = 0;
    /// <summary>
    /// Has one more entry than the timer and cleared arrays; GetTreasurePage reads that last slot
    /// separately.
    /// </summary>
    private int[] TreasureStage = null;

    public int[] treasureInitTimer = null;
    public int[] treasureClearedStage = null;

    #endregion //VAR

    #region FUNC - Function(Member Function)

    /// <summary>
    /// Map index of the easy-progress frontier: the base 1000 plus the running counter.
    /// </summary>
    public int LastMapIndex()
    {
        return LastStateEasy + StartEasyStage;
    }

    /// <summary>
    /// Must run before SetEasyStage, SetStageClearInfo or CompeleteStoryStage, which index these
    /// arrays. Reallocating them resets all normal, hard and hell progress to 0, which means
    /// locked.
    /// </summary>
    public void SetStoryContinentNum(int num)
    {
        ContinentNum = num;
        LastStageNormal = new int[ContinentNum];
        LastStageHard = new int[ContinentNum];
        LastStageHell = new int[ContinentNum];
    }

    /// <summary>
    /// Rebuilds easy progress from the last cleared easy map index. For 1012 the counter becomes 13
    /// (one past the cleared stage) and the easy continent becomes 2, so the loop unlocks normal
    /// for continent 1, which is every continent before the current one.
    /// </summary>
    public void SetEasyStage(int completeStageIndex)
    {
        LastStateEasy = (completeStageIndex % StartEasyStage) + 1;

        for (int i = 0; i < GetStory_EasyContinent() - 1 ; ++i)
        {
            LastStageNormal[i] = 1;
        }
    }

    /// <summary>
    /// Applies one record of the furthest cleared stage for a difficulty. The stored frontier is
    /// one past the cleared stage, and clearing sub-stage 9 caps it at 9 and unlocks the next tier
    /// with 1. Records of difficulty 1 fall through the switch, since easy progress comes from
    /// SetEasyStage.
    /// </summary>
    public void SetStageClearInfo(ResMap resMap)
    {
        int iContinent = resMap.Continent - 1;
        switch (resMap.Difficulty)
        {
            case 2:
                {
                    int iStage = resMap.Stage + 1;
                    if (iStage > StoryStageNumPerContinent)
                    {
                        // Because this writes 1, a difficulty-3 record for the same continent has
                        // to be applied after this difficulty-2 one, or the hard progress it set
                        // is replaced.
                        LastStageHard[iContinent] = 1;
                        iStage = StoryStageNumPerContinent;
                    }

                    LastStageNormal[iContinent] = iStage;
                }
                break;
            case 3:
                {
                    int iStage = resMap.Stage + 1;
                    if (iStage > StoryStageNumPerContinent)
                    {
                        LastStageHell[iContinent] = 1;
                        iStage = StoryStageNumPerContinent;
                    }

                    LastStageHard[iContinent] = iStage;
                }
                break;
            case 4:
                {
                    int iStage = resMap.Stage + 1;
                    // Hell has no further tier, so only the cap applies: clearing stage 9 gives
                    // 10, which is stored as 9.
                    LastStageHell[iContinent] = Mathf.Min(StoryStageNumPerContinent, iStage);
                }
                break;
        }
    }

    /// <summary>
    /// Advances progress only when the cleared map is the current frontier of its difficulty.
    /// Replaying an earlier stage returns None and changes nothing.
    /// </summary>
    public eNewOpen CompeleteStoryStage(ResMap map)
    {
        eNewOpen eRet = eNewOpen.None;
        switch (map.Difficulty)
        {
            case 1:	//easy
                // This is the frontier check. With LastStateEasy 9 the easy continent is 1 and its
                // last sub-stage is 9, so only continent 1, stage 9 qualifies.
                if (map.Continent == GetStory_EasyContinent() &&
                    map.Stage == GetStory_EasyLastSubStage())
                {
                    LastStateEasy++;

                    eRet = eNewOpen.NewStage;
                    // Re-evaluated after the increment. LastStateEasy 10 makes the easy continent
                    // 2, greater than the cleared continent 1, so the result becomes Continent and
                    // normal opens for continent 1. On the last continent the ContinentNum cap
                    // keeps the two equal, so only NewStage is reported.
                    if (map.Continent < GetStory_EasyContinent())
                    {
                        eRet = eNewOpen.Continent;
                        int iContinent = map.Continent - 1;
                        // Skips the write for a continent past the end of the array.
                        if (LastStageNormal.Length > iContinent)
                        {
                            LastStageNormal[iContinent] = 1;
                        }
                    }
                }
                break;
            case 2:
                {
                    int iContinent = map.Continent - 1;
                    if (LastStageNormal.Length > iContinent &&
                        map.Stage == LastStageNormal[iContinent])
                    {
                        // The frontier moves one past the cleared stage. A value of 10 means the
                        // whole continent is cleared, and it is clamped back to 9.
                        LastStageNormal[iContinent]++;

                        eRet = eNewOpen.NewStage;
                        if ( LastStageNormal[iContinent] > StoryStageNumPerContinent )
                        {
                            LastStageNormal[iContinent] = Mathf.Min(StoryStageNumPerContinent, LastStageNormal[iContinent]);
                            // Hard is reported only the first time it opens, while its entry is
                            // still 0. Replaying stage 9 afterwards clamps again and reports
                            // NewStage.
                            if (LastStageHard.Length > iContinent &&
                                LastStageHard[iContinent] == 0)
                            {
                                eRet = eNewOpen.Hard;
                                LastStageHard[iContinent] = 1;
                            }
                        }
                    }
                }
                break;
            case 3:
                {
                    int iContinent = map.Continent - 1;
                    if (LastStageHard.Length > iContinent &&
                        map.Stage == LastStageHard[iContinent])
                    {
                        LastStageHard[iContinent]++;

                        eRet = eNewOpen.NewStage;
                        if (LastStageHard[iContinent] > StoryStageNumPerContinent)
                        {
                            LastStageHard[iContinent] = Mathf.Min(StoryStageNumPerContinent, LastStageHard[iContinent]);

                            // Same pattern as normal: the first clear of sub-stage 9 in hard opens
                            // hell for this continent.
                            if (LastStageHell.Length > iContinent &&
                                LastStageHell[iContinent] == 0)
                            {
                                eRet = eNewOpen.Hell;
                                LastStageHell[iContinent] = 1;
                            }
                        }
                    }
                }
                break;
            case 4:
                {
                    int iContinent = map.Continent - 1;
                    if (LastStageHell.Length > iContinent &&
                        map.Stage == LastStageHell[iContinent])
                    {
                        LastStageHell[iContinent]++;

                        eRet = eNewOpen.NewStage;
                        // Hell is the last tier, so going past 9 only clamps.
                        if (LastStageHell[iContinent] > StoryStageNumPerContinent)
                        {
                            LastStageHell[iContinent] = Mathf.Min(StoryStageNumPerContinent, LastStageHell[iContinent]);
                        }
                    }
                }
                break;
            default:
                break;
        }

        return eRet;
    }

    /// <summary>
    /// Continent of the easy frontier, capped at ContinentNum: counter 19 gives (18 / 9) + 1 = 3.
    /// </summary>
    public int GetStory_EasyContinent()
    {
        return Mathf.Min((LastStateEasy - 1) / StoryStageNumPerContinent + 1, ContinentNum);
    }

    /// <summary>
    /// Gives the highest playable sub-stage for a continent at a difficulty. In easy, continents
    /// already passed are fully open at 9. Other difficulties read their per-continent arrays, and
    /// an unknown difficulty gives 0.
    /// </summary>
    public int GetStory_SubStage(int Continent, int Difficulty)
    {
        switch ((Utility.Game.eDifficulty)Difficulty)
        {
            case Utility.Game.eDifficulty.EASY:
                if (Continent < GetStory_EasyContinent())
                    return StoryStageNumPerContinent;
                else
                    return ((LastStateEasy - 1) % StoryStageNumPerContinent) + 1;
            case Utility.Game.eDifficulty.NORMAL: return GetStory_NormalSubStage(Continent);
            case Utility.Game.eDifficulty.HARD:	  return GetStory_HardSubStage(Continent);
            case Utility.Game.eDifficulty.HELL:   return GetStory_HellSubStage(Continent);
            default:
                break;
        }

        return 0;
    }

    /// <summary>
    /// Sub-stage of the easy frontier within its continent: counter 13 gives 4. The Min never
    /// lowers it, because the modulo already keeps it in 1..9.
    /// </summary>
    private int GetStory_EasyLastSubStage()
    {
        return Mathf.Min((LastStateEasy - 1 )% StoryStageNumPerContinent + 1, StoryStageNumPerContinent);
    }

    /// <summary>
    /// Continent is 1-based and must be within 1..ContinentNum, since no bounds check is made here.
    /// </summary>
    private int GetStory_NormalSubStage(int Continent)
    {
        int iContinent = Continent - 1;
        return LastStageNormal[iContinent];
    }

    private int GetStory_HardSubStage(int Continent)
    {
        int iContinent = Continent - 1;
        return LastStageHard[iContinent];
    }

    private int GetStory_HellSubStage(int Continent)
    {
        int iContinent = Continent - 1;
        return LastStageHell[iContinent];
    }

    /// <summary>
    /// An index with no map resource is enterable only when the index before it is a map with
    /// StageEnd above 0 that AccountInfo's stage data marks as cleared.
    /// </summary>
    public bool CanEnterMap(int index)
    {
        ResMap map = ResourceManager.instance.GetResMap(index);
        if( null == map )
        {
            map = ResourceManager.instance.GetResMap(index - 1);
            if( false == (null != map && map.StageEnd > 0 && AccountInfo.instance.stage.IsClearedMap(map)))
                return false;
            else
                return true;
        }
        
        switch (map.Mode)
        {
            case eBattleMode.STORY:
                {
                    int Continent = map.Continent;
                    // The range check comes first because GetStory_SubStage indexes arrays sized
                    // by ContinentNum.
                    int SubStage = Continent <= ContinentNum ? GetStory_SubStage(map.Continent, map.Difficulty) : 0;

                    // A story map is enterable when easy progress has reached its continent and
                    // its stage is at or below the frontier for its difficulty. Modes other than
                    // story fall out of the switch and return false.
                    if (Continent <= ContinentNum && Continent <= GetStory_EasyContinent() && SubStage >= map.Stage)
                        return true;
                    return false;
                }
        }

        return false;
    }

    /// <summary>
    /// A stage counts as cleared once it has at least one star.
    /// </summary>
    public bool IsClearedMap(ResMap resMap)
    {
        return GetStageStarCount(resMap) > 0;
    }

    /// <summary>
    /// The array is stored by reference and converted in place from digit characters to values, so
    /// '3' becomes (char)3. The caller's array changes too.
    /// </summary>
    public void SetAllStarInfo(int iDifficulty, char[] StarArray)
    {
        if (DicStageStar.ContainsKey(iDifficulty))
        {
            DicStageStar[iDifficulty] = StarArray;
        }
        else
        {
            DicStageStar.Add(iDifficulty, StarArray);
        }

        for (int i = 0; i < DicStageStar[iDifficulty].Length; i++)
        {
            DicStageStar[iDifficulty][i] -= '0';
        }
    }

    public void SetAllStarCount(int iCount)
    {
        iTotalStarCount = iCount;
    }

    public int GetAllStarCount()
    {
        return iTotalStarCount;
    }

    /// <summary>
    /// Ignores a null map or an index past the array. A difficulty without a SetAllStarInfo call
    /// makes the dictionary indexer throw.
    /// </summary>
    public void SetStageStarCount(ResMap resMap, int iCount)
    {
        int iIndex = GetStarArray(resMap);
        if (iIndex < 0 || iIndex >= DicStageStar[resMap.Difficulty].Length)
        {
            return;
        }
        // Stored as the raw count, matching the converted form that SetAllStarInfo produces.
        DicStageStar[resMap.Difficulty][iIndex] = (char)iCount;
    }

    /// <summary>
    /// Returns 0 for a null map or an index past the difficulty's array.
    /// </summary>
    public int GetStageStarCount(ResMap resMap)
    {
        int iIndex = GetStarArray(resMap);
        if (iIndex < 0 || iIndex >= DicStageStar[resMap.Difficulty].Length)
        {
            return 0;
        }
        return DicStageStar[resMap.Difficulty][iIndex];
    }

    private int GetStarArray(ResMap resMap)
    {
        if (resMap == null) return -1;

        // Row-major index with 10 slots per continent: continent 2, stage 3 gives 1 * 10 + 2 = 12.
        return (resMap.Continent - 1) * TreasureMapCountPerPageNormal + (resMap.Stage - 1);
    }

    /// <summary>
    /// Stores the difficulty of the map in SceneController.MapInfo under a key built from the user
    /// sequence, a fixed pref key and the continent number, so each user and continent has its own
    /// entry.
    /// </summary>
    public void SaveLastDifficultyOfStoryContinent()
    {
        if (SceneController.MapInfo == null)
            return;

        // The StringBuilder is shared, so it is emptied before the key is built and again
        // afterwards.
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(NetWorkObject.instance.m_UserSeq.ToString());
        Utility.Game.sharedSB.Append(Utility.PrefKeys.LastDifficultyOfStoryContinent);
        Utility.Game.sharedSB.Append(SceneController.MapInfo.Continent.ToString());
        EncryptedPlayerPrefs.SetString(Utility.Game.sharedSB.ToString(), SceneController.MapInfo.Difficulty.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    public int LoadLastDifficultyOfStoryContinent(int iContinent)
    {
        int iDifficulty = 1;

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(NetWorkObject.instance.m_UserSeq.ToString());
        Utility.Game.sharedSB.Append(Utility.PrefKeys.LastDifficultyOfStoryContinent);
        Utility.Game.sharedSB.Append(iContinent.ToString() );

        // Falls back to difficulty 1 when nothing was saved; int.Parse throws if the stored text
        // is not an integer.
        iDifficulty = int.Parse( EncryptedPlayerPrefs.GetString(Utility.Game.sharedSB.ToString(), iDifficulty.ToString()));
        Utility.Game.sharedSB.Length = 0;

        return iDifficulty;
    }

    /// <summary>
    /// Per-user key with no continent part, holding the continent of the current map.
    /// </summary>
    public void SaveLastContinent()
    {
        if (SceneController.MapInfo == null)
            return;

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(NetWorkObject.instance.m_UserSeq.ToString());
        Utility.Game.sharedSB.Append(Utility.PrefKeys.LastContinentOfStory);
        EncryptedPlayerPrefs.SetString(Utility.Game.sharedSB.ToString(), SceneController.MapInfo.Continent.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    public int LoadLastContinent()
    {
        int iContinent = 0;

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(NetWorkObject.instance.m_UserSeq.ToString());
        Utility.Game.sharedSB.Append(Utility.PrefKeys.LastContinentOfStory);
        // Defaults to 0 when no continent was saved.
        iContinent = int.Parse(EncryptedPlayerPrefs.GetString(Utility.Game.sharedSB.ToString(), iContinent.ToString()));
        Utility.Game.sharedSB.Length = 0;

        return iContinent;
    }
    #endregion //FUNC
    #region PROP - Property
    public int[] treasureStage
    {
        get { return TreasureStage; }
    }

    /// <summary>
    /// Sums the cleared counts over all treasure entries and compares the sum with three times the
    /// data count of the first treasure map resource. Needs SetTreasureStageNum to have allocated
    /// the array.
    /// </summary>
    public bool isCanEnterHellMode
    {
        get
        {
            int num = 0;
            for (int i = 0; i < treasureClearedStage.Length; i++)
            {
                num += treasureClearedStage[i];
            }
            return num >= ResourceManager.instance.treasureMaps[0].Datas.Length*3;
        }
    }
    #endregion //PROP

    #region Treasure

    /// <summary>
    /// TreasureStage gets num + 1 entries; GetTreasurePage reads the extra last one when RaceIndex
    /// equals 10.
    /// </summary>
    public void SetTreasureStageNum(int num)
    {
        TreasureStage = new int[num + 1];
        treasureInitTimer = new int[num];
        treasureClearedStage = new int[num];
    }

    /// <summary>
    /// Gives the page of the stored treasure stage. Index 10 reads the last slot at 5 per page, and
    /// any other index reads its own slot at 10 per page. So 23 in slot 2 gives page 2, and 12 in
    /// the last slot also gives page 2.
    /// </summary>
    public int GetTreasurePage(int RaceIndex)
    {
        if (RaceIndex == TreasureMapCountPerPageNormal)
        {
            return TreasureStage[TreasureStage.Length - 1] / TreasureMapCountPerPageHell;
        }
        return TreasureStage[RaceIndex] / TreasureMapCountPerPageNormal;
    }

    /// <summary>
    /// True when any entry equals the day of the month of server time plus one day: on the 30th of
    /// a 31-day month, an entry of 31 matches. A null or empty array gives false.
    /// </summary>
    public bool TodayResetTreasure()
    {
        if (treasureInitTimer == null)
            return false;

        if (treasureInitTimer.Length <= 0)
            return false;

        for (int i = 0; i < treasureInitTimer.Length; i++)
        {
            int iDate = treasureInitTimer[i];
            if (iDate == AccountInfo.ServerTime.AddDays(1).Day)
                return true;
        }
        return false;
    }
    
    #endregion//Treasure

    #region EventMap
    /// <summary>
    /// Gives the first event map whose time window is open, or null when the list is null or empty
    /// or no map is open.
    /// </summary>
    public EventMap currentEventMap 
    {
        get 
        {
            if (AccountInfo.instance.stage.ListEventMapInfo == null || AccountInfo.instance.stage.ListEventMapInfo.Count <= 0)
                return null;
            
            for (int i = 0; i < ListEventMapInfo.Count; i++)
            {
                if( !AccountInfo.instance.stage.IsEventMapTime(ListEventMapInfo[i]))
                    continue;

                return AccountInfo.instance.stage.ListEventMapInfo[i];
            }

            return null;
        }
    }

    /// <summary>
    /// A map counts as open when its start is strictly before server time, server time is strictly
    /// before its end, and its own remaining time exceeds 2 seconds.
    /// </summary>
    public bool IsEventMapTime(EventMap evMap)
    {
        if (evMap == null)
            return false;

        TimeSpan tsBetweenStartTime = evMap.StartTime.Subtract(AccountInfo.ServerTime);
        TimeSpan tsBetweenFinishTime = AccountInfo.ServerTime.Subtract(evMap.EndTime);

        if (tsBetweenStartTime < TimeSpan.Zero && tsBetweenFinishTime < TimeSpan.Zero)
        {
            return evMap.tsRemainTime.TotalSeconds > 2;
        }

        return false;
    }

    #endregion
}

/// <summary>
/// Holds mastery points for one hero class, reachable both by order and by stat type. Instances
/// come only from CreateInstance, which returns null for a null hero or one whose resource can't
/// upgrade stat mastery.
/// </summary>
public class StatMasteryInfo
{
    private ResCreature.eClass _heroClass = ResCreature.eClass.None;
    private Dictionary<int, CryptoFloat> _ordersPoints = new Dictionary<int, CryptoFloat>();
    private Dictionary<UnitStat.EUnitStat, CryptoFloat> _typesPoints = new Dictionary<UnitStat.EUnitStat, CryptoFloat>();

    private Dictionary<int, ResStatMastery> resStatMasteriesByOrder = null;
    private Dictionary<UnitStat.EUnitStat, ResStatMastery> resStatMasteriesByType = null;

    private StatMasteryInfo(ResCreature.eClass heroClass)
    {
        _Initialize(heroClass);
    }

    public static StatMasteryInfo CreateInstance(HeroInfo hero)
    {
        if (hero == null)
        {
            return null;
        }

        ResCreature resHero = ResourceManager.instance.GetResCreature(hero.heroIndex);
        if (resHero == null ||
            resHero.CanUpgradeStatMastery() == false)
        {
            return null;
        }

        return new StatMasteryInfo(resHero.Class);
    }

    private void _Initialize(ResCreature.eClass heroClass)
    {
        this._heroClass = heroClass;

        this._ordersPoints.Clear();
        this._typesPoints.Clear();

        this.resStatMasteriesByOrder = ResourceManager.instance.GetResStatMasteriesByOrder(heroClass);
        this.resStatMasteriesByType = ResourceManager.instance.GetResStatMasteriesByType(heroClass);

        if (null != this.resStatMasteriesByOrder)
        {
            Dictionary<int, ResStatMastery>.Enumerator enumerator = this.resStatMasteriesByOrder.GetEnumerator();
            while (enumerator.MoveNext())
            {
                KeyValuePair<int, ResStatMastery> item = enumerator.Current;
                if (item.Value != null)
                {
                    int order = item.Value.order;
                    UnitStat.EUnitStat type = item.Value.type;
                    // One CryptoFloat is shared by both dictionaries, so a value set through the
                    // order map reads back through the type map. Add throws if two resources share
                    // an order or a stat type.
                    CryptoFloat statPoint = new CryptoFloat(type.ToString(), 0f);

                    this._ordersPoints.Add(order, statPoint);
                    this._typesPoints.Add(type, statPoint);
                }
            }
        }
    }

    /// <summary>
    /// stats[i] is written to order i + 1, so orders must run from 1 to stats.Length or the indexer
    /// throws.
    /// </summary>
    public void Initialize(int[] stats)
    {
        for (int i = 0; i < stats.Length; ++i)
        {
            _ordersPoints[i+1].value = stats[i];
        }
    }

    public void SetDatas(int lucky, int[] pointGaps, int[] stats)
    {
        Initialize(stats);
    }

    /// <summary>
    /// The bonus is valuePerPoint times the allocated points: 0.5 per point with 4 points gives 2.
    /// An invalid class or an unknown stat gives 0.
    /// </summary>
    public float GetValue(UnitStat.EUnitStat statType)
    {
        if (this.IsValid() == false)
        {
            return 0f;
        }

        if (this._typesPoints.ContainsKey(statType) == true)
        {
            ResStatMastery resStatMastery = this.resStatMasteriesByType[statType];
            return resStatMastery.valuePerPoint * this._typesPoints[statType].value;
        }
        else
        {
            return 0f;
        }
    }

    public float GetValue(int order)
    {
        if (this.IsValid() == false)
        {
            return 0f;
        }

        if (this._ordersPoints.ContainsKey(order) == true)
        {
            ResStatMastery resStatMastery = this.resStatMasteriesByOrder[order];
            return resStatMastery.valuePerPoint * this._ordersPoints[order].value;
        }
        else
        {
            return 0f;
        }
    }

    public float GetPoint(UnitStat.EUnitStat stat)
    {
        if (this.IsValid() == false)
        {
            return 0f;
        }

        if (this._typesPoints.ContainsKey(stat) == true)
        {
            return this._typesPoints[stat].value;
        }
        else
        {
            return 0f;
        }
    }

    public float GetPoint(int order)
    {
        if (this.IsValid() == false)
        {
            return 0f;
        }

        if (this._ordersPoints.ContainsKey(order) == true)
        {
            return this._ordersPoints[order].value;
        }
        else
        {
            return 0f;
        }
    }

    /// <summary>
    /// True only when every order resource holds its max points; a missing resource table gives
    /// false.
    /// </summary>
    public bool DoAllStatsHaveMaxPoints()
    {
        if (null == this.resStatMasteriesByOrder)
        {
            return false;
        }

        Dictionary<int, ResStatMastery>.Enumerator enumerator = this.resStatMasteriesByOrder.GetEnumerator();
        while (enumerator.MoveNext())
        {
            KeyValuePair<int, ResStatMastery> item = enumerator.Current;
            if (this._DoesStatHaveMaxPoints(item.Value, item.Key) == false)
            {
                return false;
            }
        }

        return true;
    }

    private bool _DoesStatHaveMaxPoints(ResStatMastery stat, int order)
    {
        if (stat == null ||
            this._ordersPoints.ContainsKey(order) == false)
        {
            return false;
        }
        else
        {
            // Both sides are truncated to int before comparing, so 9.7 points against a max of 9
            // counts as maxed.
            return ((int)this._ordersPoints[order].value) == ((int)stat.maxPoint);
        }
    }

    /// <summary>
    /// Adds up each order's points, each truncated to int.
    /// </summary>
    public int GetTotalPoints()
    {
        int totalPoints = 0;

        Dictionary<int, CryptoFloat>.Enumerator enumerator = this._ordersPoints.GetEnumerator();
        while (enumerator.MoveNext())
        {
            totalPoints += (int)enumerator.Current.Value.value;
        }

        return totalPoints;
    }

    /// <summary>
    /// Class None marks an object with no usable data.
    /// </summary>
    public bool IsValid()
    {
        return ResCreature.eClass.None != this._heroClass;
    }
}

public class STreasureShopProduct
{    
    public int iSlotNum;
    public bool bIsBuy;
    public int iItemIndex;
    public eConsumeType eConsume;
    public int iPrice;
    public EquipmentInfo eInfo;
}

/// <summary>
/// A slot number of 0 marks an empty product slot.
/// </summary>
public class TreasureShopInfo
{
    public DateTime DtNextRefreshTime;

    public STreasureShopProduct[] ProductList;

    public void Clear()
    {
        if (ProductList == null)
            return;
        
        for (int i = 0; i < ProductList.Length; i++)
        {
            ProductList[i].iSlotNum = 0;
            ProductList[i].eInfo = null;
        }
    }

    /// <summary>
    /// Allocates the product array only once, sized by the treasure shop resource's max slot count,
    /// then empties every slot. Later calls only empty the slots.
    /// </summary>
    public void NewListBuffer()
    {
        if (ProductList == null)
        {
            ProductList = new STreasureShopProduct[ResourceManager.instance.GetResTreasureShop().iMaxSlot];

            for (int i = 0; i < ProductList.Length; i++)
            {
                ProductList[i] = new STreasureShopProduct();
            }
        }

        Clear();
    }

    /// <summary>
    /// A refresh is forced only when the shop is unlocked and either the refresh time has passed
    /// or, if bCheckProductList is set, the list is missing or its first slot is empty.
    /// </summary>
    public bool bIsForceRefresh(bool bCheckProductList)
    {
        bool bIsOpen = ResourceManager.instance.CheckContentsUnlock(ResLockContents.eContents.UI_TREASURE_SHOP);
        if (!bIsOpen)
            return false;

        if (DtNextRefreshTime <= AccountInfo.ServerTime)
            return true;

        if (bCheckProductList)
        {
            if (ProductList == null ||
                ProductList[0].iSlotNum == 0)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Index of the first empty slot, or -1 when every slot is filled or there is no list.
    /// </summary>
    public int GetCanExpandSlotNum()
    {
        if (ProductList == null)
            return -1;

        for (int i = 0; i < ProductList.Length; i++)
        {
            if (ProductList[i].iSlotNum == 0)
            {
                return i;
            }
        }
        return -1;
    }
}

/// <summary>
/// Singleton holding wiki list paging, constellation tabs and nested comment paging state. Clear
/// resets these and destroys its GameObject.
/// </summary>
public class WikiInfo : Singleton<WikiInfo>
{
    public class CommentInfo
    {
        /// <summary>
        /// Comment paging has its own page size, separate from WikiInfo.viewCnt, though totalCnt
        /// starts at WikiInfo's value.
        /// </summary>
        public static int viewCnt = 10;
        public static int listPanelSizeY = 390;

        public long currentWikiSeq = 0;
        public int currentPage = 1;
        public int totalCnt = WikiInfo.viewCnt;
        public OnVoidDelegate loadPageDele;

        public List<CommentItemInfo> ListCommentItem =  new List<CommentItemInfo>();
    }
    #region Constant (Inspector minimize)
    public static int ContentsMaxSize = 450;
    public static int ContentsMinSize = 4;
    public static int CommentMaxSize = 225;

    public static int WriteMinUserLevel = 10;
    #endregion
    #region Internal variables (Inspector hide)
    public enum eWikiMode
    {
        Wiki,
        Comment
    }

    public enum eWikiType
    {
        New,
        Best,
        Hot,
        Statistics
    }

    public static int viewCnt = 10;
    public static int markViewCnt = 3;
    public static int listPanelSizeY = 544;

    public int HeroIndex;
    public eWikiType eLastType;
    public ResCreature.eConstellation eLastConstellation;
    public int totalCnt;
    private bool bInit;

    private Dictionary<int, Dictionary<ResCreature.eConstellation, int>> DicConstellationGroup = new Dictionary<int, Dictionary<ResCreature.eConstellation, int>>();
    public Dictionary<ResCreature.eConstellation, int> dicConstellation = new Dictionary<ResCreature.eConstellation, int>();
    public List<ResCreature.eConstellation> constellationTabs = new List<ResCreature.eConstellation>();
    public Dictionary<ResContentsNameKey.eContentsState, int> DicContentsUsingGrade = new Dictionary<ResContentsNameKey.eContentsState, int>();
    public int currentPage = 1;
    public List<WikiItemInfo> ListWikiItem =  new List<WikiItemInfo>();
    public CommentInfo comment;
    #endregion
    #region Member functions

    public WikiInfo()
    {
        comment = new CommentInfo();
    }

    /// <summary>
    /// Reads the singleton's stored instance field, so the result is false until an instance
    /// exists.
    /// </summary>
    public static bool IsInstantiate()
    {
        return Singleton<WikiInfo>.s_Instance != null;
    }

    public void Clear()
    {
        ListWikiItem.Clear();
        dicConstellation.Clear();
        constellationTabs.Clear();
        eLastType = eWikiType.New;
        currentPage = 1;
        comment.ListCommentItem.Clear();
        comment.currentPage = 1;
        // Destroys the GameObject right after the reset, so this instance should not be used after
        // Clear.
        GameObject.DestroyImmediate(this.gameObject);
    }

    public int GetLanguage()
    {
        return (int)Utility.Game.LanguageConfig;
    }

    public int GetHeroIndex(ResCreature.eConstellation constellation)
    {
        // Throws when SetAwakenHeros set no hero for the constellation.
        return dicConstellation[constellation];
    }

    /// <summary>
    /// Returns MAX for an index past the tab list.
    /// </summary>
    public ResCreature.eConstellation GetConstellation(int index)
    {
        if (constellationTabs.Count > index)
            return constellationTabs[index];
        else
            return ResCreature.eConstellation.MAX;
    }
    public int GetConstellationTabIndex(ResCreature.eConstellation constellation)
    {
        return constellationTabs.IndexOf(constellation);
    }

    public void SetAwakenHeros(Dictionary<ResCreature.eConstellation, int> dic)
    {
        dicConstellation.Clear();
        foreach (KeyValuePair<ResCreature.eConstellation, int> item in dic)
        {
            ResCreature.eConstellation key = (ResCreature.eConstellation) item.Key;
            int heroIndex = (int)item.Value;

            dicConstellation.Add(key, heroIndex);
        }
    }

    /// <summary>
    /// Pages round up: 23 items at 10 per page give 3, and 0 items give 0.
    /// </summary>
    public int GetCalculateWikiPage()
    {
        float pageCnt = Mathf.Ceil((float)totalCnt / viewCnt);
        return (int)pageCnt;
    }

    /// <summary>
    /// Same rounding, using the comment page size.
    /// </summary>
    public int GetCalculateCommentPage()
    {
        float pageCnt = Mathf.Ceil((float)comment.totalCnt / (float)CommentInfo.viewCnt);
        return (int)pageCnt;
    }

    /// <summary>
    /// Builds, once per instance, a map from UpgradeID to constellation and hero index over
    /// character resources. In a run of consecutive characters with the same GroupID only the first
    /// is considered, and the first index found for a constellation is kept.
    /// </summary>
    public void SetConstellationGroup()
    {
        if (bInit)
            return;

        //리소스 하나씩 돌면서
        int temGroupID = 0;
        int groupID = 0;
        Dictionary<ResCreature.eConstellation, int> tempDic = new Dictionary<ResCreature.eConstellation, int>();
        foreach (KeyValuePair<int, ResCreature> pair in ResourceManager.instance.GetResCreatureList())
        {
            ResCreature res = pair.Value;
            groupID = res.GroupID;
            if (res.Type != ResCreature.eType.Character)
                continue;

            if(DicConstellationGroup.ContainsKey(res.UpgradeID) == false)
            {
                tempDic = new Dictionary<ResCreature.eConstellation, int>();
                DicConstellationGroup.Add(res.UpgradeID, tempDic);
            }
            else
                tempDic = DicConstellationGroup[res.UpgradeID];
            if (temGroupID != groupID)
            {
                if (tempDic.ContainsKey(res.Constellation) == false)
                    tempDic.Add(res.Constellation, res.Index);
                temGroupID = groupID;
            }

        }

        bInit = true;
    }

    public Dictionary<ResCreature.eConstellation, int> GetConstellationGroup(int iUpgradeID)
    {
        if (DicConstellationGroup.ContainsKey(iUpgradeID))
            return DicConstellationGroup[iUpgradeID];

        // An unknown upgrade ID throws instead of returning null, so SetConstellationGroup has to
        // run first.
        throw new NullReferenceException("GetConstellationGroup " + iUpgradeID.ToString());
    }
    #endregion
}

public class WikiItemInfo
{
    public long wikiSeq;
    public long userSeq;
    public int dbIndex;
    public string nickName;
    public int AccountLevel;
    public int heroIndex;
    public int commentCnt;
    public int likeCnt;
    public int unlikeCnt;
    public string contents;
    public string writeDate;
    public bool isMark;
}

public class CommentItemInfo
{
    public long commentSeq;
    public long userSeq;
    public int dbIndex;
    public string nickName;
    public int AccountLevel;
    public string contents;
    public string writeDate;
}
