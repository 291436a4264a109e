/*
 * Asks the server for one sealed hero's equipment by its seq and stores the items on the matching
 * hero in NetWork_WareHouseLoad.SealedHeroes. Send keeps the seq so that Recv, which gets only the
 * reply, can find that hero again. The hero's item dictionary is replaced with a new one keyed by
 * item uid. If no sealed hero has that seq, the items are dropped and the callback still runs.
 */
using System.Collections.Generic;

/// <summary>Loads a sealed hero's full data and equipment into the hero the seal popup shows.</summary>
internal class NetWork_Load_WareHouse_Hero_Info : NetWork_Base
{
	long iHeroSeq = 0;

	public NetWork_Load_WareHouse_Hero_Info() { packet_code = PacketCode.COMM_PROTOCOL_LOAD_WAREHOUSE_HERO_INFO; }

	public void Send(long hero_seq)
	{
		iHeroSeq = hero_seq;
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

		HeroInfo hero = NetWork_WareHouseLoad.SealedHeroes.Find(h => h.uid == iHeroSeq);
		if (hero != null)
		{
			// A fresh dictionary replaces the old one, so items from an earlier load do not carry
			// over.
			hero.DicItems = new Dictionary<long, EquipmentInfo>();
			JSONObject items = json.GetField(packet_string.ItemInfo);
			for (int i = 0; items != null && i < items.Count; ++i)
			{
				EquipmentInfo item = RecvNetData.ReadItemData(items[i]);
				hero.DicItems[item.uid] = item;
			}
		}

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
