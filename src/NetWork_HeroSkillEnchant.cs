/*
 * Raises the level of one hero skill slot by spending skill points. On success, Recv sets the
 * hero's remaining skill points and applies the four slot levels and the ultimate level from the
 * reply. Rewardables are added and shown, and netCallback is called.
 */
using UnityEngine;
using System.Text;

//------------------------------------------------------------------------
// 영웅 스킬 강화 프로토콜
//------------------------------------------------------------------------

class NetWork_HeroSkillEnchant : NetWork_Base
{
	public NetWork_HeroSkillEnchant()
	{
		// 프로토콜 코드 설정
		packet_code = PacketCode.COMM_PROTOCOL_HERO_SKILL_ENCHANT;
	}

	public void Send(long Target_hero_seq,int Skill_Slot,int SkillUpCount)
	{
		// 패킷 데이터 추가
		packet.Add(packet_string.hero_seq, Target_hero_seq);
		packet.Add(packet_string.skill_slot,Skill_Slot);
		// SkillUpCount is sent as the number of skill points to spend.
		packet.Add(packet_string.use_skill_point,SkillUpCount);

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

		if (iResult != (int)ErrorCode.ERROR_CODE_SUCCESS)
		{
			ErrorResult((ErrorCode)iResult);
			return;
		}

		long target = -1;
		rv.GetField(ref target, packet_string.hero_seq);
		HeroInfo hInfo = Singleton<AccountInfo>.instance.Heroes[target];

		int after_point = 0;
		rv.GetField (ref after_point, packet_string.after_skill_point);
		hInfo.skillPoint = after_point;

		StringBuilder sb = Utility.Game.sharedSB;
		sb.Length = 0;
		
		int after_heroul = 0;
		rv.GetField(ref after_heroul, packet_string.after_ultimateskill_level);
		

		// The reply gives absolute levels for all four slots, with keys 1 to 4, not only for the
		// slot that was enchanted.
		int[] after_skillLevels = new int[4];
		for(int i=0; i < 4;++i)
		{
			sb.AppendFormat(packet_string.array_skill_level_, i + 1);
			rv.GetField(ref after_skillLevels[i], sb.ToString());
			sb.Length = 0;
		}
		// Unlike evolution, ClearSkillLevel is not called first, so the levels are applied on top
		// of the hero's current ones.
		hInfo.ApplySkillLevel (after_skillLevels,after_heroul);



		Singleton<AccountInfo>.instance.AddRewardables (rv);
		Singleton<AccountInfo>.instance.ShowPopupRewardable ();



		if (netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
        ClearData();
	}
}
