/*
 * Sets or clears a hero's hold flag. Send posts the hero seq and the hold value; a successful Recv
 * sets IsHoldHero from the values the server echoes, where any value above 0 means held, and then
 * calls netCallback.
 */
using UnityEngine;

//------------------------------------------------------------------------
// 영웅 홀드 프로토콜
//------------------------------------------------------------------------

class NetWork_HeroHold : NetWork_Base
{
	public NetWork_HeroHold()
	{
		// 프로토콜 코드 설정
		packet_code = PacketCode.COMM_PROTOCOL_HEROHODL;
	}

	public void Send(long hero_seq,int hold)
	{
		// 패킷 데이터 추가
		packet.Add(packet_string.target_hero, hero_seq);
		packet.Add(packet_string.hold, hold);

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

		long heroSeq = 0;
		int holdData = 0;
		rv.GetField (ref heroSeq, packet_string.target_hero);
		rv.GetField (ref holdData, packet_string.hold);

		// The seq and hold value come from the reply, not from Send, and the indexer expects the
		// hero to be present in Heroes.
		Singleton<AccountInfo>.instance.Heroes [heroSeq].IsHoldHero = holdData > 0;

		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
        ClearData();
	}
}
