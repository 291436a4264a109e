/*
 * Keeps a player's personal raid state: the current boss, its end time, the player's own rank and
 * last-run results, a ranking list, and one ServerRecord per raid boss. Remaining time is measured
 * against AccountInfo.ServerTime. CorBossStatusInfo runs as a coroutine while a boss is active.
 * When the time runs out, it calls Clear and then the AccountInfo.ChangePersonalRaidBossStatus
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class PersonalRaidRankInfo
{
    public int iRank;
    public Int64 UserSeq;

    public int DbIndex;
    public int iHeroIndex;
    public int iHeroGrade;
    public int iHeroLevel;
    public int iHeroDeathKnightLevel;

    public int iLevel;
    public string strNickName;
    public string strGuildName;

    public int iFloor;
    public Int64 lTime;

    public PersonalRaidRankInfo()
    {
    }

    /// <summary>
    /// Comparison for List.Sort that orders entries by ascending iRank, so rank 1 comes first;
    /// equal ranks compare as 0.
    /// </summary>
    public static int SortRank(PersonalRaidRankInfo Rank1, PersonalRaidRankInfo Rank2)
    {
        if (Rank1.iRank < Rank2.iRank) return -1;
        if (Rank2.iRank < Rank1.iRank) return 1;
        return 0;
    }
}

public class PersonalRaidInfo
{
    /// <summary>
    /// Confirm is another name for SBigBossInfo.eStatus.None, so a Confirm status counts as
    /// inactive in tsRemainTime, IsCanEnter and CorBossStatusInfo.
    /// </summary>
    public static class eStatus { public const SBigBossInfo.eStatus Confirm = SBigBossInfo.eStatus.None; }
    public List<PersonalRaidRankInfo> ListRankInfo = new List<PersonalRaidRankInfo>();

    public SBigBossInfo.eStatus Status;
    private int SavedBossIndex;
    public DateTime DtEndTime;

    private int LastBossIndex;

    public int iBossIndex
    {
        get { return SavedBossIndex; }
        // Positive values are also copied into LastBossIndex, so setting 0 or less clears the
        // current boss but keeps the last real one for LastBossRace.
        set
        {
            SavedBossIndex = value;

            if (0 < SavedBossIndex)
                LastBossIndex = SavedBossIndex;
        }
    }

    public ResCreature.eRace LastBossRace
    {
        get
        {
            if(0 >= LastBossIndex) return ResCreature.eRace.None;
            
            var res = Singleton<ResourceManager>.instance.GetResCreature( LastBossIndex );
            return res.Race;
        }
    }

    public TimeSpan tsRemainTime
    {
        get
        {
            if( SBigBossInfo.eStatus.None == Status )
                return TimeSpan.Zero;
            if( DtEndTime < AccountInfo.ServerTime )
                return TimeSpan.Zero;
            return DtEndTime.Subtract(AccountInfo.ServerTime);
        }
    }

    public bool IsCanEnter
    {
        get
        {
            // Entry needs an active status and more than 2 seconds left; at exactly 2.0 seconds it
            // is already refused.
            return SBigBossInfo.eStatus.None != Status && 2.0 < tsRemainTime.TotalSeconds;
        }
    }

    public int iRankFloor;
    public Int64 lRankTime;

    public int iLastFloor;
    public Int64 lLastTime;
    public int iLastGrade;
    public int iLastRank;
    public int clearCount;

    Dictionary<int, ServerRecord> _serverRecords = new Dictionary<int, ServerRecord>();
    
    public PersonalRaidInfo()
    {
    }

    public bool HasRemainClearCount()
    {
        return clearCount < Utility.Game.PersonalRaidMaxClearCount;
    }

    void _InitializeServerRecords()
    {
        int bossCount = Singleton<ResourceManager>.instance.GetPersonalRaidBossCount();
        for (int order = 0; order < bossCount; ++order)
        {
            var boss = Singleton<ResourceManager>.instance.GetPersonalRaidBossByOrder(order);
            _serverRecords.Add(boss.iBossIndex, new ServerRecord());
        }
    }

    #region ServerRecord

    public void ClearServerRecords()
    {
        // Records are built only when the dictionary is empty; if GetServerRecord has already
        // added some, the other bosses are not added here.
        if(0 >= _serverRecords.Count)
        {
            _InitializeServerRecords();
        }

        var enumer = _serverRecords.GetEnumerator();
        while(enumer.MoveNext())
        {
            // Values are reset in place, so ServerRecord references handed out earlier stay valid
            // and then read zeros.
            enumer.Current.Value.Clear();
        }
    }

    public ServerRecord GetServerRecord(int bossIndex)
    {
        if(!_serverRecords.ContainsKey(bossIndex))
        {
            // When the resource has no such boss, null is returned and nothing is stored.
            var boss = Singleton<ResourceManager>.instance.GetPersonalRaidBoss(bossIndex);
            if(null == boss)
            {
                return null;
            }
            _serverRecords.Add(boss.iBossIndex, new ServerRecord());
        }

        return _serverRecords[bossIndex];
    }

    #endregion

    public void Clear()
    {
        this.Status = SBigBossInfo.eStatus.None;
        this.DtEndTime = DateTime.MinValue;

        // Only status, end time and clear count are reset; rank fields and server records are left
        // to ClearRank and ClearServerRecords.
        this.clearCount = 0;
    }

    public void ClearRank()
    {
        iRankFloor = 0;
        lRankTime = 0;

        iLastFloor = 0;
        lLastTime = 0;
        iLastGrade = 0;
        iLastRank = 0;
        if (null != ListRankInfo) ListRankInfo.Clear();

        UIPersonalRaidMng.eLastTab = UIPersonalRaidMng.ePersonalRaidTab.Main;
    }

    public IEnumerator CorBossStatusInfo()
    {
        while (true)
        {
            if (SBigBossInfo.eStatus.None == Status)
                break;
            
            // State is cleared before the callback runs, so a handler reading Status already sees
            // None.
            if(tsRemainTime.TotalSeconds <= 0)
            {
                Clear();
                if (null != AccountInfo.ChangePersonalRaidBossStatus)
                    AccountInfo.ChangePersonalRaidBossStatus();
                break;
            }
            
            // Rechecks once per Utility.Game.WaitSeconds_1 yield until the status becomes None or
            // time expires.
            yield return Utility.Game.WaitSeconds_1;
        }
    }

    public bool IsExistMap(int iMapIndex)
    {
        if (0 >= iBossIndex) 
            return false;

        var res = Singleton<ResourceManager>.instance.GetPersonalRaidBoss(iBossIndex);
        if (null == res) 
            return false;

        return res.ListMapIndex.Contains(iMapIndex);
    }

    public class ServerRecord
    {
        public int clearFloor;
        public int recordFloor;
        public long recordTime;

        public ServerRecord()
        {
        }

        public void Set(int clearFloor, int recordFloor, long recordTime)
        {
            this.clearFloor = clearFloor;
            this.recordFloor = recordFloor;
            this.recordTime = recordTime;
        }

        public void Clear()
        {
            this.clearFloor = 0;
            this.recordFloor = 0;
            this.recordTime = 0;
        }
    }
}
