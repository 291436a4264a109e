/*
 * Sends a hero evolution request built from a target hero, material heroes and two flags, and
 * applies the server's reply to the account. On success, Recv overwrites the target hero's index,
 * grade, level, exp, transcend level, skill points and skill levels with the values from the
 * reply. It then removes the listed material heroes and items, adds rewardables and updates the
 * pictorial. iPretranscendLevel is zeroed in Send and set from the hero just before its transcend
 * level is overwritten, so a caller can compare the old and new levels in its callback. An error
 * result stops Recv before any account state changes.
 */
using UnityEngine;
using System.Text;

//------------------------------------------------------------------------
// HeroEvolution 프로토콜
//------------------------------------------------------------------------

class NetWork_HeroEvolution : NetWork_Base
{
	/// <summary>
	/// Holds the hero's transcend level from before the last successful evolution; it stays 0 after
	/// Send until a successful Recv sets it.
	/// </summary>
	public int iPretranscendLevel;

	public NetWork_HeroEvolution()
	{
		// 프로토콜 코드 설정
		packet_code = PacketCode.COMM_PROTOCOL_HERO_EVOLUTION;
	}

	public void Send(long Target_hero_seq, long[] Material_Seq,int Random_Evolution = 0, int is_research = 0)
	{
		// The two flags go out as they are given; both default to 0.
		packet.Add(packet_string.hero_seq, Target_hero_seq);
		packet.Add(packet_string.random_evolution, Random_Evolution);
		packet.Add(packet_string.is_research, is_research);

		StringBuilder sb = Utility.Game.sharedSB;
		sb.Length = 0;

		// Only positive seqs get a key, and each key is numbered by its array position, so gaps
		// stay: {10, 0, 12} sends keys 1 and 3.
		for(int i=0; i < Material_Seq.Length;++i)
		{
			if(Material_Seq[i] > 0)
			{
				sb.AppendFormat(packet_string.array_hero_seq_, i + 1);
				packet.Add(sb.ToString(), Material_Seq[i]);
				sb.Length = 0;
			}
		}
		sb.Length = 0;
		// 넷워크 전송
		Singleton<NetWorkObject>.instance.Send(this);
		// A failed Recv returns before this field is set again, so after an error it still reads 0
		// and never keeps a value from an earlier evolution.
		iPretranscendLevel = 0;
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

		// The target comes from the reply, not from Send, and the indexer expects the hero to be
		// in Heroes already.
		long Target = -1;
		rv.GetField(ref Target, packet_string.hero_seq);
		HeroInfo hInfo = Singleton<AccountInfo>.instance.Heroes[Target];
		int after_Level = -1;
		int after_index = 0;
		int after_grade = -1;
		int after_exp = -1;
		int after_trans = -1;
        int after_point = -1;

		int after_skillultimatelevel = 0;

        // 변화한 테이블 반영
        rv.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.after_gold);
		rv.GetField(ref Singleton<AccountInfo>.instance.account.ExpPotion, packet_string.exp_potion);
		rv.GetField(ref after_index, packet_string.after_hero_index);
		rv.GetField(ref after_grade, packet_string.after_grade);
		rv.GetField(ref after_Level, packet_string.after_level);
		rv.GetField(ref after_exp, packet_string.after_exp);
		rv.GetField(ref after_trans, packet_string.after_trans_lv);
        rv.GetField(ref after_point, packet_string.after_skill_point);

        rv.GetField(ref after_skillultimatelevel, packet_string.after_ultimateskill_level);

        hInfo.heroIndex = after_index;
		hInfo.grade = after_grade;
		hInfo.level = after_Level;
		hInfo.exp = after_exp;
		// This must be read before the next line overwrites transcendLevel, or the previous level
		// is lost.
		iPretranscendLevel = hInfo.transcendLevel;
		hInfo.transcendLevel = after_trans;
        hInfo.skillPoint = after_point;

        // Recv does not declare sb, so this is the inherited NetWork_Base.sb, not the shared
        // builder Send used.
        sb.Length = 0;
		int[] after_skillLevels = new int[4];
		for(int i=0; i < 4;++i)
		{
			sb.AppendFormat(packet_string.array_skill_level_, i + 1);
			rv.GetField(ref after_skillLevels[i], sb.ToString());
			sb.Length = 0;
		}
		// The old levels are cleared first, so the hero is left with only the four levels and the
		// ultimate level from this reply.
		hInfo.ClearSkillLevel();
		hInfo.ApplySkillLevel(after_skillLevels,after_skillultimatelevel);
		
		// Exactly five deletion keys are read, whatever the number of materials; a zero or unknown
		// seq fails ContainsKey and is skipped.
		for(int i=0; i < 5; ++i)
		{
			sb.Length = 0;
			sb.AppendFormat(packet_string.array_del_hero_seq_, i + 1);
			long del_seq = 0;
			rv.GetField(ref del_seq, sb.ToString());
			if(Singleton<AccountInfo>.instance.Heroes.ContainsKey(del_seq))
			{
				Singleton<AccountInfo>.instance.Heroes.Remove(del_seq);
			}
		}
		int del_num = 0;
		rv.GetField(ref del_num, packet_string.delete_item_num);
		// Item deletions, unlike hero deletions, use the count the server sends, with keys 1 to
		// del_num.
		for(int i=0; i < del_num; ++i)
		{
			sb.Length = 0;
			sb.AppendFormat(packet_string.array_del_item_seq_, i + 1);
			long item_seq = 0;
			rv.GetField(ref item_seq, sb.ToString());
			if(Singleton<AccountInfo>.instance.Items.ContainsKey(item_seq))
			{
				// 아이템 삭제
				Singleton<AccountInfo>.instance.Items.Remove(item_seq);
			}
		}

		Singleton<AccountInfo>.instance.AddRewardables (rv);

		// This runs after the hero's fields have been updated, so the pictorial sees the evolved
		// state.
		Singleton<AccountInfo>.instance.Pictorial.SetAwaken (hInfo);

		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
        ClearData();
	}
}
