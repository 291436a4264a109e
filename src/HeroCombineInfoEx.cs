/*
 * Stores the hero-combine recipes from two sources: table rows loaded by InitTableData, and event
 * recipes added one at a time by AddEventItemInfo. Every entry is keyed by a packed int,
 * combineIndex * 100 + 10 * data type + slot, where slot 0 is the target hero and slots 1 to
 * MaxMaterialCount are its materials. HeroCombineInfoEx keeps several maps: lookup maps for
 * targets and for materials, a map of HeroCombineItem, and two HeroCombineGroup lists, one for
 * table items and one for event items. GetResHeroCombine reads the lookup maps. Each
 * HeroCombineItem bundles one recipe with a completion counter, and UpdateCombineInfoByCoolTime
 * resets that counter at the daily, weekly and monthly boundaries that UpdateCoolTime computes.
 * InitTableData clears event data as well, so event items have to be added after it.
 */
using System;
using System.Collections.Generic;

public class HeroCombineGroup
{
    public ResHeroCombineItem.EDataType eDataType { get; private set; }
    public int iEventID { get; private set; }

    /// <summary>
    /// Bounds of the active window that isExpireTime tests against AccountInfo.ServerTime. Both
    /// ends count as inside the window.
    /// </summary>
    private DateTime dtStartTime;
    private DateTime dtEndTime;

    /// <summary>
    /// Holds at most one entry per unique ID, because AddItem removes the old entry before it
    /// appends the new one.
    /// </summary>
    private List<HeroCombineItem> mItemList = new List<HeroCombineItem>();
    public List<HeroCombineItem> heroCombineItemList { get { return mItemList; } }

    public HeroCombineGroup()
    {
        // The window runs from MinValue to MaxValue, so isExpireTime is false for any server time.
        // HeroCombineInfoEx's constructor overrides this window for both of its groups.
        SetData(ResHeroCombineItem.EDataType.Table, DateTime.MinValue, DateTime.MaxValue, 0);
    }

    public void SetData(ResHeroCombineItem.EDataType InDataType, DateTime InStatTime, DateTime InEndTime, int InEventID)
    {
        eDataType = InDataType;
        dtStartTime = InStatTime;
        dtEndTime = InEndTime;
        iEventID = InEventID;
    }

    /// <summary>
    /// The match uses the InUnqiueID argument, not InCombineItem.iUniqueID. A replaced item moves
    /// to the end of the list, so list order follows insertion.
    /// </summary>
    public void AddItem(int InUnqiueID, HeroCombineItem InCombineItem)
    {
        for (int i = 0; i < mItemList.Count; ++i)
        {
            if (mItemList[i].iUniqueID == InUnqiueID)
            {
                mItemList.RemoveAt(i);
                break;
            }
        }

        mItemList.Add(InCombineItem);
    }

    /// <summary>
    /// The window is left inverted (start MaxValue, end MinValue), so isExpireTime returns true for
    /// any time until SetData runs again. eDataType is kept.
    /// </summary>
    public void RemoveAllItem()
    {
        mItemList.Clear();

        dtStartTime = DateTime.MaxValue;
        dtEndTime = DateTime.MinValue;
        iEventID = 0;
    }

    public void RemoveItem(int InUnqiueID)
    {
        for (int i = 0; i < mItemList.Count; ++i)
        {
            if (mItemList[i].iUniqueID == InUnqiueID)
            {
                mItemList.RemoveAt(i);
                break;
            }
        }
    }

