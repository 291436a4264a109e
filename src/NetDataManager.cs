/*
 * Holds process-wide static slots that let network request objects and UI code exchange server
 * data without passing references between them. Several request classes store a caller-owned list
 * here in Send, fill it in Recv and then set the slot back to null, so such a slot is only
 * meaningful between those two calls. Release sets most reference slots to null and the unseal
 * flag to false. The integer counters and the constellation buff list keep their values.
 * FindCacheHeroInfo reads the hero cache kept in one of these slots.
 */
using System;
using System.Collections.Generic;

public static class NetDataManager {
	public static Dictionary<Int32, List<ResAwakenDungeon>> DicAwakeMapDatas = null;
	public static Dictionary<Int32, List<ResHeroDungeon>> DicHeroMapDatas = null;
	public static RecycleList<FriendInfo_Other> RecFriendList = null;
	public static RecycleList<FriendInfo_Other> RecommendList = null;
	public static RecycleList<FriendInfo_Other> WaitFriendList = null;
	public static List<SGuildPost> postDatas = null;
	public static RecycleList<SGuildListInfo> GuildDatas = null;
	public static List<SGuildHistory> HistoryDatas = null;
	public static List<SGuildMember> MemberLists = null;
	public static RecycleList<GuildUserRank> UserDatas = null;
	public static List<SGuildWaitUser> WaitUserDatas = null;
	public static List<UIGuildMember_Raid.SGuildMemberRaid> ListRaidMembers = null;
	public static List<SMailBoxItem> ListMailBoxItem = null;
	public static List<EquipmentInfo> SellItems = null;
	public static Dictionary<Int32, NetWork_LoadQuest.NetQuestInfo> DicNetQuestInfos = null;
	/// <summary>
	/// Unlike the other collections, this list is created at type initialization and Release does
	/// not touch it, so its contents survive a reset.
	/// </summary>
	public static List<ResConstellationBuff> ConstellationBuffList = new List<ResConstellationBuff>();     // 별자리 버프 리스트(상시 효과, 교단 일대 효과)
	public static List<HeroInfo> SummonHeros = null;
	public static List<FriendInfo_Simple> FriendList = null;	//친구 정보
	public static List<Int32[]> FriendStageList = null;			//친구 스테이지 리스트
	public static List<TreasureHellRankInfo> TreasureHellRankList = null;	//??스테이지 랭킹
	public static AutoBattleResultData AutoResultData = null;
	public static List<ResReserachItem> ListResearchItem = null;
	public static Dictionary<int, ResGenieWishItem> DicGenieWishItem = null;
	public static Int32 iHeroExpDrugValue = 0;					//캐릭터 사용할때 추가되는 경험치

	/// <summary>
	/// Kept apart from the account's live hero data so a lookup by uid still finds the hero's
	/// earlier state after a star-grade upgrade replaces it.
	/// </summary>
	public static List<HeroInfo> ListCacheHeroItem = null;		//경험치 약 사용시 캐릭터 성급 업그레이드시 정보가 없어지므로 캐쉬에 저장하자
	public static Int32 iL2MEssenceCount = 0;
	public static Int32 iM2HEssenceCount = 0;
	public static Int32 iL2MEssenceCost = 0;
	public static Int32 iM2HEssenceCost = 0;
	public static Int32 kabbalahExpandCost = 0;					// 카발라 슬롯 하나 증설에 필요한 프리미엄 화폐량( 프리머니 )
	public static Int32 kabbalahEnableSlotMax = 0;				// 잠금 / 해제로 활성화 될 수 있는 카발라 슬롯의 수
	public static Int32 accountEnchantResetCost = 0;			// 초기화에 요구되는 다이아
	public static Boolean isEnableUnseal = false;				// 해제권으로 해제할 수 있는지 여부

	/// <summary>
	/// After this runs, every cleared slot reads as null, so any code that touches them before the
	/// next load has to handle null.
	/// </summary>
	public static void Release() {
		NetDataManager.DicAwakeMapDatas = null;
		NetDataManager.DicHeroMapDatas = null;
		NetDataManager.RecFriendList = null;
		NetDataManager.RecommendList = null;
		NetDataManager.WaitFriendList = null;
		NetDataManager.postDatas = null;
		NetDataManager.GuildDatas = null;
		NetDataManager.HistoryDatas = null;
		NetDataManager.MemberLists = null;
		NetDataManager.UserDatas = null;
		NetDataManager.WaitUserDatas = null;
		NetDataManager.ListRaidMembers = null;
		NetDataManager.ListMailBoxItem = null;
		NetDataManager.SellItems = null;
		NetDataManager.DicNetQuestInfos = null;
		NetDataManager.SummonHeros = null;
		NetDataManager.FriendList = null;
		NetDataManager.FriendStageList = null;
		NetDataManager.AutoResultData = null;
		NetDataManager.ListResearchItem = null;
		NetDataManager.DicGenieWishItem = null;
		NetDataManager.ListCacheHeroItem = null;
		NetDataManager.isEnableUnseal = false;
	}

	/// <summary>
	/// Does a linear scan of the cached heroes by uid. It returns null when the cache is unset,
	/// empty or has no match. With duplicate uids, the first one in list order is returned.
	/// </summary>
	public static HeroInfo FindCacheHeroInfo(Int64 InHeroSeq) {
		if (ListCacheHeroItem == null)
			return null;

		for (int i = 0; i < ListCacheHeroItem.Count; i++) {
			if (ListCacheHeroItem[i].uid == InHeroSeq) {
				return ListCacheHeroItem[i];
			}
		}

		return null;
	}
}
