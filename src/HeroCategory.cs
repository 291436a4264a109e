/*
 * Builds hero lists for browsing. Each GetHeroCateroy_ method takes the hero dictionary chosen by
 * GetHeroDic, optionally drops heroes whose creature data cannot battle, and files the rest into
 * lists keyed by a category value. Buckets are created up front, so a hero whose key has no bucket
 * is skipped rather than added under a new key. SCategoryIndexing and HeroCategoryData are plain
 * holders for a category's indices and its hero list.
 */
using System.Collections.Generic;

public struct SCategoryIndexing
{
    public enum eType : byte
    {
        Category = 0,
        Hero,
    }
    public eType type;
    public int index00;
    public int index01;

    public SCategoryIndexing(eType mType, int mIndex00, int mIndex01)
    {
        type = mType;
        index00 = mIndex00;
        index01 = mIndex01;
    }
}

public class HeroCategoryData
{
    public int real_index;
    public int indexing;
    public int enum_index;
    public bool isOpen;
    public List<HeroInfo> ListHeroes;

    public HeroCategoryData()
    { }

    /// <summary>
    /// Indices reset to -1, and the list is emptied before the reference is dropped, which also
    /// empties it for anyone else holding the same list.
    /// </summary>
    public void Clear()
    {
        real_index = -1;
        indexing = -1;
        enum_index = -1;
        isOpen = false;
        if (ListHeroes != null)
        {
            ListHeroes.Clear();
            ListHeroes = null;
        }
    }

    #region static function

    /// <summary>
    /// Every hero goes into one list under key 0; with isBattleHero, creature data is fetched only
    /// to drop heroes that cannot battle.
    /// </summary>
    public static Dictionary<int, List<HeroInfo>> GetHeroCateroy_All(bool isBattleHero)
    {
        Dictionary<int, List<HeroInfo>> tmpMap = new Dictionary<int, List<HeroInfo>>();
        tmpMap[0] = new List<HeroInfo>();

        HeroInfo heroInfo;
        ResCreature creature;

        var dic = GetHeroDic(isBattleHero);
        foreach (var kv in dic)
        {
            heroInfo = kv.Value;
            if (isBattleHero)
            {
                creature = Singleton<ResourceManager>.instance.GetResCreature(heroInfo.heroIndex);
                if (!creature.CanBattle())
                    continue;
            }
            tmpMap[0].Add(heroInfo);
        }
        return tmpMap;
    }

    public static Dictionary<int, List<HeroInfo>> GetHeroCateroy_Grade(bool isBattleHero, bool isDescending)
    {
        Dictionary<int, List<HeroInfo>> tmpMap = new Dictionary<int, List<HeroInfo>>();

        // Only grades 1 to 6 get a bucket, so a hero of grade 0 or 7 is left out; isDescending
        // only changes the insertion order of the keys.
        if (isDescending) { for (int i = 6; i >= 1; i--) tmpMap[i] = new List<HeroInfo>(); }
        else { for (int i = 1; i <= 6; i++) tmpMap[i] = new List<HeroInfo>(); }

        HeroInfo heroInfo;
        ResCreature creature;
        int index;

        var dic = GetHeroDic(isBattleHero);
        foreach (var kv in dic)
        {
            heroInfo = kv.Value;
            if (isBattleHero)
            {
                creature = Singleton<ResourceManager>.instance.GetResCreature(heroInfo.heroIndex);
                if (!creature.CanBattle())
                    continue;
            }
            index = heroInfo.grade;
            if (tmpMap.ContainsKey(index))
                tmpMap[index].Add(heroInfo);
        }
        return tmpMap;
    }

