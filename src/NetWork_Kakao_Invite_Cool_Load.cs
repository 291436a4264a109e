/// <summary>Loads the Kakao invites still cooling down (friends and group chats) and the day's invite counts.</summary>
internal class NetWork_Kakao_Invite_Cool_Load : NetWork_Base
{
	public NetWork_Kakao_Invite_Cool_Load() { packet_code = PacketCode.COMM_PROTOCOL_KAKAO_INVITE_COOL_LOAD; }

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
			ErrorResult((ErrorCode)result);
			return;
		}

		KakaoHandler kakao = Singleton<KakaoHandler>.instance;
		// All three counts are written in place on the shared KakaoHandler instance.
		json.GetField(ref kakao.totalInviteFriendCount, packet_string.friend_invite_count);
		json.GetField(ref kakao.todayInviteFriendCount, packet_string.friend_daily_invite_count);
		json.GetField(ref kakao.todayInviteGroupCount, packet_string.group_daily_invite_count);
		// The invited lists are cleared before they are refilled, so the handler ends up holding
		// exactly this reply's entries rather than a union with earlier loads.
		kakao.ClearInviteds();
		JSONObject friends = json.GetField(packet_string.friend_list);
		// Friend entries that are not JSON strings are skipped. Chat entries are read as integers
		// with no type check.
		for (int i = 0; friends != null && i < friends.Count; ++i)
			if (friends[i].type == JSONObject.Type.STRING)
				kakao.AddInvitedFriend(friends[i].str);
		JSONObject chats = json.GetField(packet_string.chat_list);
		for (int i = 0; chats != null && i < chats.Count; ++i)
			kakao.AddInvitedChat(chats[i].i);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
