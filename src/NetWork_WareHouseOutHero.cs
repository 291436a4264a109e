/// <summary>Unseals a hero from the warehouse; the reply's hero joins the account's heroes again.</summary>
internal class NetWork_WareHouseOutHero : NetWork_Base
{
	public NetWork_WareHouseOutHero() { packet_code = PacketCode.COMM_PROTOCOL_WAREHOUSE_OUT_HERO; }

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
			ErrorResult((ErrorCode)result);
			return;
		}

		long hero_seq = 0;
		json.GetField(ref hero_seq, packet_string.hero_seq);
		// The cached sealed copy is the fallback for when the reply has no hero object.
		HeroInfo hero = NetWork_WareHouseLoad.SealedHeroes.Find(h => h.uid == hero_seq);
		JSONObject heroJson = json.GetField(packet_string.HeroInfo);
		// A present, non-null HeroInfo replaces that fallback with the server's version.
		if (heroJson != null && !heroJson.IsNull)
			hero = RecvNetData.ReadHeroData(heroJson);
		// Every entry with this uid leaves SealedHeroes, even if neither source gave a hero.
		NetWork_WareHouseLoad.SealedHeroes.RemoveAll(h => h.uid == hero_seq);
		// With no hero from either source, nothing is added; otherwise the indexer overwrites any
		// hero already held under that uid.
		if (hero != null)
			Singleton<AccountInfo>.instance.Heroes[hero.uid] = hero;
		// Unsealing is paid in arena points, as sealing is.
		json.GetField(ref Singleton<AccountInfo>.instance.account.Arenapoint, packet_string.arena_point);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
