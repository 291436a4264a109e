/*
 * Loads hero combine state. Send passes an event id and the client language. Recv first applies
 * the completion time to the account's HeroCombineEx cool-time, then writes each formula's
 * completion count into the matching table combine item. Finally it hands the whole packet to
 * RecvNetData.ReadEventHeroCombine.
 */
using UnityEngine;

public class NetWork_LoadHeroCombine : NetWork_Base
{
	public NetWork_LoadHeroCombine()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOAD_HERO_COMBINE;
	}

	public void Send(int combine_event_id = 0)
	{
		packet.Add( packet_string.event_id, combine_event_id );

        packet.Add( packet_string.lang_type, (int)Utility.Game.LanguageConfig );

		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{		
		JSONObject	jsonpacket = JSONObject.Create(Packet);
		
		int iResult = 0 ;
		jsonpacket.GetField(ref iResult, packet_string.result);
		
		if(iResult != 0)
		{
			// Unlike the other load requests here, the raw packet is passed on to ErrorResult.
			ErrorResult((ErrorCode)iResult, Packet);
			return ;
		}
				
		//SC_LOAD_HERO_COMBINE_RESULT
		
		////////////////////////////////////////
		//해당 합성 정보에서, 필요한 정보인 합성 완료시간을 먼저 파싱해서 설정해준다.
		//합성 완료시간은 '문서명:time' 에서 조달가능하다.
		
		System.DateTime dtCompleteLimitTime = System.DateTime.Now;
		
		string time = string.Empty;
		jsonpacket.GetField( ref time, packet_string.time );
		
		if(false == System.DateTime.TryParse(time, out dtCompleteLimitTime)) // 문자열을 DateTime 포멧으로 변경해준다.
			dtCompleteLimitTime = System.DateTime.MaxValue; // 파싱이 되지 않으면 최대치시간으로 셋팅하는데, 이렇게 하는 이유는 파싱되지 않아 비정상상태가 되었는데 합성가능시간까지 도달하기때문이다.
		else
			Singleton<AccountInfo>.instance.HeroCombineEx.UpdateCombineInfoByCoolTime( dtCompleteLimitTime ); //목록 갱신
		
		/////////////////////////////
		
		JSONObject json = jsonpacket.GetField(packet_string.hero_combline_info);
		for(int i = 0; i < json.Count; i++)
		{
			int formula_index = 0;
			json[i].GetField(ref formula_index, packet_string.formula_index);
			
			int complete_count = 0;
			json[i].GetField(ref complete_count, packet_string.complete_count);
			
			// Keys are built from the Table data type, the formula index and 0, so only
			// table-based combine items are updated; a key with no item is skipped.
			int combineKey = HeroCombineInfoEx.CalcIndex(ResHeroCombineItem.EDataType.Table, formula_index, 0);
			HeroCombineItem combineItem = Singleton<AccountInfo>.instance.HeroCombineEx.GetHeroCombineItem(combineKey);
			if(null != combineItem)
			{
				// complete_count replaces the stored count rather than adding to it.
				combineItem.iCompleteCount = complete_count;
			}
		}

		RecvNetData.ReadEventHeroCombine(jsonpacket);

		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
		
		ClearData();
	}

}
