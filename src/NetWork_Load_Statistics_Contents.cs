/*
 * Requests one page of a contents statistic, chosen by type, two categories and a page number. The
 * page's (hero_group_id, per) rows go into AccountInfo.StatisticsItems, and the total row count
 * and the statistic's make time are stored beside them. The list and the total are reset before
 * the result code is checked, so a failed reply leaves them empty and at zero instead of showing
 * the previous page.
 */
using System.Collections.Generic;

/// <summary>
/// Loads one page of a contents statistic (heroes used, by tab and category) into the account's
/// statistics list with the total count, read as NetWork_Statistics_Arane reads its page.
/// </summary>
internal class NetWork_Load_Statistics_Contents : NetWork_Base
{
	public NetWork_Load_Statistics_Contents() { packet_code = PacketCode.COMM_PROTOCOL_LOAD_STATISTICS_CONTENTS; }

	public void Send(int type, int category2, int category1, int page)
	{
		packet.Add(packet_string.type, type);
		packet.Add(packet_string.category2, category2);
		// category1 goes out under the key category, while category2 has its own key; the argument
		// order does not match the key names.
		packet.Add(packet_string.category, category1);
		packet.Add(packet_string.page, page);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet, -2, false, false);
		int result = 0;
		json.GetField(ref result, packet_string.result);
		AccountInfo.instance.StatisticsItems.Clear();
		AccountInfo.instance.iTotalStatisticsItemCount = 0;
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		string strDate = string.Empty;
		json.GetField(ref strDate, packet_string.make_time);
		System.DateTime dt;
		// A missing or unparsable make_time sets DateTime.MinValue rather than keeping the
		// previous refresh time.
		AccountInfo.instance.DTStatisticsRefreshTime = System.DateTime.TryParse(strDate, out dt) ? dt : System.DateTime.MinValue;

		JSONObject statistics = json.GetField(packet_string.statistics);
		for (int i = 0; statistics != null && i < statistics.Count; i++)
		{
			int hero_group_id = 0;
			double per = 0;
			statistics[i].GetField(ref hero_group_id, packet_string.hero_group_id);
			statistics[i].GetField(ref per, packet_string.per);
			AccountInfo.instance.StatisticsItems.Add(new KeyValuePair<int, double>(hero_group_id, per));
		}
		// The total count is read after the page rows and is stored separately from the list's own
		// length.
		json.GetField(ref AccountInfo.instance.iTotalStatisticsItemCount, packet_string.count);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
