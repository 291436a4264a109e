/*
 * Requests one round's battle log for a league rank, grade and group, and remembers the round and
 * group on Send. On a zero result, Recv overwrites iCurRound and iGroupNum from the reply and
 * clears the shared ArenaCupDatas.ListBattleLogItem. It then appends one ArenaCupBattleItem per
 * battle_log row, with both sides' heroes read by ReadHeroes. netCallback runs only after the list
 * is complete.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Loads the battles of one winners cup round and group into ArenaCupDatas.ListBattleLogItem. The
/// round and group of the last request stay in iCurRound and iGroupNum for the log popup.
/// </summary>
internal class NetWork_WinnersCup_Battle_Log : NetWork_Base
{
	/// <summary>
	/// Set by Send and replaced by the reply's round and group_num when the reply carries them.
	/// </summary>
	public int iCurRound = 0;
	public int iGroupNum = 0;

	public NetWork_WinnersCup_Battle_Log() { packet_code = PacketCode.COMM_PROTOCOL_WINNERSCUP_BATTLE_LOG; }

	public void Send(int league_rank, int league_grade, int group_num, int round)
	{
		iCurRound = round;
		iGroupNum = group_num;
		packet.Add(packet_string.league_rank, league_rank);
		packet.Add(packet_string.league_grade, league_grade);
		packet.Add(packet_string.group_num, group_num);
		packet.Add(packet_string.round, round);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	/// <summary>
	/// A null hero list yields an empty array, and fields a hero lacks stay 0.
	/// </summary>
	static ArenaCupUserInfo.SHeroInfo[] ReadHeroes(JSONObject heroes)
	{
		List<ArenaCupUserInfo.SHeroInfo> list = new List<ArenaCupUserInfo.SHeroInfo>();
		for (int h = 0; heroes != null && h < heroes.Count; ++h)
		{
			int index = 0, slot = 0, grade = 0, level = 0, dk = 0;
			heroes[h].GetField(ref index, packet_string.hero_index);
			heroes[h].GetField(ref slot, packet_string.position);
			heroes[h].GetField(ref grade, packet_string.grade);
			heroes[h].GetField(ref level, packet_string.level);
			heroes[h].GetField(ref dk, packet_string.deathknight_floor);
			list.Add(new ArenaCupUserInfo.SHeroInfo(index, slot, grade, level, dk));
		}
		return list.ToArray();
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

		json.GetField(ref iCurRound, packet_string.round);
		json.GetField(ref iGroupNum, packet_string.group_num);
		List<ArenaCupBattleItem> log = Singleton<ArenaCupDatas>.instance.ListBattleLogItem;
		// The list is shared through the singleton and emptied in place, so holders of it see the
		// old rows vanish before the new ones arrive.
		log.Clear();
		JSONObject list = json.GetField(packet_string.battle_log);
		for (int i = 0; list != null && i < list.Count; ++i)
		{
			JSONObject row = list[i];
			ArenaCupBattleItem item = new ArenaCupBattleItem();
			row.GetField(ref item.atkUserName, packet_string.nickname);
			row.GetField(ref item.defUserName, packet_string.target_nickname);
			item.atkHeroes = ReadHeroes(row.GetField(packet_string.hero_list));
			item.defHeroes = ReadHeroes(row.GetField(packet_string.target_hero));
			row.GetField(ref item.atkKillCount, packet_string.killcount);
			// Each side's death count comes from count and target_count, alongside killcount and
			// target_killcount.
			row.GetField(ref item.atkDeathCount, packet_string.count);
			row.GetField(ref item.defKillCount, packet_string.target_killcount);
			row.GetField(ref item.defDeathCount, packet_string.target_count);
			row.GetField(ref item.isAtkWin, packet_string.win);
			// is_newrecord and point are read as sent; nothing here compares them to a held best.
			row.GetField(ref item.isBestPoint, packet_string.is_newrecord);
			row.GetField(ref item.point, packet_string.point);
			string time = string.Empty;
			row.GetField(ref time, packet_string.record_time);
			// An empty or unparsable record_time becomes DateTime.MinValue.
			if (!DateTime.TryParse(time, out item.dtBattleTime))
				item.dtBattleTime = DateTime.MinValue;
			log.Add(item);
		}

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
