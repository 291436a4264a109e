/// <summary>
/// Buys the shop product in the given slot and applies the new balances and the received item.
/// </summary>
internal class NetWork_Treasure_Shop_Buy : NetWork_Base
{
	public NetWork_Treasure_Shop_Buy()
	{
		packet_code = PacketCode.COMM_PROTOCOL_TREASURE_SHOP_BUY;
	}

	public void Send(int product_slot)
	{
		packet.Add(packet_string.product_slot, product_slot);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject jSONObject = JSONObject.Create(Packet);
		int _result = 0;
		jSONObject.GetField(ref _result, packet_string.result);
		if (_result != 0)
		{
			ErrorResult((ErrorCode)_result);
			return;
		}
		RecvNetData.ReadCrystalInfo(jSONObject);
		jSONObject.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.gold);
		int _item = 0;
		jSONObject.GetField(ref _item, packet_string.item_type);
		JSONObject field = jSONObject.GetField(packet_string.item_info);
		RecvNetData.RecvItem((ResItem.eType)_item, field);
		RecvNetData.ReadGameKeyInfo(jSONObject);
		RecvNetData.ReadBattleStoneInfo(jSONObject);
		// Rewardables are added before the popup is shown, so the popup includes this purchase.
		Singleton<AccountInfo>.instance.AddRewardables(jSONObject);
		Singleton<AccountInfo>.instance.ShowPopupRewardable();
		if (netCallback != null)
		{
			netCallback((ErrorCode)_result);
		}
		ClearData();
	}
}
