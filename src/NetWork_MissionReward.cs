using System.Collections.Generic;

/// <summary>
/// Claims a mission's reward, or with mission 0 the whole group's. The mission is marked rewarded;
/// a rewarded group leaves the list so the next group of its set comes forward.
/// </summary>
internal class NetWork_MissionReward : NetWork_Base
{
	int iGroupIndex = 0;
	int iMissionIndex = 0;

	public NetWork_MissionReward() { packet_code = PacketCode.COMM_PROTOCOL_MISSION_REWARD; }

	public void Send(int group_index, int mission_index)
	{
		iGroupIndex = group_index;
		iMissionIndex = mission_index;
		packet.Add(packet_string.mission_group_index, group_index);
		packet.Add(packet_string.mission_index, mission_index);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet);
		int result = 0;
		json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		MissionInfo missions = Singleton<AccountInfo>.instance.missionInfo;
		if (iMissionIndex == 0)
			missions.RemoveExpiredTimeLimitedGroups(new List<int> { iGroupIndex });
		else
		{
			MissionInfo.MissionGroup group = missions.GetMissionGroups().Find(g => g.index == iGroupIndex);
			MissionInfo.Mission mission = group == null ? null : group.GetMissions().Find(m => m.index == iMissionIndex);
			if (mission != null)
				mission.state = 1;
		}

		RecvNetData.ReadCrystalInfo(json);
		RecvNetData.ReadGameKeyInfo(json);
		json.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.now_gold);
		Singleton<AccountInfo>.instance.AddRewardables(json);
		Singleton<AccountInfo>.instance.ShowPopupRewardable();

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
