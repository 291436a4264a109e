/// <summary>Closes a purchase the server has already confirmed, and takes the account's goods back.</summary>
internal class NetWork_BillingEnd : NetWork_Base
{
	public NetWork_BillingEnd() { packet_code = PacketCode.COMM_PROTOCOL_BILLING_END; }

	public void Send()
	{
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet);
		int result = 0;
		json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			// The raw reply goes to HandlingError along with the code.
			ErrorResult((ErrorCode)result, Packet);
			return;
		}

		// The reply carries the account's new totals, which replace crystals, gold and mileage
		// instead of being added to them.
		RecvNetData.ReadCrystalInfo(json);
		json.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.now_gold);
		json.GetField(ref Singleton<AccountInfo>.instance.account.iMileage, packet_string.mileage);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
