/*
 * Requests the war lobby for one guild and decodes the reply into two places. The Guards list on
 * this request is filled for every successful reply. The UIGuildWar screen and AccountInfo are
 * filled only when the requested guild is the player's own. ReadTime, ReadMembers and ReadLogs are
 * the shared decoders, and the two list readers clear their target first, so each reply replaces
 * earlier contents rather than appending to them. A non-zero result goes to ErrorResult before
 * anything is touched, and every successful path ends with the callback and ClearData.
 */
using System;

/// <summary>
/// Loads the guild war lobby: the war phase and times, the battlefield map, the guilds on it,
/// the guild's members, the attack and defence logs and the attack status table, all into the
/// guild war screen before its callback redraws it.
/// </summary>
class NetWork_GuildWar_LoadMainLobby : NetWork_Base
{
	public NetWork_GuildWar_LoadMainLobby() { packet_code = PacketCode.COMM_PROTOCOL_GUILDWAR_LOADMAINLOBBY; }

	/// <summary>The members of the last guild asked for: the guards of its war map.</summary>
	public readonly System.Collections.Generic.List<GuildWarMemberInfo> Guards = new System.Collections.Generic.List<GuildWarMemberInfo>();

	public void Send(long guild_seq)
	{
		packet.Add(packet_string.guild_seq, guild_seq);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	/// <summary>
	/// A missing or unparsable time comes back as DateTime.MinValue, so callers always receive a
	/// value.
	/// </summary>
	static DateTime ReadTime(JSONObject json, string key)
	{
		string buffer = string.Empty;
		json.GetField(ref buffer, key);
		DateTime dt;
		return DateTime.TryParse(buffer, out dt) ? dt : DateTime.MinValue;
	}

	public override void Recv(string Packet)
	{
		JSONObject root = JSONObject.Create(Packet, -2, false, false);
		int result = 0;
		root.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result, Packet);
			return;
		}

		UIGuildWar ui = (UIGuildWar)MainLobbyController.mc.GetUI(eUI.UI_GUILDWAR);
		AccountInfo account = AccountInfo.instance;
		// Guards is rebuilt before the guild check so a request about another guild still gets its
		// members; the guild that was asked about is read back from this request's own packet, not
		// from the reply.
		ReadMembers(root.GetField(packet_string.member_info), Guards);
		// Another guild's reply (a war map) brings only its guards; the player's own war state stays.
		if ((long)packet[packet_string.guild_seq] != account.guild.uid)
		{
			if (netCallback != null)
				netCallback((ErrorCode)result);
			ClearData();
			return;
		}

		int status = 0;
		root.GetField(ref status, packet_string.status);
		ui.GuildWarState = (UIGuildWar.EGuildWarState)status;
		root.GetField(ref ui.is_Applied, packet_string.is_apply);
		int map_index = 0;
		// The map changes only when map_index is present; otherwise the previous resMap stays.
		if (root.GetField(ref map_index, packet_string.map_index))
			ui.resMap = Singleton<ResourceManager>.instance.GetResMap(map_index);

		account.GW_ApplyStartTime = ReadTime(root, packet_string.apply_start_time);
		account.GW_ApplyEndTime = ReadTime(root, packet_string.apply_end_time);
		account.GW_EndTime = ReadTime(root, packet_string.end_time);

		int roll = 0;
		root.GetField(ref roll, packet_string.roll);
		account.account.GuildWarRoll = (eGuildWarRoll)roll;
		int last_att_count = 0;
		// The remaining count is derived only when last_att_count is present, as Max_Atk_Count
		// minus that value; a maximum of 5 with 2 reported leaves 3.
		if (root.GetField(ref last_att_count, packet_string.last_att_count))
			account.account.GuildWarRemainCount = UIGuildWar.Max_Atk_Count - last_att_count;

		// The guild list is emptied first and rebuilt in reply order; a missing guild_info leaves
		// it empty.
		ui.ListGuilds.Clear();
		JSONObject guilds = root.GetField(packet_string.guild_info);
		for (int i = 0; guilds != null && i < guilds.Count; ++i)
		{
			GuildCrestInfo g = new GuildCrestInfo();
			guilds[i].GetField(ref g.uid, packet_string.guild_seq);
			guilds[i].GetField(ref g.name, packet_string.guild_name);
			guilds[i].GetField(ref g.has_star, packet_string.star);
			guilds[i].GetField(ref g.steal_star, packet_string.steal_star);
			guilds[i].GetField(ref g.lose_star, packet_string.lose_star);
			guilds[i].GetField(ref g.power, packet_string.power);
			guilds[i].GetField(ref g.mark_index, packet_string.mark_pattern);
			guilds[i].GetField(ref g.bg_index, packet_string.mark_bg);
			guilds[i].GetField(ref g.line_index, packet_string.mark_outline);
			guilds[i].GetField(ref g.color_index, packet_string.mark_color);
			guilds[i].GetField(ref g.total_guard_attacked_count, packet_string.defence_count);
			ui.ListGuilds.Add(g);
		}

