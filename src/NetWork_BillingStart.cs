/// <summary>
/// Asks the server to open a purchase of an in-game product. The reply says whether the shop is
/// open; nothing is paid here, the purchase is settled only by the receipt check.
/// </summary>
internal class NetWork_BillingStart : NetWork_Base
{
	public enum eMarket_type { NONE = 0, GOOGLE_MARKET = 1, APPLE_MARKET = 2, ONE_STORE = 3 }

	/// <summary>The store this build buys through; sent with the world selection too.</summary>
	public static eMarket_type current_market = eMarket_type.GOOGLE_MARKET;

	public NetWork_BillingStart() { packet_code = PacketCode.COMM_PROTOCOL_BILLING_START; }

	public void Send(eMarket_type market, int product_id)
	{
		current_market = market;
		packet.Add(packet_string.market_type, (int)market);
		packet.Add(packet_string.product_id, product_id);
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

		int is_open = 0;
		json.GetField(ref is_open, packet_string.is_open);
		Singleton<InAppBillingHandler>.instance.isOpen = is_open > 0;
		string url = string.Empty;
		json.GetField(ref url, packet_string.url);
		if (!string.IsNullOrEmpty(url))
			Singleton<InAppBillingHandler>.instance.itemDeliveryUrl = url;

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
