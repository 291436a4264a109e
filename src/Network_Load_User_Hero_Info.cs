/*
 * Requests one player's hero by target user seq, database index and hero seq, and on a successful
 * reply reads the hero with its equipment into NetDataManager's hero cache. Only then does it run
 * the callback and clear the packet data.
 */
using System.Collections.Generic;

/// <summary>
/// Loads another player's hero with its equipment for the detail popup; the hero goes into
/// NetDataManager's hero cache, where the caller looks it up by its seq.
/// </summary>
internal class Network_Load_User_Hero_Info : NetWork_Base
{
	public Network_Load_User_Hero_Info() { packet_code = PacketCode.COMM_PROTOCOL_LOAD_USER_HERO_INFO; }

	public void Send(long user_seq, int db_index, long hero_seq)
	{
		packet.Add(packet_string.target_user_seq, user_seq);
		packet.Add(packet_string.target_user_db_index, db_index);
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
			// A nonzero result stops here, so neither the callback nor ClearData runs.
			ErrorResult((ErrorCode)result);
			return;
		}

		JSONObject heroJson = json.GetField(packet_string.HeroInfo);
		if (heroJson != null && !heroJson.IsNull)
		{
			HeroInfo hero = RecvNetData.ReadHeroData(heroJson);
			// A new dictionary, so the hero's equipment is exactly this reply's item list; a
			// repeated uid keeps the last item read.
			hero.DicItems = new Dictionary<long, EquipmentInfo>();
			JSONObject items = json.GetField(packet_string.ItemInfo);
			for (int i = 0; items != null && i < items.Count; ++i)
			{
				EquipmentInfo item = RecvNetData.ReadItemData(items[i]);
				hero.DicItems[item.uid] = item;
			}
			if (NetDataManager.ListCacheHeroItem == null)
				NetDataManager.ListCacheHeroItem = new List<HeroInfo>();
			// At most one cached entry per hero uid: a repeat load replaces the older copy.
			NetDataManager.ListCacheHeroItem.RemoveAll(h => h.uid == hero.uid);
			NetDataManager.ListCacheHeroItem.Add(hero);
		}

		// Also runs when the reply has no hero, with result 0.
		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
