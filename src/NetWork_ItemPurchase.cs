/// <summary>
/// Buys a shop product with in-game goods (a name change carries the new name). The reply carries
/// the goods left, the item bought and the product's new buy count and cooldown.
/// </summary>
internal class NetWork_ItemPurchase : NetWork_Base
{
	/// <summary>
	/// The product id is kept from Send so the reply can update every shop entry with that id.
	/// </summary>
	int iProductID = 0;
	string strInput = string.Empty;

	public NetWork_ItemPurchase() { packet_code = PacketCode.COMM_PROTOCOL_ITEM_PURCHASE; }

	public void Send(int product_id, string input)
	{
		iProductID = product_id;
		// A null input goes out as an empty string, which Recv treats as no new name.
		strInput = input ?? string.Empty;
		packet.Add(packet_string.index, product_id);
		packet.Add(packet_string.text, strInput);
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

		AccountInfo account = Singleton<AccountInfo>.instance;
		RecvNetData.ReadCrystalInfo(json);
		json.GetField(ref account.account.Gold, packet_string.gold);
		json.GetField(ref account.account.Arenapoint, packet_string.arena_point);
		json.GetField(ref account.account.Raidpoint, packet_string.raid_point);
		json.GetField(ref account.account.Checkpoint, packet_string.check_point);
		RecvNetData.ReadGameKeyInfo(json);
		RecvNetData.ReadBattleStoneInfo(json);

		int itemType = 0;
		json.GetField(ref itemType, packet_string.item_type);
		ItemInfo item = RecvNetData.RecvItem((ResItem.eType)itemType, json.GetField(packet_string.item_info));
		// A name change is applied locally only for a Nickname or Guildname item with a non-empty
		// input; other items leave the input unused.
		if ((ResItem.eType)itemType == ResItem.eType.Nickname && strInput.Length > 0)
			account.account.Nickname = strInput;
		else if ((ResItem.eType)itemType == ResItem.eType.Guildname && strInput.Length > 0)
			account.guild.name = strInput;
		// While the draw screen runs, the item bought is the one it stops on.
		if (Popup_DestinyRandomBox.isGambling && item != null)
			Popup_DestinyRandomBox.instance.SetTargetIndex(item, eGetItemLoc.None);

		// When shop_info is missing or JSON null, the shop lists keep their old buy counts and
		// cooldowns.
		JSONObject product = json.GetField(packet_string.shop_info);
		if (product != null && !product.IsNull)
		{
			SProductInfo bought = RecvNetData.ReadShopProductInfo(product);
			// All lists are scanned without stopping at the first match, so a product listed in
			// several tabs gets the same count and cooldown.
			foreach (System.Collections.Generic.List<SProductInfo> list in Popup_Shop.instance.ListProduct)
				foreach (SProductInfo info in list)
					if (info.iProductID == iProductID)
					{
						info.iBuyCount = bought.iBuyCount;
						info.CoolTime = bought.CoolTime;
					}
		}

		account.AddRewardables(json);
		// Rewards are always added, but the reward popup is skipped while the draw screen runs,
		// since that screen shows the item itself.
		if (!Popup_DestinyRandomBox.isGambling)
			account.ShowPopupRewardable();

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
