/*
 * Requests the event map list and, on a zero result, replaces the stage's ListEventMapInfo in
 * place with one EventMap per event_info row before netCallback runs.
 */
using System;

/// <summary>Loads the event maps on offer and their open windows into the stage info.</summary>
internal class Network_Load_Event_Map : NetWork_Base
{
	public Network_Load_Event_Map() { packet_code = PacketCode.COMM_PROTOCOL_LOAD_EVENT_MAP; }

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

		System.Collections.Generic.List<EventMap> maps = Singleton<AccountInfo>.instance.stage.ListEventMapInfo;
		// Emptied even when event_info is absent, which then leaves no event maps.
		maps.Clear();
		JSONObject list = json.GetField(packet_string.event_info);
		for (int i = 0; list != null && i < list.Count; ++i)
		{
			int id = 0;
			string start = string.Empty, end = string.Empty;
			list[i].GetField(ref id, packet_string.event_id);
			list[i].GetField(ref start, packet_string.start_time);
			list[i].GetField(ref end, packet_string.end_time);
			DateTime dtStart, dtEnd;
			// Unparsable times give a start of MaxValue and an end of MinValue, so such an entry's
			// start lies after its end.
			if (!DateTime.TryParse(start, out dtStart)) dtStart = DateTime.MaxValue;
			if (!DateTime.TryParse(end, out dtEnd)) dtEnd = DateTime.MinValue;
			maps.Add(new EventMap(id, dtStart, dtEnd));
		}

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
