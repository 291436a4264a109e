/*
 * Loads the awakening dungeons through a dictionary that Send stores in
 * NetDataManager.DicAwakeMapDatas and Recv fills. Each dungeon in the reply is appended to the
 * list under its weekday, and a weekday's list is created on first use. After that the week's
 * clear and reset counts are set on the account, and the shared reference is dropped once the
 * callback has run.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Loads this week's awakening dungeons into the caller's dictionary (weekday to dungeons), as
/// NetWork_HeroDGList loads the hero dungeons, with the week's clear and reset counts.
/// </summary>
internal class NetWork_AwakenDGList : NetWork_Base
{
	public NetWork_AwakenDGList() { packet_code = PacketCode.COMM_PROTOCOL_LOAD_AWAKENDG_LIST; }

	public void Send(Dictionary<int, List<ResAwakenDungeon>> InAwakeMapDatas)
	{
		// A second Send made before the reply comes back replaces this reference.
		NetDataManager.DicAwakeMapDatas = InAwakeMapDatas;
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

		JSONObject list = recv_json.GetField(packet_string.awakendg_list);
		for (int i = 0; list != null && i < list.Count; ++i)
		{
			ResAwakenDungeon dg = new ResAwakenDungeon();
			int mapIndex = 0, clear = 0, isEvent = 0, last = 0;
			list[i].GetField(ref dg.Week, packet_string.day);
			list[i].GetField(ref dg.Level, packet_string.level);
			list[i].GetField(ref mapIndex, packet_string.map_index);
			list[i].GetField(ref clear, packet_string.is_dg_clear);
			list[i].GetField(ref isEvent, packet_string.is_event);
			list[i].GetField(ref last, packet_string.last_stage);
			dg.mapIndex = mapIndex;
			// Any positive flag value counts as true.
			dg.isClear = clear > 0;
			dg.IsEvent = isEvent > 0;
			dg.IsLastClearMark = last > 0;
			if (!NetDataManager.DicAwakeMapDatas.ContainsKey(dg.Week))
				NetDataManager.DicAwakeMapDatas.Add(dg.Week, new List<ResAwakenDungeon>());
			NetDataManager.DicAwakeMapDatas[dg.Week].Add(dg);
		}

		JSONObject clear_info = recv_json.GetField(packet_string.clear_info);
		if (clear_info != null)
		{
			clear_info.GetField(ref Singleton<AccountInfo>.instance.account.constellationEnterCount, packet_string.clear_count);
			clear_info.GetField(ref Singleton<AccountInfo>.instance.account.constellationResetCount, packet_string.reset_count);
		}

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
		// Cleared only after the callback, so the caller's dictionary is already filled when the
		// callback runs.
		NetDataManager.DicAwakeMapDatas = null;
	}
}
