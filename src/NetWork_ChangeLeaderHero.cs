/// <summary>Makes a hero the account's shared (leader) hero, the one friends and guild members can borrow.</summary>
internal class NetWork_ChangeLeaderHero : NetWork_Base
{
	public NetWork_ChangeLeaderHero() { packet_code = PacketCode.COMM_PROTOCOL_CHANGE_LEADER_HERO; }

	public void Send(long hero_seq)
	{
		packet.Add(packet_string.hero_seq, hero_seq);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet);
		int result = 0;
		json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result, Packet);
			return;
		}

		long hero_seq = 0;
		json.GetField(ref hero_seq, packet_string.leader_hero_seq);
		Singleton<AccountInfo>.instance.account.SharedHeroUID = hero_seq;
		// The shared hero is held by the server so it cannot be sold or used as material.
		HeroInfo hero;
		if (Singleton<AccountInfo>.instance.Heroes.TryGetValue(hero_seq, out hero))
		{
			int hold = hero.IsHoldHero ? 1 : 0;
			json.GetField(ref hold, packet_string.hold);
			hero.IsHoldHero = hold > 0;
		}

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
