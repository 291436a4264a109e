/*
 * Reports the end of a guild raid practice run. Send builds the same packet as the raid end
 * request and passes it to NetEnd before sending. Recv only checks the result: on success it calls
 * back and clears, with no reward handling or failure popup.
 */
using System;
using UnityEngine;

class NetWork_GuildRaidExerciseEnd : NetWork_Base
{
    public const int max_guildraid_member_hero = 3;

    public NetWork_GuildRaidExerciseEnd() : base()
    {
        packet_code = PacketCode.COMM_PROTOCOL_GUILDRAID_EXERCISE_END;
    }

    public void Send(int map_index, int retry, long score, long[] heroSeqs, int is_kill = 0)
    {
        packet.Add(packet_string.map_index, map_index);
        packet.Add(packet_string.retry, retry);
        packet.Add(packet_string.score, score);
        packet.Add(packet_string.is_kill, is_kill);


        Utility.Game.sharedSB.Length = 0;
        // One hero key per array entry, numbered from 1 in array order.
        for ( int i = 0; i<heroSeqs.Length; i++ )
        {
            Utility.Game.sharedSB.AppendFormat(packet_string.array_hero_seq_, i+1);
            packet.Add(Utility.Game.sharedSB.ToString(), heroSeqs[i]); 
            Utility.Game.sharedSB.Length = 0;
        }

        // 파티원 중 길드원들에 한해 전송
        {
            // Friends are sorted by slot and numbered by position i + 1, so a non-member leaves a
            // gap in the helper numbering.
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

        // NetEnd gets the request after every field above is added and before it is sent.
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
        // For this code Utility.Game.SendAsmInfos runs first; the base handler then decides the
        // action as for any other code.
        if (_code == ErrorCode.ERROR_SHUTDOWN_Dll_Code)
        {
            Utility.Game.SendAsmInfos();
        }

        return base.HandlingError(_code, Packet);
    }
}
