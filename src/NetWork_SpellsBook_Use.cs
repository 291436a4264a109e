/*
 * Uses a spellbook item to summon heroes. Send resets the shared summon list before sending. Recv
 * updates currencies and the spellbook count, adds each received hero to the account and to that
 * list, orders the list, adds any rewards, and calls back.
 */
using UnityEngine;
using System.Collections.Generic;

class NetWork_SpellsBook_Use : NetWork_Base
{
	/// <summary>
	/// Holds the item index from the most recent Send; Recv does not read it.
	/// </summary>
	int item_index;

	public NetWork_SpellsBook_Use()
	{
		packet_code = PacketCode.COMM_PROTOCOL_SPELLSBOOK_USE;
	}
	
	public void Send(int mitem_index, int item_count, int is_oncemore)
	{
        // The shared summon list is created or emptied before each request, so after Recv it holds
        // only this request's heroes.
        if (NetDataManager.SummonHeros == null)
        {
            NetDataManager.SummonHeros = new List<HeroInfo>();
        }
        else
        {
            NetDataManager.SummonHeros.Clear();
        }

		item_index = mitem_index;

		packet.Add(packet_string.item_index, item_index);
		packet.Add(packet_string.item_count, item_count);
		packet.Add(packet_string.oncemore, is_oncemore);
		NetWorkObject.instance.Send(this);
    }

	public override void Recv(string Packet)
	{
		JSONObject jsonRecv = JSONObject.Create(Packet);

		int result = 0;
		jsonRecv.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

        int now_spell_count = 0;
        int now_spell_type = 0;
        jsonRecv.GetField(ref now_spell_type, packet_string.now_spell_type);
        jsonRecv.GetField(ref now_spell_count, packet_string.now_spell_count);
        RecvNetData.ReadCrystalInfo(jsonRecv);
		jsonRecv.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.gold);
		jsonRecv.GetField(ref Singleton<AccountInfo>.instance.account.Heart, packet_string.heart);
		jsonRecv.GetField(ref Singleton<AccountInfo>.instance.account.SummonPoint, packet_string.summon_point);

        // The spellbook count is updated only for a positive spell type, so a type of 0 leaves
        // counts untouched.
        if (now_spell_type > 0)
        {
            Singleton<AccountInfo>.instance.SetSpellbookCount(now_spell_type, now_spell_count);
        }

        JSONObject jItemList = jsonRecv.GetField(packet_string.recvitem);
		for(int i = 0; i < jItemList.Count; ++i)
		{
			// Each received hero is parsed, awakened in the pictorial, added to the account's
			// heroes by uid and appended to the summon list.
			HeroInfo hero_info = RecvNetData.ReadHeroData(jItemList[i]);

            Singleton<AccountInfo>.instance.Pictorial.SetAwaken(hero_info);
            Singleton<AccountInfo>.instance.Heroes.Add(hero_info.uid, hero_info);
            NetDataManager.SummonHeros.Add(hero_info);
		}

        // Sorting with CompareGradeFunc and then reversing leaves the list in the opposite of that
        // comparer's order.
        NetDataManager.SummonHeros.Sort(HeroInfo.CompareGradeFunc);
        NetDataManager.SummonHeros.Reverse();

        //획득 재화 분리
        Singleton<AccountInfo>.instance.AddRewardables(jsonRecv);

        if (netCallback != null)
			netCallback((ErrorCode)result);
			
		ClearData();
	}
}
