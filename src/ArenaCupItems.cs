using System;
using System.Collections.Generic;

/// <summary>
/// One battle of a winners cup log: both sides' names, heroes, kills and deaths, and the result.
/// </summary>
public class ArenaCupBattleItem
{
    public string atkUserName = string.Empty;
    public string defUserName = string.Empty;
    public ArenaCupUserInfo.SHeroInfo[] atkHeroes = new ArenaCupUserInfo.SHeroInfo[0];
    public ArenaCupUserInfo.SHeroInfo[] defHeroes = new ArenaCupUserInfo.SHeroInfo[0];
    public byte atkKillCount;
    public byte atkDeathCount;
    public byte defKillCount;
    public byte defDeathCount;
    public bool isAtkWin;
    public bool isBestPoint;
    public int point;
    public DateTime dtBattleTime;
}

/// <summary>
/// A winners cup league the player can look at: its rank and league grade.
/// </summary>
public class ArenaCupLeagueInfo
{
    public ArenaCupInfo.ELeagueRank eLeagueRank;
    public int iLeagueGrade;
}

/// <summary>
/// A winners cup reward line: crystals and soul stones.
/// </summary>
public class ArenaCupRewardItem
{
    public int iCrystalCount;
    public int iSoulStoneCount;
}
