/*
 * Requests usage analysis for one hero index and, on success, replaces two shared tables. Each
 * statistics row becomes a (hero_group_id, per) pair in AccountInfo.StatisticsItems, kept in reply
 * order. Each content row sets the grade for its content state in WikiInfo.DicContentsUsingGrade.
 * Both tables are cleared before they are filled, so they hold only this hero's data. On an error
 * reply neither table is touched and the callback does not run.
 */
using System.Collections.Generic;

/// <summary>
/// Loads a hero's analysis: the heroes it is most often used with (the account's statistics list)
/// and the grade it is most used at in each content (WikiInfo.DicContentsUsingGrade).
/// </summary>
internal class NetWork_Load_Hero_Analysys : NetWork_Base
{
	public NetWork_Load_Hero_Analysys() { packet_code = PacketCode.COMM_PROTOCOL_LOAD_HERO_ANALYSYS; }

	public void Send(int hero_index)
	{
		packet.Add(packet_string.hero_index, hero_index);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet, -2, false, false);
		int result = 0;
		json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		AccountInfo.instance.StatisticsItems.Clear();
		JSONObject statistics = json.GetField(packet_string.statistics);
		for (int i = 0; statistics != null && i < statistics.Count; i++)
		{
			int hero_group_id = 0;
			double per = 0;
			statistics[i].GetField(ref hero_group_id, packet_string.hero_group_id);
			statistics[i].GetField(ref per, packet_string.per);
			AccountInfo.instance.StatisticsItems.Add(new KeyValuePair<int, double>(hero_group_id, per));
		}

		Dictionary<ResContentsNameKey.eContentsState, int> grades = Singleton<WikiInfo>.instance.DicContentsUsingGrade;
		grades.Clear();
		JSONObject contents = json.GetField(packet_string.content);
		for (int i = 0; contents != null && i < contents.Count; i++)
		{
			int type = 0, grade = 0;
			contents[i].GetField(ref type, packet_string.type);
			contents[i].GetField(ref grade, packet_string.grade);
			// The indexer is used rather than Add, so a repeated type in the reply overwrites the
			// earlier grade instead of throwing.
			grades[(ResContentsNameKey.eContentsState)type] = grade;
		}

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
