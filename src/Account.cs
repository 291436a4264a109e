/*
 * Keeps the player's account values as public fields that are filled from server replies, and
 * works out the account's caps from the level table. UpdateMaxValue reads the row for the current
 * Level and the inventory expansion row from ResourceManager. It then sets the key, heart, hero
 * and item caps. No other code here writes those caps, so they stay stale until UpdateMaxValue
 * runs again after Level or an expansion count changes. The two checks compare a stored time with
 * AccountInfo.ServerTime.
 */
using System;
using UnityEngine;

/// <summary>
/// The player's account: level, currencies, charges and limits, filled from the server's replies.
/// </summary>
public class Account
{
    public string Nickname = string.Empty;
    public int Level = 1;
    public int Exp;
    public long SharedHeroUID;

    public int Gold;
    public int Crystal_Total;
    public int Heart;
    public int HeartDay;
    public int HeartMax;
    public int GameKey;
    public int GameKeyMax;
    public DateTime GameKeyTime;
    public int BattleStone;
    public int BattleStoneMax;
    public DateTime BattleStoneTime;
    public int Arenapoint;
    public int ConsumedArenaPoint;
    public int[] UsedArenaPoint;
    public int Raidpoint;
    public int AccountScorePoint;
    public int ArcanumCount;
    public int LowEssenceCount;
    public int MiddleEssenceCount;
    public int HighEssenceCount;
    public int[] AwakenStoneLow;
    public int[] AwakenStoneMedium;
    public int[] AwakenStoneHigh;
    public int EquipmentEnchantStone;
    public int EquipmentUnsealCount;
    public int ExpPotion;
    public int Clearticket;
    public int Checkpoint;
    public int HeroDungeonTicket;
    public int SummonPoint;
    public int SkillResetTicket;
    public int iMileage;
    /// <summary>
    /// Three counters, indexed by AccountInfo.eDice (Colorless, Odd, Even);
    /// DestinyDiceCtrl.RefreshDiceCount writes them.
    /// </summary>
    public int[] DiceCount = new int[3];
    /// <summary>
    /// Starting at DateTime.MaxValue keeps RefreshedDiceCount false until a real refresh time is
    /// stored.
    /// </summary>
    public DateTime DiceRefreshTime = DateTime.MaxValue;

    public int HeroExpandCount;
    public int ItemExpandCount;
    public int MaxHeroNum;
    public int MaxItemNum;

    public ResArenaLeague.eLeague ArenaRank;
    public int RaidRank;
    public long RaidScore_Stacked;
    public int GuildWarRemainCount;
    public eGuildWarRoll GuildWarRoll;
    public int GuildOutCount;
    public DateTime GuildOutResetTime;
    public int constellationEnterCount;
    public int constellationResetCount;
    public DateTime lastDayCheckDate = DateTime.MaxValue;
    public int noticeIndex;
    public string noticeText = string.Empty;

    /// <summary>
    /// Sets the limits that follow from the account level (keys, hearts, inventories) and the bought
    /// inventory expansions.
    /// </summary>
    public void UpdateMaxValue()
    {
        ResAccountExp res = Singleton<ResourceManager>.instance.GetResAccountExp(Level);
        // With no row for this level, every cap keeps its old value, including the inventory caps.
        if (res == null)
            return;
        GameKeyMax = res.KeyMax;
        HeartMax = res.HeartMax;
        ResHeroInvenExpand expand = Singleton<ResourceManager>.instance.GetHeroInvenExpand();
        // Each hero expansion adds the same slot count, for example base 100, 5 slots each, 3
        // bought gives 115; with no expansion row only the base counts.
        MaxHeroNum = res.InvenHero + (expand != null ? expand.iExpandSlotCount * HeroExpandCount : 0);
        int itemSlots = 0;
        // Item expansions differ per step: the first ItemExpandCount entries are summed, for
        // example [10, 20, 30] with 2 bought gives 30. Counts past the table's length add nothing.
        if (expand != null && expand.iSlotExpandItem_SlotCount != null)
            for (int i = 0; i < ItemExpandCount && i < expand.iSlotExpandItem_SlotCount.Length; ++i)
                itemSlots += expand.iSlotExpandItem_SlotCount[i];
        MaxItemNum = res.InvenItem + itemSlots;
    }

    /// <summary>True once the dice refresh time has come.</summary>
    public bool RefreshedDiceCount()
    {
        // Equal times count as refreshed.
        return DiceRefreshTime <= AccountInfo.ServerTime;
    }

    /// <summary>True once the soonest running research has ended.</summary>
    public bool CheckResearchComplete()
    {
        // Reads the soonest end time kept on the AccountInfo singleton, not a field of this
        // account.
        return Singleton<AccountInfo>.instance.dtSoonEndResearchTime <= AccountInfo.ServerTime;
    }
}
