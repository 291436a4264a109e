/*
 * Sends the item index and the keys put into a research. On a zero result, Recv reads the key info
 * and stores the end time in dtEndTime and in AccountInfo.dtSoonEndResearchTime, then calls
 * netCallback.
 */
using System;

/// <summary>Starts researching a resource with the keys put in; the server takes the keys and says when it ends.</summary>
internal class NetWork_Resource_Research_Start : NetWork_Base
{
	/// <summary>
	/// Stays MinValue until a successful reply, and a failed reply leaves the previous value.
	/// </summary>
	public DateTime dtEndTime = DateTime.MinValue;

	public NetWork_Resource_Research_Start() { packet_code = PacketCode.COMM_PROTOCOL_RESOURCE_RESEARCH_START; }

	public void Send(int item_index, int cost_key)
	{
		packet.Add(packet_string.item_index, item_index);
		packet.Add(packet_string.key, cost_key);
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

		RecvNetData.ReadGameKeyInfo(json);
		string end = string.Empty;
		json.GetField(ref end, packet_string.end_time);
		// An empty or unparsable end_time falls back to AccountInfo.ServerTime.
		if (!DateTime.TryParse(end, out dtEndTime))
			dtEndTime = AccountInfo.ServerTime;
		Singleton<AccountInfo>.instance.dtSoonEndResearchTime = dtEndTime;

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