		// member_info is decoded a second time into new objects, so ListMembers and Guards never
		// share entries.
		ReadMembers(root.GetField(packet_string.member_info), ui.ListMembers);
		ReadLogs(root.GetField(packet_string.attack_log), ui.ListAttackLog);
		ReadLogs(root.GetField(packet_string.defence_log), ui.ListDefenceLog);

		// The status table is cleared before rebuilding so that rows from an earlier load do not
		// remain.
		ui.ClearGuildWarStatusTable();
		JSONObject table = root.GetField(packet_string.status_table);
		for (int i = 0; table != null && i < table.Count; ++i)
		{
			GuildWarStatusInfo info = new GuildWarStatusInfo();
			table[i].GetField(ref info.guildSequence, packet_string.guild_seq);
			JSONObject records = table[i].GetField(packet_string.record);
			for (int j = 0; records != null && j < records.Count; ++j)
			{
				GuildWarStatusInfo.Record r = new GuildWarStatusInfo.Record();
				records[j].GetField(ref r.guildSequence, packet_string.target_seq);
				records[j].GetField(ref r.attackCount, packet_string.count);
				records[j].GetField(ref r.lootingStarCount, packet_string.star);
				// Records are keyed by the target guild sequence, so a repeated target keeps only
				// its last record in that row.
				info.records[r.guildSequence] = r;
			}
			ui.AddGuildWarStatusInfo(info);
		}

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}

	/// <summary>
	/// A null members object yields an empty list, because the list is cleared before the loop
	/// checks for null.
	/// </summary>
	static void ReadMembers(JSONObject members, System.Collections.Generic.List<GuildWarMemberInfo> list)
	{
		list.Clear();
		for (int i = 0; members != null && i < members.Count; ++i)
		{
			GuildWarMemberInfo m = new GuildWarMemberInfo();
			members[i].GetField(ref m.uid, packet_string.user_seq);
			members[i].GetField(ref m.name, packet_string.nickname);
			members[i].GetField(ref m.hero_index, packet_string.leader_hero_index);
			int member_roll = 0;
			members[i].GetField(ref member_roll, packet_string.roll);
			m.roll = (eGuildWarRoll)member_roll;
			members[i].GetField(ref m.last_atk_count, packet_string.last_att_count);
			// Each member's remaining attacks use the same formula as the account's: Max_Atk_Count
			// minus last_atk_count.
			m.remain_atk_count = UIGuildWar.Max_Atk_Count - m.last_atk_count;
			members[i].GetField(ref m.power, packet_string.power);
			members[i].GetField(ref m.has_star, packet_string.star);
			members[i].GetField(ref m.get_star, packet_string.steal_star);
			members[i].GetField(ref m.lose_starByMe, packet_string.lose_star);
			members[i].GetField(ref m.defence_count, packet_string.defence_count);
			list.Add(m);
		}
	}

	/// <summary>
	/// Logs are rebuilt in reply order, and each time goes through ReadTime, so a bad record_time
	/// becomes DateTime.MinValue.
	/// </summary>
	static void ReadLogs(JSONObject logs, System.Collections.Generic.List<GuildWarLogInfo> list)
	{
		list.Clear();
		for (int i = 0; logs != null && i < logs.Count; ++i)
		{
			GuildWarLogInfo log = new GuildWarLogInfo();
			logs[i].GetField(ref log.is_win, packet_string.win);
			logs[i].GetField(ref log.user, packet_string.nickname);
			logs[i].GetField(ref log.other_guild_name, packet_string.guild_name);
			logs[i].GetField(ref log.other_user, packet_string.target_nickname);
			logs[i].GetField(ref log.get_star, packet_string.star);
			logs[i].GetField(ref log.remained_star, packet_string.remain_star);
			logs[i].GetField(ref log.is_special, packet_string.is_special);
			logs[i].GetField(ref log.is_collector, packet_string.is_collector);
			log.log_time = ReadTime(logs[i], packet_string.record_time);
			list.Add(log);
		}
	}
}
