/*
 * Sends a summon for the given guild and, on success, rewrites the cached big boss state in place.
 * The heart count, status, zone, boss index and start time come from the reply, and the finder is
 * set to the local player. GuildInfo.SetBigBossSummonState then runs, and any
 * ChangeBigBossStatusNoti listener is invoked before the request's own callback.
 */
using System;

/// <summary>Summons the guild's big boss, paid from the guild's hearts; the reply carries the new boss state.</summary>
internal class NetWork_GuildBigBoss_Recall : NetWork_Base
{
	public NetWork_GuildBigBoss_Recall() { packet_code = PacketCode.COMM_PROTOCOL_GUILDBIGBOSS_RECALL; }

	public void Send(long guild_seq)
	{
		packet.Add(packet_string.guild_seq, guild_seq);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet, -2, false, false);
		int result = 0;
		json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		GuildInfo guild = AccountInfo.instance.guild;
		json.GetField(ref guild.heartCount, packet_string.now_guild_heart);

		// Status defaults to Open when the reply has no boss_status.
		int status = (int)SBigBossInfo.eStatus.Open;
		json.GetField(ref status, packet_string.boss_status);
		guild.BigBossInfo.Status = (SBigBossInfo.eStatus)status;
		json.GetField(ref guild.BigBossInfo.iContinent, packet_string.boss_zone);
		json.GetField(ref guild.BigBossInfo.iBossIndex, packet_string.boss_index);
		string dt = string.Empty;
		json.GetField(ref dt, packet_string.start_time);
		// A missing or unparsable start_time falls back to the current server time, and the summon
		// time copies whichever value results.
		if (!DateTime.TryParse(dt, out guild.BigBossInfo.DtTime))
			guild.BigBossInfo.DtTime = AccountInfo.ServerTime;
		guild.BigBossSummonTime = guild.BigBossInfo.DtTime;
		guild.BigBossInfo.FinderSeq = Singleton<NetWorkObject>.instance.m_UserSeq;
		guild.BigBossInfo.FinderName = AccountInfo.instance.account.Nickname;
		guild.SetBigBossSummonState();
		if (AccountInfo.ChangeBigBossStatusNoti != null)
			AccountInfo.ChangeBigBossStatusNoti.Invoke();

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
