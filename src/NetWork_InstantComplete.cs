/*
 * Finishes a stage instantly for a repeat count and hero team, then writes the reply into account
 * state and into the AutoBattleResultData given to Send. That object sits in
 * NetDataManager.AutoResultData from Send until the end of a successful Recv. Along the way it
 * collects gains, big-boss and personal-raid flags, items, pre-update hero stats and message
 * entries. The mode saved by Send picks which reply section Recv reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class NetWork_InstantComplete : NetWork_Base
{
    /// <summary>
    /// Send stores this so Recv can pick the reply section that matches the requested mode.
    /// </summary>
    private int iModeType = 0;
    public bool bPersonalRaid;
	
    public NetWork_InstantComplete()
    {
        packet_code = PacketCode.COMM_PROTOCOL_INSTANTCOMPLETE;
    }

    public void Send(int mode_type, int map_index, int clear_arena, int repeat_count, long[] hero_seq, AutoBattleResultData InResultData)
    {
        // Recv reads and fills this shared object, so it is set before sending. Recv sets it back
        // to null only after a successful reply.
        NetDataManager.AutoResultData = InResultData;
        iModeType = mode_type;

        packet.Add(packet_string.mode_type, mode_type);
        packet.Add(packet_string.repeat_count, repeat_count);
        packet.Add(packet_string.map_index, map_index);
        packet.Add(packet_string.clear_arena, clear_arena);

        // The shared builder is emptied before use and after each key, so every key is built
        // fresh. With three heroes, the keys are array_hero_seq_ formatted with 1, 2 and 3.
        Utility.Game.sharedSB.Length = 0;
        for(int i = 0; i < hero_seq.Length; ++i){
            Utility.Game.sharedSB.AppendFormat(packet_string.array_hero_seq_, i+1);
            if(hero_seq.Length > i)
                packet.Add(Utility.Game.sharedSB.ToString(), hero_seq[i]);
            else
                packet.Add(Utility.Game.sharedSB.ToString(), 0);
            Utility.Game.sharedSB.Length = 0;
        }

        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
    {
        JSONObject result_info = JSONObject.Create(Packet);

        int res = (int)ErrorCode.ERROR_NONE;
        result_info.GetField(ref res, packet_string.result);

        if (res != (int)ErrorCode.ERROR_NONE) {
            ErrorResult((ErrorCode)res, null);
            return;
        }

        JSONObject data_info = null;
        // STORY reads storymode, ASCEND reads awakenmode and DANGER reads heromode, and all later
        // fields come from that section.
        if (iModeType == (int)StageMapType.STORY)
            data_info = result_info.GetField(packet_string.storymode);
        else if (iModeType == (int)StageMapType.ASCEND)
            data_info = result_info.GetField(packet_string.awakenmode);
        else if (iModeType == (int)StageMapType.DANGER)
            data_info = result_info.GetField(packet_string.heromode);

        int iAddGold = 0;
        int iAddKey = 0;
        int iAddCrystal = 0;
        data_info.GetField(ref iAddKey, packet_string.addkey);
        data_info.GetField(ref iAddGold, packet_string.addgold);
        data_info.GetField(ref iAddCrystal, packet_string.addcrystal);
        // These gains go only into the result object. The account totals are set later from
        // now_gold and from the crystal and key readers.
        NetDataManager.AutoResultData.AddGoodsData(iAddGold, iAddKey, iAddCrystal);

        if(iModeType == (int)StageMapType.STORY)
        {
            bool bBigBoss = false;
            data_info.GetField(ref bBigBoss, packet_string.bigboss_appear);
            // A big boss sighting both posts a system chat message for the current continent and
            // flags the result.
            if(bBigBoss == true)
            {
                Singleton<ChatManager>.instance.SendSystem_BigBossFind(SceneController.MapInfo.Continent);

                NetDataManager.AutoResultData.SetBigBoss();
            }

            // Personal raid data is read from the top level of the reply, not from storymode, and
            // only for story runs.
            JSONObject personRaidInfo = result_info.GetField(packet_string.personalraid);
            if(personRaidInfo != null)
            {
                // A nonzero state marks the result as having a personal raid and then loads its
                // play data; zero leaves both untouched.
                if(RecvNetData.ReadPersonalRaid_StateInfo(personRaidInfo) != 0)
                {
                    NetDataManager.AutoResultData.SetPersonalRaid();
                    RecvNetData.ReadPersonalRaid_PlayInfo(personRaidInfo);

                }
            }
        }

        data_info.GetField(ref Singleton<AccountInfo>.instance.account.Clearticket, packet_string.clear_ticket);

        //아이템 정보
        JSONObject item_list = data_info.GetField(packet_string.item_list);
        if (item_list != null)
        {
            for (int i = 0; i < item_list.Count; ++i)
            {
                int itemType = 0;
                int firstItemtype = 0;
                item_list[i].GetField(ref itemType, packet_string.item_type);
                JSONObject itemInfo = item_list[i].GetField(packet_string.item_info);
                item_list[i].GetField(ref firstItemtype, packet_string.first_item_type);

                // Each item is built from its type and item_info, then added to the result with
                // message type 0.
                ItemInfo item = RecvNetData.RecvItem((ResItem.eType)itemType, itemInfo);
                NetDataManager.AutoResultData.AddGetItemData(item, 0);
            }
        }

        JSONObject heromeInfo = data_info.GetField(packet_string.hero_info);
        // Holds each hero's exp and level as they were before this reply. Only the first entry per
        // hero is kept, so a hero listed twice keeps its pre-run values.
        Dictionary<long, BattleGainInfo.HeroInfoBackup> cBackupDic = new Dictionary<long, BattleGainInfo.HeroInfoBackup>();

        for (int i = 0; i < heromeInfo.Count; ++i)
        {
            long heroSeq = 0;
            heromeInfo[i].GetField(ref heroSeq, packet_string.hero_seq);
            if (heroSeq <= 0)
                continue;

            if (Singleton<AccountInfo>.instance.Heroes.ContainsKey(heroSeq) != false)
            {
                var account_info = Singleton<AccountInfo>.instance;
                HeroInfo hero_info = account_info.Heroes[heroSeq];

                if (cBackupDic.ContainsKey(heroSeq) == false)
                    cBackupDic.Add(heroSeq, new BattleGainInfo.HeroInfoBackup(hero_info.exp, hero_info.level));

                int exp = 0;
                int level = 0;

                heromeInfo[i].GetField(ref exp, packet_string.hero_now_exp);
                heromeInfo[i].GetField(ref level, packet_string.hero_now_level);

                // These are overwritten only after the backup is taken. Reversing the order would
                // back up the new values instead.
                hero_info.exp = exp;
                hero_info.level = level;
            }
        }
        NetDataManager.AutoResultData.SetBeforeHeroData(cBackupDic);

        JSONObject resultLeveupInfo = data_info.GetField(packet_string.levelup);
        if (resultLeveupInfo != null)
        {
            // This is captured before Level is overwritten so a level change can be detected. Exp
            // is updated even when the level stays the same.
            int oldLevel = Singleton<AccountInfo>.instance.account.Level;
            resultLeveupInfo.GetField(ref Singleton<AccountInfo>.instance.account.Exp, packet_string.exp);
            resultLeveupInfo.GetField(ref Singleton<AccountInfo>.instance.account.Level, packet_string.level);

            int iLAddGold = 0;
            int iLAddKey = 0;
            int iLAddCrystal = 0;
            resultLeveupInfo.GetField(ref iLAddGold, packet_string.addgold);
            resultLeveupInfo.GetField(ref iLAddKey, packet_string.addkey);
            resultLeveupInfo.GetField(ref iLAddCrystal, packet_string.addcrystal);

            int addAsPoint = 0;
            resultLeveupInfo.GetField(ref addAsPoint, packet_string.add_as_point);

            // Only an actual level change reads the new score points, recomputes the maximums and
            // fills the level-up popup with the level-up rewards. For example, oldLevel 14 and new
            // Level 15 takes this branch, while 15 and 15 does not.
            if (oldLevel != Singleton<AccountInfo>.instance.account.Level)
            {
                resultLeveupInfo.GetField(ref Singleton<AccountInfo>.instance.account.AccountScorePoint, packet_string.as_point);
                Singleton<AccountInfo>.instance.account.UpdateMaxValue();

                Popup_AccountLevelUp.instance.SetData(Singleton<AccountInfo>.instance.account.Level, 
                                                        iLAddKey, 
                                                        iLAddGold, 
                                                        iLAddCrystal,
                                                        addAsPoint);
            }
        }

        int lucky = 0;
        data_info.GetField(ref lucky, packet_string.Lucky);
        // Gold is set to the absolute now_gold value, unlike the addgold delta read above.
        data_info.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.now_gold);
        NetWork.RecvNetData.ReadCrystalInfo(data_info);

        NetWork.RecvNetData.ReadGameKeyInfo(data_info);
        
        int bmsg = 0;
        data_info.GetField(ref bmsg, packet_string.bmsg);
        // When bmsg is 1, each msg_idx in the list is added to the result as an entry with no item
        // and that message type.
        if (bmsg == 1)
        {
            JSONObject msgIdxList = data_info.GetField(packet_string.msg_idx_list);
            for (int i = 0; i < msgIdxList.Count; ++i)
            {
                int msgType = 0;
                msgIdxList[i].GetField(ref msgType, packet_string.msg_idx);
                NetDataManager.AutoResultData.AddGetItemData(null, msgType);
            }
        }

        int bfmsg = 0;
        data_info.GetField(ref bfmsg, packet_string.bfmsg);

        Singleton<AccountInfo>.instance.AddRewardables(result_info);

        if(netCallback != null)
        {
            netCallback((ErrorCode)res);
        }
        // The callback and ClearData run while AutoResultData still holds the filled result, so
        // the callback can read it before it is released.
        ClearData();

        NetDataManager.AutoResultData = null;
    }
}
