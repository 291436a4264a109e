/*
 * Loads the hero-dungeon list into a dictionary the caller supplies. Send parks that dictionary in
 * the static NetDataManager.DicHeroMapDatas. Recv appends one ResHeroDungeon per list entry,
 * grouped under its day, and runs the callback. It then sets the static back to null, so callers
 * read results through the reference they passed in. On an error result, Recv returns before that
 * reset, and the static still points at the caller's dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using StringPacketList	= System.Collections.Generic.Dictionary<int, string>;
using StringPacketArray = System.Collections.Generic.List< System.Collections.Generic.Dictionary<int, string> >;

using ItemPocket		= System.Collections.Generic.Dictionary<long, EquipmentInfo>;	// Equipment.uid가 Key 값
using SetRewards		= System.Collections.Generic.Dictionary<ETypeRewards, System.Collections.Generic.List<ItemInfo>>;
using HeroPocket		= System.Collections.Generic.Dictionary<long, HeroInfo>;	// HeroInfo.uid 가 Key 값


internal class NetWork_HeroDGList : NetWork_Base
{
	// =========================================================================
	// Init/Close
	// =========================================================================
	public NetWork_HeroDGList() { packet_code = PacketCode.COMM_PROTOCOL_LOAD_HERODG_LIST; }


	// =========================================================================
	// Packet/Response
	// =========================================================================

	public void Send(Dictionary<int, List<ResHeroDungeon>> InHeroMapDatas)
	{
		// The dictionary is filled in place. Existing days and entries are kept and new entries
		// are appended, so passing the same dictionary twice duplicates them.
		NetDataManager.DicHeroMapDatas = InHeroMapDatas;

		Singleton<NetWorkObject>.instance.Send(this);
	}

	
	public override void Recv(string Packet)
	{
		JSONObject recv_json = JSONObject.Create(Packet);
        
		int result = 0;
		recv_json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		JSONObject jsonHeroDGList = recv_json.GetField(packet_string.herodg_list);
		if(jsonHeroDGList.IsNull == false)
		{
			for(int i=0; i<jsonHeroDGList.Count; ++i)
			{
				int nDay = 0, nEnterLv = 0, nMapIndex = 0;

				ResHeroDungeon RHDg = new ResHeroDungeon();
				
				jsonHeroDGList[i].GetField(ref nDay, packet_string.day);
				jsonHeroDGList[i].GetField(ref RHDg.OpenMapIndex, packet_string.open_map_index);
				jsonHeroDGList[i].GetField(ref RHDg.HeroIndex, packet_string.character);


				jsonHeroDGList[i].GetField(ref nMapIndex, packet_string.map_index);
				jsonHeroDGList[i].GetField(ref RHDg.OpenType, packet_string.opentype);
				jsonHeroDGList[i].GetField(ref nEnterLv, packet_string.enterlevel);

				RHDg.mapIndex	= nMapIndex;
				// Any nonzero enter level gives true: 0 becomes false and 3 becomes true.
				RHDg.bEnter		= Convert.ToBoolean(nEnterLv);

				// A list is created the first time a day appears, and later entries with the same
				// day join it.
				if(!NetDataManager.DicHeroMapDatas.ContainsKey(nDay))
					NetDataManager.DicHeroMapDatas.Add(nDay, new List<ResHeroDungeon>());


				NetDataManager.DicHeroMapDatas[nDay].Add(RHDg);
			}
		}

        if (netCallback != null)
            netCallback((ErrorCode)result);

        ClearData();
        // This reset happens after the callback, so the static is still set while the callback
        // runs.
        NetDataManager.DicHeroMapDatas = null;
	}
}
