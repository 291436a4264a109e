/// <summary>Claims a quest's reward for one level; the screen moves the quest on, the reward comes back as rewardables.</summary>
internal class NetWork_QuestReward : NetWork_Base
{
	public NetWork_QuestReward() { packet_code = PacketCode.COMM_PROTOCOL_QUEST_REWARD; }

	public void Send(int quest_index, int quest_level)
	{
		packet.Add(packet_string.quest_index, quest_index);
		packet.Add(packet_string.quest_level, quest_level);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	/// <summary>
	/// A non-zero result goes to ErrorResult and returns before any state changes, so the callback
	/// here only hears success.
	/// </summary>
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

		// Crystals, keys and gold are read as the totals the server now holds, then the
		// rewardables are added and shown in the reward popup before the callback runs.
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
