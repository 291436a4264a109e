/// <summary>Collects a finished resource research; what it made comes back as the item and rewardables.</summary>
internal class NetWork_Resource_Research_Reward : NetWork_Base
{
	public NetWork_Resource_Research_Reward() { packet_code = PacketCode.COMM_PROTOCOL_RESOURCE_RESEARCH_REWARD; }

	public void Send(int item_index)
	{
		packet.Add(packet_string.item_index, item_index);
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

		// item_type defaults to 0 when absent, and the cast picks which ResItem.eType RecvItem
		// reads item_info as.
		int itemType = 0;
		json.GetField(ref itemType, packet_string.item_type);
		RecvNetData.RecvItem((ResItem.eType)itemType, json.GetField(packet_string.item_info));
		// The reply's rewardables are added to the account before the popup is requested, and both
		// happen before netCallback runs, so the callback sees the updated account.
		Singleton<AccountInfo>.instance.AddRewardables(json);
		Singleton<AccountInfo>.instance.ShowPopupRewardable();

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
