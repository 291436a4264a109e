/*
 * Loads the treasure-dungeon entry data. Recv copies the player's current and highest level for
 * each dungeon into the account's stage arrays. It then rebuilds NetDataManager.FriendList and
 * FriendStageList from the friends array, so the friend at index n has its dungeon levels at index
 * n of FriendStageList. Send posts nothing beyond the packet code.
 */
using System.Collections.Generic;

internal class NetWork_TreasureDungeon_Enter : NetWork_Base
{
	public NetWork_TreasureDungeon_Enter()
	{
		packet_code = PacketCode.COMM_PROTOCOL_TREASUREDUNGEON_ENTER;
	}

	public void Send()
	{
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet);
		int _result = 0;
		json.GetField(ref _result, packet_string.result);
		if (_result != 0)
		{
			ErrorResult((ErrorCode)_result);
			return;
		}
		JSONObject myDungeons = json.GetField(packet_string.my_tdg_info);
		// Covers every entry except the last; entry i fills index i of both arrays using keys
		// formatted with i + 1.
		for (int i = 0; i < myDungeons.Count - 1; i++)
		{
			sb.Length = 0;
			sb.AppendFormat(packet_string.array_dg_type_level_, i + 1);
			myDungeons[i].GetField(ref Singleton<AccountInfo>.instance.stage.treasureStage[i], sb.ToString());
			sb.Length = 0;
			sb.AppendFormat(packet_string.array_dg_type_max_level_, i + 1);
			myDungeons[i].GetField(ref Singleton<AccountInfo>.instance.stage.treasureClearedStage[i], sb.ToString());
		}
		sb.Length = 0;
		sb.Length = 0;
		// The last slot of treasureStage comes from entry 3 under the level key formatted with 10.
		sb.AppendFormat(packet_string.array_dg_type_level_, 10);
		myDungeons[3].GetField(ref Singleton<AccountInfo>.instance.stage.treasureStage[Singleton<AccountInfo>.instance.stage.treasureStage.Length - 1], sb.ToString());
		// Both lists are created on first use and cleared otherwise, so each reply fully replaces
		// the previous friends.
		if (NetDataManager.FriendList == null)
		{
			NetDataManager.FriendList = new List<FriendInfo_Simple>();
		}
		else
		{
			NetDataManager.FriendList.Clear();
		}
		if (NetDataManager.FriendStageList == null)
		{
			NetDataManager.FriendStageList = new List<int[]>();
		}
		else
		{
			NetDataManager.FriendStageList.Clear();
		}
		JSONObject friends = json.GetField(packet_string.friend_tdg_info);
		for (int j = 0; j < friends.Count; j++)
		{
			FriendInfo_Simple friendInfo_Simple = new FriendInfo_Simple();
			friends[j].GetField(ref friendInfo_Simple.uid, packet_string.user_seq);
			friends[j].GetField(ref friendInfo_Simple.db_index, packet_string.db_index);
			friends[j].GetField(ref friendInfo_Simple.nickName, packet_string.nickname);
			friends[j].GetField(ref friendInfo_Simple.AccountLevel, packet_string.level);
			friends[j].GetField(ref friendInfo_Simple.heroIndex, packet_string.leader_hero_index);
			friends[j].GetField(ref friendInfo_Simple.heroGrade, packet_string.leader_hero_grade);
			friends[j].GetField(ref friendInfo_Simple.heroLevel, packet_string.leader_hero_level);
			int _value = 0;
			friends[j].GetField(ref _value, packet_string.leader_hero_trans);
			friends[j].GetField(ref friendInfo_Simple.heroDeathKnightLevel, packet_string.leader_deathknight_floor);
			// A fresh array per friend, sized like the player's treasureStage and filled for keys
			// 1 up to its length. The last slot is then overwritten from the key formatted with
			// 10: with four slots, keys 1 to 4 are read and slot 3 is re-read from key 10.
			int[] dungeonLevels = new int[Singleton<AccountInfo>.instance.stage.treasureStage.Length];
			for (int k = 0; k < dungeonLevels.Length; k++)
			{
				sb.Length = 0;
				sb.AppendFormat(packet_string.array_dg_type_level_, k + 1);
				friends[j].GetField(ref dungeonLevels[k], sb.ToString());
				sb.Length = 0;
			}
			sb.Length = 0;
			sb.AppendFormat(packet_string.array_dg_type_level_, 10);
			friends[j].GetField(ref dungeonLevels[dungeonLevels.Length - 1], sb.ToString());
			NetDataManager.FriendList.Add(friendInfo_Simple);
			NetDataManager.FriendStageList.Add(dungeonLevels);
		}
		if (netCallback != null)
		{
			netCallback((ErrorCode)_result);
		}
		ClearData();
	}
}
