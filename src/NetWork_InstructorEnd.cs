/*
 * Reports the end of an instructor battle, covering kills, streak, win flag, deaths and the hero
 * team. On success it stores the rewards in public fields for the caller and updates account gold,
 * keys, crystals and arena points. The ERROR_SHUTDOWN_Dll_Code error also triggers
 * Utility.Game.SendAsmInfos before the base error handling.
 */
using UnityEngine;

internal class NetWork_InstructorEnd : NetWork_Base
{
    /// <summary>
    /// These fields are outputs: Recv fills them from the reply so the callback, or other code
    /// holding this request, can read them.
    /// </summary>
    public int iNowTrophy = 0;
    public int iAddTrophy = 0;
    public int iAddGold = 0;
    public int iAddKey = 0;
    public int iAddCrystal = 0;
    public int iAddArenaPoint = 0;
    public ItemInfo FirstClearItem = null;

    public NetWork_InstructorEnd()
    {
        packet_code = PacketCode.COMM_PROTOCOL_INSTRUCTOR_END;
    }

    public void Send(int streakkill, int killcount, bool iswin, int iDiedCount, long[] heroSeqs)
    {
        // This is reset on every send so an item from an earlier battle is not reported when this
        // reply has no first_item_info.
        FirstClearItem = null;

        packet.Add(packet_string.map_index, 9001);
        packet.Add(packet_string.streakkill, streakkill);
        packet.Add(packet_string.killcount, killcount);
        // The win flag is sent as 1 or 0, and count carries the number of heroes that died.
        packet.Add(packet_string.iswin, iswin ? 1 : 0);
        packet.Add(packet_string.count, iDiedCount);
        Utility.Game.sharedSB.Length = 0;
        for (int i = 0; i < heroSeqs.Length; ++i)
        {
            Utility.Game.sharedSB.AppendFormat(packet_string.array_hero_seq_, i + 1);
            packet.Add(Utility.Game.sharedSB.ToString(), heroSeqs[i]);
            Utility.Game.sharedSB.Length = 0;
        }

        // NetEnd receives this request before Send, while its packet is still unsent.
        CalculateGameManager.instance.GetCalculateGame().NetEnd(this);

        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
    {
        JSONObject result_info = JSONObject.Create(Packet);

        int res = (int)ErrorCode.ERROR_NONE;
        result_info.GetField(ref res, packet_string.result);

        if (res != (int)ErrorCode.ERROR_NONE)
        {
            ErrorResult((ErrorCode)res, null);
            return;
        }
        // This is captured before now_arena_point overwrites the account value, so the gain can be
        // worked out. For example, 120 before and 135 after gives iAddArenaPoint 15.
        int iBeforeArenaPoint = Singleton<AccountInfo>.instance.account.Arenapoint;

        JSONObject instructorInfo = result_info.GetField(packet_string.instructor);
        instructorInfo.GetField(ref iAddGold, packet_string.addgold);
        instructorInfo.GetField(ref iAddCrystal, packet_string.addcrystal);
        instructorInfo.GetField(ref iAddKey, packet_string.addkey);

        int iKillBonusGold = 0;
        instructorInfo.GetField(ref iNowTrophy, packet_string.now_trophy);
        instructorInfo.GetField(ref iAddTrophy, packet_string.add_trophy);
        instructorInfo.GetField(ref iKillBonusGold, packet_string.kill_bonus_gold);

        int itemType = 0;
        instructorInfo.GetField(ref itemType, packet_string.first_item_type);
        JSONObject firstItemInfo = instructorInfo.GetField(packet_string.first_item_info);
        // FirstClearItem stays null unless the reply has first_item_info.
        if (firstItemInfo != null)
        {
            FirstClearItem = RecvNetData.RecvItem((ResItem.eType)itemType, firstItemInfo);
        }

        instructorInfo.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.now_gold);
        NetWork.RecvNetData.ReadGameKeyInfo(instructorInfo);

        NetWork.RecvNetData.ReadCrystalInfo(instructorInfo);
        instructorInfo.GetField(ref Singleton<AccountInfo>.instance.account.Arenapoint, packet_string.now_arena_point);
        iAddArenaPoint = Singleton<AccountInfo>.instance.account.Arenapoint - iBeforeArenaPoint;
        NetWork_Instructor_Load.bLoaded = false;
        Singleton<AccountInfo>.instance.AddRewardables(result_info);

        if(netCallback != null)
        {
            netCallback((ErrorCode)res);
        }
        ClearData();
    }

    public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
    {
        // SendAsmInfos runs only for this code, and the method then returns whatever the base
        // handling decides.
        if (_code == ErrorCode.ERROR_SHUTDOWN_Dll_Code)
        {
            Utility.Game.SendAsmInfos();
        }

        return base.HandlingError(_code, Packet);
    }
}
