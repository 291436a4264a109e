/// <summary>Redeems a coupon code; what it grants comes back as rewards (usually to the mailbox).</summary>
internal class NetWork_CouponUse : NetWork_Base
{
	public NetWork_CouponUse() { packet_code = PacketCode.COMM_PROTOCOL_COUPON_USE; }

	public void Send(string coupon)
	{
		packet.Add(packet_string.coupon, coupon);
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

		AccountInfo.instance.AddRewardables(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
