/*
 * Requests the treasure hell ranking and stores it. The player's own best floor and time go into
 * the account's stage data, and the ranking entries are rebuilt into
 * NetDataManager.TreasureHellRankList and sorted. Send posts a fixed type of 10; Recv falls back
 * to -1 and NoData when the player has no record.
 */
using System.Collections.Generic;

public class NetWork_TreasureDungeonRank : NetWork_Base
{
	/// <summary>
	/// Time stored when the player has no record: ten billion.
	/// </summary>
	public const long NoData = 10000000000L;

	public NetWork_TreasureDungeonRank()
	{
		packet_code = PacketCode.COMM_PROTOCOL_TREASUREDUNGEON_RANK;
	}

	public void Send()
	{
		// Type value sent under the treasuredungeon key.
		int _type = 10;
		packet.Add(packet_string.treasuredungeon, _type);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet);
		int _result = 0;
		json.GetField(ref _result, packet_string.result);
		if (_result != 0)
		{
			ErrorResult((ErrorCode)_result, Packet);
			return;
		}
		JSONObject ranking = json.GetField(packet_string.treasuredungeon);
		// A reply without the ranking object leaves the stage data and the list untouched, but the
		// callback still runs.
		if (ranking != null)
		{
			JSONObject myRecord = ranking.GetField(packet_string.my_tdg_info);
			if (myRecord != null && !myRecord.IsNull)
			{
				myRecord.GetField(ref Singleton<AccountInfo>.instance.stage.treasureHellClearedStage, packet_string.floor);
				myRecord.GetField(ref Singleton<AccountInfo>.instance.stage.treasureHellClearedTime, packet_string.time);
			}
			else
			{
				// Without a record, floor -1 and time NoData mark the absence.
				Singleton<AccountInfo>.instance.stage.treasureHellClearedStage = -1;
				Singleton<AccountInfo>.instance.stage.treasureHellClearedTime = NoData;
			}
			// The list is created on first use and cleared on every reply, so a reply without an
			// info array leaves it empty rather than holding the previous ranking.
			if (NetDataManager.TreasureHellRankList == null)
			{
				NetDataManager.TreasureHellRankList = new List<TreasureHellRankInfo>();
			}
			NetDataManager.TreasureHellRankList.Clear();
			JSONObject ranks = ranking.GetField(packet_string.info);
			if (ranks != null && !ranks.IsNull)
			{
				for (int i = 0; i < ranks.Count; i++)
				{
					TreasureHellRankInfo treasureHellRankInfo = new TreasureHellRankInfo();
					ranks[i].GetField(ref treasureHellRankInfo.iRank, packet_string.rank);
					ranks[i].GetField(ref treasureHellRankInfo.UserSeq, packet_string.user_seq);
					ranks[i].GetField(ref treasureHellRankInfo.DbIndex, packet_string.db_index);
					ranks[i].GetField(ref treasureHellRankInfo.iHeroIndex, packet_string.hero_index);
					ranks[i].GetField(ref treasureHellRankInfo.iHeroGrade, packet_string.hero_grade);
					ranks[i].GetField(ref treasureHellRankInfo.iHeroLevel, packet_string.hero_level);
					ranks[i].GetField(ref treasureHellRankInfo.iHeroDeathKnightLevel, packet_string.deathknight_floor);
					ranks[i].GetField(ref treasureHellRankInfo.iLevel, packet_string.level);
					ranks[i].GetField(ref treasureHellRankInfo.strNickName, packet_string.nickname);
					ranks[i].GetField(ref treasureHellRankInfo.strGuildName, packet_string.guildname);
					ranks[i].GetField(ref treasureHellRankInfo.iFloor, packet_string.floor);
					ranks[i].GetField(ref treasureHellRankInfo.lTime, packet_string.time);
					NetDataManager.TreasureHellRankList.Add(treasureHellRankInfo);
				}
				// Entries are sorted with TreasureHellRankInfo.SortRank after all are added, so
				// the order they arrive in does not matter.
				NetDataManager.TreasureHellRankList.Sort(TreasureHellRankInfo.SortRank);
			}
		}
		if (netCallback != null)
		{
			netCallback((ErrorCode)_result);
		}
		ClearData();
	}
}
