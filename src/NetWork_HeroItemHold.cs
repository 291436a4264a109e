/*
 * Sets or clears the hold flag on an item or on a whole set. Recv reads the item seq, hold value
 * and set flag from the reply. With the set flag on, every item in GetEquipDatasCheckTutorial()
 * that has the same setNumber and grade as the target gets the flag. Otherwise only the target
 * item changes. If the seq is not in Items, nothing changes but netCallback still runs.
 */
using UnityEngine;

//------------------------------------------------------------------------
// 아이템 홀드 프로토콜
//------------------------------------------------------------------------

class NetWork_HeroItemHold : NetWork_Base
{
	public NetWork_HeroItemHold()
	{
		// 프로토콜 코드 설정
		packet_code = PacketCode.COMM_PROTOCOL_HERO_ITEM_HOLD;
	}

	public void Send(long item_seq,int hold, int is_set = 0)
	{
		// 패킷 데이터 추가
		packet.Add(packet_string.item_seq, item_seq);
		packet.Add(packet_string.hold, hold);
		packet.Add(packet_string.is_set, is_set);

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

        long itemSeq = 0;
		int holdData = 0;
        int is_set = 0;
        rv.GetField(ref itemSeq, packet_string.item_seq);
		rv.GetField(ref holdData, packet_string.hold);
        rv.GetField(ref is_set, packet_string.is_set);

        EquipmentInfo eInfo = null;

        if (Singleton<AccountInfo>.instance.Items.ContainsKey(itemSeq))
        {
            eInfo = Singleton<AccountInfo>.instance.Items[itemSeq];
        }

        if (eInfo != null)
        {
            int grade = eInfo.grade;
            int setNumber = eInfo.setNumber;

            // Example: the target has set 3 and grade 5, so every listed item with set 3 and grade
            // 5 gets isHold; a set-3 item of grade 4 is left unchanged.
            if (is_set > Global.OFF)
            {
                // Items are matched in the collection this call returns, which is not necessarily
                // Items; the target itself is changed only if it appears there.
                var def = Singleton<AccountInfo>.instance.GetEquipDatasCheckTutorial();
                foreach (var item in def)
                {
                    if ((item.Value.setNumber == setNumber) && (item.Value.grade == grade))
                    {
                        item.Value.isHold = (holdData > 0);
                    }
                }
            }
            else
            {
                eInfo.isHold = (holdData > 0);
            }
        }

		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
        ClearData();
	}
}
