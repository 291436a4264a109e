/*
 * Holds the logged-in player's account state as one persistent Unity singleton: resource counters,
 * owned heroes and items, and per-feature info objects. It also provides checks that gate spending
 * and inventory space, and these show a confirm popup or a shop prompt when they fail. Update
 * moves the static ServerTime forward by real elapsed time, and the key, battle-stone, big-boss
 * and global-buff coroutines read that clock to recharge or expire state. Guild and friend
 * refreshes send packets and share RefreshResultDele as a busy marker, and the guild refresh steps
 * through its packets one acknowledgement at a time. Clear stops the coroutines on this object and
 * resets state so the next login starts from empty data.
 */
using Random = UnityEngine.Random;
using Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


//==============================================
//  유저의 마이페이지 정보
//=============================================
public class AccountInfo : Singleton<AccountInfo>
{
    public enum eDice { Colorless, Odd, Even }
    /// <summary>
    /// Exposes SBigBossInfo.eStatus.None under the name NoneEvent, so callers can compare a raid
    /// status against it as a constant.
    /// </summary>
    public static class eRaidStateType { public const SBigBossInfo.eStatus NoneEvent = SBigBossInfo.eStatus.None; }
    /// <summary>
    /// Frame time, in seconds, that Update must accumulate before it adds real elapsed time to
    /// ServerTime.
    /// </summary>
    private const float fCheckTerm = 0.3f;

    public int WorldIndex;
    public string LoginToken;

    public Account account = new Account();             //계정정보    PlayerData_1
    public PartyManager PartyManager = new PartyManager();            //파티정보
    public EnemyPartyInfo EnemyParty = new EnemyPartyInfo();         //적 정보
    public StageInfo stage = new StageInfo();               //Stage PlayerData_3
    public GuildInfo guild = new GuildInfo();               //길드
    public BattleGainInfo BattleGain = new BattleGainInfo();    //전투후 배틀 획득템
    public GlobalBuffInfo GlobalBuff = new GlobalBuffInfo();    //길드버프
    public ArenaInfo Arena = new ArenaInfo();               //아레나 정보
    public ArenaCupInfo ArenaCup = new ArenaCupInfo();
    public TreasureShopInfo TreasureShop = new TreasureShopInfo();           //보물상점
    public KabbalahInfo Kabbalah = new KabbalahInfo();           //카발라 정보
    public AccountEnchantInfo AccountEnchant = new AccountEnchantInfo();  //계정 인챈트
    public QuestInfo Quest = new QuestInfo();               //퀘스트정보
    public PictorialBookInfo Pictorial = new PictorialBookInfo();     //도감 정보
    public PackageInfo package = new PackageInfo();        //일일 패키지 상점 구매정보
    public AttendanceInfo attendance = new AttendanceInfo();  //출석 보상 정보
    public PersonalRaidInfo PersonalRaid = new PersonalRaidInfo(); //개인 레이드 정보
    public ConstellationBuff ConstellationBuffInfo = new AllyConstellationBuff(); //진형 버프 정보
    public MissionInfo missionInfo = new MissionInfo();     //미션
    public Dictionary<long, HeroInfo> Heroes = new Dictionary<long, HeroInfo>();    //보유 영웅

    public Dictionary<long, EquipmentInfo> Items = new Dictionary<long, EquipmentInfo>();  //보유 아이템
    public Dictionary<long, FriendInfo> DicFriends = new Dictionary<long, FriendInfo>(10);  //Friend

    public Dictionary<long, HeroInfo> DeathKnightHeroes = new Dictionary<long, HeroInfo>(); //보유 데스나이트
    private Dictionary<int, int> DicSpellbookCount = new Dictionary<int, int>();	//스펠북 보유 갯수
    public Dictionary<int, int> DicSoulStoneCounts = new Dictionary<int, int>();	//보유소울석 수

    public System.DateTime DTLoadMemberTime = System.DateTime.MinValue;
    public System.DateTime DTBigbossStatusTime = System.DateTime.MinValue;
    public System.DateTime LoadFriendTime = System.DateTime.MinValue;  //Friend 읽은 시간
    public System.DateTime EEStoneEndTime = System.DateTime.MinValue;

    public Dictionary<int, SpellInfo> DicSpellStones = new Dictionary<int, SpellInfo>();    //소유 주문석 정보
    /// <summary>
    /// Three slots; Clear zeroes them with Array.Clear rather than allocating a new array.
    /// </summary>
    public int[] iMailMaxCount = new int[3];	                        //우편함 보유량 최대치 (유료 구입량 체크용)

    public HeroCombineInfoEx HeroCombineEx = new HeroCombineInfoEx();		    //영웅 조합 정보
    public List<KeyValuePair<int, double>> StatisticsItems = new List<KeyValuePair<int, double>>();         //물품 지급 통계 리스트
    public List<KeyValuePair<int, double>> StatisticsEquipItems = new List<KeyValuePair<int, double>>();    //물품 지급 통계 리스트
    public DateTime DTStatisticsRefreshTime = DateTime.MinValue;            //물품 지급 통계 최신화 시간

    /// <summary>
    /// Starts at MaxValue, meaning no pending end time; apart from a reset to MaxValue, the setter
    /// below only ever moves it earlier.
    /// </summary>
    private DateTime DTSoonEndResearchTime = DateTime.MaxValue;    //연구조각 종료시간
    public int iMailTotalKeyCount = 0;
    public int iTotalStatisticsItemCount = 0;
    /// <summary>
    /// Tracks the soonest future end time among the values assigned to it. MaxValue resets it; any
    /// other value is kept only when it is after ServerTime and earlier than the stored one.
    /// Example: stored 15:00 and ServerTime 14:30, so assigning 14:45 stores it, while 14:20 or
    /// 15:10 is ignored.
    /// </summary>
    public DateTime dtSoonEndResearchTime
    {
        get
        {
            return DTSoonEndResearchTime;
        }
        set
        {
            if (value == DateTime.MaxValue)        //초기화 용도로 쓰임
            {
                DTSoonEndResearchTime = value;
            }
            else if (value > AccountInfo.ServerTime && value < DTSoonEndResearchTime)
            {
                DTSoonEndResearchTime = value;
            }
        }
    }

    private DateTime DTEventHighlightStartTime;    //이벤트 하이라이트 시작시간
    private DateTime DTEventHighlightEndTime;    //이벤트 하이라이트 종료시간
    public DateTime GW_ApplyStartTime;    //길드전 신청 시작시간
    public DateTime GW_ApplyEndTime;    //길드전 신청 종료시간
    public DateTime GW_EndTime;    //길드전 종료시간
    public DateTime DTRecentlyResearchTime;    //최근 연구 시간
    public bool isShowArenaCup = false;

    public static bool IsValidate = false;

