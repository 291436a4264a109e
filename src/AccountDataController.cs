/*
 * Refreshes the account's server data as one chain of requests. Each reply handler checks the code
 * and then sends the next request, in this order: hero, items, cup defence party, defence party,
 * friends, quests, missions, pictorial book, story stages, day check, spells, resource research,
 * warehouse. One static callback gets true once the last reply succeeds, or false at the first
 * error. The chain runs only while isNeedRefresh is set; otherwise the caller is answered at once
 * with true.
 */
using UnityEngine;

public static class AccountDataController
{
    /// <summary>
    /// This holds only the latest caller's delegate. A second request made before the chain
    /// finishes replaces it, so the first caller is never answered.
    /// </summary>
    static ResultDelegate callback;
    /// <summary>
    /// Only a fully successful run clears this. While it is false, RequestAccountData answers true
    /// with no network traffic.
    /// </summary>
    public static bool isNeedRefresh = false;

    public static void RequestAccountData(ResultDelegate InCallback = null)
    {
        // The delegate is stored before the early-out so that EndRequest reports to this caller
        // too.
        callback = InCallback;
        if(!isNeedRefresh)
        {
            EndRequest();
            return;
        }

        // The packet is fetched by code and given NetAck_LoadHero as its reply handler; every
        // later step follows the same pattern, naming the next handler.
        NetWork_LoadHeroInfo LoadHeroPacket = (NetWork_LoadHeroInfo)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO, NetAck_LoadHero);
        LoadHeroPacket.Send();
    }

    static void NetAck_LoadHero(ErrorCode Code)
    {
        // A failed step stops the chain and reports failure to the callback; isNeedRefresh stays
        // true, so the next call sends the whole chain again.
        if (Code != ErrorCode.OK)
        {
            FailRequest();
            return;
        }

        NetWork_LoadItemInfo LoadItemsPacket = (NetWork_LoadItemInfo)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_ITEM_INFO, NetAck_LoadItem);
        LoadItemsPacket.Send();
    }

    static void NetAck_LoadItem(ErrorCode Code)
    {
        if (Code != ErrorCode.OK)
        {
            FailRequest();
            return;
        }

        NetWork_WinnersCup_DefenceParty_Load LoadPacket = (NetWork_WinnersCup_DefenceParty_Load)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_WINNERSCUP_DEFENCEPARTY_LOAD, NetAck_LoadArenaCupDefParty);
        LoadPacket.Send();
    }

    static void NetAck_LoadArenaCupDefParty(ErrorCode Code)
    {
        if (Code != ErrorCode.OK)
        {
            FailRequest();
            return;
        }

        NetWork_DefenceParty_Load LoadPacket = (NetWork_DefenceParty_Load)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_DEFENCE_PARTY_LOAD, NetLoadDefParty);
        LoadPacket.Send();
    }

    static void NetLoadDefParty(ErrorCode Code)
    {
        if (Code != ErrorCode.OK)
        {
            FailRequest();
            return;
        }

        // Friends are refreshed through AccountInfo rather than a packet, with this class's next
        // handler passed in as the completion callback.
        Singleton<AccountInfo>.instance.RefreshFriendsData(true, NetLoadFriends);
    }

    static void NetLoadFriends(ErrorCode Code)
    {
        if (Code != ErrorCode.OK)
        {
            FailRequest();
            return;
        }

        NetWork_LoadQuest loadPacket = (NetWork_LoadQuest)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_QUEST, NetLoadMissions);
        loadPacket.Send(null);
    }

    /// <summary>
    /// Despite its name, this handles the quest reply and sends the mission request; NetLoadQuest
    /// below handles the mission reply.
    /// </summary>
    static void NetLoadMissions(ErrorCode code)
    {
        if (code != ErrorCode.OK)
        {
            FailRequest();
            return;
        }

        NetWork_LoadMission loadMissionPacket = (NetWork_LoadMission)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_MISSION, NetLoadQuest);
        loadMissionPacket.Send(0);
    }

    static void NetLoadQuest(ErrorCode Code)
    {
        if (Code != ErrorCode.OK)
        {
            FailRequest();
            return;
        }

        NetWork_LoadPictorialBook RequestPictorialBookPacket = (NetWork_LoadPictorialBook)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_PICTORIAL_BOOK, NetLoadPictorial);
        RequestPictorialBookPacket.Send();
    }

    static void NetLoadPictorial(ErrorCode Code)
    {
        if (Code != ErrorCode.OK)
        {
            FailRequest();
            return;
        }

        NetWork_LoadStoryModeStage StageInfoPacket = (NetWork_LoadStoryModeStage)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_STORYMODE_STAGE, NextLoadStageInfo);
        StageInfoPacket.Send();
    }

    static void NextLoadStageInfo(ErrorCode Code)
    {
        if (Code != ErrorCode.OK)
        {
            FailRequest();
            return;
        }

        NetWork_DayCheck dayCheckPacket = (NetWork_DayCheck)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_DAY_CHECK, NetLoadDayCheck);
        dayCheckPacket.Send();
    }

    static void NetLoadDayCheck(ErrorCode Code)
    {
        if (Code != ErrorCode.OK)
        {
            FailRequest();
            return;
        }

        NetWork_LoadSpell SpellPacket = (NetWork_LoadSpell)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOADSPELL, NetLoadSpellStones);
        SpellPacket.Send();
    }

    static void NetLoadSpellStones(ErrorCode Code)
    {
        if (Code != ErrorCode.OK)
        {
            FailRequest();
            return;
        }

        NetWork_Resource_Research_Load ResearchPacket = (NetWork_Resource_Research_Load)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_RESOURCE_RESEARCH, NetLoadWareHouse);
        ResearchPacket.Send();
    }

    static void NetLoadWareHouse(ErrorCode Code)
    {
        if (Code != ErrorCode.OK)
        {
            FailRequest();
            return;
        }

        NetWork_WareHouseLoad LoadPacket = (NetWork_WareHouseLoad)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_WAREHOUSE_LOAD, NetLoadResearchItems);
        LoadPacket.Send();
    }    

    static void NetLoadResearchItems(ErrorCode Code)
    {
        if (Code != ErrorCode.OK)
        {
            FailRequest();
            return;
        }

		// Getting here means every step of the chain succeeded.
		EndRequest();
    }

    static void EndRequest()
    {
        // The flag is cleared before the callback runs, so a callback that calls
        // RequestAccountData again is answered at once instead of restarting the chain.
        isNeedRefresh = false;
        if (callback != null)
        {
            callback(true);
        }
    }

    static void FailRequest()
    {
        // With a null callback, a failure goes unreported.
        if (callback != null)
        {
            callback(false);
        }
    }
}
