/*
 * Fetches another user's profile for viewing. Recv fills VisitInfo with the account fields, then
 * builds new item and hero dictionaries from the reply. Each hero's DicItems is pointed at the
 * visited user's item dictionary.
 */
using System.Collections.Generic;

/// <summary>
/// Snapshot of a visited user's account fields, plus heroes and items keyed by uid.
/// </summary>
internal class VisitUserInfo
{
	public long UserSeq;

	public long Level;

	public string Nickname;

	public long GuildSeq;

	public string GuildName;

	public Dictionary<long, HeroInfo> Heroes;

	public Dictionary<long, EquipmentInfo> Items;
}
internal class NetWork_Visit_User : NetWork_Base
{
	public VisitUserInfo VisitInfo;

	public NetWork_Visit_User()
	{
		packet_code = PacketCode.COMM_PROTOCOL_VISIT_USER;
	}

	public void Send(long target_user_seq, int target_user_db_index)
	{
		packet.Add(packet_string.target_user_seq, target_user_seq);
		packet.Add(packet_string.target_user_db_index, target_user_db_index);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet);
		int _result = 0;
		json.GetField(ref _result, packet_string.result);
		if (_result != 0)
		{
			ErrorResult((ErrorCode)_result);
			return;
		}
		// VisitInfo is created once and reused; its Items and Heroes are replaced by new
		// dictionaries on each reply.
		if (VisitInfo == null)
		{
			VisitInfo = new VisitUserInfo();
		}
		JSONObject userInfo = json.GetField(packet_string.user_info);
		JSONObject accountInfo = userInfo.GetField(packet_string.AccountInfo);
		accountInfo.GetField(ref VisitInfo.UserSeq, packet_string.user_seq);
		accountInfo.GetField(ref VisitInfo.Level, packet_string.level);
		accountInfo.GetField(ref VisitInfo.Nickname, packet_string.nickname);
		accountInfo.GetField(ref VisitInfo.GuildSeq, packet_string.guild_seq);
		accountInfo.GetField(ref VisitInfo.GuildName, packet_string.guild_name);
		JSONObject items = userInfo.GetField(packet_string.item_list);
		VisitInfo.Items = new Dictionary<long, EquipmentInfo>(items.Count);
		if (items.Count > 0)
		{
			for (int i = 0; i < items.Count; i++)
			{
				EquipmentInfo equipmentInfo = RecvNetData.ReadItemData(items[i]);
				// Dictionary.Add throws if two items share a uid.
				VisitInfo.Items.Add(equipmentInfo.uid, equipmentInfo);
			}
		}
		JSONObject heroes = userInfo.GetField(packet_string.hero_list);
		VisitInfo.Heroes = new Dictionary<long, HeroInfo>(heroes.Count);
		for (int j = 0; j < heroes.Count; j++)
		{
			HeroInfo heroInfo = RecvNetData.ReadHeroData(heroes[j]);
			// Every hero shares this same item dictionary object.
			heroInfo.DicItems = VisitInfo.Items;
			// Indexer assignment, so a repeated hero uid keeps the last entry.
			VisitInfo.Heroes[heroInfo.uid] = heroInfo;
		}
		if (netCallback != null)
		{
			netCallback((ErrorCode)_result);
		}
		ClearData();
	}
}
