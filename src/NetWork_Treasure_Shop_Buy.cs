/// <summary>
/// Buys one treasure shop product by slot number. Recv applies the reply to crystals, gold, the
/// received item, game keys and battle stones, then adds rewardables and shows their popup, all
/// before the caller's callback runs.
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
		JSONObject json = JSONObject.Create(Packet);
		int _result = 0;
		json.GetField(ref _result, packet_string.result);
		if (_result != 0)
		{
			ErrorResult((ErrorCode)_result);
			return;
		}
		RecvNetData.ReadCrystalInfo(json);
		json.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.gold);
		int _item = 0;
		json.GetField(ref _item, packet_string.item_type);
		JSONObject itemInfo = json.GetField(packet_string.item_info);
		RecvNetData.RecvItem((ResItem.eType)_item, itemInfo);
		RecvNetData.ReadGameKeyInfo(json);
		RecvNetData.ReadBattleStoneInfo(json);
		Singleton<AccountInfo>.instance.AddRewardables(json);
		Singleton<AccountInfo>.instance.ShowPopupRewardable();
		if (netCallback != null)
		{
			netCallback((ErrorCode)_result);
		}
		ClearData();
	}
}