    /// <summary>
    /// Static clock shared by every time check in this class. It starts at the local clock and
    /// Update only adds to it, so if it is assigned a new value, it keeps advancing from that
    /// value.
    /// </summary>
    public static DateTime ServerTime = System.DateTime.Now;
    /// <summary>
    /// Local wall-clock time at the last update of ServerTime; the span from here to DateTime.Now
    /// is what gets added next.
    /// </summary>
    private DateTime RealTime_Updated = DateTime.Now;
    private float fCheckTimer;

    /// <summary>
    /// Reads the backing s_Instance field directly, so it reports whether the singleton exists
    /// without going through instance.
    /// </summary>
    public static bool IsInstantiate()
    {
        return s_Instance != null;
    }

    public bool IsShowArenaCup
    {
        get
        {
            // Visible only when the flag is set and ResourceManager does not lock the WINNERSCUP
            // content.
            return isShowArenaCup && !Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.WINNERSCUP) ? true : false;
        }
    }

    /// <summary>
    /// Stops every coroutine on this object first, then nulls the coroutine handles. The guards in
    /// RefreshGuildData, PauseGlobalBuff and the charge-time setters check these handles, so they
    /// will start fresh coroutines instead of assuming old ones still run. The static notification
    /// delegates are reset as well, which drops every subscriber registered before the call.
    /// </summary>
    public void Clear()
    {
        StopAllCoroutines();
        PartyManager.ChangePartyType(eBattleMode.NONE);
        EnemyParty.Clear();
        guild.Clear();
        GlobalBuff.Clear();
        Arena.Clear();
        ArenaCup.Clear();
        TreasureShop.Clear();
        Kabbalah.ClearAll();
        AccountEnchant.Clear();
        Quest.Clear();
        Heroes.Clear();
        Items.Clear();
        DicSoulStoneCounts.Clear();
        DicSpellbookCount.Clear();
        DicSpellStones.Clear();
        package.Clear();
        attendance.Clear();
        PersonalRaid.Clear();
        PersonalRaid.ClearRank();
        ChangePersonalRaidBossStatus = null;
        DicFriends.Clear();
        Pictorial.Clear();
        bRefreshNextStep = false;
        CorCorRefreshFunc = null;
        RefreshResultDele = null;
        ChangeBigBossStatusNoti = null;
        DTLoadMemberTime = DateTime.MinValue;
        DTBigbossStatusTime = DateTime.MinValue;
        CorBigBossStatus = null;
        LoadFriendTime = DateTime.MinValue;
        EEStoneEndTime = DateTime.MinValue;
        CorGlobalBuffExpire = null;
        ChangeGlobalBuffNoti = null;
        CorChargeKey = null;
        CorChargeBattleStone = null;
        Array.Clear(iMailMaxCount, 0, iMailMaxCount.Length);
        IsValidate = false;
        DTEventHighlightStartTime = DateTime.MinValue;
        DTEventHighlightEndTime = DateTime.MinValue;
        GW_ApplyStartTime = DateTime.MinValue;
        GW_ApplyEndTime = DateTime.MinValue;
        GW_EndTime = DateTime.MinValue;
        isShowArenaCup = false;
    }

    void Start()
    {
        RealTime_Updated = System.DateTime.Now;
    }

    /// <summary>
    /// Once more than fCheckTerm seconds of frame time have built up, adds the real time since the
    /// last update to ServerTime. A zero or negative span, as when the device clock moves back, is
    /// not added, but RealTime_Updated is still reset so the next span starts from now. Example:
    /// the frames total 0.32 s but the app was suspended for 5 s, so the span is about 5.3 s and
    /// ServerTime moves by that amount.
    /// </summary>
    void Update()
    {
        if (fCheckTimer > fCheckTerm)
        {
            System.TimeSpan tp = System.DateTime.Now.Subtract(RealTime_Updated);
            if (tp.TotalMilliseconds > 0)
            {
                ServerTime += tp;
            }
            RealTime_Updated = System.DateTime.Now;
            fCheckTimer = 0f;
        }
        fCheckTimer += Time.deltaTime;
    }
    //Singletone Object
    public override void Init()
    {
        //本体のオブジェクトが破壊されないようにする
        DontDestroyOnLoad(gameObject);
        // Replaces any existing Account. The three awaken-stone arrays get 7 slots each, indexed
        // by constellation value minus one in SetAwakenStone and GetAwakenStone, and the dice
        // array gets 3 slots.
        account = new Account();
        account.AwakenStoneLow = new int[7];
        account.AwakenStoneMedium = new int[7];
        account.AwakenStoneHigh = new int[7];
        account.DiceCount = new int[3];
    }

    //Account의 대표영웅 (Account안에 UID만 들어가있으므로 HeroInfo를 돌려줌)
    public HeroInfo GetSharedHeroInfo()
    {
        // Returns null when the shared hero UID is not among the owned heroes, for example while
        // Heroes is still empty.
        if (!AccountInfo.instance.Heroes.ContainsKey(account.SharedHeroUID))
            return null;

        return AccountInfo.instance.Heroes[account.SharedHeroUID];
    }

    /// <summary>
    /// Passes the same JSON to quests and missions so that both record their own rewardable
    /// entries.
    /// </summary>
    public void AddRewardables(JSONObject json)
    {
        Quest.AddComplete(json);
        missionInfo.AddRewardables(json);
    }

    public void ShowPopupRewardable()
    {
        Popup_RewardableNotifier.ShowRewardables();
    }

    public int GetUnEquipItemCount()
    {
        int countEquip = 0;
        foreach (KeyValuePair<long, EquipmentInfo> item in AccountInfo.instance.Items)
        {
            if (item.Value.isEquip)
                ++countEquip;
        }
        // Counts the equipped items and subtracts them from the total; for example, 40 items with
        // 6 equipped gives 34.
        return Items.Count - countEquip;
    }

    //각성석 세팅
    public void SetAwakenStone(ResCreature.eConstellation constellation, int grade, int value)
    {
        // Constellation values start at 1, so value 1 maps to slot 0. Only the upper bound is
        // checked, and only against the Low array, so all three arrays must share the length set
        // in Init. A grade outside 1 to 3 changes nothing.
        int index = (int)constellation - 1;
        if (account.AwakenStoneLow.Length <= index)
            return;

        switch (grade)
        {
            case 1: account.AwakenStoneLow[index] = value; break;
            case 2: account.AwakenStoneMedium[index] = value; break;
            case 3: account.AwakenStoneHigh[index] = value; break;
        }
    }

    //각성석 가져오기
    public int GetAwakenStone(ResCreature.eConstellation constellation, int grade)
    {
        // Uses the same mapping as SetAwakenStone; an out-of-range constellation or a grade
        // outside 1 to 3 reads as 0.
        int index = (int)constellation - 1;
        if (account.AwakenStoneLow.Length <= index)
            return 0;

        switch (grade)
        {
            case 1: return account.AwakenStoneLow[index];
            case 2: return account.AwakenStoneMedium[index];
            case 3: return account.AwakenStoneHigh[index];
        }

        return 0;
    }

    /// <summary>
    /// Grades 1 to 3 map to the low, middle and high essence counts; any other grade gives 0.
    /// </summary>
    public int GetDeathKnightEssence(int grade)
    {
        switch (grade)
        {
            case 1: return account.LowEssenceCount;
            case 2: return account.MiddleEssenceCount;
            case 3: return account.HighEssenceCount;
            default: return 0;
        }
    }

    public void ChangeSoulStoneCount(int iHeroGroupID, int iStoneCount)
    {
        if (!DicSoulStoneCounts.ContainsKey(iHeroGroupID)) DicSoulStoneCounts.Add(iHeroGroupID, 0);
        DicSoulStoneCounts[iHeroGroupID] = iStoneCount;
    }

    public int GetSoulStoneCount(int iHeroGroupID)
    {
        if (!DicSoulStoneCounts.ContainsKey(iHeroGroupID)) return 0;
        return DicSoulStoneCounts[iHeroGroupID];
    }

    /// <summary>
    /// 소울석 정보를 서버에서 다시 받아온다.
    /// </summary>
    public void CheckSoulStoneSync(EmptyDelegate ReturnDele)
    {
        // Only one callback is held, so a second call before the acknowledgement replaces the
        // first and only the newest caller is notified. If no packet can be obtained, the callback
        // runs at once so the caller does not wait.
        SoulStoneSyncResult = ReturnDele;
        var Protocol = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_SOULSTONE, NetAck_LoadSoulStone) as NetWork_LoadSoulStone;
        if (Protocol != null)
            Protocol.Send();
        else
        {
            if (SoulStoneSyncResult != null) SoulStoneSyncResult();
        }
    }
    void NetAck_LoadSoulStone(ErrorCode Code)
    {
        Singleton<NetWorkObject>.instance.m_Parser.Remove(PacketCode.COMM_PROTOCOL_LOAD_SOULSTONE);
        if (SoulStoneSyncResult != null) SoulStoneSyncResult();
    }

    public void ClearSpellBook()
    {
        DicSpellbookCount.Clear(); //스펠북 비워준다.
    }

    public void SetSpellbookCount(int iType, int iTotalCount)
    {
        // Overwrites rather than adds, because the value is the total for that type;
        // ClearSpellBook empties every type at once.
        DicSpellbookCount[iType] = iTotalCount;
    }

    public int GetSpellBookCount(int iType)
    {
        if (DicSpellbookCount.ContainsKey(iType)) return DicSpellbookCount[iType];
        return 0;
    }

    //아이템 인벤에 아이템 넣을 수 있는지 체크
    public bool CheckEnoughItemInventory(int NeedsCount, bool bOnlyCheck = false)
    {
        // Free slots are MaxItemNum minus the owned items. Example: max 200 with 198 owned and 3
        // needed leaves 2 free, so the check fails. bOnlyCheck hides the full-inventory popup but
        // still returns false.
        int availableCount = AccountInfo.instance.account.MaxItemNum - AccountInfo.instance.Items.Count;
        if (availableCount < NeedsCount)
        {
            if (!bOnlyCheck)
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null
                    , string.Empty, Localization.Get(LocKeys.Msg_InvenItemMax));
            return false;
        }
        return true;
    }
    /// <summary>
    /// 해당 갯수만큼 영웅 인벤에 넣을 수 있는지 체크 (이미 넣을 수 있는 공간이 있는지 체크하는 함수이므로, 돌려 받은 아이템을 추가하는 함수는 아님)
    /// </summary>
    /// <param name="NeedsCount">넣어야 하는 초과 갯수</param>
    /// <param name="bOnlyCheck">Msg띄우기/안띄우기 용도</param>
    /// <returns></returns>
    public bool CheckEnoughHeroInventory(int NeedsCount, bool bOnlyCheck = false)
    {
        // Same rule as the item check, applied to Heroes and MaxHeroNum.
        int availableCount = AccountInfo.instance.account.MaxHeroNum - AccountInfo.instance.Heroes.Count;
        if (availableCount < NeedsCount)
        {
            if (!bOnlyCheck)
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null
                        , string.Empty, Localization.Get(LocKeys.Msg_InvenHeroMax));
            return false;
        }
        return true;
    }

    /// <summary>
    /// 해당 갯수만큼 영웅 인벤에 넣을 수 있는지 체크 (이미 넣을 수 있는 공간이 있는지 체크하는 함수이므로, 돌려 받은 아이템을 추가하는 함수는 아님)
    /// </summary>
    /// <param name="NeedsCount">넣어야 하는 초과 갯수</param>
    /// <param name="CostCount">재료로 사용되는 카드 수</param>
    /// <param name="bOnlyCheck">Msg띄우기/안띄우기 용도</param>
    /// <returns></returns>
    public bool CheckEnoughHeroInventory(int NeedsCount, int CostCount, bool bOnlyCheck = false)
    {
        // Counts the CostCount material cards as already freed. Example: MaxHeroNum 100, 100
        // heroes, 2 used as material and 1 needed gives 100 minus 98, which is 2 free, so this
        // passes where the two-argument overload would fail.
        int availableCount = AccountInfo.instance.account.MaxHeroNum - (AccountInfo.instance.Heroes.Count - CostCount);
        if (availableCount < NeedsCount)
        {
            if (!bOnlyCheck)
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null
                        , string.Empty, Localization.Get(LocKeys.Msg_InvenHeroMax));
            return false;
        }
        return true;
    }

    /// <summary>
    /// Type에 해당하는 영웅 보유 수를 체크 (보유 영웅 수가 아니므로 주의)
    /// </summary>
    /// <param name="CheckType">보유 수를 체크할 타입, 기본값은 Character</param>
    /// <returns></returns>
    public int CheckHeroCount(ResCreature.eType CheckType = ResCreature.eType.Character)
    {
        int count = 0;
        foreach (var item in Heroes)
        {
            var herodata = Singleton<ResourceManager>.instance.GetResCreature(item.Value.heroIndex);
            if (herodata.Type == CheckType) ++count;
        }
        return count;
    }

    public bool CheckHeartInventory(int iNeedsCount, bool bOnlyCheck = false)
    {
        // Both limits are checked, and the daily message is assigned last, so when both are
        // exceeded the daily message is the one shown. Example: Heart 90, HeartMax 100 and 15
        // needed exceeds the total limit and gives Msg_HeartOverMax unless the daily check also
        // fires.
        string strMsg = string.Empty;
        //전체 보유 하트한도를 넘어서는지 체크
        if (AccountInfo.instance.account.Heart + iNeedsCount > AccountInfo.instance.account.HeartMax)
        {
            strMsg = LocKeys.Msg_HeartOverMax;
        }

        //하루에 받을 수 있는 하트 한도를 넘는지 체크
        if (account.HeartDay + iNeedsCount > account.HeartMax)
        {
            strMsg = LocKeys.Msg_HeartOverDay;
        }

        if (!string.IsNullOrEmpty(strMsg))
        {
            if (!bOnlyCheck)
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(strMsg));
            return false;
        }

        return true;
    }

    public bool CheckInventoryItem(int iItemIndex)
    {
        ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(iItemIndex);
        if (resItem == null)
            return false;
        // An unknown item index returns false with no popup. The hero, item and heart checks each
        // show their own popup on failure. Lottery needs a free slot in both the hero and the item
        // inventory; those two checks run silently, and one combined error message is shown
        // instead.
        ResItem.eType eType = resItem.Type;
        if (eType == ResItem.eType.Hero && !CheckEnoughHeroInventory(1)) return false;
        if (eType == ResItem.eType.Item && !CheckEnoughItemInventory(1)) return false;
        if (eType == ResItem.eType.Heart && !CheckHeartInventory(resItem.iCount)) return false;
        if (eType == ResItem.eType.Lottery && (!CheckEnoughHeroInventory(1, true) || !CheckEnoughItemInventory(1, true)))
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null
                , string.Empty, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_Not_Enough_hero_or_Item_Inventory));
            return false;
        }

        return true;
    }

    //type에 맞는 재화가 있는지 체크해줌
    public bool CheckEnoughPrice(eConsumeType ePriceType, int iCost, bool bOnlyCheck = false)
    {
        // During the tutorial every price type passes without looking at any balance.
        if (TutorialManager.isTutorial) return true;

        //콘텐츠 용도에 사용할 hasEnough 변수
        bool hasEnough = false;

        //관련 패널 오픈에 사용할 변수
        string Error = null;
        // A type with a result delegate gets a Yes/No popup whose Yes opens the matching shop tab.
        // A type with only an Error message gets a plain confirm popup. A type with no Error
        // message gets no popup at all.
        ResultDelegate result = null;
        switch (ePriceType)
        {
            case eConsumeType.Crystal:
                hasEnough = account.Crystal_Total >= iCost;
                Error = LocKeys.Msg_LowCrystal;
                result = NotEnoughDelegate_Crystal;
                break;
            case eConsumeType.Gold:
                hasEnough = account.Gold >= iCost;
                Error = LocKeys.Msg_LowGold;
                result = NotEnoughDelegate_Gold;
                break;
            case eConsumeType.Heart:
                hasEnough = account.Heart >= iCost;
                Error = LocKeys.Msg_LowHeart;
                break;
            case eConsumeType.Cash:
                // Cash is not checked against any local balance and always counts as enough.
                hasEnough = true;
                break;
            case eConsumeType.Key:
                // A negative key count is treated as zero before the comparison.
                hasEnough = Mathf.Max(0, account.GameKey) >= iCost;
                Error = LocKeys.Msg_LowKey;
                result = NotEnoughDelegate_Key;
                break;
            case eConsumeType.BattleStone:
                hasEnough = account.BattleStone >= iCost;
                Error = LocKeys.Msg_LowBattleStone;
                result = NotEnoughDelegate_BattleStone;
                break;
            case eConsumeType.Arenapoint:
                hasEnough = account.Arenapoint >= iCost;
                Error = LocKeys.Msg_LowArenaPoint;
                break;
            case eConsumeType.Arenapoint_OnKabbalah:
                // Spendable points are consumed plus current points, minus what was already used
                // for the temple type last selected in UIKabbalahTemple. Example: 300 consumed and
                // 200 current, with 400 used for that type, leaves 100, so a cost of 120 fails.
                int TotalCost = account.ConsumedArenaPoint + account.Arenapoint;
                int leftCost = TotalCost - account.UsedArenaPoint[UIKabbalahTemple.LastSelectedType];
                hasEnough = leftCost >= iCost;
                Error = LocKeys.Msg_LowArenaPoint;
                break;
            case eConsumeType.Raidpoint:
                hasEnough = account.Raidpoint >= iCost;
                Error = LocKeys.Msg_LowRaidPoint;
                break;
            case eConsumeType.Checkpoint:
                hasEnough = account.Checkpoint >= iCost;
                Error = LocKeys.Msg_LowCheckPoinit;
                break;
            case eConsumeType.Clearticket:
                hasEnough = account.Clearticket >= iCost;
                Error = LocKeys.Msg_LowClearticket;
                break;
            case eConsumeType.HeroDungeonTicket:
                hasEnough = account.HeroDungeonTicket >= iCost;
                Error = LocKeys.Msg_LowHeroDungeonTicket;
                result = NotEnoughDelegate_HeroDungeonTicket;
                break;
            case eConsumeType.HeroExpDrug:
                hasEnough = account.ExpPotion >= iCost;
                Error = LocKeys.Msg_LowHeroExpDrug;
                break;
            case eConsumeType.EquipmentUnseal:
                hasEnough = account.EquipmentUnsealCount >= iCost;
                Error = LocKeys.Msg_LowEquipmentUnseal;
                result = NotEnoughDelegate_EquipmentUnSeal;
                break;
            case eConsumeType.Arcanum:
                // Arcanum sets no Error message, so a shortfall returns false without any popup.
                hasEnough = account.ArcanumCount >= iCost;
                break;
            case eConsumeType.AccountScore:
                hasEnough = account.AccountScorePoint >= iCost;
                Error = LocKeys.Msg_LowAccountScore;
                break;
            default:
                break;
        }

        if (hasEnough) //해당 재화 보유중이면, 바로 리턴
            return hasEnough;

        if (bOnlyCheck)
            return hasEnough;

        if (string.IsNullOrEmpty(Error))           //1. 에러 메시지가 없는 타입은 늘어날 예정이므로, 빈 메시지가 온다면 처리 무시 - 확정메시지는 우선 표시 안하기
            return hasEnough;

        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(result == null ? MessageBoxType.MBT_Confirm : MessageBoxType.MBT_YesAndNo
                , result, string.Empty, Localization.Get(Error));

        return hasEnough;
    }
    /// <summary>
    /// Used as the popup callback from CheckEnoughPrice: false means the player declined, so
    /// nothing opens. The handlers below follow the same pattern, each with its own shop item type.
    /// </summary>
    public void NotEnoughDelegate_Crystal(bool bResult)
    {
        if (!bResult)
            return;
        Popup_Shop.instance.OpenUI(ResItem.eType.Crystal, EShopMainCategory.Key);
    }
    public void NotEnoughDelegate_Gold(bool bResult)
    {
        if (!bResult)
            return;
        Popup_Shop.instance.OpenUI(ResItem.eType.Gold, EShopMainCategory.Key);
    }
    public void NotEnoughDelegate_Key(bool bResult)
    {
        if (!bResult)
            return;
        Popup_Shop.instance.OpenUI(ResItem.eType.Key_Max, EShopMainCategory.Key);
    }
    public void NotEnoughDelegate_BattleStone(bool bResult)
    {
        if (!bResult)
            return;
        Popup_Shop.instance.OpenUI(ResItem.eType.Battlestone_Max, EShopMainCategory.Key);
    }
    public void NotEnoughDelegate_HeroDungeonTicket(bool bResult)
    {
        if (!bResult)
            return;
        Popup_Shop.instance.OpenUI(ResItem.eType.HeroDungeonTicket, EShopMainCategory.Key);
    }
    public void NotEnoughDelegate_EquipmentUnSeal(bool bResult)
    {
        if (!bResult)
            return;
        Popup_Shop.instance.OpenUI(ResItem.eType.UnSealItem, EShopMainCategory.Key);
    }

    //Get 팝업 여는 함수
    public static void ShowPopup_GetItem(ItemInfo info, ResultDelegate result = null, eGetItemLoc TakeLocation = eGetItemLoc.None, bool SendChat = false)
    {
        // Picks the popup by item type and by where the item was taken: Battle uses
        // Popup_BattleGet, and any other location uses the asset UI popups. Hero and Item entries
        // must be HeroInfo or EquipmentInfo, otherwise the method returns with no popup. Hearts
        // and guild hearts show nothing, and only heroes and items are posted to chat when
        // SendChat is set.
        switch (info.resItem.Type)
        {
            case ResItem.eType.Hero:
                HeroInfo heroinfo = info as HeroInfo;
                if (heroinfo == null) return;

                if (TakeLocation == eGetItemLoc.Battle)
                    Popup_BattleGet.instance.OpenHero(0, Popup_BattleGet.MesssageType.None, heroinfo.level, heroinfo, result);
                else
                    Singleton_AssetUI<Popup_HeroInfo_Get>.instance.OpenPopup(0, Popup_BattleGet.MesssageType.None, heroinfo.level, heroinfo, result);

                if (SendChat) Singleton<ChatManager>.instance.SendSystem_TakeItem(TakeLocation, SceneController.Mode, info);
                break;
            case ResItem.eType.Item:
                EquipmentInfo equipInfo = info as EquipmentInfo;
                if (equipInfo == null) return;

                if (TakeLocation == eGetItemLoc.Battle)
                    Popup_BattleGet.instance.OpenEquip(0, Popup_BattleGet.MesssageType.None, equipInfo, result);
                else
                    Singleton_AssetUI<Popup_EquipmentsGet>.instance.OpenPopup(0, Popup_BattleGet.MesssageType.None, equipInfo, result);

                if (SendChat) Singleton<ChatManager>.instance.SendSystem_TakeItem(TakeLocation, SceneController.Mode, info);
                break;
            case ResItem.eType.Heart:
            case ResItem.eType.Guildheart:
                break;
            default:
                if (TakeLocation == eGetItemLoc.Battle)
                    Popup_BattleGet.instance.OpenItem(info.index, info.iSub_Value, Popup_BattleGet.MesssageType.None, result);
                else
                    Singleton_AssetUI<Popup_MessageImage>.instance.OpenPopup(info.index, info.iSub_Value, Popup_BattleGet.MesssageType.None, result);
                break;
        }
    }

    /// <summary>
    /// Index-only variant with no item instance, so heroes open at level 1 with a null HeroInfo and
    /// equipment opens with null info, both using the MailBox_Full message. Globalbuff, Heart and
    /// Guildheart show nothing, and every other type uses MesssageType.None.
    /// </summary>
    public static void ShowPopup_GetItem_Full(int iItemIndex
                                , ResultDelegate result = null
                      , eGetItemLoc TakeLocation = eGetItemLoc.None)
    {
        ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(iItemIndex);
        if (resItem == null) return;

        switch (resItem.Type)
        {
            case ResItem.eType.Hero:
                if (TakeLocation == eGetItemLoc.Battle)
                    Popup_BattleGet.instance.OpenHero(iItemIndex, Popup_BattleGet.MesssageType.MailBox_Full, 1, null, result);
                else
                    Singleton_AssetUI<Popup_HeroInfo_Get>.instance.OpenPopup(iItemIndex, Popup_BattleGet.MesssageType.MailBox_Full, 1, null, result);
                break;
            case ResItem.eType.Item:
                if (TakeLocation == eGetItemLoc.Battle)
                    Popup_BattleGet.instance.OpenEquip(iItemIndex, Popup_BattleGet.MesssageType.MailBox_Full, null, result);
                else
                    Singleton_AssetUI<Popup_EquipmentsGet>.instance.OpenPopup(iItemIndex, Popup_BattleGet.MesssageType.MailBox_Full, null, result);
                break;
            case ResItem.eType.Heart:
            case ResItem.eType.Guildheart:
            case ResItem.eType.Globalbuff:
                break;
            default:
                if (TakeLocation == eGetItemLoc.Battle)
                    Popup_BattleGet.instance.OpenItem(iItemIndex, 0, Popup_BattleGet.MesssageType.None, result);
                else
                    Singleton_AssetUI<Popup_MessageImage>.instance.OpenPopup(iItemIndex, 0, Popup_BattleGet.MesssageType.None, result);
                break;
        }
    }

    /// <summary>
    /// Same dispatch as ShowPopup_GetItem_Full, but with MailBox_NoFull, which here applies to the
    /// default item popup as well.
    /// </summary>
    public static void ShowPopup_GetItem_NoFull(int iItemIndex
                            , ResultDelegate result = null
                                            , eGetItemLoc TakeLocation = eGetItemLoc.None)
    {
        ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(iItemIndex);
        if (resItem == null) return;

        switch (resItem.Type)
        {
            case ResItem.eType.Hero:
                if (TakeLocation == eGetItemLoc.Battle)
                    Popup_BattleGet.instance.OpenHero(iItemIndex, Popup_BattleGet.MesssageType.MailBox_NoFull, 1, null, result);
                else
                    Singleton_AssetUI<Popup_HeroInfo_Get>.instance.OpenPopup(iItemIndex, Popup_BattleGet.MesssageType.MailBox_NoFull, 1, null, result);
                break;
            case ResItem.eType.Item:
                if (TakeLocation == eGetItemLoc.Battle)
                    Popup_BattleGet.instance.OpenEquip(iItemIndex, Popup_BattleGet.MesssageType.MailBox_NoFull, null, result);
                else
                    Singleton_AssetUI<Popup_EquipmentsGet>.instance.OpenPopup(iItemIndex, Popup_BattleGet.MesssageType.MailBox_NoFull, null, result);
                break;
            case ResItem.eType.Heart:
            case ResItem.eType.Guildheart:
            case ResItem.eType.Globalbuff:
                break;
            default:
                if (TakeLocation == eGetItemLoc.Battle)
                    Popup_BattleGet.instance.OpenItem(iItemIndex, 0, Popup_BattleGet.MesssageType.MailBox_NoFull, result);
                else
                    Singleton_AssetUI<Popup_MessageImage>.instance.OpenPopup(iItemIndex, 0, Popup_BattleGet.MesssageType.MailBox_NoFull, result);
                break;
        }
    }

    #region 길드 정보 최신화

    /// <summary>
    /// Ignores the call, without invoking ResultDele, while a guild refresh coroutine is still
    /// stored. The handle is assigned before StartCoroutine runs the first step. When the player
    /// has no guild, the coroutine finishes inside that first step and clears the handle; assigning
    /// the handle after the start would leave a stale handle that blocks every later refresh.
    /// </summary>
    public void RefreshGuildData(bool bForceMember = false, NetworkDelegate ResultDele = null)
    {
        if (CorCorRefreshFunc != null) return;

        RefreshResultDele = ResultDele;
        StartCoroutine(CorCorRefreshFunc = CorRefreshGuildData(bForceMember));
    }

    bool bCheckLoadMemberInterval()
    {
        // True when more than ten minutes of ServerTime have passed since DTLoadMemberTime; with
        // MinValue, as after Clear, it is true.
        System.TimeSpan tp = ServerTime.Subtract(DTLoadMemberTime);
        return tp.TotalMinutes > 10;
    }
    public bool bCheckBigBossStatusInterval()
    {
        // Same test with a three-minute interval on DTBigbossStatusTime.
        System.TimeSpan tp = ServerTime.Subtract(DTBigbossStatusTime);
        return tp.TotalMinutes > 3;
    }

    /// <summary>
    /// Set by AckNextStep_GuildInfo when a packet succeeds; the coroutine checks it every 0.1
    /// seconds before moving to the next packet.
    /// </summary>
    bool bRefreshNextStep = false;
    IEnumerator CorCorRefreshFunc;
    /// <summary>
    /// Callback for the pending guild refresh. RefreshFriendsData checks and sets the same field,
    /// so while either refresh holds a non-null value, RefreshFriendsData returns without doing
    /// anything.
    /// </summary>
    NetworkDelegate RefreshResultDele;
    public static EmptyDelegate ChangeBigBossStatusNoti;
    IEnumerator CorBigBossStatus;
    /// <summary>
    /// Sends three requests in order, each waiting for its acknowledgement: main guild data, then
    /// big-boss status, then members if forced or stale. Any failure ends the coroutine from
    /// AckNextStep_GuildInfo, so reaching the end means every step succeeded and SUCCESS is
    /// reported. A player with a guild uid of 0 or less gets SUCCESS with no requests sent.
    /// </summary>
    IEnumerator CorRefreshGuildData(bool bForceMember = false)
    {
        if (guild.uid > 0)
        {
            bRefreshNextStep = false;
            var loadGuild = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOADGUILD_MAIN, this.AckNextStep_GuildInfo) as NetWork_LoadGuildMain;
            loadGuild.Send(guild);
            while (!bRefreshNextStep) yield return new WaitForSeconds(0.1f);

            // The boss countdown is stopped before the status request and restarted only after the
            // new status arrives, so it does not count down on the old status.
            if (CorBigBossStatus != null) StopCoroutine(CorBigBossStatus);
            CorBigBossStatus = null;
            bRefreshNextStep = false;
            var LoadBigBoss = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_GUILDBIGBOSS_STATUS, this.AckNextStep_GuildInfo) as NetWork_LoadGuildBigBoss_Status;
            LoadBigBoss.Send();
            while (!bRefreshNextStep) yield return new WaitForSeconds(0.1f);
            StartCoroutine(CorBigBossStatus = CorBigBossStatusFunc());

            if (bForceMember || bCheckLoadMemberInterval())
            {
                bRefreshNextStep = false;
                var loadMemeber = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOADGUILD_MEMBER, this.AckNextStep_GuildInfo) as NetWork_LoadGuildMember;
                loadMemeber.Send(guild.uid);
                while (!bRefreshNextStep) yield return new WaitForSeconds(0.1f);
            }
        }

        CorCorRefreshFunc = null;
        if (RefreshResultDele != null) RefreshResultDele(ErrorCode.SUCCESS);
        RefreshResultDele = null;
    }
    void AckNextStep_GuildInfo(ErrorCode Code)
    {
        // ERROR_Guild_BigBoss_Not_Appear counts as success, so a guild with no boss still finishes
        // the refresh. Any other error stops the coroutine before it reaches its own ending, so
        // this branch has to clear the handle and report the code itself.
        if (Code != ErrorCode.SUCCESS && Code != ErrorCode.ERROR_Guild_BigBoss_Not_Appear)
        {
            StopCoroutine(CorCorRefreshFunc);
            CorCorRefreshFunc = null;
            if (RefreshResultDele != null) RefreshResultDele(Code);
            RefreshResultDele = null;
            return;
        }
        bRefreshNextStep = true;
    }

    /// <summary>
    /// Counts down the boss phase using tsRemainTime. When Find expires, the status becomes Open
    /// and DtTime moves forward by iBigBossRemainTime_Find hours. When any other phase expires, the
    /// boss info and the BIGBOSS cool time are cleared and the loop ends. Listeners on
    /// ChangeBigBossStatusNoti are told about both changes.
    /// </summary>
    IEnumerator CorBigBossStatusFunc()
    {
        for (; ; )
        {
            if (guild.BigBossInfo.Status == SBigBossInfo.eStatus.None)
                yield break;

            System.TimeSpan ts = guild.BigBossInfo.tsRemainTime;

            if (ts.TotalSeconds <= 0)
            {
                if (guild.BigBossInfo.Status == SBigBossInfo.eStatus.Find)
                {

                    guild.BigBossInfo.Status = SBigBossInfo.eStatus.Open;
                    guild.BigBossInfo.DtTime = guild.BigBossInfo.DtTime.AddHours(Singleton<ResourceManager>.instance.GetResGuildInfo().iBigBossRemainTime_Find);

                    if (ChangeBigBossStatusNoti != null) ChangeBigBossStatusNoti();
                }
                else
                {
                    guild.BigBossInfo.Clear();
                    guild.ClearCoolTime(eBattleMode.BIGBOSS);
                    if (ChangeBigBossStatusNoti != null) ChangeBigBossStatusNoti();
                    yield break;
                }
            }

            // Checks once a minute, or two seconds after the phase ends when less than a minute is
            // left; for example, 45 s left waits 47 s. Right after a switch from Find to Open, ts
            // still holds the old non-positive value, so the next check comes within two seconds
            // and reads the new remaining time.
            float fNextTime = 60f;
            if (ts.TotalSeconds < 60)
            {
                fNextTime = (float)(ts.TotalSeconds + 2);
            }

            yield return new WaitForSeconds(fNextTime);
        }
    }

    #endregion

    #region 길드 버프

    public static EmptyDelegate ChangePersonalRaidBossStatus;
    IEnumerator CorGlobalBuffExpire;
    public static EmptyDelegate ChangeGlobalBuffNoti;

    IEnumerator CorGlobalBuffTime()
    {
        for (; ; )
        {
            // Notifies only when UpdateRemainTime reports true. The loop has no exit of its own
            // and stops only through PauseGlobalBuff or Clear.
            if (GlobalBuff.UpdateRemainTime() && ChangeGlobalBuffNoti != null)
                ChangeGlobalBuffNoti();
            yield return Game.WaitSeconds_1;
        }
    }
    /// <summary>
    /// Resuming starts the ticker only when the buff is valid and no ticker is running, so repeated
    /// resumes do not stack tickers.
    /// </summary>
    public void PauseGlobalBuff(bool bPause)
    {
        if (bPause)
        {
            if (CorGlobalBuffExpire != null) StopCoroutine(CorGlobalBuffExpire);
            CorGlobalBuffExpire = null;
        }
        else
        {
            if (GlobalBuff.IsValid() && CorGlobalBuffExpire == null)
                StartCoroutine(CorGlobalBuffExpire = CorGlobalBuffTime());
        }
    }

    #endregion

    #region 영웅 리스트

    /// <summary>
    /// Clears and refills the caller's list. Friends whose hero index is 0 or less are left out,
    /// and a filter of 0 keeps every class. The result is sorted with FriendInfo.SortFriendBase,
    /// and the method always returns true.
    /// </summary>
    public bool MakeFriendsList(ref List<FriendInfo> friendList, ResCreature.eClass filter = 0)
    {
        friendList.Clear();

        foreach (KeyValuePair<long, FriendInfo> kp in DicFriends)
        {
            if (kp.Value.heroIndex <= 0) continue;

            //다른 조건 체크
            if (filter != 0)
            {
                ResCreature resHero = Singleton<ResourceManager>.instance.GetResCreature(kp.Value.heroIndex);
                if (filter != resHero.Class)
                    continue;
            }

            friendList.Add(kp.Value);
        }

        friendList.Sort(FriendInfo.SortFriendBase);
        return true;
    }

    #endregion

    #region 친구 정보 최신화

    public void RefreshFriendsData(bool bForceMember = false, NetworkDelegate ResultDele = null)
    {
        // Returns without calling ResultDele while any refresh still holds RefreshResultDele.
        if (RefreshResultDele != null) return;

        RefreshResultDele = ResultDele;
        if (bForceMember || IsCheckLoadFriendMember())
        {
            var loadGuild = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_FRIEND_LIST, (ErrorCode Code) =>
            {
                // Clears the shared field only if it still holds this request's callback, so a
                // newer refresh's callback is left in place.
                if (RefreshResultDele == ResultDele) RefreshResultDele = null;
                if (ResultDele != null) ResultDele(Code);
            }) as NetWork_Friend_List;
            loadGuild.Send();
        }
        else
        {
            // RefreshResultDele is cleared before the callback runs, so later friend refreshes
            // are not blocked.
            RefreshResultDele = null;
            if (ResultDele != null) ResultDele(ErrorCode.SUCCESS);
        }
    }

    /// <summary>
    /// Ten minutes of ServerTime since LoadFriendTime; with MinValue, as after Clear, the list
    /// loads on the first call.
    /// </summary>
    private bool IsCheckLoadFriendMember()
    {
        System.TimeSpan tp = ServerTime.Subtract(LoadFriendTime);
        return tp.TotalMinutes > 10;
    }

    #endregion

    #region 열쇠 정보

    IEnumerator CorChargeKey;
    /// <summary>
    /// Minutes per key. It must be positive before a charge falls due, because CorChargeKeyFunc
    /// divides by the charge length in seconds.
    /// </summary>
    public int KeyChargeTime = 0;
    /// <summary>
    /// At or above GameKeyMax, any running charger is stopped. Otherwise the next key is due
    /// KeyChargeTime minutes after dtLastTime, shifted by the Keycool_Down enchant value in
    /// seconds. A charger is started only if none is running.
    /// </summary>
    public void SetKeyChargeTime(System.DateTime dtLastTime)
    {
        if (account.GameKey >= account.GameKeyMax)
        {
            if (CorChargeKey != null) StopCoroutine(CorChargeKey);
            CorChargeKey = null;
            return;
        }

        account.GameKeyTime = dtLastTime.AddMinutes(KeyChargeTime);
        account.GameKeyTime = account.GameKeyTime.AddSeconds(AccountEnchant.GetValue(ResGlobalBuff.eClass.Keycool_Down));

        if (CorChargeKey == null)
            StartCoroutine(CorChargeKey = CorChargeKeyFunc());
    }

    private IEnumerator CorChargeKeyFunc()
    {
        for (; ; )
        {
            // The charger ends itself once keys reach the max and clears its handle, so that
            // SetKeyChargeTime can start a new one later.
            if (account.GameKey >= account.GameKeyMax)
            {
                CorChargeKey = null;
                yield break;
            }

            if (account.GameKeyTime <= AccountInfo.ServerTime)
            {
                int iChargeSecond = (KeyChargeTime * 60) + (int)AccountEnchant.GetValue(ResGlobalBuff.eClass.Keycool_Down);
                System.TimeSpan ts = AccountInfo.ServerTime.Subtract(account.GameKeyTime);
                // Catches up on every interval that has passed and caps the result at the free
                // room. Example: a 600 s charge due at 12:00 with ServerTime 12:25 gives 1500 /
                // 600 = 2, plus 1 is 3 keys. With 5 of 10 keys that adds 3, and the next key
                // becomes due at 12:30.
                int iIncCount = Mathf.Min((int)ts.TotalSeconds / iChargeSecond + 1, account.GameKeyMax - account.GameKey);
                account.GameKey += iIncCount;
                account.GameKeyTime = account.GameKeyTime.AddSeconds(iChargeSecond * iIncCount);
            }

            yield return Game.WaitSeconds_1;
        }
    }
    #endregion

    #region 배틀스톤 정보

    IEnumerator CorChargeBattleStone;
    /// <summary>
    /// Minutes per battle stone; like KeyChargeTime it must be positive before a charge falls due.
    /// </summary>
    public int BattleStoneChargeTime = 0;

    //초기 세팅시 실행해줘야함
    public void SetBattleStoneChargeTime(System.DateTime dtLastTime)
    {
        if (account.BattleStone >= account.BattleStoneMax)
        {
            if (CorChargeBattleStone != null) StopCoroutine(CorChargeBattleStone);
            CorChargeBattleStone = null;
            return;
        }

        account.BattleStoneTime = dtLastTime.AddMinutes(BattleStoneChargeTime);

        if (CorChargeBattleStone == null)
            StartCoroutine(CorChargeBattleStone = CorChargeBattleStoneFunc());
    }

    private IEnumerator CorChargeBattleStoneFunc()
    {
        for (; ; )
        {
            if (account.BattleStone >= account.BattleStoneMax)
            {
                CorChargeBattleStone = null;
                yield break;
            }

            if (account.BattleStoneTime <= AccountInfo.ServerTime)
            {
                int iChargeSecond = BattleStoneChargeTime * 60;
                System.TimeSpan ts = AccountInfo.ServerTime.Subtract(account.BattleStoneTime);
                // Same catch-up as the key charger, without the enchant offset. Example: a
                // 30-minute charge due at 09:00 with ServerTime 10:10 gives 4200 / 1800 = 2, plus
                // 1 is 3 stones, capped by the free room; the next stone then becomes due at
                // 10:30.
                int iIncCount = Mathf.Min((int)ts.TotalSeconds / iChargeSecond + 1, account.BattleStoneMax - account.BattleStone);
                account.BattleStone += iIncCount;
                account.BattleStoneTime = account.BattleStoneTime.AddSeconds(iChargeSecond * iIncCount);
            }
            yield return Game.WaitSeconds_1;
        }
    }
    #endregion

    #region 튜토리얼 확인하여 해당 데이터 돌려주기

    /// <summary>
    /// During the tutorial, a non-empty tutorial hero set replaces the account's heroes.
    /// </summary>
    public Dictionary<long, HeroInfo> GetHeroDatasCheckTutorial()
    {
        if (TutorialManager.isTutorial && TutorialManager.instance.TutorialHeros.Count > 0)
            return TutorialManager.instance.TutorialHeros;

        return Heroes;
    }

    public Dictionary<long, EquipmentInfo> GetEquipDatasCheckTutorial()
    {
        if (TutorialManager.isTutorial && TutorialManager.instance.TutorialHeros.Count > 0)
            return TutorialManager.instance.TutorialEquips;

        return Items;
    }

    /// <summary>
    /// Returns the tutorial equipment when the tutorial is running and that set is not empty.
    /// </summary>
    public Dictionary<long, EquipmentInfo> GetOnlyEquipDatasCheckTutorial()
    {
        if (TutorialManager.isTutorial && TutorialManager.instance.TutorialEquips.Count > 0)
            return TutorialManager.instance.TutorialEquips;
        
        return Items;
    }

    #endregion

    #region 실패시 공지사항 데이터 처리

    public void SetNoticeData(int index, string msg)
    {
        // Builds a key from the ServerTime month and day, Game.stringPlus and the notice index;
        // for example, March 7 with index 12 gives "37", then Game.stringPlus, then "12". If the
        // stored NoticeVersionKey equals this key, nothing changes. Otherwise the stored key is
        // deleted and NoticeEnter is set, which makes isNotice return true, and the index and text
        // are kept on the account.
        Game.sharedSB.Length = 0;
        Game.sharedSB.Append(ServerTime.Month.ToString());
        Game.sharedSB.Append(ServerTime.Day.ToString());
        Game.sharedSB.Append(Game.stringPlus);
        Game.sharedSB.Append(index.ToString());

        if (EncryptedPlayerPrefs.HasKey(PrefKeys.NoticeVersionKey) && string.Equals(EncryptedPlayerPrefs.GetString(PrefKeys.NoticeVersionKey), Game.sharedSB.ToString()))
            return;

        Game.sharedSB.Length = 0;

        EncryptedPlayerPrefs.DeleteKey(PrefKeys.NoticeVersionKey);
        EncryptedPlayerPrefs.SetString(PrefKeys.NoticeEnter, Game.stringPlus);

        account.noticeIndex = index;
        account.noticeText = msg;
    }

    /// <summary>
    /// True while NoticeVersionKey is absent and NoticeEnter is present, which is the state
    /// SetNoticeData leaves after it accepts a new notice.
    /// </summary>
    public bool isNotice()
    {
        if (!EncryptedPlayerPrefs.HasKey(PrefKeys.NoticeVersionKey) && EncryptedPlayerPrefs.HasKey(PrefKeys.NoticeEnter))
            return true;

        return false;
    }

    #endregion

    #region 주문석 업뎃하기

    public int GetSpellStoneCount(int index)
    {
        return DicSpellStones.ContainsKey(index) ? DicSpellStones[index].count : 0;
    }

    public void SetSpellStone(int index, int count)
    {
        // The index must already be in DicSpellStones, or the indexer throws KeyNotFoundException;
        // AddSpellStone is the method that creates entries.
        DicSpellStones[index].count = count;
    }

    public void AddSpellStone(int index, int count)
    {
        // Existing entries grow through SpellInfo.AddSpell; a new index gets a SpellInfo built
        // from count, with true as its second argument.
        if (DicSpellStones.ContainsKey(index))
            DicSpellStones[index].AddSpell(count);
        else
            DicSpellStones.Add(index, new SpellInfo(count, true));
    }

    #endregion

    #region 개인레이드 보스 상태값 체크

    IEnumerator CorPersonalRaidBossStatus;

    /// <summary>
    /// Restarts the personal raid boss watcher. Any running watcher is stopped first. Unless the
    /// status is Confirm, listeners are notified and a new watcher from
    /// PersonalRaid.CorBossStatusInfo is started.
    /// </summary>
    public void CorPersonalRaidBossStatusFunc()
    {
        if (CorPersonalRaidBossStatus != null) StopCoroutine(CorPersonalRaidBossStatus);
        CorPersonalRaidBossStatus = null;

        if (PersonalRaid.Status != PersonalRaidInfo.eStatus.Confirm)
        {
            if (ChangePersonalRaidBossStatus != null) ChangePersonalRaidBossStatus();
            StartCoroutine(CorPersonalRaidBossStatus = PersonalRaid.CorBossStatusInfo());
        }
    }

    #endregion

    #region 이벤트 하이라이트 시간

    public void SetEventHighlightTime(DateTime InStartTime, DateTime InEndTime)
    {
        DTEventHighlightStartTime = InStartTime;
        DTEventHighlightEndTime = InEndTime;
    }

    public bool IsEventHighlight()
    {
        // Both ends are inclusive; with both times at MinValue, as after Clear, the result is
        // false.
        if (DTEventHighlightStartTime <= ServerTime && ServerTime <= DTEventHighlightEndTime)
            return true;

        return false;
    }
    #endregion

    #region 길드전 시간

    public bool isGuildWarTime()
    {
        // The window runs from the apply start to the war end, both inclusive, so the apply phase
        // also counts as guild-war time.
        return GW_ApplyStartTime <= ServerTime && GW_EndTime >= ServerTime;
    }
    #endregion

    /// <summary>
    /// The static delegates outlive the object, so they are nulled here along with s_Instance; this
    /// drops their listeners and makes IsInstantiate report false.
    /// </summary>
    protected override void OnDestroy()
    {
        ChangePersonalRaidBossStatus = null;
        ChangeBigBossStatusNoti = null;
        ChangeGlobalBuffNoti = null;
        s_Instance = null;
    }

    /// <summary>
    /// DestroyImmediate runs OnDestroy at once, so the static fields are already reset when this
    /// call returns.
    /// </summary>
    public void ForceDelete()
    {
        if (s_Instance != null)
        {
            DestroyImmediate(s_Instance.gameObject);
        }
    }

    private EmptyDelegate SoulStoneSyncResult = null;
};
