/*
 * Carries a death knight contract to the server and applies the outcome locally: Send writes the
 * target, death knight and material sequence numbers into the packet and hands the request to the
 * shared NetWorkObject, and Recv later parses the reply. Any result other than NONE goes to
 * ErrorResult and nothing in AccountInfo changes. On success the account totals, the hero entry
 * and the Heroes and Items collections are updated before the callback runs, after which ClearData
 * resets the request.
 */
using System;

/// <summary>
/// Promotes a hero to a death knight, consuming the death knight and material heroes; reads the
/// promoted hero, the spent goods and the removed heroes and items as NetWork_Enchant_DeathKnight does.
/// </summary>
internal class NetWork_Contract_DeathKnight : NetWork_Base
{
	public NetWork_Contract_DeathKnight() { packet_code = PacketCode.COMM_PROTOCOL_CONTRACT_DEATHKNIGHT; }

	public void Send(long hero_seq, long deathknight_seq, long material_seq)
	{
		packet.Add(packet_string.hero_seq, hero_seq);
		packet.Add(packet_string.deathknight_seq, deathknight_seq);
		packet.Add(packet_string.material_seq, material_seq);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject recvData = JSONObject.Create(Packet, -2, false, false);
		int result = 0;
		recvData.GetField(ref result, packet_string.result);
		if (result != (int)ErrorCode.NONE)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		// The goods are replaced by the server's totals rather than reduced locally by a cost.
		recvData.GetField(ref AccountInfo.instance.account.Gold, packet_string.after_gold);
		recvData.GetField(ref AccountInfo.instance.account.ArcanumCount, packet_string.arcanum);
		recvData.GetField(ref AccountInfo.instance.account.LowEssenceCount, packet_string.low_essence);
		recvData.GetField(ref AccountInfo.instance.account.MiddleEssenceCount, packet_string.middle_essence);
		recvData.GetField(ref AccountInfo.instance.account.HighEssenceCount, packet_string.high_essence);

		long hero_seq = 0;
		recvData.GetField(ref hero_seq, packet_string.hero_seq);
		HeroInfo hero_info;
		if (AccountInfo.instance.Heroes.TryGetValue(hero_seq, out hero_info))
		{
			// Seeding index with the current value keeps the hero's index when after_hero_index is
			// absent, while a missing deathknight_floor sets the level to 1.
			int index = hero_info.heroIndex;
			recvData.GetField(ref index, packet_string.after_hero_index);
			hero_info.heroIndex = index;
			int floor = 1;
			recvData.GetField(ref floor, packet_string.deathknight_floor);
			hero_info.DeathKnightLevel = floor;
		}

		// Five deletion slots are always checked; an empty slot leaves del_seq at 0, and the
		// removal is then tried with that key.
		for (int i = 0; i < 5; ++i)
		{
			long del_seq = 0;
			recvData.GetField(ref del_seq, Utility.Game.AppendForamtString(packet_string.array_del_hero_seq_, i + 1));
			AccountInfo.instance.Heroes.Remove(del_seq);
		}
		int iItemDelNum = 0;
		recvData.GetField(ref iItemDelNum, packet_string.delete_item_num);
		for (int i = 0; i < iItemDelNum; i++)
		{
			long del_seq = 0;
			recvData.GetField(ref del_seq, Utility.Game.AppendForamtString(packet_string.array_del_item_seq_, i + 1));
			AccountInfo.instance.Items.Remove(del_seq);
		}

		AccountInfo.instance.AddRewardables(recvData);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
