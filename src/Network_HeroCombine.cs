/// <summary>
/// Combines material heroes into a target hero, from the table list or the current event's list
/// (isTableData says which). The reply's new hero joins the account and the materials leave it.
/// </summary>
internal class Network_HeroCombine : NetWork_Base
{
	public bool isTableData = true;
	/// <summary>
	/// Kept from Send so that Recv can match completion counts to this combine.
	/// </summary>
	int iCombineIndex = 0;

	public Network_HeroCombine() { packet_code = PacketCode.COMM_PROTOCOL_HERO_COMBINE; }

	public void Send(int combine_index, long[] equal_hero, int event_id, int cur_event_id)
	{
		iCombineIndex = combine_index;
		packet.Add(packet_string.formula_index, combine_index);
		// type is 0 for the table list and 1 for the event list.
		packet.Add(packet_string.type, isTableData ? 0 : 1);
		for (int i = 0; i < equal_hero.Length; ++i)
			packet.Add(Utility.Game.AppendForamtString(packet_string.array_hero_seq_, i + 1), equal_hero[i]);
		packet.Add(packet_string.event_id, event_id);
		packet.Add(packet_string.cur_event_id, cur_event_id);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet, -2, false, false);
		int result = 0;
		json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			// The raw packet goes to ErrorResult along with the code.
			ErrorResult((ErrorCode)result, Packet);
			return;
		}

		AccountInfo account = AccountInfo.instance;
		json.GetField(ref account.account.Gold, packet_string.after_gold);
		// Tries every material key from suffix 1 to MaxMaterialCount. An absent key leaves del_seq
		// at 0, and removing 0 does nothing unless a hero is held under 0.
		for (int i = 0; i < HeroCombineChecker.MaxMaterialCount; ++i)
		{
			long del_seq = 0;
			json.GetField(ref del_seq, Utility.Game.AppendForamtString(packet_string.array_del_hero_seq_, i + 1));
			account.Heroes.Remove(del_seq);
		}

		JSONObject newHero = json.GetField(packet_string.new_hero);
		if (newHero != null && !newHero.IsNull)
		{
			HeroInfo hero = RecvNetData.ReadHeroData(newHero);
			// The pictorial's awaken state is set from the new hero before the hero joins Heroes,
			// where it overwrites any hero with the same uid.
			account.Pictorial.SetAwaken(hero);
			account.Heroes[hero.uid] = hero;
		}

		foreach (var pair in account.HeroCombineEx.DicHeroCombineItem)
		{
			// Only entries whose key decodes to this combine index and whose data type matches
			// isTableData get complete_count. For example, with index 5 from an event list, table
			// entries with index 5 are skipped.
			if (HeroCombineInfoEx.GetCombineIndex(pair.Key) == iCombineIndex
				&& (HeroCombineInfoEx.GetDataType(pair.Key) == ResHeroCombineItem.EDataType.Table) == isTableData)
				json.GetField(ref pair.Value.iCompleteCount, packet_string.complete_count);
		}

		account.AddRewardables(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
