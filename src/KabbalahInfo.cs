using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The kabbalah skill slots of a player: per slot a name and skill index -> level, which slot each
/// defence mode uses, and the stats the slot's skills add.
/// </summary>
public class KabbalahInfo
{
    public int maxSlotCount = 1;
    public KabbalahStats KabbalahStat;
    List<Dictionary<int, int>> slotSkills = new List<Dictionary<int, int>>();
    List<string> slotNames = new List<string>();
    readonly Dictionary<eBattleMode, int> modeSlot = new Dictionary<eBattleMode, int>();

    public void InitDicSkillInfo(int slotCount)
    {
        slotSkills = new List<Dictionary<int, int>>();
        slotNames = new List<string>();
        for (int i = 0; i < slotCount; ++i)
        {
            slotSkills.Add(new Dictionary<int, int>());
            slotNames.Add(string.Empty);
        }
    }

    public void AddSkill(int skillIndex, int level, int slot)
    {
        while (slotSkills.Count <= slot) { slotSkills.Add(new Dictionary<int, int>()); slotNames.Add(string.Empty); }
        slotSkills[slot][skillIndex] = level;
        KabbalahStat = null;
    }

    public Dictionary<int, int> SelectKabbalahDictionary(int slot)
    {
        return slot >= 0 && slot < slotSkills.Count ? slotSkills[slot] : null;
    }

    public void SetKabbalahName(int slot, string name)
    {
        while (slotNames.Count <= slot) { slotSkills.Add(new Dictionary<int, int>()); slotNames.Add(string.Empty); }
        slotNames[slot] = name;
    }

    /// <summary>The slot's own name, else "Kabbalah N".</summary>
    public string GetName(int slot)
    {
        if (slot >= 0 && slot < slotNames.Count && !string.IsNullOrEmpty(slotNames[slot])) return slotNames[slot];
        return Localization.Get(LocKeys.Kabbalah) + " " + (slot + 1);
    }

    public void SaveKabbalahIndexOnMode(int slot, eBattleMode mode)
    {
        modeSlot[mode] = slot;
    }

    public int GetKabbalahIndexOnMode(eBattleMode mode = eBattleMode.NONE)
    {
        int slot;
        return modeSlot.TryGetValue(mode, out slot) ? slot : 0;
    }

    public void ClearAll()
    {
        slotSkills.Clear();
        slotNames.Clear();
        modeSlot.Clear();
        KabbalahStat = null;
        maxSlotCount = 1;
    }
}

/// <summary>
/// Stat rates granted by kabbalah skills, per race (race None: every race).
/// </summary>
public class KabbalahStats
{
    public class Stats
    {
        public float fAdd_MaxHPRating;
    }

    public Dictionary<ResCreature.eRace, Stats> DicStats = new Dictionary<ResCreature.eRace, Stats>();
}

/// <summary>
/// Account enchant (account skill) levels and the global buff values they add.
/// </summary>
public class AccountEnchantInfo
{
    readonly Dictionary<int, int> skills = new Dictionary<int, int>();

    public void AddSkill(int enchantID, int level) { skills[enchantID] = level; }

    public void Clear() { skills.Clear(); }

    /// <summary>Sum over the enchants whose buff class is `type`: fValue1 per level.</summary>
    public float GetValue(ResGlobalBuff.eClass type)
    {
        float sum = 0f;
        foreach (KeyValuePair<int, int> kv in skills)
        {
            ResGlobalBuff res = Singleton<ResourceManager>.instance.GetResGlobalBuff(kv.Key);
            if (res != null && res.Class == type) sum += res.fValue1 * kv.Value;
        }
        return sum;
    }

    /// <summary>The highest next-level price among the enchants: fValue2 per level.</summary>
    public int GetMaxPrice_OnNextLevel()
    {
        int max = 0;
        foreach (KeyValuePair<int, int> kv in skills)
        {
            ResGlobalBuff res = Singleton<ResourceManager>.instance.GetResGlobalBuff(kv.Key);
            if (res != null) max = Mathf.Max(max, (int)(res.fValue2 * (kv.Value + 1)));
        }
        return max;
    }
}

/// <summary>
/// Daily/connect package and growth package purchase state.
/// </summary>
public class PackageInfo
{
    public bool isGrowthPackageBuy;
    public Dictionary<int, bool> DicGrowthAlreadyGet = new Dictionary<int, bool>();
    public bool isConnectPackageShowPopup;
    public string connectPackageImgPath = string.Empty;
    public System.DateTime validLimit = System.DateTime.MaxValue;
    public System.DateTime recentRewardTime = System.DateTime.MaxValue;
    public int remainDays;
    public int rewardItemCount;
    public int rewardMsgIndex;

    public void Clear()
    {
        isGrowthPackageBuy = false;
        DicGrowthAlreadyGet.Clear();
        isConnectPackageShowPopup = false;
        connectPackageImgPath = string.Empty;
        validLimit = recentRewardTime = System.DateTime.MaxValue;
        remainDays = rewardItemCount = rewardMsgIndex = 0;
    }
}