    public static Dictionary<int, List<HeroInfo>> GetHeroCateroy_Race(bool isBattleHero)
    {
        Dictionary<int, List<HeroInfo>> tmpMap = new Dictionary<int, List<HeroInfo>>();

        // These five race keys and 0 are the only buckets; a creature whose Race, cast to int,
        // matches none of them is not listed.
        const int eRace_Human = 31;
        const int eRace_Elf = 67;
        const int eRace_Dwarf = 967;
        const int eRace_Kurz = 385;
        const int eRace_Undead = 787;

        tmpMap[eRace_Human] = new List<HeroInfo>();
        tmpMap[eRace_Elf] = new List<HeroInfo>();
        tmpMap[eRace_Dwarf] = new List<HeroInfo>();
        tmpMap[eRace_Kurz] = new List<HeroInfo>();
        tmpMap[eRace_Undead] = new List<HeroInfo>();
        tmpMap[0] = new List<HeroInfo>();

        HeroInfo heroInfo;
        ResCreature creature;
        int index;

        var dic = GetHeroDic(isBattleHero);
        foreach (var kv in dic)
        {
            heroInfo = kv.Value;
            // The creature is fetched even without the battle filter, since its race is needed as
            // the key.
            creature = Singleton<ResourceManager>.instance.GetResCreature(heroInfo.heroIndex);
            if (isBattleHero && !creature.CanBattle())
                continue;
            index = (int)creature.Race;
            if (tmpMap.ContainsKey(index))
                tmpMap[index].Add(heroInfo);
        }
        return tmpMap;
    }

    public static Dictionary<int, List<HeroInfo>> GetHeroCateroy_Roll(bool isBattleHero)
    {
        Dictionary<int, List<HeroInfo>> tmpMap = new Dictionary<int, List<HeroInfo>>();

        // Class values 0 to 4 get buckets; any other class is skipped.
        for (int i = 1; i < 5; i++) tmpMap[i] = new List<HeroInfo>();
        tmpMap[0] = new List<HeroInfo>();

        HeroInfo heroInfo;
        ResCreature creature;
        int index;

        var dic = GetHeroDic(isBattleHero);
        foreach (var kv in dic)
        {
            heroInfo = kv.Value;
            creature = Singleton<ResourceManager>.instance.GetResCreature(heroInfo.heroIndex);
            if (isBattleHero && !creature.CanBattle())
                continue;
            index = (int)creature.Class;
            if (tmpMap.ContainsKey(index))
                tmpMap[index].Add(heroInfo);
        }
        return tmpMap;
    }

    public static Dictionary<int, List<HeroInfo>> GetHeroCateroy_Constellation(bool isBattleHero)
    {
        Dictionary<int, List<HeroInfo>> tmpMap = new Dictionary<int, List<HeroInfo>>();

        // Constellation values 0 to 7 get buckets; any other value is skipped.
        for (int i = 1; i < 8; i++) tmpMap[i] = new List<HeroInfo>();
        tmpMap[0] = new List<HeroInfo>();

        HeroInfo heroInfo;
        ResCreature creature;
        int index;

        var dic = GetHeroDic(isBattleHero);
        foreach (var kv in dic)
        {
            heroInfo = kv.Value;
            creature = Singleton<ResourceManager>.instance.GetResCreature(heroInfo.heroIndex);
            if (isBattleHero && !creature.CanBattle())
                continue;
            index = (int)creature.Constellation;
            if (tmpMap.ContainsKey(index))
                tmpMap[index].Add(heroInfo);
        }
        return tmpMap;
    }

    /// <summary>
    /// While visiting, the visited user's heroes from the cached visit packet are used if present.
    /// Otherwise it falls back to the account's own heroes: the tutorial-checked set when
    /// isBattleHero is false, and the full Heroes dictionary when it is true.
    /// </summary>
    static Dictionary<long, HeroInfo> GetHeroDic(bool isBattleHero)
    {
        if (UIHeroMngMain.IsVisit)
        {
            NetWork_Visit_User visit = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_VISIT_USER, null, 0f) as NetWork_Visit_User;
            if (visit.VisitInfo != null) return visit.VisitInfo.Heroes;
        }

        if (isBattleHero == false)
        {           
            return Singleton<AccountInfo>.instance.GetHeroDatasCheckTutorial();
        }

        return Singleton<AccountInfo>.instance.Heroes;
    }
    #endregion
}
