/*
 * Loads the arena defence history and rebuilds AccountInfo's arena history list from it, with one
 * SArenaHistoryInfo per record in server order. The list is cleared only after a successful
 * result, so an error leaves the previous history in place. A successful reply without a record
 * array leaves the list empty.
 */
using UnityEngine;
using System;

internal class NetWork_Defence_Record_Load : NetWork_Base {
	public NetWork_Defence_Record_Load() {
		packet_code = PacketCode.COMM_PROTOCOL_DEFENCE_RECORD_LOAD;
	}

	public void Send() {
		NetWorkObject.instance.Send(this);
	}

	public override void Recv(string Packet) {
		JSONObject recvData = JSONObject.Create(Packet, -2, false, false);

		Int32 result = 0;
		recvData.GetField(ref result, packet_string.result);

		if (result != (int)ErrorCode.NONE) {
			ErrorResult((ErrorCode)result);
			return;
		}

		// Clearing happens before reading, so records from an earlier load never mix with the new
		// ones.
		AccountInfo.instance.Arena.ListHistory.Clear();

		JSONObject jsonRecord = recvData.GetField(packet_string.record);

		if (jsonRecord != null) {
			for (int i = 0; i < jsonRecord.Count; i++) {
				SArenaHistoryInfo stHistory = new SArenaHistoryInfo();
				Int32 league_grade = 0;
				String record_time = String.Empty;

				jsonRecord[i].GetField(ref stHistory.HistoryIndex, packet_string.defence_index);
				jsonRecord[i].GetField(ref stHistory.UserSeq, packet_string.user_seq);
				jsonRecord[i].GetField(ref stHistory.DbIndex, packet_string.db_index);

				jsonRecord[i].GetField(ref stHistory.iHeroIndex, packet_string.hero_index);
				jsonRecord[i].GetField(ref stHistory.iHeroGrade, packet_string.hero_grade);
				jsonRecord[i].GetField(ref stHistory.iHeroLevel, packet_string.hero_level);

				int trans = 0;
				jsonRecord[i].GetField(ref trans, packet_string.trans);

				Int32 deathKnightLevel = 0;
				jsonRecord[i].GetField(ref deathKnightLevel, packet_string.deathknight_floor);
				stHistory.iHeroDeathKnightLevel = deathKnightLevel;

				jsonRecord[i].GetField(ref league_grade, packet_string.league_grade);
				// The grade is narrowed to a byte before the enum cast, so only its low eight bits
				// count: 257 becomes 1.
				stHistory.eLeague = (ResArenaLeague.eLeague)((byte)league_grade);

				jsonRecord[i].GetField(ref stHistory.iLevel, packet_string.level);
				jsonRecord[i].GetField(ref stHistory.strNickName, packet_string.nickname);
				jsonRecord[i].GetField(ref stHistory.strGuildName, packet_string.guildname);

				jsonRecord[i].GetField(ref stHistory.iTrophyCount, packet_string.league_point);
				jsonRecord[i].GetField(ref stHistory.iAtkCount, packet_string.attack_point);
				jsonRecord[i].GetField(ref stHistory.iDefCount, packet_string.defence_point);

				jsonRecord[i].GetField(ref record_time, packet_string.record_time);

				// An unparsable time falls back to 99 hours before the current server time, so the
				// record reads as an older entry instead of carrying a default date.
				if (!DateTime.TryParse(record_time, out stHistory.DtRecordTime))
					stHistory.DtRecordTime = AccountInfo.ServerTime.AddHours(-99);

				jsonRecord[i].GetField(ref stHistory.bRevengeSuccess, packet_string.revenge);
				jsonRecord[i].GetField(ref stHistory.bDefenceSuccess, packet_string.win);

				Int32 iPoint = 0;
				jsonRecord[i].GetField(ref iPoint, packet_string.point);
				// Only the size of the point change is stored, so -15 and 15 both give 15. Whether
				// the defence won has to come from bDefenceSuccess.
				stHistory.iGetTrophyCount = Math.Abs(iPoint);

				jsonRecord[i].GetField(ref stHistory.iBanHeroIndex, packet_string.ban_pick);

				AccountInfo.instance.Arena.ListHistory.Add(stHistory);
			}
		}

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
