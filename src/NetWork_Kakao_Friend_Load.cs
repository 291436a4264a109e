/// <summary>Asks which of the given Kakao friends play the game; each one the server knows becomes a game friend.</summary>
internal class NetWork_Kakao_Friend_Load : NetWork_Base
{
	public NetWork_Kakao_Friend_Load() { packet_code = PacketCode.COMM_PROTOCOL_KAKAO_FRIEND_LOAD; }

	/// <summary>
	/// An empty array sends a count of 0 and no id keys.
	/// </summary>
	public void Send(long[] kakao_ids)
	{
		packet.Add(packet_string.count, kakao_ids.Length);
		for (int i = 0; i < kakao_ids.Length; ++i)
		{
			// Ids are keyed with 1-based suffixes. Each id is also registered with KakaoHandler as
			// requested before the send, so the handler holds the whole request even when the
			// reply lists only some of the ids.
			packet.Add(Utility.Game.AppendForamtString(packet_string.array_kakao_id_, i + 1), kakao_ids[i]);
			Singleton<KakaoHandler>.instance.AddRequestLoadFriend(kakao_ids[i]);
		}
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

		JSONObject list = json.GetField(packet_string.friend_list);
		// Only ids returned in friend_list become game friends; ids that were sent but are absent
		// from the reply are not added here. A missing list adds no friends.
		for (int i = 0; list != null && i < list.Count; ++i)
		{
			// Each reply row creates a new KakaoGameFriend with only its id set.
			KakaoGameFriend friend = new KakaoGameFriend();
			list[i].GetField(ref friend.id, packet_string.kakao_id);
			Singleton<KakaoHandler>.instance.AddKakaoGameFriend(friend);
		}

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
