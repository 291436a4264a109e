/*
 * Buys another custom slot group for a hero with the chosen consume type. On success, the returned
 * group becomes the hero's MaxSlotCount. The reply then updates crystals and gold, and
 * UpdateMaxValue refreshes the account's limits. Rewardables are added and shown, and netCallback
 * is called.
 */
using UnityEngine;

//------------------------------------------------------------------------
// 아이템 커스텀 슬롯 확장 프로토콜
//------------------------------------------------------------------------
class NetWork_HeroItemSlotExpand : NetWork_Base
{
	public NetWork_HeroItemSlotExpand()
	{
		// 프로토콜 코드 설정
		packet_code = PacketCode.COMM_PROTOCOL_HERO_ITEM_SLOT_EXPAND;
	}

	public void Send(long hero_seq,eConsumeType consume_type)
	{
		// 패킷 데이터 추가
		packet.Add(packet_string.hero_seq, hero_seq);
        // The enum goes out as its int value.
        packet.Add(packet_string.consume_type, (int)consume_type);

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

        int group = 0;
		rv.GetField(ref group, packet_string.item_slot_group);

        long hero_seq = 0;
        rv.GetField(ref hero_seq, packet_string.hero_seq);

		if(Singleton<AccountInfo>.instance.Heroes.ContainsKey(hero_seq))
		{
			HeroInfo _hero = Singleton<AccountInfo>.instance.Heroes[hero_seq];
            // The item_slot_group in the reply is treated as the new maximum group count, not as a
            // selected group.
            _hero.MaxSlotCount = group;
        }

        RecvNetData.ReadCrystalInfo(rv);

		rv.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.gold);
		//Slot Up으로인한 사용 가능 슬롯 갯수 변경
		Singleton<AccountInfo>.instance.account.UpdateMaxValue();
		Singleton<AccountInfo>.instance.AddRewardables (rv);
		Singleton<AccountInfo>.instance.ShowPopupRewardable ();

		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
        ClearData();
	}
}
