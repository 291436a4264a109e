/*
 * Fetches the guild big boss status and rewrites the locally held BigBossInfo from the reply. Send
 * snapshots the current status and boss index before sending, so Recv can compare them after
 * overwriting. A status change fires ChangeBigBossStatusNoti, and a boss index change clears the
 * big boss cool time. HandlingError treats the not-appeared error as a normal empty state rather
 * than taking the base error path.
 */
using UnityEngine;
using System;

class NetWork_LoadGuildBigBoss_Status : NetWork_Base
{
    /// <summary>
    /// Snapshot taken in Send and compared in Recv after the reply has overwritten BigBossInfo.
    /// </summary>
    private SBigBossInfo.eStatus eSendStatus;
    private long iSendBossIndex;

    public NetWork_LoadGuildBigBoss_Status()
    {
        packet_code = PacketCode.COMM_PROTOCOL_LOAD_GUILDBIGBOSS_STATUS;
    }

    public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
    {
        // With no boss present, the info is cleared and the status time is stamped, as a
        // successful load would do, and eErrorAction.None is returned.
        if (ErrorCode.ERROR_Guild_BigBoss_Not_Appear == _code)
        {
            Singleton<AccountInfo>.instance.guild.BigBossInfo.Clear();
            AccountInfo.instance.DTBigbossStatusTime = AccountInfo.ServerTime;

            return eErrorAction.None;
        }

        return base.HandlingError(_code, Packet);
    }

	public void Send()
    {
        eSendStatus = Singleton<AccountInfo>.instance.guild.BigBossInfo.Status;
        iSendBossIndex = Singleton<AccountInfo>.instance.guild.BigBossInfo.iBossIndex;

        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
    {
        JSONObject json_data = JSONObject.Create(Packet, -2, false, false);

        int result = 0;
        json_data.GetField(ref result, packet_string.result, null);
        if (0 != result)
        {
            ErrorResult((ErrorCode)result);
            return;
        }

        {
            // Clearing before the reads means any field missing from the reply stays at its
            // cleared value.
            AccountInfo.instance.guild.BigBossInfo.Clear();
            AccountInfo.instance.DTBigbossStatusTime = AccountInfo.ServerTime;

			{
				int status = 0;

				json_data.GetField(ref status, packet_string.boss_status, null);
				AccountInfo.instance.guild.BigBossInfo.Status  = (SBigBossInfo.eStatus)status;
			}

			json_data.GetField(ref AccountInfo.instance.guild.BigBossInfo.iContinent,	packet_string.boss_zone,	null);
			json_data.GetField(ref AccountInfo.instance.guild.BigBossInfo.iBossIndex,	packet_string.boss_index,	null);

			{
				string dt = string.Empty;
				json_data.GetField(ref dt, packet_string.start_time, null);

				// Unlike most time fields in these loaders, an unparsable start_time falls back to
				// DateTime.MinValue.
				if (false == DateTime.TryParse(dt, out AccountInfo.instance.guild.BigBossInfo.DtTime))
					AccountInfo.instance.guild.BigBossInfo.DtTime = DateTime.MinValue;
			}

			json_data.GetField(ref AccountInfo.instance.guild.BigBossInfo.FinderSeq,		packet_string.owner_seq,	null);
			json_data.GetField(ref AccountInfo.instance.guild.BigBossInfo.FinderName,	packet_string.owner_nickname,	null);

			// These two timers are written directly into the shared guild resource info, not into
			// BigBossInfo.
			json_data.GetField(ref Singleton<ResourceManager>.instance.GetResGuildInfo().iBigBossRemainTime_Find, packet_string.big_boss_ready_time,		null);
			json_data.GetField(ref Singleton<ResourceManager>.instance.GetResGuildInfo().iBigBossRemainTime_Open, packet_string.big_boss_open_time,	null);
		}

        if (eSendStatus != Singleton<AccountInfo>.instance.guild.BigBossInfo.Status && AccountInfo.ChangeBigBossStatusNoti != null)
            AccountInfo.ChangeBigBossStatusNoti.Invoke();

        // A different boss index means a new boss, so the stored big boss cool time is dropped.
        if (iSendBossIndex != Singleton<AccountInfo>.instance.guild.BigBossInfo.iBossIndex)
            Singleton<AccountInfo>.instance.guild.ClearCoolTime(eBattleMode.BIGBOSS);

        if (netCallback != null)
        {
            netCallback((ErrorCode)result);
        }

        ClearData();
    }
}
