/*
 * Fetches the research catalogue and the account's running researches in one request with no
 * parameters. On a zero result, Recv rebuilds NetDataManager.ListResearchItem when the reply
 * carries an item list. It then refills ListResearchState, resets
 * AccountInfo.dtSoonEndResearchTime and rewrites it from the research list, and only then calls
 * netCallback and ClearData. A nonzero result stops at ErrorResult, which leaves both lists and
 * the end time as they were.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Loads the laboratory's resource research: the research items on offer (into
/// NetDataManager.ListResearchItem) and the researches the account has running, whose soonest end
/// goes to AccountInfo.dtSoonEndResearchTime for the alarm.
/// </summary>
internal class NetWork_Resource_Research_Load : NetWork_Base
{
	public class ResearchState
	{
		public int itemIndex;
		public int costKey;
		public DateTime dtEndTime;
	}

	/// <summary>The researches running on the server, as of the last reply.</summary>
	public List<ResearchState> ListResearchState = new List<ResearchState>();

	public NetWork_Resource_Research_Load() { packet_code = PacketCode.COMM_PROTOCOL_LOAD_RESOURCE_RESEARCH; }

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

		JSONObject items = json.GetField(packet_string.item_list);
		if (items != null)
		{
			// A fresh list is assigned rather than cleared, so a reply without item_list keeps the
			// last catalogue, and any reference to the old list keeps its old rows.
			NetDataManager.ListResearchItem = new List<ResReserachItem>();
			for (int i = 0; i < items.Count; ++i)
			{
				ResReserachItem res = new ResReserachItem();
				items[i].GetField(ref res.itemIndex, packet_string.item_index);
				items[i].GetField(ref res.CostKey, packet_string.key);
				items[i].GetField(ref res.CostMinute, packet_string.time);
				items[i].GetField(ref res.GetCount, packet_string.item_count);
				items[i].GetField(ref res.MaxCostKey, packet_string.max_key);
				NetDataManager.ListResearchItem.Add(res);
			}
		}

		ListResearchState.Clear();
		// Reset before the loop so that a reply with no running research leaves MaxValue rather
		// than an older end time.
		Singleton<AccountInfo>.instance.dtSoonEndResearchTime = DateTime.MaxValue;
		JSONObject research = json.GetField(packet_string.research_list);
		for (int i = 0; research != null && i < research.Count; ++i)
		{
			ResearchState state = new ResearchState();
			research[i].GetField(ref state.itemIndex, packet_string.item_index);
			research[i].GetField(ref state.costKey, packet_string.key);
			string end = string.Empty;
			research[i].GetField(ref end, packet_string.end_time);
			// An empty or unparsable end_time becomes DateTime.MinValue instead of failing the
			// whole reply.
			if (!DateTime.TryParse(end, out state.dtEndTime))
				state.dtEndTime = DateTime.MinValue;
			ListResearchState.Add(state);
			Singleton<AccountInfo>.instance.dtSoonEndResearchTime = state.dtEndTime;
		}

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
