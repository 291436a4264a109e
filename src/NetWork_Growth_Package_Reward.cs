/// <summary>Claims the growth package reward of an account level; the reward comes back as rewardables.</summary>
internal class NetWork_Growth_Package_Reward : NetWork_Base
{
	public NetWork_Growth_Package_Reward() { packet_code = PacketCode.COMM_PROTOCOL_GROWTH_PACKAGE_REWARD; }

	/// <summary>
	/// Send stores the level because Recv needs it and reads no level from the reply.
	/// </summary>
	int iLevel = 0;

	public void Send(int level)
	{
		iLevel = level;
		packet.Add(packet_string.level, level);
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

		// The level is marked claimed only on success, before the rewards are added and the reward
		// popup is shown; a failed reply leaves it unmarked.
		Singleton<AccountInfo>.instance.package.DicGrowthAlreadyGet[iLevel] = true;
		RecvNetData.ReadCrystalInfo(json);
		Singleton<AccountInfo>.instance.AddRewardables(json);
		Singleton<AccountInfo>.instance.ShowPopupRewardable();

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
