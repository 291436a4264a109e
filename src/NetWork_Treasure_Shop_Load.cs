/*
 * Loads the treasure shop. Recv reads crystals, sets the next refresh time and allocates a new
 * product buffer. It fills products by slot, building equipment info with main and bonus options
 * for equipment items, then adds rewardables and shows their popup before the callback.
 */
using System;

internal class NetWork_Treasure_Shop_Load : NetWork_Base
{
	public NetWork_Treasure_Shop_Load()
	{
		packet_code = PacketCode.COMM_PROTOCOL_TREASURE_SHOP_LOAD;
	}

	/// <summary>
	/// is_manual defaults to 0 and is sent as given.
	/// </summary>
	public void Send(int is_manual = 0)
	{
		packet.Add(packet_string.is_manual, is_manual);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet);
		int _result = 0;
		json.GetField(ref _result, packet_string.result);
		if (_result != 0)
		{
			ErrorResult((ErrorCode)_result);
			return;
		}
		RecvNetData.ReadCrystalInfo(json);
		string input = string.Empty;
		json.GetField(ref input, packet_string.init_time);
		// An unparsable init_time yields DateTime.MaxValue, meaning no scheduled refresh.
		if (!DateTime.TryParse(input, out Singleton<AccountInfo>.instance.TreasureShop.DtNextRefreshTime))
		{
			Singleton<AccountInfo>.instance.TreasureShop.DtNextRefreshTime = DateTime.MaxValue;
		}
		// The guard is needed because adding minutes to DateTime.MaxValue throws. Otherwise the
		// refresh minutes are added: 10:00 with 60 minutes gives 11:00.
		if (Singleton<AccountInfo>.instance.TreasureShop.DtNextRefreshTime != DateTime.MaxValue)
			Singleton<AccountInfo>.instance.TreasureShop.DtNextRefreshTime = Singleton<AccountInfo>.instance.TreasureShop.DtNextRefreshTime.AddMinutes(Singleton<ResourceManager>.instance.GetResTreasureShop().iRefreshMinute);
		// Runs before the loop below reads from ProductList.
		Singleton<AccountInfo>.instance.TreasureShop.NewListBuffer();
		JSONObject products = json.GetField(packet_string.product_list);
		for (int i = 0; i < products.Count; i++)
		{
			short _slot = 0;
			products[i].GetField(ref _slot, packet_string.product_slot);
			// Slot numbers are 1-based, so slot 1 maps to ProductList[0]; a slot of 0 or past the
			// end of the list would throw.
			STreasureShopProduct sTreasureShopProduct = Singleton<AccountInfo>.instance.TreasureShop.ProductList[_slot - 1];
			sTreasureShopProduct.iSlotNum = _slot;
			short value = 0;
			products[i].GetField(ref value, packet_string.is_sell);
			// Any nonzero is_sell marks the product as bought.
			sTreasureShopProduct.bIsBuy = Convert.ToBoolean(value);
			products[i].GetField(ref value, packet_string.is_sell);
			products[i].GetField(ref sTreasureShopProduct.iItemIndex, packet_string.item_index);
			int _value = 0;
			products[i].GetField(ref _value, packet_string.consume_type);
			sTreasureShopProduct.eConsume = (eConsumeType)_value;
			products[i].GetField(ref sTreasureShopProduct.iPrice, packet_string.price);
			ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(sTreasureShopProduct.iItemIndex);
			// Only equipment items get an EquipmentInfo, with a fixed uid of 1. Its main option
			// value is computed locally from grade, enchant and the option type sent.
			if (resItem.Type == ResItem.eType.Item)
			{
				sTreasureShopProduct.eInfo = new EquipmentInfo(1L, sTreasureShopProduct.iItemIndex);
				int _value2 = 0;
				products[i].GetField(ref _value2, packet_string.option_type_main);
				sTreasureShopProduct.eInfo.GetMainOption().SetOptionValue(_value2, Singleton<ResourceManager>.instance.GetItemMainStatValue(sTreasureShopProduct.eInfo.grade, sTreasureShopProduct.eInfo.enchant, (eITEMOPTION)_value2, false));
				// Bonus option keys are 1-based; each value arrives as a double and is stored as a
				// float.
				for (int j = 0; j < EquipmentInfo.NumBonusOption; j++)
				{
					int _value3 = 0;
					double _value4 = 0.0;
					sb.AppendFormat(packet_string.array_option_type_, j + 1);
					products[i].GetField(ref _value3, sb.ToString());
					sb.Length = 0;
					sb.AppendFormat(packet_string.array_option_value_, j + 1);
					products[i].GetField(ref _value4, sb.ToString());
					sb.Length = 0;
					sTreasureShopProduct.eInfo.GetBonusOption(j).SetOptionValue(_value3, (float)_value4);
				}
			}
		}
		Singleton<AccountInfo>.instance.AddRewardables(json);
		Singleton<AccountInfo>.instance.ShowPopupRewardable();
		if (netCallback != null)
		{
			netCallback((ErrorCode)_result);
		}
		ClearData();
	}
}
