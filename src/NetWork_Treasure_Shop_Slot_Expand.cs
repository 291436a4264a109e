/*
 * Expands the treasure shop, paying with the given consume type, then reloads the product list
 * from the reply. Recv updates crystals and gold, clears the shop and fills products by slot the
 * same way as NetWork_Treasure_Shop_Load, without reading a refresh time. Rewardables are added
 * and their popup shown before the callback.
 */
using System;

internal class NetWork_Treasure_Shop_Slot_Expand : NetWork_Base
{
	public NetWork_Treasure_Shop_Slot_Expand()
	{
		packet_code = PacketCode.COMM_PROTOCOL_TREASURE_SHOP_SLOT_EXPAND;
	}

	public void Send(eConsumeType consume_type)
	{
		// The enum is sent as its int value.
		packet.Add(packet_string.consume_type, (int)consume_type);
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
		json.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.gold);
		// TreasureShop.Clear runs here where the load reply uses NewListBuffer; the loop below
		// indexes ProductList after this call.
		Singleton<AccountInfo>.instance.TreasureShop.Clear();
		JSONObject products = json.GetField(packet_string.product_list);
		for (int i = 0; i < products.Count; i++)
		{
			short _slot = 0;
			products[i].GetField(ref _slot, packet_string.product_slot);
			// 1-based slot number; slot 1 fills ProductList[0].
			STreasureShopProduct sTreasureShopProduct = Singleton<AccountInfo>.instance.TreasureShop.ProductList[_slot - 1];
			sTreasureShopProduct.iSlotNum = _slot;
			short value = 0;
			products[i].GetField(ref value, packet_string.is_sell);
			sTreasureShopProduct.bIsBuy = Convert.ToBoolean(value);
			products[i].GetField(ref value, packet_string.is_sell);
			products[i].GetField(ref sTreasureShopProduct.iItemIndex, packet_string.item_index);
			int _value = 0;
			products[i].GetField(ref _value, packet_string.consume_type);
			sTreasureShopProduct.eConsume = (eConsumeType)_value;
			products[i].GetField(ref sTreasureShopProduct.iPrice, packet_string.price);
			ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(sTreasureShopProduct.iItemIndex);
			// Equipment items get an EquipmentInfo with uid 1; the main option value comes from
			// the local resource table by grade, enchant and option type.
			if (resItem.Type == ResItem.eType.Item)
			{
				sTreasureShopProduct.eInfo = new EquipmentInfo(1L, sTreasureShopProduct.iItemIndex);
				int _value2 = 0;
				products[i].GetField(ref _value2, packet_string.option_type_main);
				sTreasureShopProduct.eInfo.GetMainOption().SetOptionValue(_value2, Singleton<ResourceManager>.instance.GetItemMainStatValue(sTreasureShopProduct.eInfo.grade, sTreasureShopProduct.eInfo.enchant, (eITEMOPTION)_value2, false));
				// Each bonus option j reads its type and value under keys formatted with j + 1,
				// converting the value from double to float.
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
