/*
 * Donates a heart to the player's guild; Send adds no fields beyond the packet code. On success
 * Recv writes the player's and the guild's new heart counts and the next donation time straight
 * into AccountInfo. It then adds and shows the rewards in the reply, calls back and clears the
 * request.
 */
using System;
using UnityEngine;

class NetWork_GuildHeartDonate : NetWork_Base
{
    public NetWork_GuildHeartDonate() : base()
    {
        packet_code = PacketCode.COMM_PROTOCOL_GUILD_HEART_DONATE;
    }

    public void Send()
    {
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

        json.GetField(ref Singleton<AccountInfo>.instance.account.Heart, packet_string.now_user_heart);
        json.GetField(ref Singleton<AccountInfo>.instance.guild.heartCount, packet_string.now_guild_heart);

        string dtHeartCoolTime = string.Empty;
        json.GetField(ref dtHeartCoolTime, packet_string.heart_cooltime);
        // A cooldown string that does not parse leaves MyHeartDonateTime at DateTime.MinValue,
        // which lies before any real time.
        if (!DateTime.TryParse(dtHeartCoolTime, out Singleton<AccountInfo>.instance.guild.MyHeartDonateTime))
            Singleton<AccountInfo>.instance.guild.MyHeartDonateTime = DateTime.MinValue;

        Singleton<AccountInfo>.instance.AddRewardables(json);
        Singleton<AccountInfo>.instance.ShowPopupRewardable();

        if (netCallback != null)
            netCallback((ErrorCode)result);

        ClearData();
    }
}
