/// <summary>
/// Claims a mail: sends the mail's index and the item or hero chosen for it (0 when the mail has no
/// choice). The reply carries the item received, the account's goods and the mail counts left.
/// </summary>
internal class NetWork_RecvMessage : NetWork_Base
{
	public NetWork_RecvMessage()
	{
		packet_code = PacketCode.COMM_PROTOCOL_RECV_MESSAGE;
	}

	public void Send(long message_index, int item_index)
	{
		packet.Add(packet_string.message_index, message_index);
		packet.Add(packet_string.item_index, item_index);

		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject JsonData = JSONObject.Create(Packet);

		int iResult = 0;
		JsonData.GetField(ref iResult, packet_string.result);

		if (iResult != 0)
		{
			ErrorResult((ErrorCode)iResult);
			return;
		}

		// The counts left in the three mail slots (messages, hearts, keys), as the mail box load gives them.
		JsonData.GetField(ref Singleton<AccountInfo>.instance.iMailMaxCount[0], packet_string.message_count);
		JsonData.GetField(ref Singleton<AccountInfo>.instance.iMailMaxCount[1], packet_string.message_heart_count);
		JsonData.GetField(ref Singleton<AccountInfo>.instance.iMailMaxCount[2], packet_string.message_key_count);
		JsonData.GetField(ref Singleton<AccountInfo>.instance.iMailTotalKeyCount, packet_string.total_key_count);

		int item_type = 0;
		JsonData.GetField(ref item_type, packet_string.recvitem_type);

		JSONObject recvitem_info = JsonData.GetField(packet_string.recvitem_info);

		ItemInfo itemInfo = RecvNetData.RecvItem((ResItem.eType)item_type, recvitem_info);

		// A lottery mail's draw stops on the item received and shows it; any other mail shows it here.
		if (Popup_DestinyRandomBox.isGambling)
		{
			Popup_DestinyRandomBox.instance.SetTargetIndex(itemInfo, eGetItemLoc.None);
		}

		if (itemInfo != null && !Popup_DestinyRandomBox.isGambling)
		{
			AccountInfo.ShowPopup_GetItem(itemInfo, null, eGetItemLoc.None, true);
		}

		RecvNetData.ReadGameKeyInfo(JsonData);
		RecvNetData.ReadBattleStoneInfo(JsonData);

		if (netCallback != null)
			netCallback((ErrorCode)iResult);

		ClearData();
	}
}
