/*
 * Resets a hero's skill points. On success, Recv updates the account's skill reset ticket count,
 * the hero's skill points and the four slot levels and ultimate level from the reply, then calls
 * netCallback.
 */
using UnityEngine;

//------------------------------------------------------------------------
// 스킬 점수 초기화 프로토콜
//------------------------------------------------------------------------
class NetWork_HeroSkillInit : NetWork_Base
{
	public NetWork_HeroSkillInit()
	{
		// 프로토콜 코드 설정
		packet_code = PacketCode.COMM_PROTOCOL_HERO_SKILL_INIT;
	}

	public void Send(long Target_hero_seq)
	{
		// 패킷 데이터 추가
		packet.Add(packet_string.hero_seq, Target_hero_seq);
		// 넷워크 전송
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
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

		// The ticket count is written straight into the account field.
		rv.GetField(ref Singleton<AccountInfo>.instance.account.SkillResetTicket, packet_string.after_skill_init_count );
		// 영웅 스킬 포인트
		int after_point = 0;
		rv.GetField(ref after_point, packet_string.after_skill_point );
		hInfo.skillPoint = after_point;

		int after_heroul = 0;
		rv.GetField(ref after_heroul, packet_string.after_ultimateskill_level);



		int[] after_skillLevels = new int[4];
		for(int i = 0; i < 4; ++i)
		{
			// sb is the inherited NetWork_Base builder; it is cleared before each key so earlier
			// text does not carry over.
			sb.Length = 0;
			sb.AppendFormat(packet_string.array_skill_level_, i + 1);
			rv.GetField(ref after_skillLevels[i], sb.ToString());
			sb.Length = 0;
		}
		// The reply's levels, normally the reset values, are applied without calling
		// ClearSkillLevel first.
		hInfo.ApplySkillLevel(after_skillLevels,after_heroul);

		if (netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
        ClearData();
	}
}
