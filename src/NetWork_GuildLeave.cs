/*
 * Leaves the current guild and tracks the leave limit. Recv stores the leave count and the time
 * that count resets in account data. When the server refuses a leave with ERROR_MAX_GUILD_LEAVE,
 * HandlingError uses that stored reset time to show a confirm popup with the time remaining,
 * instead of the default handling.
 */
using System;
using UnityEngine;

class NetWork_GuildLeave : NetWork_Base
{
    public NetWork_GuildLeave()
    {
        packet_code = PacketCode.COMM_PROTOCOL_GUILD_LEAVE;
    }

    public void Send()
    {
        packet.Add(packet_string.guild_seq, Singleton<AccountInfo>.instance.guild.uid);

        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
    {
        JSONObject json = JSONObject.Create(Packet);

        int result = 0;
        json.GetField(ref result, packet_string.result);
        if (result != (int)ErrorCode.ERROR_SUCCESS)
        {
            ErrorResult((ErrorCode)result);
            return;
        }

        int guild_leave_count = 0;
        DateTime guild_leave_reset_time = DateTime.MinValue;

        json.GetField(ref guild_leave_count, packet_string.guild_leave_count);
        Singleton<AccountInfo>.instance.account.GuildOutCount = guild_leave_count;

        string dtGuildLeaveResetTime = string.Empty;
        json.GetField(ref dtGuildLeaveResetTime, packet_string.guild_leave_reset_time);
        // A reset time that does not parse is stored as DateTime.MaxValue, so the remaining time
        // computed in HandlingError stays positive.
        if (!DateTime.TryParse(dtGuildLeaveResetTime, out guild_leave_reset_time))
            guild_leave_reset_time = DateTime.MaxValue;

        Singleton<AccountInfo>.instance.account.GuildOutResetTime = guild_leave_reset_time;


        if (netCallback != null)
            netCallback((ErrorCode)result);

        ClearData();
    }

    public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
    {
        if(_code == ErrorCode.ERROR_MAX_GUILD_LEAVE)
        {
            string strRemainTime = string.Empty;
            DateTime resetTime = Singleton<AccountInfo>.instance.account.GuildOutResetTime;
            // Remaining time is measured from AccountInfo.ServerTime. If the reset is already
            // past, no time line is added and only the refusal message is shown.
            TimeSpan remainTime = resetTime.Subtract(AccountInfo.ServerTime);
            if (remainTime > TimeSpan.Zero)
            {
                strRemainTime = Utility.Game.GetTimeFormatEx(remainTime, true, Localization.Get(LocKeys.AfterCan));
            }

            // sharedSB is a shared builder, so it is emptied before use and again after its text
            // is taken.
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat( Localization.Get(LocKeys.Msg_GuildOut_CanNot));
            if(!string.IsNullOrEmpty(strRemainTime))
            {
                Utility.Game.sharedSB.AppendLine();
                Utility.Game.sharedSB.Append( strRemainTime);
            }
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Utility.Game.sharedSB.ToString());
            Utility.Game.sharedSB.Length = 0;

            // Returning here skips the base handler, so this code produces only the popup.
            return eErrorAction.None;
        }

        return base.HandlingError(_code, Packet);
    }
}
