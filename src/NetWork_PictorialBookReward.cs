/// <summary>Claims a pictorial book reward: a hero group's awakening reward (kind 0) or its death knight reward (kind 1).</summary>
internal class NetWork_PictorialBookReward : NetWork_Base
{
	/// <summary>
	/// Send stores its arguments so that Recv, which gets only the reply, knows which reward to
	/// mark as taken.
	/// </summary>
	int iGroupID = 0;
	int iAwaken = 0;
	int iKind = 0;

	public NetWork_PictorialBookReward() { packet_code = PacketCode.COMM_PROTOCOL_PICTORIAL_BOOK_REWARD; }

	public void Send(int group_id, int awaken, int reward_kind)
	{
		iGroupID = group_id;
		iAwaken = awaken;
		iKind = reward_kind;
		packet.Add(packet_string.hero_group_id, group_id);
		packet.Add(packet_string.awaken_state, awaken);
		packet.Add(packet_string.reward_type, reward_kind);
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

		// Only kind 1 marks the death knight reward. Any other kind value marks the awakening
		// reward for the stored group and awaken state.
		if (iKind == 1)
			Singleton<AccountInfo>.instance.Pictorial.SetTakeReward_DeathKnight(iGroupID);
		else
			Singleton<AccountInfo>.instance.Pictorial.SetTakeReward(iGroupID, iAwaken);
		// Crystals and rewardables are read after the reward is marked, whatever the kind.
		RecvNetData.ReadCrystalInfo(json);
		Singleton<AccountInfo>.instance.AddRewardables(json);
		Singleton<AccountInfo>.instance.ShowPopupRewardable();

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