    public bool isExistItem(int InUniqueID)
    {
        for (int i = 0; i < mItemList.Count; ++i)
        {
            if (mItemList[i].iUniqueID == InUniqueID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 이벤트 기간인지 여부
    /// </summary>
    /// <returns></returns>
    public bool isExpireTime()
    {
        // Returns true when the server time is outside [dtStartTime, dtEndTime]. An inverted
        // window, with start after end, always returns true.
        if (dtStartTime > AccountInfo.ServerTime || AccountInfo.ServerTime > dtEndTime)
        {
            return true;
        }
        return false;
    }

    public int GetCombineItemCount()
    {
        return mItemList.Count;
    }
}

public class HeroCombineItem
{
    /// <summary>
    /// Only SetTargetHeroInfo assigns this value. It is the packed index of the target with slot 0.
    /// </summary>
    public int iUniqueID { get; private set; }
    public ResHeroCombineItem mTargetHeroInfo = null;
    public ResHeroCombineCoolTime mCoolTimeInfo = null;
    public ResHeroCombinePlusReward mPlusRewardInfo = null;
    /// <summary>
    /// Completions counted so far. It is kept on the item rather than on mCoolTimeInfo and is
    /// compared against mCoolTimeInfo.iMaxCount.
    /// </summary>
    public int iCompleteCount = 0;
    /// <summary>
    /// Element i is the material for slot number i + 1. A null element means the recipe has no
    /// material in that slot.
    /// </summary>
    public ResHeroCombineItem[] mMaterialHeroInfoList = new ResHeroCombineItem[HeroCombineChecker.MaxMaterialCount];

    /// <summary>
    /// Builds the target entry for an event recipe. The unique ID is packed with the Event data
    /// type and slot 0, so GetDataType and GetSlotNum recover them from it. The byte casts keep
    /// grade, level and awaken intact only for values from 0 to 255.
    /// </summary>
    public void SetTargetHeroInfo(int InCombineIndex, int InCost, int InGroupIndex, int InHeroGrade, int InHeroLevel, int InHeroAwaken)
    {
        if (mTargetHeroInfo == null)
        {
            mTargetHeroInfo = new ResHeroCombineItem();
        }

        iUniqueID = HeroCombineInfoEx.CalcIndex(ResHeroCombineItem.EDataType.Event, InCombineIndex, 0);
        mTargetHeroInfo.Index = iUniqueID;
        mTargetHeroInfo.Cost = InCost;
        mTargetHeroInfo.Grade = (byte)InHeroGrade;
        mTargetHeroInfo.Awaken = (byte)InHeroAwaken;
        mTargetHeroInfo.GroupIndex = InGroupIndex;
        mTargetHeroInfo.Level = (byte)InHeroLevel;
    }

    /// <summary>
    /// InSlotNum must be from 1 to MaxMaterialCount; 0 or a larger number falls outside the array
    /// and throws. The material's index shares the combine index of the target and adds the slot
    /// number, so GetCombineIndex links the two. Cost is not set for materials.
    /// </summary>
    public void SetMaterialHeroInfo(int InSlotNum, int InCombineIndex, int InGroupIndex, int InHeroGrade, int InHeroLevel, int InHeroAwaken)
    {
        int slot = InSlotNum - 1;
        if (mMaterialHeroInfoList[slot] == null)
        {
            mMaterialHeroInfoList[slot] = new ResHeroCombineItem();
        }

        mMaterialHeroInfoList[slot].Index = HeroCombineInfoEx.CalcIndex(ResHeroCombineItem.EDataType.Event, InCombineIndex, InSlotNum);
        mMaterialHeroInfoList[slot].Grade = (byte)InHeroGrade;
        mMaterialHeroInfoList[slot].Awaken = (byte)InHeroAwaken;
        mMaterialHeroInfoList[slot].GroupIndex = InGroupIndex;
        mMaterialHeroInfoList[slot].Level = (byte)InHeroLevel;
    }

    /// <summary>
    /// With the default InMaxCount of 0, isExistCoolTime reports true for any type other than None,
    /// because every non-negative count reaches 0.
    /// </summary>
    public void SetCoolTimeInfo(ResHeroCombineCoolTime.ECoolTimeType InType, int InCompleteCount, int InMaxCount = 0)
    {
        if (mCoolTimeInfo == null)
        {
            mCoolTimeInfo = new ResHeroCombineCoolTime();
        }

        mCoolTimeInfo.eCoolTimeType = InType;
        iCompleteCount = InCompleteCount;
        mCoolTimeInfo.iMaxCount = InMaxCount;
    }

    /// <summary>
    /// Convert.ToByte throws OverflowException if the array has more than 255 entries. The array
    /// reference is stored as given.
    /// </summary>
    public void SetPlusRewardInfo(int[] InPlusRewardItems, string InShowText)
    {
        if (mPlusRewardInfo == null)
        {
            mPlusRewardInfo = new ResHeroCombinePlusReward();
        }

        mPlusRewardInfo.plusItemCount = Convert.ToByte(InPlusRewardItems.Length);
        mPlusRewardInfo.plusItemIndex = InPlusRewardItems;
        mPlusRewardInfo.DescKey = InShowText;
    }


    /// <summary>
    /// A recipe with cool time info of type None hides itself once iCompleteCount reaches
    /// iMaxCount; for example, with max 1 and count 1 it returns false. An Event-type recipe is
    /// also hidden while no event window is live.
    /// </summary>
    public bool isDisplayItem()
    {
        if (mCoolTimeInfo != null && mCoolTimeInfo.eCoolTimeType == ResHeroCombineCoolTime.ECoolTimeType.None)
        {
            if (iCompleteCount >= mCoolTimeInfo.iMaxCount)
            {
                return false;
            }
        }

        ResHeroCombineItem.EDataType eDataType = HeroCombineInfoEx.GetDataType(iUniqueID);
        if (eDataType == ResHeroCombineItem.EDataType.Event)
        {
            if (!Singleton<AccountInfo>.instance.HeroCombineEx.isExistEvent())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 조합식이 이미 생성되었는지 체크해 줍니다.
    /// 쿨타임 또는 이벤트 기반의 아이템에서만 사용합니다.
    /// </summary>
    /// <returns></returns>
    public bool isExistCoolTime()
    {
        // Only Daily, Weekly and Monthly recipes can be locked here. None-type limits are applied
        // in isDisplayItem instead.
        if (mCoolTimeInfo == null || mCoolTimeInfo.eCoolTimeType == ResHeroCombineCoolTime.ECoolTimeType.None)
        {
            return false;   // 이벤트 또는 쿨타임 제약이 없음.
        }
        return (iCompleteCount >= mCoolTimeInfo.iMaxCount);
    }

    /// <summary>
    /// Returns the time left until the reset that unlocks this recipe. Any type other than Monthly
    /// or Weekly falls back to the daily reset time.
    /// </summary>
    public string GetStringLeftCoolTime()
    {
        if (isExistCoolTime() == false)
        {
            return string.Empty;
        }

        // The end times stay at DateTime.MinValue until UpdateCoolTime runs. Before then the span
        // is negative and the result is empty.
        DateTime dtEndTime = DateTime.MinValue;
        if (mCoolTimeInfo.eCoolTimeType == ResHeroCombineCoolTime.ECoolTimeType.Monthly)
        {
            dtEndTime = Singleton<AccountInfo>.instance.HeroCombineEx.dtMonthlyEndTime;
        }
        else if (mCoolTimeInfo.eCoolTimeType == ResHeroCombineCoolTime.ECoolTimeType.Weekly)
        {
            dtEndTime = Singleton<AccountInfo>.instance.HeroCombineEx.dtWeeklyEndTime;
        }
        else
        {
            dtEndTime = Singleton<AccountInfo>.instance.HeroCombineEx.dtDailyEndTime;
        }
        TimeSpan tsSpan = dtEndTime.Subtract(AccountInfo.ServerTime);
        if (tsSpan > System.TimeSpan.Zero)
        {
            return Utility.Game.GetTimeFormatEx(tsSpan, true, Localization.Get(LocKeys.AfterInit));
        }
        return string.Empty;
    }
}

public class HeroCombineInfoEx
{
    /// <summary>
    /// Reset boundaries that UpdateCoolTime recomputes from AccountInfo.ServerTime. Each one is
    /// midnight at the start of the next day, the next Monday, or the first of the next month.
    /// </summary>
    public DateTime dtDailyEndTime { get; private set; }
    public DateTime dtWeeklyEndTime { get; private set; }
    public DateTime dtMonthlyEndTime { get; private set; }

    public HeroCombineGroup mTableHeroCombineGroup = new HeroCombineGroup();    // 테이블 기반 조합 리스트
    public HeroCombineGroup mEventHeroCombineGroup = new HeroCombineGroup();     // 현재 이벤트 기반 조합 리스트 
    public HeroCombineGroup EventHeroCombineGroupInfo { get { return mEventHeroCombineGroup; } }

    /// <summary>
    /// Keyed by the target's packed index. For event items this is also iUniqueID, so table and
    /// event recipes share one map.
    /// </summary>
    public Dictionary<int, HeroCombineItem> DicHeroCombineItem = new Dictionary<int, HeroCombineItem>();

    /// <summary>
    /// Lookup maps read by GetResHeroCombine, one for targets (slot 0) and one for materials (slot
    /// above 0). They are filled from table rows and from registered event items.
    /// </summary>
    private Dictionary<int, ResHeroCombineItem> DicTargetHeroList = new Dictionary<int, ResHeroCombineItem>();
    private Dictionary<int, ResHeroCombineItem> DicMaterialHeroList = new Dictionary<int, ResHeroCombineItem>();
    private Dictionary<int, ResHeroCombineCoolTime> DicCoolTimeList = new Dictionary<int, ResHeroCombineCoolTime>();
    private Dictionary<int, ResHeroCombinePlusReward> DicPlusRewardList = new Dictionary<int, ResHeroCombinePlusReward>();

    // <Material_index, List<TargetHeroIndex>>
    private Dictionary<int, List<int>> DicMaterial_TargetHeroList = new Dictionary<int, List<int>>();


    public HeroCombineInfoEx()
    {
        // The inverted window makes both groups count as expired, so isExistEvent is false until
        // SetData gives the event group a real window.
        mTableHeroCombineGroup.SetData(ResHeroCombineItem.EDataType.Table, DateTime.MaxValue, DateTime.MinValue, 0);
        mEventHeroCombineGroup.SetData(ResHeroCombineItem.EDataType.Event, DateTime.MaxValue, DateTime.MinValue, 0);
    }

    /// <summary>
    /// 테이블에 입력된 전체 정보 초기화<br />
    /// [[[ 서버 정보가 2벌 운영되어야 함. 테이블 기반 조합 + 이벤트 기반 조합 ]]]<br />
    /// [    경험치아이템   :   5    :   1    :        2            ]<br />
    /// [ 리스트에 나오는 영웅 :  8000002  :  8002 :  이벤트_gIndex  ]
    /// </summary>
    /// <param name="InItemData"></param>
    /// <param name="InCoolTimeData"></param>
    /// <param name="InRewardData"></param>
    public void InitTableData(ResHeroCombineItem[] InItemData, ResHeroCombineCoolTime[] InCoolTimeData, ResHeroCombinePlusReward[] InRewardData)
    {
        // Clears event items as well as table rows, so any event recipe added earlier has to be
        // added again after this call.
        ClearItems();

        for (int i = 0; i < InItemData.Length; ++i)
        {
            // The slot is the last digit of the index. Slot 0 marks a target row and any other
            // slot marks a material row.
            int slot = GetSlotNum(InItemData[i].Index);
            if (slot <= 0)
            {   // TargetHero Index가 8000002 일 경우 8002 로 8000002 % 10 -> 2
                DicTargetHeroList.Add(InItemData[i].Index, InItemData[i]);
            }
            else
            {
                // Dictionary.Add throws ArgumentException on a duplicate Index. The same applies
                // to duplicate iRefHeroCombineIndex values in the cool time and reward arrays.
                DicMaterialHeroList.Add(InItemData[i].Index, InItemData[i]);
                if (!DicMaterial_TargetHeroList.ContainsKey(InItemData[i].GroupIndex))
                {
                    // Only creates an empty list keyed by the material's GroupIndex. The list is
                    // filled in the second pass below.
                    DicMaterial_TargetHeroList.Add(InItemData[i].GroupIndex, new List<int>());
                }
            }
        }

        for (int i = 0; i < InCoolTimeData.Length; ++i)
        {
            DicCoolTimeList.Add(InCoolTimeData[i].iRefHeroCombineIndex, InCoolTimeData[i]);
        }

        for (int i = 0; i < InRewardData.Length; ++i)
        {
            DicPlusRewardList.Add(InRewardData[i].iRefHeroCombineIndex, InRewardData[i]);
        }

        // TargetHero 타입 마스터와 그에 따른 MaterialHero를 테이블에서 받아온 내용으로 설정
        foreach (KeyValuePair<int, ResHeroCombineItem> pair in DicTargetHeroList)
        {
            int combineIndex = GetCombineIndex(pair.Key);

            HeroCombineItem newHeroCombineItem = new HeroCombineItem();
            
            // Target    
            int index = CalcIndex(ResHeroCombineItem.EDataType.Table, combineIndex, 0);
            // For table rows the recomputed index equals pair.Key. A target row packed with
            // another data type would not be found here, and the indexer would throw.
            newHeroCombineItem.mTargetHeroInfo = DicTargetHeroList[index];
            if (DicPlusRewardList.ContainsKey(index))
            {
                newHeroCombineItem.mPlusRewardInfo = DicPlusRewardList[index];
            }
   
            if (DicCoolTimeList.ContainsKey(index))
            {
                newHeroCombineItem.mCoolTimeInfo = DicCoolTimeList[index];
            }

            // Condition
            for (int i = 0; i < HeroCombineChecker.MaxMaterialCount; ++i)
            {
                index = CalcIndex(ResHeroCombineItem.EDataType.Table, combineIndex, i + 1);
                if (DicMaterialHeroList.ContainsKey(index))
                {   // 재료정보가 정상적으로 존재하면...
                    newHeroCombineItem.mMaterialHeroInfoList[i] = DicMaterialHeroList[index];
                }
                else
                {   // DB 입력이 잘못되었을 경우 정보가 없을 경우 처리... <ExceptionLog>
                    // A missing material slot stays null, so readers of mMaterialHeroInfoList must
                    // skip nulls.
                    newHeroCombineItem.mMaterialHeroInfoList[i] = null;
                }
            }

            DicHeroCombineItem.Add(newHeroCombineItem.mTargetHeroInfo.Index, newHeroCombineItem);
            mTableHeroCombineGroup.AddItem(newHeroCombineItem.mTargetHeroInfo.Index, newHeroCombineItem);
        }

        // Second pass: for each target, every material row with the same combine index adds the
        // target's GroupIndex to that material's GroupIndex list. Example: recipe 8002 has a
        // target in group G and slot 1 in group A, so list[A] gains G. A group used in two slots
        // of one recipe adds G twice. The pass compares every target with every material row.
        foreach (KeyValuePair<int, ResHeroCombineItem> pair in DicTargetHeroList)
        {
            int _outTargetHeroIndex = GetCombineIndex(pair.Key);


            foreach (KeyValuePair<int, ResHeroCombineItem> pair2 in DicMaterialHeroList)
            {
                int materialHeroIndex = GetCombineIndex(pair2.Key);

                // GetCombineIndex drops the data type and slot digits, so a match only means both
                // rows belong to the same recipe number.
                if (_outTargetHeroIndex == materialHeroIndex)
                {
                    if (DicMaterial_TargetHeroList.ContainsKey(pair2.Value.GroupIndex))
                    {
                        DicMaterial_TargetHeroList[pair2.Value.GroupIndex].Add(pair.Value.GroupIndex);
                    }
                }
            }
        }
    }

    /// <summary>
    /// InChkServerTime ~ Current Server Time까지 리셋 시간이 지난 영웅 조합 아이템에 대해서 갯수를 리셋 한다.
    /// </summary>
    public void UpdateCombineInfoByCoolTime(DateTime InChkServerTime)
    {
        // The boundaries are recomputed first, so the weekly test below uses the current week's
        // Monday.
        UpdateCoolTime();

        bool bDailyReset = false;
        bool bWeeklyReset = false;
        bool bMonthlyReset = false;

        // Compares only the day-of-month components of the two times.
        if (AccountInfo.ServerTime.Day != InChkServerTime.Day)
        {
            bDailyReset = true;
        }

        // dtWeeklyEndTime minus 7 days is the most recent Monday 00:00. Example: now is Wednesday,
        // so the weekly end is next Monday and the boundary is this Monday 00:00; a last check on
        // the previous Sunday is earlier than that, so the weekly count resets.
        if (AccountInfo.ServerTime.Date != InChkServerTime.Date)
        {
            // The weekly reset happens when the latest Monday boundary (one week before
            // dtWeeklyEndTime) lies after the last check.
            if (InChkServerTime < dtWeeklyEndTime.AddDays(-7))
            {
                bWeeklyReset = true;
            }
        }

        // Compares only the Month components of the two times.
        if (AccountInfo.ServerTime.Month != InChkServerTime.Month)
        {
            bMonthlyReset = true;
        }

        foreach (KeyValuePair<int, HeroCombineItem> pair in DicHeroCombineItem)
        {
            ResHeroCombineCoolTime mCoolTimeInfo = pair.Value.mCoolTimeInfo;
            // Items without cool time info, or with type None, keep their count.
            if (mCoolTimeInfo != null)
            {
                switch (mCoolTimeInfo.eCoolTimeType)
                {
                    // 클라이언트에서 현재 시간 비교해서 하루가 지나면 칸수 삭제
                    case ResHeroCombineCoolTime.ECoolTimeType.Daily:
                        {
                            if (bDailyReset == true)
                            {
                                pair.Value.iCompleteCount = 0;
                            }
                        }
                        break;
                    // 클라이언트에서 현재 시간 비고해서 하루가 지나고 다음 날이 월요일이면 칸수 삭제
                    case ResHeroCombineCoolTime.ECoolTimeType.Weekly:
                        {
                            if (bWeeklyReset == true)
                            {
                                pair.Value.iCompleteCount = 0;
                            }
                        }
                        break;
                    // 클라이언트에서 현재 시간 비고해서 하루가 지나고 다음 날이 1일이면 칸수 삭제
                    case ResHeroCombineCoolTime.ECoolTimeType.Monthly:
                        {
                            if (bMonthlyReset == true)
                            {
                                pair.Value.iCompleteCount = 0;
                            }
                        }
                        break;
                }
            }
        }
    }

    private void UpdateCoolTime()
    {
        // The next midnight after the current server time; for example, Wednesday 15:30 gives
        // Thursday 00:00.
        dtDailyEndTime = new DateTime(AccountInfo.ServerTime.Year, AccountInfo.ServerTime.Month, AccountInfo.ServerTime.Day, 0, 0, 0);
        dtDailyEndTime = dtDailyEndTime.AddDays(1);

        DayOfWeek dWeekKey = DayOfWeek.Monday;  // 다음날 리셋 돌리는 요일
        dtWeeklyEndTime = dtDailyEndTime;
        // Starts from tomorrow and advances at most six days to reach Monday. The weekly end is
        // therefore always later than now, and equals tomorrow when today is Sunday.
        for (int i = 0; i < 7; ++i)
        {
            if (dtWeeklyEndTime.DayOfWeek == dWeekKey)
            {
                break;
            }
            dtWeeklyEndTime = dtWeeklyEndTime.AddDays(1);
        }

        dtMonthlyEndTime = new DateTime(AccountInfo.ServerTime.Year, AccountInfo.ServerTime.Month, 1, 0, 0, 0);
        // AddMonths carries December over to January of the next year.
        dtMonthlyEndTime = dtMonthlyEndTime.AddMonths(1);
    }

    /// <summary>
    /// test method
    /// </summary>
    /// <param name="materialHeroIndex"></param>
    /// <returns></returns>
    public List<int> GetHeroCombineIndexInfo(int materialHeroIndex)
    {
        // The key is a material GroupIndex as filled by InitTableData. The stored list itself is
        // returned, so a caller's changes to it change the map. An unknown group gives null.
        if (!DicMaterial_TargetHeroList.ContainsKey(materialHeroIndex))
        {
            return null;
        }

        return DicMaterial_TargetHeroList[materialHeroIndex];
    }


    /// <summary>
    /// 모든 정보 초기화 
    /// </summary>
    private void ClearItems()
    {
        // RemoveAllItem also leaves both groups with an expired window.
        mTableHeroCombineGroup.RemoveAllItem();
        mEventHeroCombineGroup.RemoveAllItem();
        DicHeroCombineItem.Clear();
        DicTargetHeroList.Clear();
        DicMaterialHeroList.Clear();
        DicCoolTimeList.Clear();
        DicPlusRewardList.Clear();
        DicMaterial_TargetHeroList.Clear();
    }

    #region [ Event Data Function ] 
    /// <summary>
    /// Replaces any entry with the same unique ID in the event group and the item map. It then
    /// copies the target and material entries into the lookup maps, so GetResHeroCombine finds
    /// event recipes.
    /// </summary>
    public void AddEventItemInfo(HeroCombineItem InInfo)
    {
        mEventHeroCombineGroup.AddItem(InInfo.iUniqueID, InInfo);
        if (DicHeroCombineItem.ContainsKey(InInfo.iUniqueID))
        {
            DicHeroCombineItem.Remove(InInfo.iUniqueID);
        }
        DicHeroCombineItem.Add(InInfo.iUniqueID, InInfo);
        RegisterCombineInfo(InInfo.iUniqueID);
    }

    public void RemoveAllEventItemInfo()
    {
        // UnregisterCombineInfo reads the item from DicHeroCombineItem, so it must run before the
        // item is removed from that map.
        for (int i = 0; i < mEventHeroCombineGroup.heroCombineItemList.Count; ++i)
        {
            if (DicHeroCombineItem.ContainsKey(mEventHeroCombineGroup.heroCombineItemList[i].iUniqueID))
            {
                UnregisterCombineInfo(mEventHeroCombineGroup.heroCombineItemList[i].iUniqueID);
                DicHeroCombineItem.Remove(mEventHeroCombineGroup.heroCombineItemList[i].iUniqueID);
            }
        }

        // Empties the event list and leaves the group expired, so isExistEvent becomes false.
        mEventHeroCombineGroup.RemoveAllItem();
    }

    private void RegisterCombineInfo(int InUniqueID)
    {
        // The indexer throws KeyNotFoundException for an unknown ID. AddEventItemInfo adds the
        // entry just before calling this.
        HeroCombineItem heroCombineItem = DicHeroCombineItem[InUniqueID];

        // TargetHero
        if (heroCombineItem.mTargetHeroInfo != null)
        {
            // An existing entry with the same packed index is replaced, and the last registration
            // wins.
            if (DicTargetHeroList.ContainsKey(heroCombineItem.mTargetHeroInfo.Index))
            {
                DicTargetHeroList.Remove(heroCombineItem.mTargetHeroInfo.Index);
            }
            DicTargetHeroList.Add(heroCombineItem.mTargetHeroInfo.Index, heroCombineItem.mTargetHeroInfo);
        }

        // MaterialHero
        for (int i = 0; i < heroCombineItem.mMaterialHeroInfoList.Length; ++i)
        {
            if (heroCombineItem.mMaterialHeroInfoList[i] != null)
            {
                if (DicMaterialHeroList.ContainsKey(heroCombineItem.mMaterialHeroInfoList[i].Index))
                {
                    DicMaterialHeroList.Remove(heroCombineItem.mMaterialHeroInfoList[i].Index);
                }

                DicMaterialHeroList.Add(heroCombineItem.mMaterialHeroInfoList[i].Index, heroCombineItem.mMaterialHeroInfoList[i]);
            }
        }
    }

    private void UnregisterCombineInfo(int InUniqueID)
    {
        HeroCombineItem heroCombineItem = DicHeroCombineItem[InUniqueID];

        // TargetHero
        if (heroCombineItem.mTargetHeroInfo != null)
        {
            if (DicTargetHeroList.ContainsKey(heroCombineItem.mTargetHeroInfo.Index))
            {
                DicTargetHeroList.Remove(heroCombineItem.mTargetHeroInfo.Index);
            }
        }

        // MaterialHero
        for (int i = 0; i < heroCombineItem.mMaterialHeroInfoList.Length; ++i)
        {
            if (heroCombineItem.mMaterialHeroInfoList[i] != null)
            {
                if (DicMaterialHeroList.ContainsKey(heroCombineItem.mMaterialHeroInfoList[i].Index))
                {
                    DicMaterialHeroList.Remove(heroCombineItem.mMaterialHeroInfoList[i].Index);
                }
            }
        }
    }
    #endregion


    /// <summary>
    /// InUniqueID 에대한 조합 정보를 리턴 합니다.
    /// </summary>
    /// <param name="InUniqueID"></param>
    /// <returns></returns>
    public HeroCombineItem GetHeroCombineItem(int InUniqueID)
    {
        // Unknown IDs give null. Callers below that skip a null check will throw for them.
        if (DicHeroCombineItem.ContainsKey(InUniqueID))
        {
            return DicHeroCombineItem[InUniqueID];
        }
        return null;
    }

    /// <summary>
    /// 해당 유니크 코드의 아이템에 대해서 조합식이 활성화 되었는지 체크한다.
    /// 이벤트 또는 쿨타임과 관련되지 아이템은 무조건 false를 리턴한다.
    /// </summary>
    /// <param name="InUniqueID"></param>
    /// <returns></returns>
    public bool isExistCoolTime(int InUniqueID)
    {
        HeroCombineItem heroCombineItem = GetHeroCombineItem(InUniqueID);

        // An ID with no combine item makes this line throw NullReferenceException, because the
        // lookup result is not checked.
        return heroCombineItem.isExistCoolTime();
    }

    /// <summary>
    /// InUniqueID 아이템에 조합 횟수를 표시해야 하는지 체크합니다.
    /// </summary>
    /// <param name="InUniqueID"></param>
    /// <returns></returns>
    public bool isDisplayCombineCount(int InUniqueID)
    {
        HeroCombineItem heroCombineItem = GetHeroCombineItem(InUniqueID);
        // A counter is shown only for Daily, Weekly and Monthly recipes. Unknown IDs and recipes
        // without cool time info give false.
        if (heroCombineItem != null && heroCombineItem.mCoolTimeInfo != null && heroCombineItem.mCoolTimeInfo.eCoolTimeType != ResHeroCombineCoolTime.ECoolTimeType.None)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// InUniqueID 아이템의 쿨타임 종류를 리턴합니다.
    /// </summary>
    /// <param name="InUniqueID"></param>
    /// <returns></returns>
    public ResHeroCombineCoolTime.ECoolTimeType GetCoolTimeType(int InUniqueID)
    {
        HeroCombineItem heroCombineItem = GetHeroCombineItem(InUniqueID);
        // An unknown ID throws NullReferenceException here.
        if (heroCombineItem.mCoolTimeInfo != null)
        {
            return heroCombineItem.mCoolTimeInfo.eCoolTimeType;
        }
        return ResHeroCombineCoolTime.ECoolTimeType.None;
    }

    /// <summary>
    /// InUniqueID 가 이벤트 조합 아이템인지 체크합니다.
    /// </summary>
    /// <param name="InUniqueID"></param>
    /// <returns></returns>
    public bool isEventItem(int InUniqueID)
    {
        // Only the event group's list is checked, so a table recipe with the same packed ID is not
        // reported.
        return mEventHeroCombineGroup.isExistItem(InUniqueID);
    }

    /// <summary>
    /// 현재 이벤트 진행 중인지 체크합니다.
    /// </summary>
    /// <returns></returns>
    public bool isExistEvent()
    {
        // Needs both a live window and at least one event item. Either one alone gives false.
        if (mEventHeroCombineGroup.isExpireTime() == false && mEventHeroCombineGroup.GetCombineItemCount() > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 현재 이벤트 진행 중인 이벤트 
    /// </summary>
    /// <returns></returns>
    public int GetCurEventID()
    {
        return mEventHeroCombineGroup.iEventID;
    }

    /// <summary>
    /// 영웅 합성 조건 정보를 리턴한다.<br />
    /// 합성 후 결과에 대해서는 InSlotNum 을 참조했으면 안되고 계산식을 사용해야 한다.
    /// </summary>
    /// <param name="InSlotNum"></param>
    /// <returns></returns>
    public ResHeroCombineItem GetResHeroCombine(ResHeroCombineItem.EDataType InDataType, int InCombineIndex, int InSlotNum)
    {
        // A positive slot reads the material map, and slot 0 (or a negative slot) reads the target
        // map. Both give null when the packed index is absent.
        int index = CalcIndex(InDataType, InCombineIndex, InSlotNum);
        if (InSlotNum > 0)
        {
            if (DicMaterialHeroList.ContainsKey(index))
            {
                return DicMaterialHeroList[index];
            }
        }
        else
        {
            if (DicTargetHeroList.ContainsKey(index))
            {
                return DicTargetHeroList[index];
            }
        }

        // DB 작업 오류 같은 것으로 인하여 넘겨줄 정보가 없을 경우 예외 처리
        return null;
    }

    public static int CalcIndex(ResHeroCombineItem.EDataType InDataType, int InCombineIndex, int InSlotNum)
    {
        // Example: combine index 8002 with slot 3 gives 800200 + 10 * type + 3. The pieces decode
        // back uniquely only while the slot is below 10 and the type's value is below 10.
        return (InCombineIndex * 100) + (10 * (int)InDataType) + InSlotNum;
    }

    public static int GetCombineIndex(int InIndex)
    {
        // Integer division drops the type and slot digits; for example, 800213 gives 8002.
        return InIndex / 100;
    }

    public static int GetSlotNum(int InIndex)
    {
        // The last digit; for example, 800213 gives 3.
        return (InIndex % 10);
    }

    public static ResHeroCombineItem.EDataType GetDataType(int InIndex)
    {
        // The tens digit cast to the enum, with no range check; for example, 800213 gives the
        // value 1.
        return (ResHeroCombineItem.EDataType)((InIndex % 100) / 10);
    }
}
