/*
 * Loads a guild's main info into a caller-supplied GuildInfo and updates the account's guild leave
 * data. Send keeps the target in gInfo and sends its uid. Recv fills that object from guild_info.
 * Only for the player's own guild does it also read gift box, summon cooldown, summon ban and
 * waiting member data. It then reads the optional big boss event block, calls
 * SetBigBossSummonState and releases gInfo. A not-a-member error additionally resets the stored
 * guild uid before the usual error handling.
 */
using UnityEngine;
using System;

class NetWork_LoadGuildMain : NetWork_Base
{
    public GuildInfo gInfo;

	public NetWork_LoadGuildMain()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOADGUILD_MAIN;
	}

    public void Send(GuildInfo info)
    {
        gInfo = info;
		packet.Add(packet_string.guild_seq, gInfo.uid);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json_data = JSONObject.Create(Packet, -2, false, false);

		int result = 0;
		json_data.GetField(ref result, packet_string.result, null);
		if(0 != result)
		{
            if ((ErrorCode)result == ErrorCode.ERROR_not_guild_member)
            {
                // Resetting uid to 0 makes the account treat the player as guildless before the
                // error is reported.
                AccountInfo.instance.guild.uid = 0;
            }

            ErrorResult((ErrorCode)result);
			return;
		}

        JSONObject obj = json_data.GetField(packet_string.guild_info);

        obj.GetField(ref gInfo.heartCount, packet_string.guild_heart, null);

        obj.GetField(ref gInfo.notice, packet_string.guild_greetings, null);
        obj.GetField(ref gInfo.name, packet_string.guild_name, null);
        obj.GetField(ref gInfo.markPattern, packet_string.mark_pattern, null);
        obj.GetField(ref gInfo.markBG, packet_string.mark_bg, null);
        obj.GetField(ref gInfo.markOutline, packet_string.mark_outline, null);
        obj.GetField(ref gInfo.markColor, packet_string.mark_color, null);

        obj.GetField(ref gInfo.lastWeekRaidRank, packet_string.lastweek_raid_raking, null);
        obj.GetField(ref gInfo.lastWeekRaidScore, packet_string.lastweek_raid_point, null);

        obj.GetField(ref gInfo.memberCount, packet_string.guild_member_cnt, null);

        // Medal indexes run from iron at 0 to platinum at 5, the same layout used by the
        // cumulative guild list.
        obj.GetField(ref gInfo.medals[0], packet_string.iron, null);
        obj.GetField(ref gInfo.medals[1], packet_string.copper, null);
        obj.GetField(ref gInfo.medals[2], packet_string.bronze, null);
        obj.GetField(ref gInfo.medals[3], packet_string.silver, null);
        obj.GetField(ref gInfo.medals[4], packet_string.gold, null);
        obj.GetField(ref gInfo.medals[5], packet_string.platinum, null);

        obj.GetField(ref gInfo.makeTime, packet_string.make_time, null);

        int auto = 0;
        obj.GetField(ref auto, packet_string.is_auto, null);
        gInfo.isAuto = auto > 0;

        // Reset first so another guild's info never keeps a waiting flag; only the own-guild
        // branch below can set it.
        gInfo.hasWaitMemeber = false;

        if (gInfo.uid == Singleton<AccountInfo>.instance.guild.uid)
        {
            string giftOpenTime = string.Empty;
            // The gift box cooltime and summon ban are read from the top-level reply, while the
            // summon cooltime is read from guild_info.
            json_data.GetField(ref giftOpenTime, packet_string.giftbox_cooltime, null);

            if (false == DateTime.TryParse(giftOpenTime, out gInfo.DtGiftBoxOpenTime))
                gInfo.DtGiftBoxOpenTime = DateTime.MaxValue;

            {
                string bbsTime = string.Empty;
                obj.GetField(ref bbsTime, packet_string.bigboss_summon_cooltime, null);

                if (false == DateTime.TryParse(bbsTime, out gInfo.BigBossSummonTime))
                    gInfo.BigBossSummonTime = DateTime.MaxValue;
            }

            int bossSummonState = 0;
            json_data.GetField(ref bossSummonState, packet_string.bigboss_summon_ban, null);
            // A ban value of 0 or less means summoning is allowed.
            gInfo.isCanSummonBigBoss = (bossSummonState <= 0);


            int iWaitingCnt = 0;
            json_data.GetField(ref iWaitingCnt, packet_string.waiting_user_count, null);
            gInfo.hasWaitMemeber = (0 < iWaitingCnt);
        }

        int iGuildOutCount = 0;
        DateTime outResetTime = DateTime.MinValue;

        // Leave count and reset time are stored on the account whichever guild was loaded; an
        // unreadable reset time becomes DateTime.MaxValue.
        json_data.GetField(ref iGuildOutCount, packet_string.guild_leave_count, null);
        AccountInfo.instance.account.GuildOutCount = iGuildOutCount;

        string outTime = string.Empty;
        json_data.GetField(ref outTime, packet_string.guild_leave_reset_time, null);
        if (false == DateTime.TryParse(outTime, out outResetTime))
            outResetTime = DateTime.MaxValue;

        AccountInfo.instance.account.GuildOutResetTime = outResetTime;

        JSONObject sEvent = json_data.GetField(packet_string.Event);
        if (sEvent != null)
        {
            int isApply = 0;

            sEvent.GetField(ref gInfo.bigbossEventID, packet_string.event_id, null);

            sEvent.GetField(ref gInfo.BigBossSummonCostOnEvent, packet_string.heart_cost, null);
            sEvent.GetField(ref isApply, packet_string.is_apply, null);
            // As with the summon ban, an is_apply value of 0 or less allows the event summon.
            gInfo.isCanSummonBigBossEvent = (isApply <= 0);

            {

                string _time = string.Empty;

                sEvent.GetField(ref _time, packet_string.start_time, null);

                if (false == DateTime.TryParse(_time, out gInfo.BigBossEventStartTime))
                    gInfo.BigBossEventStartTime = DateTime.MaxValue;

                sEvent.GetField(ref _time, packet_string.end_time, null);

                if (false == DateTime.TryParse(_time, out gInfo.BigBossEventEndTime))
                    gInfo.BigBossEventEndTime = DateTime.MaxValue;
            }
        }

        // Runs after every summon-related field above has been written.
        gInfo.SetBigBossSummonState();

        // Released before the callback, so the caller must keep its own reference to the filled
        // GuildInfo.
        gInfo = null;

        if (netCallback != null)
        {
            netCallback((ErrorCode)result);
        }

        ClearData();
	}

}
