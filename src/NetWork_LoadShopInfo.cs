/*
 * Sends the device OS type, then on success empties every shop tab list in Popup_Shop and refills
 * the tabs from the reply. It sorts the lists before firing the callback.
 */
using UnityEngine;

class NetWork_LoadShopInfo : NetWork_Base
{
	public NetWork_LoadShopInfo()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOAD_SHOP_INFO;
	}

	public void Send()
	{
		int os_tpye = DeviceInfo.osType;
		packet.Add(packet_string.os_type, 		os_tpye);
		Singleton<NetWorkObject>.instance.Send( this );
	}
	
	public override void Recv(string Packet)
	{
		JSONObject jsonRecv = JSONObject.Create(Packet);
		
		int nNetResult = 0;
		jsonRecv.GetField( ref nNetResult , packet_string.result );
		if (nNetResult != 0)
		{
			ErrorResult((ErrorCode)nNetResult);
			return;
		}

		for(int i=0; i<Popup_Shop.instance.ListProduct.Length; i++)
		{
			//탭별 리스트 초기화
			Popup_Shop.instance.ListProduct[i].Clear();
		}
		
		JSONObject jsonDataList = jsonRecv.GetField( packet_string.shop_info );
		for(int i=0; i<jsonDataList.Count; i++)
		{
			SProductInfo info = RecvNetData.ReadShopProductInfo(jsonDataList[i]);
			if( null == info )
				continue;

			// Category1 is 1-based, so category 1 goes to ListProduct[0]. Products that
			// ReadShopProductInfo rejects as null are skipped.
			Popup_Shop.instance.ListProduct[info.resShop.Category1 - 1].Add(info);
		}

		Popup_Shop.instance.SortProductList();

		if(netCallback != null)
		{
			netCallback((ErrorCode)nNetResult);
		}
		ClearData();
	}
}
