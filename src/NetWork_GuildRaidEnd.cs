/*
 * Reports the end of a guild raid fight and applies its outcome. Send packs the map, retry count,
 * score, kill flag and numbered hero sequences. For party friends who are guild members it adds
 * their user sequence and DB index, then passes the request to NetEnd and sends. Recv adds rewards
 * in every successful reply. When the run is marked failed, it shows a popup whose confirm returns
 * to the lobby, instead of invoking the callback.
 */
using UnityEngine;

class NetWork_GuildRaidEnd : NetWork_Base
{
    public const int max_guildraid_member_hero = 3;

    public NetWork_GuildRaidEnd() : base()
    {
        packet_code = PacketCode.COMM_PROTOCOL_GUILDRAID_END;
    }
    
    public void Send(int map_index, int retry, long score, long[] heroSeqs, int is_kill = 0)
    {
        packet.Add(packet_string.map_index, map_index);     
        packet.Add(packet_string.retry, retry);             
        packet.Add(packet_string.score, score);             
        packet.Add(packet_string.is_kill, is_kill);		    
        

        Utility.Game.sharedSB.Length = 0;
        for ( int i = 0; i<heroSeqs.Length; i++ )
        {
            // Keys are numbered from 1: for three heroes, array_hero_seq_ is formatted with 1, 2
            // and 3.
            Utility.Game.sharedSB.AppendFormat(packet_string.array_hero_seq_, i+1);
            packet.Add(Utility.Game.sharedSB.ToString(), heroSeqs[i]); 
            Utility.Game.sharedSB.Length = 0;
        }

        // 파티원 중 길드원들에 한해 전송
        {
            // Sorted by slot so the numbering follows slot order. Index i still advances past
            // skipped non-members, so helper numbers can have gaps; e.g. 1 and 3 when the second
            // friend is not in the guild.
            Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Sort(FriendHeroInfo.CompareSlot);
            sb.Length = 0;
            for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Count; ++i)
            {
                long user_seq = Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[i].ownerUID;
                if (!Singleton<AccountInfo>.instance.guild.members.ContainsKey(user_seq))
                    continue;
                sb.AppendFormat(packet_string.array_helper_seq_, i + 1);
                packet.Add(sb.ToString(), user_seq);
                sb.Length = 0;

                sb.AppendFormat(packet_string.array_helper_db_index_, i + 1);
                packet.Add(sb.ToString(), Singleton<AccountInfo>.instance.guild.members[user_seq].DbIndex);
                sb.Length = 0;
            }
        }

        // NetEnd receives this request after all the fields above are in the packet and before it
        // is sent.
        CalculateGameManager.instance.GetCalculateGame().NetEnd(this);

        Singleton<NetWorkObject>.instance.Send(this);
    }

    override public void Recv(string Packet)
    {
        JSONObject json = JSONObject.Create(Packet);

        int result = 0;
        json.GetField(ref result, packet_string.result);
        if (result != (int)ErrorCode.ERROR_SUCCESS)
        {
            ErrorResult((ErrorCode)result);
            return;
        }

        int is_success = 0;
        json.GetField(ref is_success, packet_string.is_success);
        // A zero or negative is_success means a failed run. Rewards are still added, but
        // netCallback is not called, and the request is cleared only when the popup is confirmed.
        if (is_success <= 0)
        {
            Singleton<AccountInfo>.instance.AddRewardables(json);

            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, callbackDelegate, null, Localization.Get("GuildRaidDPSCheck"));
            return;
        }

        int nKillCount = 0;
        json.GetField(ref nKillCount, packet_string.killcount);
        if (nKillCount > 0)
            Singleton<ChatManager>.instance.SendSystem_BossKill(nKillCount);
        

        Singleton<AccountInfo>.instance.AddRewardables(json);

        if (netCallback != null)
            netCallback((ErrorCode)result);

        ClearData();
    }
    private void callbackDelegate(bool bResult)
    {
        if (bResult)
        {
            MainLobbyController.StackOpenUI.Pop();
            GameController.gc.ReturnLobby();

            ClearData();
        }
    }
    public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
    {
        if (_code == ErrorCode.ERROR_SHUTDOWN_Dll_Code)
        {
            Utility.Game.SendAsmInfos();
        }

        return base.HandlingError(_code, Packet);
    }
};
