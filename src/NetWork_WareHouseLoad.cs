using System.Collections.Generic;

/// <summary>Loads the heroes sealed in the warehouse (the heroes NetWork_WareHouseInHero put there).</summary>
internal class NetWork_WareHouseLoad : NetWork_Base
{
	/// <summary>The sealed heroes, as the last load and the unseals since left them.</summary>
	public static List<HeroInfo> SealedHeroes = new List<HeroInfo>();

	public NetWork_WareHouseLoad() { packet_code = PacketCode.COMM_PROTOCOL_WAREHOUSE_LOAD; }

	public void Send()
	{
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

		SealedHeroes.Clear();
		JSONObject heroes = json.GetField(packet_string.hero_list);
		for (int i = 0; heroes != null && i < heroes.Count; ++i)
			SealedHeroes.Add(RecvNetData.ReadHeroData(heroes[i]));

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
