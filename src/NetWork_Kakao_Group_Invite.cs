/// <summary>Records an invite sent to a Kakao group chat, which the server counts against the day's limit.</summary>
internal class NetWork_Kakao_Group_Invite : NetWork_Base
{
	public NetWork_Kakao_Group_Invite() { packet_code = PacketCode.COMM_PROTOCOL_KAKAO_GROUP_INVITE; }

	public void Send(long chat_id)
	{
		packet.Add(packet_string.chat_id, chat_id);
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

		json.GetField(ref Singleton<KakaoHandler>.instance.todayInviteGroupCount, packet_string.group_daily_invite_count);
		Singleton<AccountInfo>.instance.AddRewardables(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
