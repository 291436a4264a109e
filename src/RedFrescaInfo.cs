/*
 * Decides which web banners to pop up and opens them one after another in a web view. Banner
 * definitions are stored by index and display conditions by the action that triggers them.
 * CheckRedFresca filters the conditions for an action by time window, a not-today mark, a cycle
 * interval and player targets, then queues the survivors and opens the first. Each opened banner
 * passes OpenNextBanner as the web view callback, so the queue drains one banner at a time.
 * Not-today and cycle timestamps live in EncryptedPlayerPrefs under keys that start with the
 * user's sequence number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player filter for a condition; iValue1 and iValue2 are read differently for each Target in
/// ResRedFrescaCondition.IsTarget.
/// </summary>
public class ResRedFrescaTarget
{
    public enum eTarget
    {
        All,
        Payed,
        Level,
    }
    
    public eTarget Target;
    public int iValue1;
    public int iValue2;

    public ResRedFrescaTarget()
    {

    }
}

public class ResRedFrescaCondition
{
    public enum eAction
    {
        FirstMainLobby,
        MainLobby,
        Shop,
    }

    public Int64 lIndex;

    public eAction Action;
    public int iBannerIndex;
    public DateTime DtStartTime;
    public DateTime DtEndTime;
    public int iCycleHour;
    public int iNotToday;

    public List<ResRedFrescaTarget> ListTargets;

    public ResRedFrescaCondition()
    {
        
    }

    public bool IsTarget()
    {
        // No targets means every player qualifies; otherwise each target must pass, and All adds
        // no check.
        if (null == ListTargets || ListTargets.Count <= 0) return true;

        for (int i = 0; i < ListTargets.Count; ++i)
        {
            ResRedFrescaTarget Target = ListTargets[i];

            switch (Target.Target)
            {
                case ResRedFrescaTarget.eTarget.Payed:
                    {
                        // Payed with iValue1 of 0 keeps only players with no mileage; with iValue1
                        // above 0, the player needs at least iValue2 mileage.
                        if (0 == Target.iValue1 && 0 < Singleton<AccountInfo>.instance.account.iMileage) return false;
                        if (0 < Target.iValue1 && Target.iValue2 > Singleton<AccountInfo>.instance.account.iMileage) return false;
                    }
                    break;

                case ResRedFrescaTarget.eTarget.Level:
                    {
                        // Level targets form an inclusive range: iValue1 10 and iValue2 20 accept
                        // levels 10 to 20.
                        if (Target.iValue1 > Singleton<AccountInfo>.instance.account.Level) return false;
                        if (Target.iValue2 < Singleton<AccountInfo>.instance.account.Level) return false;
                    }
                    break;
            }
        }

        return true;
    }
}

public class ResRedFrescaBanner
{
    public int iIndex;
    public int iVer;
    public string OpenUrl;
    public int iUseToolBar;

    public ResRedFrescaBanner()
    {

    }
}

public class RedFrescaInfo : Singleton<RedFrescaInfo>
{
    private bool bFirstMainLobby;
    public bool bShowAll;

    private Dictionary<ResRedFrescaCondition.eAction, List<ResRedFrescaCondition>> DicConditions = new Dictionary<ResRedFrescaCondition.eAction, List<ResRedFrescaCondition>>();
    private Dictionary<int, ResRedFrescaBanner> DicBanner = new Dictionary<int, ResRedFrescaBanner>();
    private Queue<ResRedFrescaCondition> QueueOpen = new Queue<ResRedFrescaCondition>();

    public RedFrescaInfo()
    {

    }

    public static readonly string RedFrescaAppend_Language = "RedFrescaAppend_Language";

    public override void Init()
    {
        base.Init();

        // Kept across scene loads, so bFirstMainLobby and the queue survive until ForceDelete.
        DontDestroyOnLoad(gameObject);
    }

    public static void ForceDelete()
    {
        if (s_Instance != null)
        {
            GameObject.DestroyImmediate(s_Instance.gameObject);
        }
        s_Instance = null;
    }

    public void AddCondition(ResRedFrescaCondition Condition)
    {
        if (false == DicConditions.ContainsKey(Condition.Action))
        {
            DicConditions.Add(Condition.Action, new List<ResRedFrescaCondition>());
        }
        DicConditions[Condition.Action].Add(Condition);
    }

    public void AddBanner(ResRedFrescaBanner Banner)
    {
        // The first banner registered for an index is kept; later ones are ignored.
        if (DicBanner.ContainsKey(Banner.iIndex)) return;

        DicBanner.Add(Banner.iIndex, Banner);
    }

    public void ShowAll()
    {
        bShowAll = true;

        // Ignores time windows, not-today marks, cycles and targets; only conditions with a known
        // banner are queued.
        foreach (List<ResRedFrescaCondition> Conditions in DicConditions.Values)
        {
            for (int i = 0; i < Conditions.Count; ++i)
            {
                ResRedFrescaCondition Condition = Conditions[i];
                if (false == DicBanner.ContainsKey(Condition.iBannerIndex)) continue;

                QueueOpen.Enqueue(Condition);
            }
        }

        OpenNextBanner();
    }

    public void CheckRedFresca(ResRedFrescaCondition.eAction InAction)
    {
        // Nothing is shown unless VersionChecker allows it.
        if (false == Singleton<VersionChecker>.instance.isShowRedfresca) return;

        switch (InAction)
        {
            case ResRedFrescaCondition.eAction.FirstMainLobby:
                {
                    // FirstMainLobby triggers only once per instance, and MainLobby conditions are
                    // held back until it has happened; Shop has no gate.
                    if (bFirstMainLobby) return;
                    bFirstMainLobby = true;
                }
                break;

            case ResRedFrescaCondition.eAction.MainLobby:
                {
                    if (false == bFirstMainLobby) return;
                }
                break;
        }

        if (false == DicConditions.ContainsKey(InAction)) return;
        if (DicConditions[InAction].Count <= 0) return;

        List<ResRedFrescaCondition> Conditions = DicConditions[InAction];
        for (int i = 0; i < Conditions.Count; ++i)
        {
            ResRedFrescaCondition Condition = Conditions[i];
            if (false == DicBanner.ContainsKey(Condition.iBannerIndex)) continue;

            // A condition that has not started yet is skipped but kept for later checks.
            if (Condition.DtStartTime > AccountInfo.ServerTime) continue;
            if (Condition.DtEndTime < AccountInfo.ServerTime)
            {
                RemoveCycle(Condition.lIndex);
                // An ended condition is removed for good along with its cycle key; i-- makes the
                // loop revisit the slot the next condition moved into.
                Conditions.RemoveAt(i--);
                continue;
            }

            if (IsNotToday(Condition.iBannerIndex)) continue;
            if (IsCycle(Condition.lIndex, Condition.iCycleHour)) continue;
            if (false == Condition.IsTarget()) continue;

            QueueOpen.Enqueue(Condition);
        }

        OpenNextBanner();
    }

    private void OpenRedFresca(int iBannerIndex, long lConditionIndex, int iNotToday, DateTime endTime)
    {
        ResRedFrescaBanner Banner = DicBanner[iBannerIndex];
        // sharedSB is a shared buffer, so it is emptied before use and again at the end.
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(Banner.OpenUrl);
        Utility.Game.sharedSB.AppendFormat(Localization.Get(RedFrescaAppend_Language), Banner.iIndex, Banner.iVer, iNotToday, WWW.EscapeURL(endTime.ToString("yyyy-MM-dd HH:mm:ss")));

        // The URL is copied out with ToString before SaveNotToday and SaveCycle reuse and clear
        // the buffer.
        Singleton<WebViewHandler>.instance.url = Utility.Game.sharedSB.ToString();
        // OpenNextBanner is passed as the callback, so the next queued banner opens after this
        // one.
        Singleton<WebViewHandler>.instance.LoadFromURL(WebViewHandler.eWebType.RedFresca, Convert.ToBoolean(Banner.iUseToolBar), OpenNextBanner);

        // Opening a banner clears any not-today mark and starts its cycle from the current server
        // time.
        SaveNotToday(Banner.iIndex, 0);
        SaveCycle(lConditionIndex);
        Utility.Game.sharedSB.Length = 0;
    }

    public void OpenNextBanner()
    {
        if (QueueOpen.Count <= 0) return;

        ResRedFrescaCondition Condition = QueueOpen.Dequeue();
        OpenRedFresca(Condition.iBannerIndex, Condition.lIndex, Condition.iNotToday, Condition.DtEndTime);
    }

    public void SaveNotToday(int iBannerIndex, int iShowToday)
    {
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(Singleton<NetWorkObject>.instance.m_UserSeq.ToString());
        Utility.Game.sharedSB.Append(Utility.PrefKeys.RedFrescaNotToday);
        Utility.Game.sharedSB.Append(iBannerIndex.ToString());

        // A value of 0 deletes the mark; any other value stores the current server time as a
        // DateTime binary.
        if (0 == iShowToday)
        {
            EncryptedPlayerPrefs.DeleteKey(Utility.Game.sharedSB.ToString());
        }
        else
        {
            EncryptedPlayerPrefs.SetString(Utility.Game.sharedSB.ToString(), AccountInfo.ServerTime.ToBinary().ToString());
        }
        Utility.Game.sharedSB.Length = 0;
    }

    private bool IsNotToday(int iBannerIndex)
    {
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(Singleton<NetWorkObject>.instance.m_UserSeq.ToString());
        Utility.Game.sharedSB.Append(Utility.PrefKeys.RedFrescaNotToday);
        Utility.Game.sharedSB.Append(iBannerIndex.ToString());

        if (false == EncryptedPlayerPrefs.HasKey(Utility.Game.sharedSB.ToString())) return false;

        Int64 charBinary = 0;
        // A stored value that does not parse counts as no mark.
        if (false == Int64.TryParse(EncryptedPlayerPrefs.GetString(Utility.Game.sharedSB.ToString()), out charBinary)) return false;

        DateTime CharDateTime = DateTime.FromBinary(charBinary);
        // Only DayOfYear is compared, so a mark from the same calendar day of another year also
        // matches.
        return CharDateTime.DayOfYear == AccountInfo.ServerTime.DayOfYear;
    }

    private void SaveCycle(long lConditionIndex)
    {
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(Singleton<NetWorkObject>.instance.m_UserSeq.ToString());
        Utility.Game.sharedSB.Append(Utility.PrefKeys.RedFrescaCycle);
        Utility.Game.sharedSB.Append(lConditionIndex.ToString());

        EncryptedPlayerPrefs.SetString(Utility.Game.sharedSB.ToString(), AccountInfo.ServerTime.ToBinary().ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    private void RemoveCycle(long lConditionIndex)
    {
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(Singleton<NetWorkObject>.instance.m_UserSeq.ToString());
        Utility.Game.sharedSB.Append(Utility.PrefKeys.RedFrescaCycle);
        Utility.Game.sharedSB.Append(lConditionIndex.ToString());

        EncryptedPlayerPrefs.DeleteKey(Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    private bool IsCycle(long lConditionIndex, int iCycleHour)
    {
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(Singleton<NetWorkObject>.instance.m_UserSeq.ToString());
        Utility.Game.sharedSB.Append(Utility.PrefKeys.RedFrescaCycle);
        Utility.Game.sharedSB.Append(lConditionIndex.ToString());

        if (false == EncryptedPlayerPrefs.HasKey(Utility.Game.sharedSB.ToString())) return false;

        Int64 charBinary = 0;
        if (false == Int64.TryParse(EncryptedPlayerPrefs.GetString(Utility.Game.sharedSB.ToString()), out charBinary)) return false;

        DateTime CharDateTime = DateTime.FromBinary(charBinary);

        TimeSpan span = AccountInfo.ServerTime.Subtract(CharDateTime);
        // Hours are truncated: a banner opened 5.9 hours ago with iCycleHour 6 gives 5 < 6, so it
        // is still within the cycle and skipped; iCycleHour 0 never blocks.
        return ((int)span.TotalHours < iCycleHour);
    }
}
