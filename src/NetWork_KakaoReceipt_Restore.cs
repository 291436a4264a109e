/// <summary>Asks the server to restore the purchases it has on record for a Kakao user.</summary>
internal class NetWork_KakaoReceipt_Restore : NetWork_Base
{
	public NetWork_KakaoReceipt_Restore() { packet_code = PacketCode.WEB_PROTOCOL_BILLING_RECEIPT_KAKAO_RESTORE; }

	public void Send(string serviceUserId)
	{
		packet.Add(packet_string.service_user_id, serviceUserId);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	/// <summary>
	/// On success the account's crystals are read from the reply and its rewardables added; on a
	/// non-zero result the raw packet goes to ErrorResult and the callback is not called.
	/// </summary>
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
		Singleton<AccountInfo>.instance.AddRewardables(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
