/// <summary>
/// Hands a store receipt to the server, which checks it with the store. Only the server's success
/// reply adds what was bought (the goods and rewards it lists).
/// </summary>
internal class NetWork_GoogleReceipt : NetWork_Base
{
	public NetWork_GoogleReceipt() { packet_code = PacketCode.WEB_PROTOCOL_BILLING_RECEIPT_GOOGLE; }

	public void Send(string packageName, string productId, string purchaseToken, string orderId, string payload, bool bRestore)
	{
		packet.Add(packet_string.package_name, packageName);
		packet.Add(packet_string.product_id, productId);
		packet.Add(packet_string.purchase_token, purchaseToken);
		packet.Add(packet_string.order_id, orderId);
		packet.Add(packet_string.payload, payload);
		packet.Add(packet_string.is_restore, bRestore ? 1 : 0);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet);
		int result = 0;
		json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result, Packet);
			return;
		}

		RecvNetData.ReadCrystalInfo(json);
		json.GetField(ref Singleton<AccountInfo>.instance.account.iMileage, packet_string.mileage);
		Singleton<AccountInfo>.instance.AddRewardables(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
