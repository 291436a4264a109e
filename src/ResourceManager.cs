/*
 * Loads every game table once, from storage components on prefabs found by type name in Resources,
 * and answers look-ups on them. LoadTables, run from Init, copies rows into dictionaries keyed by
 * each row's own index field and pushes some values into AccountInfo and HeroInfo; it then
 * overwrites ExtraData from a JSON text asset and builds star rewards, arena bans, global locks
 * and growth packages from it. Getters either read those dictionaries or scan a kept storage's
 * array, and a missing table yields null, an empty result or zero. The stat mastery, guild info
 * and loading tip data are read on use instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility;

/// <summary>
/// Loads the game's tables (the *DataStorage components found under Resources) and answers look-ups
/// on them. Prefabs, meshes and materials go through the engine's asset loading.
/// </summary>
public class ResourceManager : Singleton<ResourceManager>
{
    /// <summary>
    /// Asset names and file extensions used for loading; ext is the default extension of LoadData.
    /// </summary>
    public static class StringKeys
    {
        public const string ext = ".prefab";
        public const string dotmat = ".mat";
        public const string TutorialData = "TutorialDataStorage";
        public const string LocalizationEx_Tutorial = "LocalizationEx_Tutorial";
        public const string LocalizationEx_NPCTutorial = "LocalizationEx_NPCTutorial";
        public const string UI_Root3D = "UI Root 3D";
        public const string _BumpMap = "_BumpMap";
        public const string ResourceManagerData = "ResourceManagerData";
        public const string BattleRoot = "UIBattleMain";
        public const string BattleRoot_GuildWar = "UIBattleMain_GuildWar";
        public const string BattleSkill = "UIBattleSkill";
        public const string BattleUnit = "UIBattleUnit";
        public const string GuildWarSummon = "UIGuildWarSummon";
    }

    /// <summary>Name of the last asset asked for, written into error reports.</summary>
    public static string RecentItem = string.Empty;

    // Tables kept as loaded
    public ResBalanceData balanceData;
    /// <summary>
    /// Kept for other code to read directly; nothing here looks into it.
    /// </summary>
    public PentagonDataStorage pentagonData;
    public ResTreasureMap[] treasureMaps;
    public ResTreasureMap treasureMapsHell;
    /// <summary>
    /// The shop table's summon point rows, an empty array when the shop table is missing.
    /// </summary>
    public ResSummonPoint[] SummonPointData;
    public int iGoldStage;
    public int iExpStage;
    /// <summary>
    /// Filled from the statistics key table; GetContentsNameKey gives an empty string for an absent
    /// state.
    /// </summary>
    public Dictionary<ResContentsNameKey.eContentsState, string> dicContentsNameKey = new Dictionary<ResContentsNameKey.eContentsState, string>();
    /// <summary>
    /// Keyed by the growth row's hero group, or by its hero index when the hero is not in the
    /// creature table.
    /// </summary>
    public Dictionary<int, List<ResDeathKnightGrowth>> dicDeathKnightGrowthInfo = new Dictionary<int, List<ResDeathKnightGrowth>>();
    /// <summary>
    /// The first death knight creature seen for each GroupID; later ones of the same group are
    /// skipped.
    /// </summary>
    public Dictionary<int, ResCreature> dicDeathKnightList = new Dictionary<int, ResCreature>();

    /// <summary>
    /// Kept whole because their getters scan the stored arrays on each call.
    /// </summary>
    AccountDataStorage accountData;
    ArenaDataStorage arenaData;
    HeroPriceDataStorage heroPriceData;
    HeroDeathKnightDataStorage deathKnightData;
    ItemDataStorage itemData;
    ItemOptionDataStorage itemOptionData;
    ItemPriceDataStorage itemPriceData;
    MapDataStorage mapData;
    MessageDataStorage messageData;
    ShopDataStorage shopData;
    SpellDataStorage spellData;
    TutorialStageDataStorage tutorialStageData;
    StatisticsKeyDataStorage statisticsKeyData;
    GuildWarDataStorage guildWarData;
    PersonalRaidDataStorage personalRaidData;
    public DestinyTempleDataStorage destinyTempleData;

    /// <summary>
    /// Each dictionary is keyed by the row's own index field; a later row with the same key
    /// overwrites the earlier one.
    /// </summary>
    readonly Dictionary<int, ResCreature> dicCreature = new Dictionary<int, ResCreature>();
    readonly Dictionary<int, ResSkill> dicSkill = new Dictionary<int, ResSkill>();
    readonly Dictionary<int, ResItem> dicItem = new Dictionary<int, ResItem>();
    readonly Dictionary<int, ResMap> dicMap = new Dictionary<int, ResMap>();
    readonly Dictionary<int, ResSetOption> dicItemSet = new Dictionary<int, ResSetOption>();
    readonly Dictionary<int, ResSpellOption> dicSpell = new Dictionary<int, ResSpellOption>();
    readonly Dictionary<int, ResGlobalBuff> dicGlobalBuff = new Dictionary<int, ResGlobalBuff>();
    readonly Dictionary<int, ResHelpData> dicHelp = new Dictionary<int, ResHelpData>();
    readonly Dictionary<int, ResQuest> dicQuest = new Dictionary<int, ResQuest>();
    readonly Dictionary<int, ResProjectile> dicProj = new Dictionary<int, ResProjectile>();
    readonly Dictionary<int, ResMessage> dicMessage = new Dictionary<int, ResMessage>();
    readonly Dictionary<int, ResNpcMessage> dicNpcMessage = new Dictionary<int, ResNpcMessage>();
    readonly Dictionary<int, ResScenario> dicScenario = new Dictionary<int, ResScenario>();
    readonly Dictionary<int, ResHeroStory> dicHeroStory = new Dictionary<int, ResHeroStory>();
    readonly Dictionary<int, ResSpellsBook> dicSpellsBook = new Dictionary<int, ResSpellsBook>();
    readonly Dictionary<int, ResHeroAwake> dicHeroAwake = new Dictionary<int, ResHeroAwake>();
    readonly Dictionary<int, ResArenaInstructor> dicInstructor = new Dictionary<int, ResArenaInstructor>();
    /// <summary>
    /// Keyed by position in ExtraData.ArenaBanHeroes, so the values are the banned heroes.
    /// </summary>
    readonly Dictionary<int, int> dicArenaBan = new Dictionary<int, int>();
    readonly Dictionary<GlobalLockInfo.CONTENTS_NAME, GlobalLockInfo> dicGlobalLock = new Dictionary<GlobalLockInfo.CONTENTS_NAME, GlobalLockInfo>();
    /// <summary>
    /// Cache of GetConstellationHeroItem per upgrade ID, emptied only by
    /// ClearConstellationHeroGroup.
    /// </summary>
    readonly Dictionary<int, Dictionary<ResCreature.eConstellation, int>> dicConstellationHeroGroup = new Dictionary<int, Dictionary<ResCreature.eConstellation, int>>();
    readonly List<ResStarReward> listStarReward = new List<ResStarReward>();
    readonly List<ResGrowthPackage> listGrowthPackage = new List<ResGrowthPackage>();
    /// <summary>
    /// Replaced by a copy of the mission table when that table loads.
    /// </summary>
    List<ResMissionGroup> listMissionGroup = new List<ResMissionGroup>();
    /// <summary>
    /// Null until LoadTables runs, then never null, so the content lock look-ups need the tables
    /// loaded.
    /// </summary>
    ResTutorialStage[] tutorialStages;
    ResLockContents[] contentsLocks;
    /// <summary>
    /// Makes LoadTables run its body once, so the lists it appends to are not filled twice.
    /// </summary>
    bool bLoaded;

    /// <summary>Extra values that have no storage component of their own (ResourceManagerData.json).</summary>
    [Serializable]
    public class ExtraData
    {
        /// <summary>
        /// Paired with StarRewardItems by position: the reward at i needs StarRewardCounts[i]
        /// stars.
        /// </summary>
        public int[] StarRewardCounts;
        public int[] StarRewardItems;
        public int[] ArenaBanHeroes;
        public int[] GlobalLocks;   // triples: CONTENTS_NAME, lock (1 = locked), sub value
        /// <summary>
        /// Paired with GrowthPackageItems by position.
        /// </summary>
        public int[] GrowthPackageLevels;
        public int[] GrowthPackageItems;
        /// <summary>
        /// Kept when the JSON does not hold these fields, since the JSON only overwrites what it
        /// contains.
        /// </summary>
        public int RandomEvoMinGrade = 1;
        public int RandomEvoMaxGrade = 5;
        public ResConstellResetPrice[] ConstellResetPrices;
        public int[] TreasureInitDays;   // the day of the month each treasure track resets
    }
    /// <summary>
    /// Holds the defaults above until LoadTables overwrites it from the JSON text.
    /// </summary>
    ExtraData extra = new ExtraData();

    public override void Init()
    {
        base.Init();
        // Init is what fills every table; the look-ups below return empty results before it has
        // run.
        LoadTables();
    }

    /// <summary>
    /// Reads the component straight off the loaded prefab without instantiating it; null when the
    /// prefab or the component is missing.
    /// </summary>
    static T LoadStorage<T>() where T : MonoBehaviour
    {
        GameObject go = LoadData<GameObject>(AssetBundleNames.Gd_7, typeof(T).Name, StringKeys.ext);
        return go == null ? null : go.GetComponent<T>();
    }

    /// <summary>
    /// Turns a missing array into an empty one so the loops and lengths below work without null
    /// checks.
    /// </summary>
    static T[] Arr<T>(T[] a) { return a ?? new T[0]; }

    void LoadTables()
    {
        if (bLoaded) return;
        bLoaded = true;
        // The ?. makes a missing table load no rows instead of throwing.
        foreach (ResCreature r in Arr(LoadStorage<CharacterDataStorage>()?.data))
        {
            dicCreature[r.Index] = r;
            // Only the first death knight of each group is kept as that group's entry.
            if (r.Type == ResCreature.eType.DeathKnight && !dicDeathKnightList.ContainsKey(r.GroupID))
                dicDeathKnightList.Add(r.GroupID, r);
        }
        SkillDataStorage skills = LoadStorage<SkillDataStorage>();
        foreach (ResSkill r in Arr(skills?.data)) dicSkill[r.Index] = r;

        itemData = LoadStorage<ItemDataStorage>();
        foreach (ResItem r in Arr(itemData?.data)) dicItem[r.Index] = r;
        itemOptionData = LoadStorage<ItemOptionDataStorage>();
        itemPriceData = LoadStorage<ItemPriceDataStorage>();
        foreach (ResSetOption r in Arr(LoadStorage<ItemSetDataStorage>()?.SetData)) dicItemSet[r.Index] = r;

        mapData = LoadStorage<MapDataStorage>();
        foreach (ResMap r in Arr(mapData?.data)) dicMap[r.Index] = r;
        // Without the map table the gold and experience stages fall back to 3 and 6.
        iGoldStage = mapData != null ? mapData.iGoldStage : 3;
        iExpStage = mapData != null ? mapData.iExpStage : 6;

        accountData = LoadStorage<AccountDataStorage>();
        // balanceData stays null when the account table is missing.
        balanceData = accountData?.BalanceData;
        // The hero power formula reads its per-grade tables from HeroInfo.
        if (accountData != null) { HeroInfo.HeroPowerValues = accountData.HeroPowerValues; HeroInfo.DKPowerValues = accountData.DKPowerValues; }
        arenaData = LoadStorage<ArenaDataStorage>();
        // Instructor rows are keyed by their level, which GetArenaInstructor and
        // GetMaxArenaInstructorLevel use.
        foreach (ResArenaInstructor r in Arr(arenaData?.ArenaInstructor)) dicInstructor[r.iLevel] = r;
        heroPriceData = LoadStorage<HeroPriceDataStorage>();
        // Awakening rows are keyed by the real hero index.
        foreach (ResHeroAwake r in Arr(heroPriceData?.HeroAwakeData)) dicHeroAwake[r.RealHeroIndex] = r;
        // The combine recipes of the table go to the account's combine info (the event ones come with the combine load).
        Singleton<AccountInfo>.instance.HeroCombineEx.InitTableData(Arr(heroPriceData?.HeroCombineData), Arr(heroPriceData?.HeroCombineCoolTimeData), Arr(heroPriceData?.HeroCombinePlusRewardData));
        deathKnightData = LoadStorage<HeroDeathKnightDataStorage>();
        foreach (ResDeathKnightGrowth r in Arr(deathKnightData?.resDeathKnightGrowthInfos))
        {
            // Needs the creature dictionary filled above, so this loop must stay after the
            // creature loop.
            ResCreature c = GetResCreature(r.iHeroIndex);
            int group = c != null ? c.GroupID : r.iHeroIndex;
            if (!dicDeathKnightGrowthInfo.ContainsKey(group)) dicDeathKnightGrowthInfo.Add(group, new List<ResDeathKnightGrowth>());
            dicDeathKnightGrowthInfo[group].Add(r);
        }

        foreach (ResGlobalBuff r in Arr(LoadStorage<GlobalBuffDataStorage>()?.GlobalBuffData)) dicGlobalBuff[r.iIndex] = r;
        foreach (ResHelpData r in Arr(LoadStorage<HelpDataStorage>()?.HelpData)) dicHelp[r.iIndex] = r;
        // The rows outlive a reload of the tables (the loaded prefab is kept), so a child is listed under its parent once.
        foreach (ResHelpData r in dicHelp.Values)
            if (r.iParentIndex > 0 && dicHelp.ContainsKey(r.iParentIndex) && !(dicHelp[r.iParentIndex].GetItemList()?.Contains(r.iIndex) ?? false)) dicHelp[r.iParentIndex].AddHelpItem(r.iIndex);
        foreach (ResQuest r in Arr(LoadStorage<QuestDataStorage>()?.Quests)) dicQuest[r.Index] = r;
        foreach (ResProjectile r in Arr(LoadStorage<ProjectileDataStorage>()?.data)) dicProj[r.Index] = r;
        messageData = LoadStorage<MessageDataStorage>();
        // Messages are keyed by category, so one row per category is kept.
        foreach (ResMessage r in Arr(messageData?.MessageData)) dicMessage[r.iCategory] = r;
        foreach (ResNpcMessage r in Arr(LoadStorage<NpcDataStorage>()?.npcDatas)) dicNpcMessage[r.index] = r;
        ScenarioDataStorage scenario = LoadStorage<ScenarioDataStorage>();
        // Scenarios are keyed by map index and hero stories by group ID; a repeated key keeps the
        // last row.
        foreach (ResScenario r in Arr(scenario?.scenarios)) dicScenario[r.map_index] = r;
        foreach (ResHeroStory r in Arr(scenario?.herostory)) dicHeroStory[(int)r.group_id] = r;

        shopData = LoadStorage<ShopDataStorage>();
        foreach (ResSpellsBook r in Arr(shopData?.SpellBookData)) dicSpellsBook[r.ItemIndex] = r;
        SummonPointData = Arr(shopData?.SummonPointData);
        spellData = LoadStorage<SpellDataStorage>();
        foreach (ResSpellOption r in Arr(spellData?.SpellOptions)) dicSpell[r.Index] = r;

        TutorialStageDataStorage tut = LoadStorage<TutorialStageDataStorage>();
        // Stored as arrays that are never null, so the content lock scans can loop without checks.
        tutorialStages = Arr(tut?.tutorialStageDatas);
        contentsLocks = Arr(tut?.contentsLockDatas);
        statisticsKeyData = LoadStorage<StatisticsKeyDataStorage>();
        // Maps each contents state to its localization key.
        foreach (ResContentsNameKey r in Arr(statisticsKeyData?.ContentsLocalizeKey)) dicContentsNameKey[r.contents] = r.LocalizeKey;
        guildWarData = LoadStorage<GuildWarDataStorage>();
        personalRaidData = LoadStorage<PersonalRaidDataStorage>();
        destinyTempleData = LoadStorage<DestinyTempleDataStorage>();
        pentagonData = LoadStorage<PentagonDataStorage>();
        TreasureDataStorage treasure = LoadStorage<TreasureDataStorage>();
        treasureMaps = Arr(treasure?.TreasureMapsNormal);
        // The hell treasure map is a single row and stays null when the treasure table is missing.
        treasureMapsHell = treasure?.TreasureMapsHell;
        Singleton<AccountInfo>.instance.stage.SetTreasureStageNum(treasureMaps.Length);   // a slot per track, sized by the table
        int continents = 0;
        // The number of story continents is the highest continent number in the map table, e.g.
        // maps on continents 1 to 4 give 4; no maps give 0.
        foreach (ResMap r in dicMap.Values) continents = Mathf.Max(continents, r.Continent);
        Singleton<AccountInfo>.instance.stage.SetStoryContinentNum(continents);   // story progress per continent of the map table
        MissionDataStorage missions = LoadStorage<MissionDataStorage>();
        // The mission list keeps its previous contents when the table or its array is missing.
        if (missions != null && missions.datas != null) listMissionGroup = new List<ResMissionGroup>(missions.datas);

        TextAsset extraText = LoadData<TextAsset>(AssetBundleNames.Gd_7, StringKeys.ResourceManagerData, ".json");
        // JsonUtility overwrites only the fields the text holds, leaving the rest of ExtraData as
        // it was.
        if (extraText != null) JsonUtility.FromJsonOverwrite(extraText.text, extra);
        StageInfo stage = Singleton<AccountInfo>.instance.stage;
        // Copies as many reset days as both arrays have room for; extra entries on either side are
        // ignored.
        for (int i = 0; i < Arr(extra.TreasureInitDays).Length && i < stage.treasureInitTimer.Length; ++i) stage.treasureInitTimer[i] = extra.TreasureInitDays[i];
        for (int i = 0; i < Arr(extra.StarRewardCounts).Length; ++i)
            listStarReward.Add(new ResStarReward { iStarCount = extra.StarRewardCounts[i], iRewardIndex = extra.StarRewardItems[i] });
        for (int i = 0; i < Arr(extra.ArenaBanHeroes).Length; ++i) dicArenaBan[i] = extra.ArenaBanHeroes[i];
        // Reads whole triples only: with 7 numbers the triples start at 0 and 3, and the last
        // number is left over.
        for (int i = 0; i + 2 < Arr(extra.GlobalLocks).Length; i += 3)
        {
            var type = (GlobalLockInfo.CONTENTS_NAME)extra.GlobalLocks[i];
            dicGlobalLock[type] = new GlobalLockInfo(type, extra.GlobalLocks[i + 1], extra.GlobalLocks[i + 2]);
        }
        // Each growth package pairs an account level with the item given at it.
        for (int i = 0; i < Arr(extra.GrowthPackageLevels).Length; ++i)
            listGrowthPackage.Add(new ResGrowthPackage { accountLevel = extra.GrowthPackageLevels[i], itemIndex = extra.GrowthPackageItems[i] });
    }

    #region Asset loading
    /// <summary>Loads an asset by name through the engine (the bundle name only groups assets).</summary>
    public static T LoadData<T>(string bundleName, string name, string ext = StringKeys.ext, bool bUnload = false) where T : UnityEngine.Object
    {
        RecentItem = name;
        if (string.IsNullOrEmpty(name)) return null;
        return Resources.Load(name, typeof(T)) as T;
    }

    /// <summary>
    /// Returns a new instance of the prefab, or null when no prefab has that name.
    /// </summary>
    public static GameObject CreateMesh(string path)
    {
        GameObject prefab = LoadData<GameObject>(AssetBundleNames.Effect, path);
        return prefab == null ? null : UnityEngine.Object.Instantiate(prefab) as GameObject;
    }

    /// <summary>
    /// Does not load anything: it builds a fresh Standard-shader material that only carries the
    /// path as its name.
    /// </summary>
    public static Material CreateMtrl(string path)
    {
        RecentItem = path;
        return new Material(Shader.Find("Standard")) { name = path };
    }

    /// <summary>
    /// Sets the shared material on every renderer below the object, inactive ones included.
    /// </summary>
    public static void SetMaterial(GameObject go, Material mtrl)
    {
        if (go == null) return;
        foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true)) r.sharedMaterial = mtrl;
    }

    /// <summary>
    /// A model without an Animation component is given collider, controller and clips so a unit can
    /// play it.
    /// </summary>
    public void Create3DModel(ResCreature res, out GameObject model, out Material mtrl, bool bBundle = false)
    {
        Create3DModel(res.ResMeshPath, res.ResMtrlPath, out model, out mtrl, bBundle);
        if (model != null && model.GetComponent<Animation>() == null)
            AddCharacterParts(model, res);
    }

    /// <summary>
    /// Art is blank: a character model that comes as a bare placeholder gets what every character model
    /// carries, its collider, action controller (melee unless the model's layout names its shots, no effects) and the clips the unit plays. An
    /// attack clip's event lands the hit (ActionController.AttackEvent), a skill clip's starts the skill
    /// (SkillEvent), each at 40% of the clip.
    /// </summary>
    static void AddCharacterParts(GameObject model, ResCreature res)
    {
        model.AddComponent<CharacterController>();
        // An existing ActionController is kept; only its null arrays are replaced with empty ones.
        ActionController ac = model.GetComponent<ActionController>() ?? model.AddComponent<ActionController>();
        ac.ActionDatas = ac.ActionDatas ?? new ActionController.ActionData[0];
        ac.RangeAttackData = ac.RangeAttackData ?? new ActionController.ProjectileInfo[0];
        ac.MainAniNameList = new List<string>();
        Animation anim = model.AddComponent<Animation>();
        AddClip(anim, Unit.AnimationString.Idle, 1f, null);
        AddClip(anim, Unit.AnimationString.Run, 1f, null);
        AddClip(anim, Unit.AnimationString.Die, 1f, null);
        AddClip(anim, Unit.AnimationString.Attack, 1f, "AttackEvent");
        // The clip names are the creature's skill animations plus its ultimate, race, leader and
        // hero skill animations.
        List<string> skills = new List<string>(res.SkillAnims) { res.UltimateSkill_Anim, res.RaceSkill_Anim, res.LeaderSkill_Anim, res.HeroSkill_Anim };
        // Empty names are skipped, and anim[name] is null until a clip of that name exists, so a
        // name listed twice gets one clip.
        foreach (string name in skills)
            if (!string.IsNullOrEmpty(name) && anim[name] == null)
                AddClip(anim, name, 1.2f, "SkillEvent");
    }

    static void AddClip(Animation anim, string name, float length, string eventName)
    {
        // The event sits at 40 percent of the length: 0.4 s into a 1 s attack clip, 0.48 s into a
        // 1.2 s skill clip.
        AnimationClip clip = new AnimationClip { name = name, length = length };
        if (eventName != null)
            clip.AddEvent(new AnimationEvent { time = length * 0.4f, functionName = eventName });
        anim.AddClip(clip, name);
    }

    public void Create3DModel(string meshPath, string mtrlPath, out GameObject model, out Material mtrl, bool bBundle = false)
    {
        // Model and material come from MeshPool; the material is applied only when both were
        // found.
        model = MeshPool.instance.GetMesh(meshPath, true);
        mtrl = MeshPool.instance.GetMtrl(mtrlPath, true);
        if (model != null && mtrl != null) SetMaterial(model, mtrl);
    }

    /// <summary>
    /// Takes a model and material out of the pools and gives them straight back, so they exist
    /// before a battle needs them.
    /// </summary>
    public void Precache3DModel(ResCreature res)
    {
        GameObject model; Material mtrl;
        Create3DModel(res, out model, out mtrl);
        ReturnMesh(res, model);
        ReturnMtrl(res, mtrl);
    }

    public void ReturnMesh(ResCreature res, GameObject model)
    {
        if (model != null) MeshPool.instance.ReturnMesh(res.ResMeshPath, model);
    }

    public void ReturnMtrl(ResCreature res, Material mtrl)
    {
        if (mtrl != null) MeshPool.instance.ReturnMtrl(res.ResMtrlPath, mtrl);
    }

    /// <summary>
    /// Battle UI prefabs, each loaded by its name alone.
    /// </summary>
    public UnityEngine.Object GetBattleRootPrefab() { return LoadData<UnityEngine.Object>(AssetBundleNames.UIBattle, StringKeys.BattleRoot); }
    public UnityEngine.Object GetBattleRoot_GuildWarPrefab() { return LoadData<UnityEngine.Object>(AssetBundleNames.UIGuildWar, StringKeys.BattleRoot_GuildWar); }
    public UnityEngine.Object GetBattleSkill() { return LoadData<UnityEngine.Object>(AssetBundleNames.UIBattle, StringKeys.BattleSkill); }
    public UnityEngine.Object GetBattleUnit() { return LoadData<UnityEngine.Object>(AssetBundleNames.UIBattle, StringKeys.BattleUnit); }
    public UnityEngine.Object GetGuildWarSummon() { return LoadData<UnityEngine.Object>(AssetBundleNames.UIGuildWar, StringKeys.GuildWarSummon); }
    public UnityEngine.Object GetBattleResultWindow() { return LoadData<UnityEngine.Object>(AssetBundleNames.UIBattle, "UIResultWindow"); }
    public UnityEngine.Object GetBattleResultWindow_Arena() { return LoadData<UnityEngine.Object>(AssetBundleNames.UIBattle, "UIResultWindow_Arena"); }
    public UnityEngine.Object GetBattleResultWindow_ArenaCup() { return LoadData<UnityEngine.Object>(AssetBundleNames.UIBattle, "UIResultWindow_ArenaCup"); }
    public UnityEngine.Object GetBattleResultWindow_GuildWar() { return LoadData<UnityEngine.Object>(AssetBundleNames.UIBattle, "UIResultWindow_GuildWar"); }
    public UnityEngine.Object GetBattleResultWindow_PersonalRaid() { return LoadData<UnityEngine.Object>(AssetBundleNames.UIBattle, "UIResultWindow_PersonalRaid"); }
    public UnityEngine.Object GetBattleResultWindow_Raid() { return LoadData<UnityEngine.Object>(AssetBundleNames.UIBattle, "UIResultWindow_Raid"); }
    public UnityEngine.Object GetBattleResultWindow_RaidPractice() { return LoadData<UnityEngine.Object>(AssetBundleNames.UIBattle, "UIResultWindow_RaidPractice"); }
    #endregion

    #region Creatures and heroes
    public ResCreature GetResCreature(int index)
    {
        ResCreature r;
        return dicCreature.TryGetValue(index, out r) ? r : null;
    }

    /// <summary>
    /// Hands out the raw enumerator; the extension at the end lets foreach run over it.
    /// </summary>
    public Dictionary<int, ResCreature>.Enumerator GetResCreatureList() { return dicCreature.GetEnumerator(); }

    public ResCreature GetResDeathKnightCharInfo(int groupIndex)
    {
        ResCreature r;
        return dicDeathKnightList.TryGetValue(groupIndex, out r) ? r : null;
    }

    /// <summary>
    /// The first Character row with the upgrade ID in dictionary order; 0 when there is none.
    /// </summary>
    public int GetCharIDByUpgradeID(int upgradeID)
    {
        foreach (ResCreature r in dicCreature.Values)
            if (r.UpgradeID == upgradeID && r.Type == ResCreature.eType.Character) return r.Index;
        return 0;
    }

    /// <summary>
    /// The first group found per constellation among heroes and death knights of that upgrade ID;
    /// the result is built once and then served from the cache.
    /// </summary>
    public Dictionary<ResCreature.eConstellation, int> GetConstellationHeroItem(int upgradeID)
    {
        Dictionary<ResCreature.eConstellation, int> dic;
        if (dicConstellationHeroGroup.TryGetValue(upgradeID, out dic)) return dic;
        dic = new Dictionary<ResCreature.eConstellation, int>();
        foreach (ResCreature r in dicCreature.Values)
            if (r.UpgradeID == upgradeID && (r.Type == ResCreature.eType.Character || r.Type == ResCreature.eType.DeathKnight) && !dic.ContainsKey(r.Constellation))
                dic.Add(r.Constellation, r.GroupID);
        dicConstellationHeroGroup.Add(upgradeID, dic);
        return dic;
    }

    public void ClearConstellationHeroGroup() { dicConstellationHeroGroup.Clear(); }

    public ResSkill GetResSkill(int index)
    {
        ResSkill r;
        return dicSkill.TryGetValue(index, out r) ? r : null;
    }

    public ResProjectile GetResProj(int index)
    {
        ResProjectile r;
        return dicProj.TryGetValue(index, out r) ? r : null;
    }

    public ResHeroAwake GetResHeroAwake(int heroIndex)
    {
        ResHeroAwake r;
        return dicHeroAwake.TryGetValue(heroIndex, out r) ? r : null;
    }

    /// <summary>Share of the current level's experience reached, 0..1 (1 at the grade's level cap).</summary>
    public float GetExpPercent(int exp, int grade, int level)
    {
        // accrue[n] is the experience total at which level n + 1 starts; with accrue = 0, 100, 300
        // a level 2 hero at 200 gives (200 - 100) / (300 - 100) = 0.5.
        int[] accrue = GetExpAccrue(grade);
        if (accrue == null || level >= MaxLevel(grade, accrue)) return 1f;
        int from = accrue[level - 1], to = accrue[level];
        // A table step that does not grow counts as full, so there is no division by zero.
        if (to <= from) return 1f;
        return Mathf.Clamp01((float)(exp - from) / (to - from));
    }

    /// <summary>Levels gained from `level` with total experience `exp`, plus the share of the level then
    /// reached (2.35 = two levels up, 35 percent into the next); stops at the grade's level cap.</summary>
    public float CalcWillExpPercent(int exp, int grade, int level)
    {
        int[] accrue = GetExpAccrue(grade);
        if (accrue == null) return 0f;
        int max = MaxLevel(grade, accrue);
        int lv = level;
        while (lv < max && exp >= accrue[lv]) ++lv;
        // At the cap only the whole levels gained are returned, with no share.
        if (lv >= max) return max - level;
        return (lv - level) + GetExpPercent(exp, grade, lv);
    }

    /// <summary>Experience potions needed to bring a hero to its grade's level cap.</summary>
    public int CalcHeroExpDrug(int exp, int grade, int level)
    {
        int[] accrue = GetExpAccrue(grade);
        if (accrue == null) return 0;
        // The experience still missing to the total of the cap level, never below 0.
        return Mathf.Max(0, accrue[MaxLevel(grade, accrue) - 1] - exp);
    }

    int[] GetExpAccrue(int grade)
    {
        ResHeroExp[] exps = heroPriceData?.HeroExpData;
        if (exps == null || exps.Length == 0) return null;
        // The grade picks its row clamped to the table: grade 0 uses the first row, a grade past
        // the end the last.
        return exps[Mathf.Clamp(grade - 1, 0, exps.Length - 1)].ExpAccrue;
    }

    static int MaxLevel(int grade, int[] accrue)
    {
        int max = Game.HeroMaxLevel[Mathf.Clamp(grade - 1, 0, Game.HeroMaxLevel.Length - 1)];
        // The cap is the grade's maximum level, but no higher than the table has entries.
        return Mathf.Min(max, accrue.Length);
    }

    public ResHeroEnchantPrice.SData GetHeroEnchantCost(int targetGrade, int materialGrade, int materialLevel)
    {
        // All three indices are clamped to their arrays, so out-of-range grades or levels read the
        // nearest row.
        ResHeroEnchantPrice price = heroPriceData.HeroEnchantData[Mathf.Clamp(targetGrade - 1, 0, heroPriceData.HeroEnchantData.Length - 1)];
        ResHeroEnchantPrice.SMaterial m = price.materials[Mathf.Clamp(materialGrade - 1, 0, price.materials.Length - 1)];
        return m.datas[Mathf.Clamp(materialLevel - 1, 0, m.datas.Length - 1)];
    }

    public ResRandomEvolutionPrice GetRandomEvoPrice(int grade)
    {
        foreach (ResRandomEvolutionPrice r in Arr(heroPriceData?.RandomEvoPriceData))
            if (r.beforeGrade == grade) return r;
        return null;
    }

    public int GetRandomEvoMinGrade() { return extra.RandomEvoMinGrade; }
    public int GetRandomEvoMaxGrade() { return extra.RandomEvoMaxGrade; }

    /// <summary>Crystals for unsealing a hero of the birth grade: needPoint[0] for heroes, [1] for death knights.</summary>
    public int GetHeroSealNeedPrice(int birthGrade, bool isDK)
    {
        foreach (ResHeroSeal r in Arr(heroPriceData?.HeroSealData))
            if (r.heroBirthGrade == birthGrade) return r.needPoint[isDK ? 1 : 0];
        return 0;
    }

    public ResHeroInvenExpand GetHeroInvenExpand() { return accountData.HeroInvenExpand; }

    /// <summary>Pictorial book reward for a birth grade and awakening step (bTotal: that step and all before).</summary>
    public int GetPictorialRewards(int birthGrade, int awaken, bool bTotal)
    {
        int[] rewards = Arr(heroPriceData?.HeroPictorialData);
        int sum = 0;
        for (int a = bTotal ? 0 : awaken; a <= awaken; ++a)
        {
            // Five entries per birth grade: birth grade 2 with awakening 3 reads entry 8, and with
            // bTotal entries 5 to 8 are summed.
            int i = (birthGrade - 1) * 5 + a;
            if (i >= 0 && i < rewards.Length) sum += rewards[i];
        }
        return sum;
    }

    public Dictionary<int, ResHeroStory> GetDicHeroStory() { return dicHeroStory; }

    public ResDeathKnightGrowth GetResDeathKnightGrowthInfo(int groupIndex, int dkLevel)
    {
        List<ResDeathKnightGrowth> list;
        if (!dicDeathKnightGrowthInfo.TryGetValue(groupIndex, out list)) return null;
        foreach (ResDeathKnightGrowth r in list)
            if ((int)r.iLevel == dkLevel) return r;
        return null;
    }

    public ResDeathKnightPrice GetResDeathKnightPriceInfo(int groupIndex, int dkLevel)
    {
        ResDeathKnightGrowth g = GetResDeathKnightGrowthInfo(groupIndex, dkLevel);
        return g == null ? null : GetResDeathKnightPriceInfo(g.iRefResoureIndex);
    }

    public ResDeathKnightPrice GetResDeathKnightPriceInfo(int refIndex)
    {
        foreach (ResDeathKnightPrice r in Arr(deathKnightData?.resDeathKnightPrices))
            if (r.refIndex == refIndex) return r;
        return null;
    }

    /// <summary>The skill a death knight level puts in place of `replaceSkill` gets the level's enchant; 0 when none.</summary>
    public int GetDeathKnightEnchantSkillLevel(int groupIndex, int dkLevel, int replaceSkill)
    {
        int count = 0;
        List<ResDeathKnightGrowth> list;
        if (!dicDeathKnightGrowthInfo.TryGetValue(groupIndex, out list)) return 0;
        foreach (ResDeathKnightGrowth r in list)
            if ((int)r.iLevel <= dkLevel && (r.iReplaceSkillIndex1 == replaceSkill || r.iReplaceSkillIndex2 == replaceSkill)) ++count;
        return count;
    }

    /// <summary>The original skill that `replaceSkill` stands in for at a death knight level, else replaceSkill.</summary>
    public int GetDeathKnightOriSkill(int groupIndex, int dkLevel, int replaceSkill)
    {
        List<ResDeathKnightGrowth> list;
        if (!dicDeathKnightGrowthInfo.TryGetValue(groupIndex, out list)) return replaceSkill;
        foreach (ResDeathKnightGrowth r in list)
        {
            if ((int)r.iLevel > dkLevel) continue;
            if (r.iReplaceSkillIndex1 == replaceSkill) return r.iPreSkillIndex1;
            if (r.iReplaceSkillIndex2 == replaceSkill) return r.iPreSkillIndex2;
        }
        return replaceSkill;
    }

    public Dictionary<int, ResStatMastery> GetResStatMasteriesByOrder(ResCreature.eClass heroClass)
    {
        var dic = new Dictionary<int, ResStatMastery>();
        foreach (ResStatMastery r in StatMasteries())
            if (r.HeroClass == heroClass) dic[r.order] = r;
        return dic;
    }

    public Dictionary<UnitStat.EUnitStat, ResStatMastery> GetResStatMasteriesByType(ResCreature.eClass heroClass)
    {
        var dic = new Dictionary<UnitStat.EUnitStat, ResStatMastery>();
        foreach (ResStatMastery r in StatMasteries())
            if (r.HeroClass == heroClass) dic[r.type] = r;
        return dic;
    }

    public Dictionary<int, List<ResStatMasteryLotteryChance>> GetResStatMasteryLotteryChances()
    {
        var dic = new Dictionary<int, List<ResStatMasteryLotteryChance>>();
        // Groups the lottery chances by lottery type, in table order within each type.
        HeroStatMasteryDataStorage s = StatMasteryStorage();
        foreach (ResStatMasteryLotteryChance r in Arr(s?.statMasteryLotteryChances))
        {
            if (!dic.ContainsKey(r.LotteryType)) dic.Add(r.LotteryType, new List<ResStatMasteryLotteryChance>());
            dic[r.LotteryType].Add(r);
        }
        return dic;
    }

    HeroStatMasteryDataStorage statMastery;
    /// <summary>
    /// The stat mastery storage loads on first use and is kept after that.
    /// </summary>
    HeroStatMasteryDataStorage StatMasteryStorage() { return statMastery ?? (statMastery = LoadStorage<HeroStatMasteryDataStorage>()); }
    ResStatMastery[] StatMasteries() { return Arr(StatMasteryStorage()?.statMasteries); }
    #endregion

    #region Items and spells
    public ResItem GetResItem(int index)
    {
        ResItem r;
        return dicItem.TryGetValue(index, out r) ? r : null;
    }

    public ResItemSellingPrice GetItemSellingPrice(int grade, int bonusGrade)
    {
        foreach (ResItemSellingPrice r in Arr(itemPriceData?.data))
            if (r.iGrade == grade && r.iBonusGrade == bonusGrade) return r;
        return null;
    }

    /// <summary>Main option row of an item grade and enchant step (row Index = grade * 100 + enchant).</summary>
    public ResItemMainOption GetItemEnchantPrice(int grade, int enchant)
    {
        // Row Index is grade * 100 + enchant, so grade 3 at enchant 7 looks for row 307.
        foreach (ResItemMainOption r in Arr(itemOptionData?.MainOption))
            if (r.Index == grade * 100 + enchant) return r;
        return null;
    }

    public float GetItemMainStatValue(int grade, int enchant, eITEMOPTION option, bool isSeal = false)
    {
        ResItemMainOption row = GetItemEnchantPrice(grade, enchant);
        if (row == null) return 0f;
        foreach (ResItemOptionInfo s in Arr(row.Stats))
            if (s.option == option) return isSeal ? s.Value_Seal : s.Value;
        return 0f;
    }

    /// <summary>Grade of a bonus option value: the range row of the option that holds the value.</summary>
    public int GetBonusGrade(eITEMOPTION option, float value)
    {
        foreach (ResItemOptionRange r in Arr(itemOptionData?.OptionRange))
            if (r.Option == option && value >= r.ValueMin && value <= r.ValueMax) return r.Grade;
        return 0;
    }

    public ResSetOption GetItemSet(int setNumber)
    {
        ResSetOption r;
        return dicItemSet.TryGetValue(setNumber, out r) ? r : null;
    }

    public int GetItemSetListCount() { return dicItemSet.Count; }

    public List<int> GetLotteryItemIndexData(int boxID)
    {
        var list = new List<int>();
        if (itemData == null) return list;
        // Every box row with the ID adds all items of its group, so a box spread over several rows
        // yields all their items.
        foreach (ResLotteryBoxData box in Arr(itemData.lotteryBoxData))
        {
            if (box.boxID != boxID) continue;
            foreach (ResLotteryGroupData g in Arr(itemData.lotteryGroupData))
                if (g.groupId == box.groupId) list.Add(g.itemIndex);
        }
        return list;
    }

    /// <summary>The equipment combine row for that many materials, null when so many can't be combined.</summary>
    public ResItemCombine GetResItemCombine(int itemCount)
    {
        if (itemData == null)
        {
            return null;
        }
        foreach (ResItemCombine r in Arr(itemData.itemCombineData))
        {
            if (r.itemCount == itemCount)
            {
                return r;
            }
        }
        return null;
    }

    public List<int> GetResSelectOptionItem(int optionID)
    {
        // Unlike most list getters here, this returns null rather than an empty list when nothing
        // matches.
        List<int> list = null;
        foreach (ResSelectOption r in Arr(itemData?.SelectOptionData))
        {
            if (r.OptionID != optionID) continue;
            if (list == null) list = new List<int>();
            list.Add(r.Index);
        }
        return list;
    }

    public ResSpellOption GetResSpellOption(int index)
    {
        ResSpellOption r;
        return dicSpell.TryGetValue(index, out r) ? r : null;
    }

    public Dictionary<int, ResSpellOption>.Enumerator GetSpellDicEnumerator() { return dicSpell.GetEnumerator(); }

    public void GetSpellList_Option(ref List<ResSpellOption> list, eITEMOPTION option)
    {
        // Clears the caller's list first, so its old contents are lost.
        list.Clear();
        foreach (ResSpellOption r in dicSpell.Values)
            if (r.Option == option) list.Add(r);
    }

    public ResSpellCost GetSpellCost(ResSpellOption.eSpellGrade grade)
    {
        foreach (ResSpellCost r in Arr(spellData?.SpellCosts))
            if (r.Grade == grade) return r;
        // A missing grade gives a fresh row with zero gold rather than null.
        return new ResSpellCost();
    }

    public ResSpellsBook GetResSpellsBook(int itemIndex)
    {
        ResSpellsBook r;
        return dicSpellsBook.TryGetValue(itemIndex, out r) ? r : null;
    }

    public List<ResSpellsBook> GetResSpellsBookList() { return new List<ResSpellsBook>(dicSpellsBook.Values); }

    public ResSoulStone GetResSoulStone(int grade)
    {
        ResSoulStone[] rows = Arr(shopData?.SoulStoneData);
        // The grade is 1-based: grade 1 reads the first row; anything outside the table gives
        // null.
        return grade >= 1 && grade <= rows.Length ? rows[grade - 1] : null;
    }

    public ResTreasureShop GetResTreasureShop() { return shopData.TreasureShopData; }

    public ResShop GetResShop(int productID)
    {
        foreach (ResShop r in Arr(shopData?.ShopData))
            if (r.ProductID == productID) return r;
        return null;
    }

    public string GetInAppProductID(int index)
    {
        foreach (ResInAppProduct r in Arr(shopData?.InAppProductData))
            if (r.Index == index) return r.ProductID;
        // An empty string when no product has the index.
        return string.Empty;
    }

    public List<string> GetInAppProductList()
    {
        var list = new List<string>();
        foreach (ResInAppProduct r in Arr(shopData?.InAppProductData)) list.Add(r.ProductID);
        return list;
    }

    /// <summary>
    /// The list itself is returned, so changes by callers show up for everyone.
    /// </summary>
    public List<ResGrowthPackage> GetResGrowthPackage() { return listGrowthPackage; }

    public ResGlobalBuff GetResGlobalBuff(int index)
    {
        ResGlobalBuff r;
        return dicGlobalBuff.TryGetValue(index, out r) ? r : null;
    }
    #endregion

    #region Maps, contents and progress
    public ResMap GetResMap(int index)
    {
        ResMap r;
        return dicMap.TryGetValue(index, out r) ? r : null;
    }

    public List<ResMap> GetMapsInContinent(int continent, int difficulty)
    {
        var list = new List<ResMap>();
        foreach (ResMap r in dicMap.Values)
            if ((r.Mode == eBattleMode.STORY || r.Mode == eBattleMode.BIGBOSS) && r.Continent == continent && r.Difficulty == difficulty) list.Add(r);
        list.Sort((a, b) => a.Stage.CompareTo(b.Stage));
        return list;
    }

    public bool IsContainEventMap(int eventID, int mapIndex) { return FindEventMap(eventID, mapIndex) != null; }

    public List<ResMap> GetEventMaps(int eventID)
    {
        var list = new List<ResMap>();
        // Only event rows whose map is in the map table, in the event table's order.
        foreach (ResEventMap r in Arr(mapData?.eventMapData)) if (r.eventID == eventID && dicMap.ContainsKey(r.Index)) list.Add(dicMap[r.Index]);
        return list;
    }

    public string GetEventMapBossImage(int eventID, int mapIndex)
    {
        ResEventMap r = FindEventMap(eventID, mapIndex);
        return r == null ? string.Empty : r.imgPath;
    }

    ResEventMap FindEventMap(int eventID, int mapIndex)
    {
        foreach (ResEventMap r in Arr(mapData?.eventMapData))
            if (r.eventID == eventID && r.Index == mapIndex) return r;
        return null;
    }

    public List<ResLoadingTip> GetResLoadingTip(int tipID)
    {
        var list = new List<ResLoadingTip>();
        // The tip table is loaded again on each call and not kept.
        foreach (ResLoadingTip r in Arr(LoadStorage<LoadingTipDataStorage>()?.data))
            if (r.TipID == tipID) list.Add(r);
        return list;
    }

    public List<ResStarReward> GetStageStarRewardList() { return listStarReward; }

    /// <summary>Marks the star reward of `starCount` stars as received.</summary>
    public void RecvStageStarReward(int starCount, bool bLast)
    {
        foreach (ResStarReward r in listStarReward)
            if (r.iStarCount == starCount) r.bRecvReward = true;
    }

    public ResTutorialStage[] GetTutorialStageDatas() { return tutorialStages; }

    public ResLockContents GetContentsLock(ResLockContents.eContents content)
    {
        // A content with no row gives a fresh row holding the class defaults.
        foreach (ResLockContents r in contentsLocks)
            if (r.content == content) return r;
        return new ResLockContents();
    }

    /// <summary>Open when the content needs no stage or the account has got past its stage.</summary>
    public bool CheckContentsUnlock(ResLockContents.eContents content)
    {
        ResLockContents lockInfo = GetContentsLock(content);
        if (lockInfo.stage_index <= 0) return true;
        StageInfo stage = Singleton<AccountInfo>.instance.stage;
        // Any content whose stage lies before the account's last map is open.
        if (stage.LastMapIndex() > lockInfo.stage_index) return true;
        ResMap map = GetResMap(lockInfo.stage_index);
        // An Easy stage is cleared exactly when it lies before the Easy frontier (above); other
        // difficulties go by their stars.
        return map != null && map.Difficulty != (int)Game.eDifficulty.EASY && stage.IsClearedMap(map);
    }

    /// <summary>The content that clearing `mapIndex` opens (content None when none).</summary>
    public ResLockContents CheckUnlockContents(int mapIndex)
    {
        // The first lock row tied to the map; a fresh default row when clearing it opens nothing.
        foreach (ResLockContents r in contentsLocks)
            if (r.stage_index == mapIndex) return r;
        return new ResLockContents();
    }

    public bool isLockContents(GlobalLockInfo.CONTENTS_NAME name)
    {
        GlobalLockInfo info;
        // Unlisted contents count as unlocked.
        return dicGlobalLock.TryGetValue(name, out info) && info.isLock;
    }

    public int GetLockSubValue(GlobalLockInfo.CONTENTS_NAME name)
    {
        GlobalLockInfo info;
        return dicGlobalLock.TryGetValue(name, out info) ? info.subValue : 0;
    }

    public ResScenario GetResScenario(int mapIndex)
    {
        ResScenario r;
        return dicScenario.TryGetValue(mapIndex, out r) ? r : null;
    }

    public ResNpcMessage GetResNpcMessage(int index)
    {
        ResNpcMessage r;
        return dicNpcMessage.TryGetValue(index, out r) ? r : null;
    }

    public ResQuest GetResQuest(int index)
    {
        ResQuest r;
        return dicQuest.TryGetValue(index, out r) ? r : null;
    }

    public Dictionary<int, ResQuest>.Enumerator GetQuestEnumerator() { return dicQuest.GetEnumerator(); }

    public ResMission GetMission(int missionIndex)
    {
        foreach (ResMissionGroup g in listMissionGroup)
            foreach (ResMission m in Arr(g.missions))
                if (m.mission_index == missionIndex) return m;
        return null;
    }

    public ResMissionGroup GetMissionGroup(int groupIndex)
    {
        // The first group with the index, or null.
        return listMissionGroup.Find(g => g.group_index == groupIndex);
    }

    public ResConstellResetPrice GetConstellResetPriceInfo(int resetCount)
    {
        ResConstellResetPrice last = null;
        foreach (ResConstellResetPrice r in Arr(extra.ConstellResetPrices))
        {
            // An exact reset count wins; otherwise the row with the highest count is used, e.g.
            // rows for 1, 2 and 3 with 7 resets give row 3; null with no rows.
            if (r.resetCount == resetCount) return r;
            if (last == null || r.resetCount > last.resetCount) last = r;
        }
        return last;
    }
    #endregion

    #region Account, arena, guild, raid
    public ResAccountExp GetResAccountExp(int level)
    {
        foreach (ResAccountExp r in Arr(accountData?.data))
            if (r.Level == level) return r;
        return null;
    }

    public ResArenaLeague GetArenaLeague(ResArenaLeague.eLeague league)
    {
        foreach (ResArenaLeague r in Arr(arenaData?.ArenaLeague))
            if (r.League == league) return r;
        return null;
    }

    public ResArenaInstructor GetArenaInstructor(int level)
    {
        ResArenaInstructor r;
        return dicInstructor.TryGetValue(level, out r) ? r : null;
    }

    public int GetMaxArenaInstructorLevel()
    {
        int max = 0;
        // The highest instructor level, 0 with no rows.
        foreach (int lv in dicInstructor.Keys) max = Mathf.Max(max, lv);
        return max;
    }

    public Dictionary<int, int>.Enumerator GetArenaBanList() { return dicArenaBan.GetEnumerator(); }

    public ResGuildInfo GetResGuildInfo() { return LoadGuildInfo(); }
    ResGuildInfo guildInfo;
    ResGuildInfo LoadGuildInfo()
    {
        // Built once: heart rewards come from the message table, then the JSON text overwrites any
        // fields it holds.
        if (guildInfo == null)
        {
            guildInfo = new ResGuildInfo();
            guildInfo.HeartReward = Arr(messageData?.GuildRewardData);
            TextAsset t = LoadData<TextAsset>(AssetBundleNames.Gd_7, typeof(ResGuildInfo).Name, ".json");
            if (t != null) JsonUtility.FromJsonOverwrite(t.text, guildInfo);
        }
        return guildInfo;
    }

    /// <summary>Number of trophy steps reached by a guild's trophy points.</summary>
    public int GetMyGuildMarkGrade(long trophyPoint)
    {
        int grade = 0;
        foreach (int p in Arr(accountData?.GuildMarkTrophyPoints))
            if (trophyPoint >= p) ++grade;
        return grade;
    }

    /// <summary>Raid rank mark (1-based) whose value band holds the score; 0 when none.</summary>
    public byte GetResRaidMarkInfo(long score)
    {
        ResRaidRankMark[] rows = Arr(accountData?.RaidMarkData);
        for (int i = 0; i < rows.Length; ++i)
            if (score >= rows[i].MinValue && score <= rows[i].MaxValue) return (byte)(i + 1);
        return 0;
    }

    public ResRaidRankMark GetResRaidRankMark(int grade)
    {
        ResRaidRankMark[] rows = Arr(accountData?.RaidMarkData);
        // The grade is 1-based, matching GetResRaidMarkInfo.
        return grade >= 1 && grade <= rows.Length ? rows[grade - 1] : null;
    }

    public SGuildWarBot[] GetGuildWarBots() { return Arr(guildWarData?.GuildWarBots); }

    public SGuildWarBot FindGuildWarBot(long heroSeq)
    {
        foreach (SGuildWarBot b in GetGuildWarBots())
            if (b.hero_index == heroSeq) return b;
        return null;
    }

    public SGuildWarBot FindGuildWarBotByDummyUId(long dummyUid)
    {
        foreach (SGuildWarBot b in GetGuildWarBots())
            if (b.dummy_uid == dummyUid) return b;
        return null;
    }

    public ResPersonalRaidBoss GetPersonalRaidBoss(int bossIndex)
    {
        foreach (ResPersonalRaidBoss r in Arr(personalRaidData?.Data))
            if (r.iBossIndex == bossIndex) return r;
        return null;
    }

    public ResPersonalRaidBoss GetPersonalRaidBossByOrder(int order)
    {
        ResPersonalRaidBoss[] rows = Arr(personalRaidData?.Data);
        // Order is 0-based here, unlike the raid rank look-up.
        return order >= 0 && order < rows.Length ? rows[order] : null;
    }

    public int GetPersonalRaidBossCount() { return Arr(personalRaidData?.Data).Length; }
    #endregion

    #region Messages, help, statistics
    public ResMessage GetResMessage(int index)
    {
        ResMessage r;
        return dicMessage.TryGetValue(index, out r) ? r : null;
    }

    public ResAttendanceData GetResAttendanceData(ResAttendanceData.eAttendanceType type, int day)
    {
        foreach (ResAttendanceData r in Arr(messageData?.AttendanceData))
            if (r.attendType == type && r.day == day) return r;
        return null;
    }

    public List<ResAttendanceData> GetResAttendanceList(ResAttendanceData.eAttendanceType type)
    {
        var list = new List<ResAttendanceData>();
        foreach (ResAttendanceData r in Arr(messageData?.AttendanceData))
            if (r.attendType == type) list.Add(r);
        return list;
    }

    public ResHelpData GetHelpData(int index)
    {
        ResHelpData r;
        return dicHelp.TryGetValue(index, out r) ? r : null;
    }

    public void MakeHelpMainCategoryList(ref List<ResHelpData> list)
    {
        list.Clear();
        foreach (ResHelpData r in dicHelp.Values)
            if (r.iParentIndex <= 0) list.Add(r);
    }

    public string GetContentsNameKey(ResContentsNameKey.eContentsState state)
    {
        string key;
        return dicContentsNameKey.TryGetValue(state, out key) ? key : string.Empty;
    }

    public string GetContentsGradeKey(int index)
    {
        foreach (ResContentsGradeKey r in Arr(statisticsKeyData?.GradeLocalizeKey))
            if (r.index == index) return r.LocalizeKey;
        return string.Empty;
    }

    public List<string> GetStatisticsCategoryKey(ResContentsNameKey.eContentsState state, ResStatisticsCategoryKey.CategoryType type)
    {
        var list = new List<string>();
        // Primary reads the first category table, every other type the second.
        ResStatisticsCategoryKey[] rows = type == ResStatisticsCategoryKey.CategoryType.Primary ? statisticsKeyData?.Category_1 : statisticsKeyData?.Category_2;
        foreach (ResStatisticsCategoryKey r in Arr(rows))
            if (r.contents == state) list.Add(r.categoryKey);
        // No category of this type for the tab: null, as the statistics screen tests for.
        if (list.Count == 0)
        {
            return null;
        }
        return list;
    }
    #endregion
}

/// <summary>Lets `foreach` run over the enumerators that ResourceManager hands out.</summary>
public static class ResourceManagerEnumerators
{
    /// <summary>
    /// Returning the enumerator itself makes it usable in foreach, so foreach can run straight over
    /// GetResCreatureList().
    /// </summary>
    public static Dictionary<int, ResCreature>.Enumerator GetEnumerator(this Dictionary<int, ResCreature>.Enumerator e) { return e; }
}
