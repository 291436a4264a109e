/*
 * Seals or unseals an item. Recv sets isSeal from the echoed value and recomputes the main option
 * with the new seal state, because the stat value depends on it. An unseal reply updates the
 * unseal count and a seal reply updates gold. If the item is missing, only the counters change.
 */
using UnityEngine;
using System;

//------------------------------------------------------------------------
// 아이템 봉인 프로토콜
//------------------------------------------------------------------------
class NetWork_HeroItemSeal : NetWork_Base
{
	public NetWork_HeroItemSeal()
	{
		// 프로토콜 코드 설정
		packet_code = PacketCode.COMM_PROTOCOL_HERO_ITEM_SEAL;
	}

	public void Send(long item_seq, int is_seal)
	{
		// 패킷 데이터 추가
		packet.Add(packet_string.item_seq, item_seq);
		packet.Add(packet_string.seal, is_seal);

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

		long item_seq = 0;
		rv.GetField(ref item_seq, packet_string.item_seq);

		int is_seal = 0;
		rv.GetField (ref is_seal, packet_string.seal);

        //마스터 데이터 변경
		if(Singleton<AccountInfo>.instance.Items.ContainsKey(item_seq))
		{
            // isSeal is set first because the recompute below reads it back through Checkseal.
            Singleton<AccountInfo>.instance.Items[item_seq].isSeal = (is_seal > 0);
            bool Checkseal = Singleton<AccountInfo>.instance.Items[item_seq].isSeal;
            int MainOption = Convert.ToInt32(Singleton<AccountInfo>.instance.Items[item_seq].GetMainOption().option);
            //봉인 해제 후 강화메인 옵션값 적용
            Singleton<AccountInfo>.instance.Items[item_seq].GetMainOption().SetOptionValue(MainOption,Singleton<ResourceManager>.instance.GetItemMainStatValue(Singleton<AccountInfo>.instance.Items[item_seq].grade,Singleton<AccountInfo>.instance.Items[item_seq].enchant, (eITEMOPTION)MainOption ,Checkseal));
		}

		// 0 means unseal: the remaining unseal count is updated; any other value updates gold.
		if(is_seal == 0)
		{
			rv.GetField(ref Singleton<AccountInfo>.instance.account.EquipmentUnsealCount, packet_string.unseal_item);
		}
		else
		{
			rv.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.gold);
		}

		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
        ClearData();
	}
}
