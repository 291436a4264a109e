/*
 * Holds the client-side arena cup state: status, user state, period, league rank and grade,
 * current and last round, and group. It also holds the lists of users, tournament entries,
 * rewards, leagues and battle logs that the popups read through Singleton<ArenaCupDatas>.instance.
 * Besides the data, it turns rank, grade, round and group values into display text in the shared
 * Utility.Game.sharedSB. Each of those methods empties the builder first and copies the result out
 * with ToString before returning. The GetUserList_ methods filter ListTournamentItemInfo for one
 * bracket slot, and CloseData destroys the host object along with all the data.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaCupDatas : Singleton<ArenaCupDatas>
{
    /// <summary>
    /// Ready and Wait share the value 0, so they compare equal and a switch on this enum cannot
    /// have separate cases for both.
    /// </summary>
    public enum ECupStatus
    {
        Ready = 0,
        Wait = Ready,
        Start = 1,
        End = 2,
    }

    public enum EUserState
    {
        None = 0,
        Apply = 1,
        NoApply = 2,
        Registered = 3,
        CantBattle = 4,
        Failed = 5,
        Battle = 6,
        Visit = 7,
    }

    /// <summary>
    /// Static and writable, so one value is shared across the program and can be changed at run
    /// time; it starts at 3.
    /// </summary>
    public static int MaxAttackCount = 3;

    public ECupStatus eCupStatus = ECupStatus.Ready;
    public EUserState eUserState = EUserState.None;

    public ArenaCupInfo.EPeriod eCurPeriod = ArenaCupInfo.EPeriod.Apply;

    public ArenaCupInfo.ELeagueRank eLeagueRank = ArenaCupInfo.ELeagueRank.Beginer;

    public ArenaCupInfo.ERoundState eLastRoundState = ArenaCupInfo.ERoundState.None;
    public ArenaCupInfo.ERoundState eCurRoundState = ArenaCupInfo.ERoundState.None;

    public int iLeagueGrade = 0;
    public int iGroupNum = 0;

    public bool isDirty = true;

    /// <summary>
    /// These lists start empty and no method in this class adds to them; the popups read the
    /// reward, league and battle-log lists by index, and the GetUserList_ methods read
    /// ListTournamentItemInfo.
    /// </summary>
    public List<ArenaCupUserInfo> ListUserInfo = new List<ArenaCupUserInfo>();
    public List<TournamentUserInfo> ListTournamentItemInfo = new List<TournamentUserInfo>();
    public List<ArenaCupRewardItem> ListArenaCupRewardItem = new List<ArenaCupRewardItem>();
    public List<ArenaCupLeagueInfo> ListArenaCupLeagueInfo = new List<ArenaCupLeagueInfo>();
    public List<ArenaCupBattleItem> ListBattleLogItem = new List<ArenaCupBattleItem>();

    /// <summary>
    /// Letters for round-of-16 groups 1 to 4, looked up with the group number minus one.
    /// </summary>
    string[] groupTexts = new string[] { "A", "B", "C", "D" };

    /// <summary>
    /// Number of groups the current round is split into, read from eCurRoundState: 4 for the round
    /// of 16, 2 for the quarter-finals, and 1 for every other round, None included.
    /// </summary>
    public int GetGroupCount()
    {
        switch (eCurRoundState)
        {
            case ArenaCupInfo.ERoundState.RoundOf16:
                {
                    return 4;
                }
            case ArenaCupInfo.ERoundState.QuarterFinals:
                {
                    return 2;
                }
            default:
                {
                    return 1;
                }
        }
    }

    /// <summary>
    /// Returns the localized name of a league rank; a rank outside the seven listed cases leaves
    /// the builder empty, so the result is an empty string.
    /// </summary>
    public string GetLocLeagueRank(ArenaCupInfo.ELeagueRank InLeagueRank)
    {
        // Clearing the shared builder first keeps text left by an earlier caller out of the
        // result.
        Utility.Game.sharedSB.Length = 0;
        switch (InLeagueRank)
        {
            case ArenaCupInfo.ELeagueRank.Beginer:
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupLeague_0));
                    break;
                }
            case ArenaCupInfo.ELeagueRank.Bronze:
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupLeague_1));
                    break;
                }
            case ArenaCupInfo.ELeagueRank.Silver:
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupLeague_2));
                    break;
                }
            case ArenaCupInfo.ELeagueRank.Gold:
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupLeague_3));
                    break;
                }
            case ArenaCupInfo.ELeagueRank.Platinum:
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupLeague_4));
                    break;
                }
            case ArenaCupInfo.ELeagueRank.Diamond:
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupLeague_5));
                    break;
                }
            case ArenaCupInfo.ELeagueRank.Master:
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupLeague_6));
                    break;
                }
        }
        return Utility.Game.sharedSB.ToString();
    }

    /// <summary>
    /// Formats the grade into the localized grade text; for example, grade 3 fills the text's first
    /// format item with 3.
    /// </summary>
    public string GetLocLeagueGrade(int InLeagueGrade)
    {
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupLeagueNum), InLeagueGrade);
        return Utility.Game.sharedSB.ToString();
    }

    /// <summary>
    /// Builds rank and grade as one string: the rank name as in GetLocLeagueRank, then a line break
    /// when isReturn is true or a single space when false, then the grade text as in
    /// GetLocLeagueGrade. An unlisted rank still yields the separator followed by the grade.
    /// </summary>
    public string GetLocLeagueName(ArenaCupInfo.ELeagueRank InLeagueRank, int InLeagueGrade, bool isReturn)
    {
        Utility.Game.sharedSB.Length = 0;
        switch (InLeagueRank)
        {
            case ArenaCupInfo.ELeagueRank.Beginer:
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupLeague_0));
                    break;
                }
            case ArenaCupInfo.ELeagueRank.Bronze:
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupLeague_1));
                    break;
                }
            case ArenaCupInfo.ELeagueRank.Silver:
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupLeague_2));
                    break;
                }
            case ArenaCupInfo.ELeagueRank.Gold:
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupLeague_3));
                    break;
                }
            case ArenaCupInfo.ELeagueRank.Platinum:
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupLeague_4));
                    break;
                }
            case ArenaCupInfo.ELeagueRank.Diamond:
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupLeague_5));
                    break;
                }
            case ArenaCupInfo.ELeagueRank.Master:
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupLeague_6));
                    break;
                }
        }

        if (isReturn)
        {
            Utility.Game.sharedSB.AppendLine();
        }
        else
        {
            Utility.Game.sharedSB.Append(" ");
        }

        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupLeagueNum), InLeagueGrade);

        return Utility.Game.sharedSB.ToString();
    }

    /// <summary>
    /// Round title with a group line above it for the two grouped rounds. In the round of 16 the
    /// group is shown as a letter, so InGroupNum must be 1 to 4 (group 2 gives B); in the
    /// quarter-finals the number itself is shown. Semi-final and final get the round name alone,
    /// and any other round, Winner included, returns an empty string.
    /// </summary>
    public string GetLocRoundName(ArenaCupInfo.ERoundState InRound, int InGroupNum)
    {
        Utility.Game.sharedSB.Length = 0;
        switch (InRound)
        {
            case ArenaCupInfo.ERoundState.RoundOf16:
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupGroupNum), groupTexts[InGroupNum - 1]);
                    Utility.Game.sharedSB.AppendLine();
                    Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LocArenaCupRound_1));
                }
                break;

            case ArenaCupInfo.ERoundState.QuarterFinals:
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaCupGroupNum), InGroupNum);
                    Utility.Game.sharedSB.AppendLine();
                    Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LocArenaCupRound_2));
                }
                break;

            case ArenaCupInfo.ERoundState.SemiFinals:
                {
                    Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LocArenaCupRound_3));
                }
                break;

            case ArenaCupInfo.ERoundState.Final:
                {
                    Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LocArenaCupRound_4));
                }
                break;
        }
        return Utility.Game.sharedSB.ToString();
    }

    /// <summary>
    /// Round name without a group. Winner and Final use the same text key, so both show the same
    /// title; None and unlisted rounds return an empty string.
    /// </summary>
    public string GetLocRoundName(ArenaCupInfo.ERoundState InRound)
    {
        Utility.Game.sharedSB.Length = 0;
        switch (InRound)
        {
            case ArenaCupInfo.ERoundState.RoundOf16:
                {
                    Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LocArenaCupRound_1));
                }
                break;

            case ArenaCupInfo.ERoundState.QuarterFinals:
                {
                    Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LocArenaCupRound_2));
                }
                break;

            case ArenaCupInfo.ERoundState.SemiFinals:
                {
                    Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LocArenaCupRound_3));
                }
                break;

            case ArenaCupInfo.ERoundState.Winner:
                {
                    Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LocArenaCupRound_4));
                }
                break;

            case ArenaCupInfo.ERoundState.Final:
                {
                    Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LocArenaCupRound_4));
                }
                break;
        }
        return Utility.Game.sharedSB.ToString();
    }

    /// <summary>
    /// Short group label. In the round of 16, groups 1 to 4 map to A to D and a group of 5 or more
    /// returns an empty string; in any other round the number is written as text, so 2 becomes the
    /// text 2.
    /// </summary>
    public string GetLocGroupName(ArenaCupInfo.ERoundState InRound, int InGroupNum)
    {
        if (InRound == ArenaCupInfo.ERoundState.RoundOf16)
        {
            int index = InGroupNum - 1;
            if (index < groupTexts.Length)
            {
                return groupTexts[index];
            }
            else
            {
                return string.Empty;
            }
        }
        else
        {
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat("{0}", InGroupNum);
            return Utility.Game.sharedSB.ToString();
        }
    }

    /// <summary>
    /// Appends every tournament entry whose round-of-16 group equals InGroupNum, in list order. The
    /// target list is not cleared, so a caller reusing it must clear it first or results from
    /// earlier calls stay in it.
    /// </summary>
    public void GetUserList_RoundOf16(int InGroupNum, ref List<TournamentUserInfo> oUserList)
    {
        for (int i = 0; i < ListTournamentItemInfo.Count; ++i)
        {
            if (ListTournamentItemInfo[i].iRoundOf16GroupNum == InGroupNum)
            {
                oUserList.Add(ListTournamentItemInfo[i]);
            }
        }
    }

    /// <summary>
    /// Same filter and append behaviour, keyed on the quarter-final match number; the semi-final
    /// version below works the same way on its own match number.
    /// </summary>
    public void GetUserList_QuarterFinals(int InMatchNum, ref List<TournamentUserInfo> oUserList)
    {
        for (int i = 0; i < ListTournamentItemInfo.Count; ++i)
        {
            if (ListTournamentItemInfo[i].iQuarterFinalsMatchNum == InMatchNum)
            {
                oUserList.Add(ListTournamentItemInfo[i]);
            }
        }
    }

    public void GetUserList_SemiFinals(int InMatchNum, ref List<TournamentUserInfo> oUserList)
    {
        for (int i = 0; i < ListTournamentItemInfo.Count; ++i)
        {
            if (ListTournamentItemInfo[i].iSemiFinalsMatchNum == InMatchNum)
            {
                oUserList.Add(ListTournamentItemInfo[i]);
            }
        }
    }

    /// <summary>
    /// Collects the entries whose last round reached is Final or Winner, which covers both players
    /// who got to the final, whichever of them won.
    /// </summary>
    public void GetUserList_Final(ref List<TournamentUserInfo> oUserList)
    {
        for (int i = 0; i < ListTournamentItemInfo.Count; ++i)
        {
            if (ListTournamentItemInfo[i].lastRound == ArenaCupInfo.ERoundState.Final
                || ListTournamentItemInfo[i].lastRound == ArenaCupInfo.ERoundState.Winner)
            {
                oUserList.Add(ListTournamentItemInfo[i]);
            }
        }
    }

    public void CloseData()
    {
        // DestroyImmediate removes the host GameObject at once rather than at the end of the
        // frame, taking this component and all its lists with it.
        DestroyImmediate(this.gameObject);
    }
}
