/*
 * Switches a hero to another custom equipment slot group. On success, the hero's SlotNum is set to
 * the returned group and all eight slots are refilled from the item seqs in the reply. If the hero
 * is not found, nothing changes and netCallback still runs.
 */
using UnityEngine;
using System.Text;

//------------------------------------------------------------------------
// 아이템 커스텀 슬롯 변경 프로토콜
//------------------------------------------------------------------------
class NetWork_HeroItemSlotChange : NetWork_Base
{
	public NetWork_HeroItemSlotChange()
	{
		// 프로토콜 코드 설정
		packet_code = PacketCode.COMM_PROTOCOL_HERO_ITEM_SLOT_CHANGE;
	}

	public void Send(long hero_seq, int item_slot_group)
	{
		// 패킷 데이터 추가
		packet.Add(packet_string.hero_seq, hero_seq);
		packet.Add(packet_string.item_slot_group, item_slot_group);

		// 넷워크 전송
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject rv = JSONObject.Create(Packet);

		int iResult = 0;
		// 결과값 처리
		rv.GetField(ref iResult, packet_string.result);
		
		if (iResult != (int)ErrorCode.ERROR_CODE_SUCCESS)
		{
			ErrorResult((ErrorCode)iResult);
			return;
		}

		long hero_seq = 0;
        int group = 0;
		// 변화한 테이블 반영
		rv.GetField (ref hero_seq, packet_string.hero_seq);
        rv.GetField (ref group, packet_string.item_slot_group);

		if(Singleton<AccountInfo>.instance.Heroes.ContainsKey(hero_seq))
		{
			// 영웅 아이템 슬롯 채움
			HeroInfo _hero = Singleton<AccountInfo>.instance.Heroes[hero_seq];
			_hero.SlotNum = group;

			// Recv uses the inherited builder, not the shared one used by the other handlers.
			StringBuilder sb = NetWork_Base.sb;
			// Keys 1 to 8 map to eITEMSLOT values 1 to 8. A missing key leaves equid_seq at 0, and
			// AddEquipment is still called with that 0.
			for(int i=0; i<8; ++i)
			{
				sb.Length = 0;
				sb.AppendFormat(packet_string.array_item_seq_, i + 1);

				long equid_seq = 0;
				rv.GetField(ref equid_seq, sb.ToString());
                _hero.AddEquipment((eITEMSLOT)(i + 1), equid_seq, group);
			}
		}

		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
        ClearData();
	}
}
