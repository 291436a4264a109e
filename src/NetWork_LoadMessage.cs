/*
 * Loads a page of mailbox messages into a caller-supplied List<SMailBoxItem>, held in
 * NetDataManager.ListMailBoxItem between Send and Recv. Recv first stores the three mailbox
 * maximum counts and the total key count on AccountInfo. It then appends each message not already
 * in the list and clears the shared reference before the callback.
 */
using UnityEngine;
using System.Collections.Generic;

internal class NetWork_LoadMessage : NetWork_Base
{
	public NetWork_LoadMessage()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOAD_MESSAGE;
	}

	public void Send(int bheart, int page, List<SMailBoxItem> List)
	{
		packet.Add(packet_string.bheart, bheart);
		// Both values go to the server unchanged, while the list itself is kept only for Recv.
		packet.Add(packet_string.page, page);

		NetDataManager.ListMailBoxItem = List;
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
		
		////////////////////////////////

		JSONObject Json_Message  = Jsonpcaket.GetField(packet_string.message);
		Json_Message.GetField(ref Singleton<AccountInfo>.instance.iMailMaxCount[0], packet_string.message_count);
		Json_Message.GetField(ref Singleton<AccountInfo>.instance.iMailMaxCount[1], packet_string.message_heart_count);
		Json_Message.GetField(ref Singleton<AccountInfo>.instance.iMailMaxCount[2], packet_string.message_key_count);

		Json_Message.GetField(ref Singleton<AccountInfo>.instance.iMailTotalKeyCount, packet_string.total_key_count);

		JSONObject Json_MessageList = Json_Message.GetField(packet_string.message_list);
		for(int i = 0; i < Json_MessageList.Count; i++)
		{
			long index = 0;
			Json_MessageList[i].GetField(ref index, packet_string.message_index);

			// 예외처리. 우편리스트에 메일이 존재할 경우 추가하지않는다.
			if(IsExistMail(index) == true) continue; 

			// Duplicates are matched by message_index against entries already in the list,
			// including ones added earlier in this same loop, so an index repeated within one page
			// is kept once.
			SMailBoxItem mailInfo = new SMailBoxItem();
			mailInfo.iIndex = index;

			Json_MessageList[i].GetField(ref mailInfo.iCategory, packet_string.category);
			Json_MessageList[i].GetField(ref mailInfo.iItemIndex, packet_string.item_index);
			Json_MessageList[i].GetField(ref mailInfo.iSub_value, packet_string.sub_value);
			Json_MessageList[i].GetField(ref mailInfo.strMessage, packet_string.msg);
			Json_MessageList[i].GetField(ref mailInfo.strSenderNickname, packet_string.send_nickname);
			Json_MessageList[i].GetField(ref mailInfo.iSendHeroIndex, packet_string.send_hero_index);
			string expire_time = string.Empty;
			Json_MessageList[i].GetField(ref expire_time, packet_string.vaild_time);
			if (!System.DateTime.TryParse(expire_time, out mailInfo.DTExpireTime)) {
				mailInfo.DTExpireTime = System.DateTime.MinValue;
			}

			NetDataManager.ListMailBoxItem.Add(mailInfo);
		}

		// Releasing the shared slot also makes IsExistMail return false until the next Send.
		NetDataManager.ListMailBoxItem = null;

		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
		
		ClearData();
	}

	// 우편함 리스트에 해당 우편정보가 존재하는지 조회
	private bool IsExistMail(long iMailIndex)
	{
		// Linear scan over the shared list for each incoming message; a null or empty list reports
		// no match.
		if(NetDataManager.ListMailBoxItem == null || NetDataManager.ListMailBoxItem.Count <= 0)
			return false;

		for (int i = 0; i < NetDataManager.ListMailBoxItem.Count; i++) 
		{
			if (NetDataManager.ListMailBoxItem [i].iIndex != iMailIndex)
				continue;

			return true;
		}
		return false;
	}

}
