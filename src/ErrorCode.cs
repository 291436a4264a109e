/*
 * Declares the game server's result codes, and the global using makes their namespace visible to
 * every file of the project without its own using. The success names all share 0, a single failure
 * code sits below it, and the specific errors count up from 1.
 */
global using PD.Common;

namespace PD.Common
{
    /// <summary>Result codes of the game server; 0 (under any of its names) is success. Network_Fail: no reply.</summary>
    public enum ErrorCode
    {
        /// <summary>
        /// The only negative member, so among the named codes a value below zero means this case
        /// alone.
        /// </summary>
        Network_Fail = -1,
        /// <summary>
        /// All these names have the value 0 and so compare equal to one another. Turning 0 back
        /// into text may give any one of them, so compare by value rather than by name.
        /// </summary>
        CLEAR = 0, COMMON_SUCCESS = 0, COMM_ERROR_SUCCESS = 0, DEF_SUCCESS = 0, ERROR_CODE_SUCCESS =
        0, ERROR_NONE = 0, ERROR_SUCCESS = 0, ERROR_Success = 0, ERR_NO = 0, NONE = 0,
        Network_Success = 0, None = 0, OK = 0, SUCCESS = 0, Success = 0, none = 0,
        /// <summary>
        /// The specific errors are numbered one apart from 1 to 57 with no gaps or repeats, so a
        /// new code would take 58.
        /// </summary>
        ERROR_ALREADY_BUY_GROWTH_PACKAGE = 1, ERROR_ALREADY_MAX_COUNT = 2,
        ERROR_AUTH_WARNING_OVERWRITE = 3, ERROR_Already_Buy_product_id = 4,
        ERROR_Already_Exist_My_Friend_List = 5, ERROR_Already_exists_Nickname = 6,
        ERROR_Areanbanpick_to_Evolution = 7, ERROR_Areanbanpick_to_modestart = 8,
        ERROR_Arena_TargetUserDefPartyChange = 9, ERROR_Arena_not_defence_party = 10,
        ERROR_Arenabanpick_to_defparty_ = 11, ERROR_BEFORE_EVENT = 12, ERROR_CLOSE_EVENT = 13,
        ERROR_Can_Not_HeroWiki_MySelf = 14, ERROR_EXIST_ACCOUNT_LINK_LEAVE = 15,
        ERROR_GUILDWAR_BATTLETIME_OVER = 16, ERROR_GUILDWAR_COPY_NOT_DEF_PARTY = 17,
        ERROR_GUILDWAR_NOT_ING = 18, ERROR_GUILDWAR_NOT_MEMBER_GRADE = 19,
        ERROR_Guest_account_does_not_meet_the_conditions = 20, ERROR_Guild_BigBoss_Not_Appear = 21,
        ERROR_Hero_UnHold_Not_def_party = 22, ERROR_INVALID_EVENT_ID = 23,
        ERROR_INVALID_QUEST_REWARD_LEVEL = 24, ERROR_MAX_GUILD_LEAVE = 25,
        ERROR_My_Friend_Count_Already_Max = 26, ERROR_NOT_COMPLETE_QUEST_LEVEL = 27,
        ERROR_NOT_OPEN_EVENT_MAP = 28, ERROR_NotYet_BigBoss_Summon_tCoolTime = 29,
        ERROR_Not_AwakenDungeon_Week = 30, ERROR_Not_Enough_Crystal = 31,
        ERROR_Not_Enough_hero_or_Item_Inventory = 32, ERROR_Not_Exist_UnEquip_Item = 33,
        ERROR_Not_HeroDG_Open = 34, ERROR_Not_Random_Evolution_Hold_Hero = 35,
        ERROR_Not_Same_Leader_hero = 36, ERROR_Not_Same_Rental_Price = 37,
        ERROR_PersonalRaid_CanNotItem_enter = 38, ERROR_PersonalRaid_CanNotTime_enter = 39,
        ERROR_PersonalRaid_not_same_boss = 40, ERROR_PersonalRaid_shortage = 41,
        ERROR_Raid_Check_Time = 42, ERROR_Restart_Account_Changed = 43,
        ERROR_Restart_Run_Kakao_Unlink = 44, ERROR_SHUTDOWN_Dll_Code = 45,
        ERROR_Target_Friend_Count_Already_Max = 46,
        /// <summary>
        /// The name and its value 48 are split over two lines, but they are still one member.
        /// </summary>
        ERROR_Target_Friend_Standby_Accept_Count_Already_Max = 47, ERROR_TimeOver_Arena_PartyRefresh
        = 48, ERROR_Treasure_Dungeon_Not_Enough_Level = 49, ERROR_User_Is_Not_Same_Guild = 50,
        ERROR_WINNERSCUP_CHANGE_TARGET_PARTY = 51, ERROR_WINNERSCUP_INCLUDE_BANPICK_HERO = 52,
        ERROR_full_guild_elder = 53, ERROR_guild_grade_low = 54, ERROR_max_guild_member = 55,
        ERROR_not_guild_member = 56, ERROR_seven_days_or_more_unconnected_state = 57,
    }
}
