/// <summary>
/// Opens the guild gift box. Stores the next open time, shows the gift and applies any other
/// rewards in the reply.
/// </summary>
internal class NetWork_Guild_GiftBox : NetWork_Base
{
	public NetWork_Guild_GiftBox() { packet_code = PacketCode.COMM_PROTOCOL_GUILD_GIFTBOX; }
	
	
	public void Send()
    {
        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
	{
		JSONObject recv_json = JSONObject.Create(Packet);

		int result = 0;
		recv_json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		string versionStr = string.Empty;
		recv_json.GetField(ref versionStr, packet_string.giftbox_cooltime);
		// If the cooldown text does not parse as a date, the open time becomes DateTime.MaxValue,
		// so the box reads as not yet openable.
		if (System.DateTime.TryParse(versionStr, out Singleton<AccountInfo>.instance.guild.DtGiftBoxOpenTime) == false)
		{
			Singleton<AccountInfo>.instance.guild.DtGiftBoxOpenTime = System.DateTime.MaxValue;
		}

		JSONObject jsonGift = recv_json.GetField(packet_string.gift);
		if (jsonGift != null)
		{
			int item_type = 0;
			jsonGift.GetField(ref item_type, packet_string.item_type);
			JSONObject jsonItemInfo = jsonGift.GetField(packet_string.item_info);
			ItemInfo itemInfo = RecvNetData.RecvItem((ResItem.eType)item_type, jsonItemInfo);
			// The popup is shown only when RecvItem yields an item for the given type.
			if (itemInfo != null)
			{
				AccountInfo.ShowPopup_GetItem(itemInfo, null, eGetItemLoc.GuildBox);
			}
		}

		// 특정 아이템의 경우 recv_json.GetField("item_info")로 처리하지 않는다.
		RecvNetData.ReadGameKeyInfo(recv_json);
		// Keys and battle stones are read from the top level of the reply rather than from the
		// gift's item_info.
		RecvNetData.ReadBattleStoneInfo(recv_json);
		Singleton<AccountInfo>.instance.AddRewardables(recv_json);
		Singleton<AccountInfo>.instance.ShowPopupRewardable();

		if (netCallback != null)
			netCallback((ErrorCode)result);
        
		ClearData();
    }
}
