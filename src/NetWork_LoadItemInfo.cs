/*
 * Loads the account's equipment: each entry of ItemInfo is parsed by RecvNetData.ReadItemData and
 * added to AccountInfo.Items under its uid, then the callback runs.
 */
using UnityEngine;

public class NetWork_LoadItemInfo : NetWork_Base
{
	public NetWork_LoadItemInfo()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOAD_ITEM_INFO;
	}

	public void Send()
	{
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{		
		JSONObject	Jsonpcaket = JSONObject.Create(Packet);
		
		int iResult = 0 ;
		Jsonpcaket.GetField(ref iResult, packet_string.result);
		
		if(iResult != 0)
		{
			ErrorResult((ErrorCode)iResult, null);
			return ;
		}
		
		////////////////////////////
		JSONObject	JsonItemInfo = Jsonpcaket.GetField(packet_string.ItemInfo);
		for(int i = 0; i < JsonItemInfo.Count; i++)
		{
			EquipmentInfo info = RecvNetData.ReadItemData(JsonItemInfo[i]);
			// Nothing in this request clears Items first, unlike the hero load, so existing
			// entries remain.
			Singleton<AccountInfo>.instance.Items.Add(info.uid, info);
		}
		
		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
		
		ClearData();
	}

}
