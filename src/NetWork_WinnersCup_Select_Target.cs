/*
 * Requests one winners cup opponent's defence details by round, party version and target. On a
 * zero result with refUserInfo set and an info object present, Recv builds a fresh SDetailInfo
 * from the reply's heroes, items, party slots, attack count, best hit score and kabbalah skills.
 * Assigning it to refUserInfo.DetailInfo is the last step. netCallback runs whether or not that
 * detail was built.
 */
using System.Collections.Generic;

/// <summary>
/// Loads the chosen winners cup opponent's defence party (heroes, items, kabbalah, bots) into
/// refUserInfo.DetailInfo, which the caller copies into the enemy party.
/// </summary>
internal class NetWork_WinnersCup_Select_Target : NetWork_Base
{
	/// <summary>
	/// Set by the caller before sending; while it is null, the reply's info is skipped.
	/// </summary>
	public ArenaCupUserInfo refUserInfo = null;

	public NetWork_WinnersCup_Select_Target() { packet_code = PacketCode.COMM_PROTOCOL_WINNERSCUP_SELECT_TARGET; }

	public void Send(int round, int party_ver, long target_seq, int target_db_index)
	{
		packet.Add(packet_string.round, round);
		packet.Add(packet_string.ver, party_ver);
		packet.Add(packet_string.target_seq, target_seq);
		packet.Add(packet_string.target_db_index, target_db_index);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject jso = JSONObject.Create(Packet, -2, false, false);
		int result = 0;
		jso.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		JSONObject info = jso.GetField(packet_string.info);
		if (refUserInfo != null && info != null)
		{
			ArenaCupUserInfo.SDetailInfo detail = new ArenaCupUserInfo.SDetailInfo();
			detail.DicHeros = new Dictionary<long, HeroInfo>();
			detail.mKabbalahInfo = new KabbalahInfo();
			// One dictionary is shared by every hero's DicItems, so items read after the heroes
			// still show up through each hero.
			Dictionary<long, EquipmentInfo> items = new Dictionary<long, EquipmentInfo>();
			JSONObject heroes = info.GetField(packet_string.hero);
			for (int i = 0; heroes != null && i < heroes.Count; ++i)
			{
				HeroInfo hero = RecvNetData.ReadHeroData(heroes[i]);
				hero.DicItems = items;
				detail.DicHeros[hero.uid] = hero;
			}
			JSONObject itemList = info.GetField(packet_string.item);
			for (int i = 0; itemList != null && i < itemList.Count; ++i)
			{
				EquipmentInfo item = RecvNetData.ReadItemData(itemList[i]);
				items[item.uid] = item;
			}

			JSONObject party = info.GetField(packet_string.party);
			// The slot count follows the length of the player's own cup party. The arrays exist
			// even without a party object, in which case they hold zeros and false.
			int slots = AccountInfo.instance.ArenaCup.HeroSeq.Length;
			detail.HeroSeq = new long[slots];
			detail.HeroIsBot = new bool[slots];
			if (party != null)
			{
				int formation = 0;
				party.GetField(ref formation, packet_string.formation);
				detail.eFormation = (PartyInfo.Formation)formation;
				party.GetField(ref detail.lLeaderHeroSeq, packet_string.leader_hero_seq);
				party.GetField(ref detail.party_ver, packet_string.ver);
				for (int i = 0; i < slots; ++i)
				{
					party.GetField(ref detail.HeroSeq[i], Utility.Game.AppendForamtString(packet_string.array_hero_seq_, i + 1));
					party.GetField(ref detail.HeroIsBot[i], Utility.Game.AppendForamtString(packet_string.array_is_bot_, i + 1));
				}
			}
			info.GetField(ref detail.canAtkCount, packet_string.count);
			info.GetField(ref detail.bestHitScore, packet_string.point);

			JSONObject kavala = info.GetField(packet_string.Kavala);
			for (int i = 0; kavala != null && i < kavala.Count; ++i)
			{
				int num, level;
				RecvNetData.ReadKavalaData(kavala[i], out num, out level);
				// Each skill is added with its number, its level and a third argument of 0.
				detail.mKabbalahInfo.AddSkill(num, level, 0);
			}
			// Assigned last, so refUserInfo never holds a half-filled detail.
			refUserInfo.DetailInfo = detail;
		}

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
