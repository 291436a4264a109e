/*
 * Sends a mastery (stat growth) request for a hero and stores the result in
 * UIHeroMngState_Growup's static fields, which the UI reads. Recv updates the arcanum count and
 * the lucky stat. It fills the gap, old and new stat arrays, and applies the lucky stat, gaps and
 * new points to the hero. Rewardables are added and shown, and netCallback is called.
 */
using UnityEngine;

//------------------------------------------------------------------------
// 숙련 강화 프로토콜
//------------------------------------------------------------------------
class NetWork_HeroMastery : NetWork_Base
{
	public NetWork_HeroMastery()
	{
		// 프로토콜 코드 설정
		packet_code = PacketCode.COMM_PROTOCOL_HERO_MASTERY;
	}

	public void Send(long Target_hero_seq,int Express_Mastery = 1)
	{
		// 패킷 데이터 추가
		packet.Add(packet_string.hero_seq, Target_hero_seq);
		// Defaults to 1, meaning the request is sent in one go.
		packet.Add(packet_string.express_mastery, Express_Mastery); // 한방에 끝내는 여부
		// 넷워크 전송
		Singleton<NetWorkObject>.instance.Send(this);
	}
	
	public override void Recv(string Packet)
	{
		// The inherited builder is cleared first, so no text left from earlier use ends up in the
		// first key.
		sb.Length = 0;

		// 패킷 해석
		JSONObject rv = JSONObject.Create(Packet);

		int iResult = 0;
        // 결과값 처리
        rv.GetField(ref iResult, packet_string.result);

		if(iResult != (int)ErrorCode.ERROR_CODE_SUCCESS)
		{
			ErrorResult((ErrorCode)iResult);
			return;
		}

        long target = -1;
        rv.GetField(ref target, packet_string.hero_seq);
        HeroInfo hInfo = Singleton<AccountInfo>.instance.Heroes[target];

		rv.GetField(ref Singleton<AccountInfo>.instance.account.ArcanumCount, packet_string.after_arcanum);
		// This is written straight into a static UI field, so the UI sees the value even before
		// the callback runs.
		rv.GetField(ref UIHeroMngState_Growup.LuckyStat, packet_string.lucky);

		// The number of keys read depends on each static array's length; the server's key count
		// must match it.
		for(int i = 0; i < UIHeroMngState_Growup.StatPointGaps.Length; ++i)
		{
			sb.AppendFormat (packet_string.array_stat_slot_, i+1);
			rv.GetField(ref UIHeroMngState_Growup.StatPointGaps[i], sb.ToString());
			sb.Length = 0;
		}
		for(int i =0; i < UIHeroMngState_Growup.OldStatPoints.Length; ++i)
		{
			sb.AppendFormat (packet_string.array_stat_, i+1);
			rv.GetField(ref UIHeroMngState_Growup.OldStatPoints[i], sb.ToString());
			sb.Length = 0;
		}
		for(int i =0; i < UIHeroMngState_Growup.NewStatPoints.Length; ++i)
		{
			sb.AppendFormat (packet_string.array_after_stat_, i+1);
			rv.GetField(ref UIHeroMngState_Growup.NewStatPoints[i], sb.ToString());
			sb.Length = 0;
		}

		// The old stat points are read but not passed here; they are only left in the static
		// array, for the UI to use.
		hInfo.SetStatMasteryDatas (UIHeroMngState_Growup.LuckyStat, UIHeroMngState_Growup.StatPointGaps, UIHeroMngState_Growup.NewStatPoints);
		Singleton<AccountInfo>.instance.AddRewardables (rv);
		Singleton<AccountInfo>.instance.ShowPopupRewardable ();

		if (netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
        ClearData();
	}
}
