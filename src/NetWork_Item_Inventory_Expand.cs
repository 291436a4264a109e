/// <summary>Buys more equipment inventory slots, as NetWork_Hero_Inventory_Expand buys hero slots.</summary>
internal class NetWork_Item_Inventory_Expand : NetWork_Base
{
	public NetWork_Item_Inventory_Expand() { packet_code = PacketCode.COMM_PROTOCOL_ITEM_INVENTORY_EXPAND; }

	/// <summary>
	/// The consume type is sent as its int value.
	/// </summary>
	public void Send(eConsumeType consume_type)
	{
		packet.Add(packet_string.consume_type, (int)consume_type);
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

		// Crystals, gold and the expand count are all overwritten from the reply, so the server's
		// figures replace any amount spent locally.
		RecvNetData.ReadCrystalInfo(json);
		json.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.gold);
		json.GetField(ref Singleton<AccountInfo>.instance.account.ItemExpandCount, packet_string.item_expand_count);
		// This runs after ItemExpandCount is written, so it sees the count the server returned.
		Singleton<AccountInfo>.instance.account.UpdateMaxValue();
		// Rewardables are added before ShowPopupRewardable is called, the same order the other
		// reward replies use.
		Singleton<AccountInfo>.instance.AddRewardables(json);
		Singleton<AccountInfo>.instance.ShowPopupRewardable();

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
