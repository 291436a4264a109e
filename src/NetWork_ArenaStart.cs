/*
 * Starts an arena battle against the opponent that NetWork_ArenaLobby loaded into EnemyParty. Send
 * echoes that party's version, the lobby receive time, the target user and db index, and the
 * revenge history index, then adds the player's own party hero sequences. Recv reads battle stone
 * info and checks five reward item slots, recording a jewel type in BattleGain for each item that
 * is a key, gold or crystal.
 */
using UnityEngine;

internal class NetWork_ArenaStart : NetWork_Base
{
	public NetWork_ArenaStart() : base()
	{
		packet_code = PacketCode.COMM_PROTOCOL_ARENA_START;
	}

	public void Send()
	{
		packet.Add(NetWork_Base.packet_string.ver, Singleton<AccountInfo>.instance.EnemyParty.iPartyVer);
		packet.Add(NetWork_Base.packet_string.map_index, 9001);
		// DtRecvTime comes from the lobby reply and is formatted with the server date pattern.
		packet.Add(NetWork_Base.packet_string.robby_time, Singleton<AccountInfo>.instance.EnemyParty.DtRecvTime.ToString(NetWork_Base.STR_Dt_to_server));
		packet.Add(NetWork_Base.packet_string.target_seq, Singleton<AccountInfo>.instance.EnemyParty.UserSeq);
		packet.Add(NetWork_Base.packet_string.target_db_index, Singleton<AccountInfo>.instance.EnemyParty.UserDbIndex);
		packet.Add(NetWork_Base.packet_string.revenge, Singleton<AccountInfo>.instance.EnemyParty.HistoryIndex);
		
		int slot_count = Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount();
		// One sequence is collected per party slot; the value GetPartySlotUID returns for a slot
		// is sent as is.
		long[] heroSeqs = new long[slot_count];
		for (int i = 0; i < heroSeqs.Length; i++)
		{
			heroSeqs[i] = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, true);
			
		}

		// sharedSB is shared, so it is emptied before use and after each key. Otherwise the keys
		// would build on each other; indexes 0 and 1 produce array_hero_seq_ keys 1 and 2.
		Utility.Game.sharedSB.Length = 0;
		for (int i = 0; i < heroSeqs.Length; i++)
		{
			Utility.Game.sharedSB.AppendFormat(NetWork_Base.packet_string.array_hero_seq_, (i + 1));
			packet.Add(Utility.Game.sharedSB.ToString(), heroSeqs[i]);
			Utility.Game.sharedSB.Length = 0;
		}

		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject jso = JSONObject.Create(Packet, -2, false, false);
		int iResult = 0;
		jso.GetField(ref iResult, NetWork_Base.packet_string.result);
		if (iResult != 0)
		{
			ErrorResult((ErrorCode)iResult);
			return;
		}

		RecvNetData.ReadBattleStoneInfo(jso);

		JSONObject arena = jso.GetField(NetWork_Base.packet_string.arena);

		int index = 0;
		// The reply has exactly five 1-based item slots, array_item_index_ 1 through 5.
		for (int i = 0; i < 5; i++)
		{
			arena.GetField(ref index, Utility.Game.AppendForamtString(NetWork_Base.packet_string.array_item_index_, (i + 1)));
			
			ResItem rItem = Singleton<ResourceManager>.instance.GetResItem(index);
			// An index with no ResItem is skipped.
			if (rItem == null)
				continue;
			
			int iJewelType = 0;
			if (rItem.Type == ResItem.eType.Key)
			{
                iJewelType = (int)ResItem.eJewelType.KEY;
			}
			else if (rItem.Type == ResItem.eType.Gold)
			{
                iJewelType = (int)ResItem.eJewelType.GOLD;
			}
            else if (rItem.Type == ResItem.eType.Crystal)
            {
                iJewelType = (int)ResItem.eJewelType.CRYSTAL;
            }
			
			// Item types other than key, gold and crystal leave iJewelType at 0 and are not
			// recorded.
			if (iJewelType == 0)
				continue;
			
			Singleton<AccountInfo>.instance.BattleGain.AddArenaItem(iJewelType);
		}
		
		if (netCallback != null)
			netCallback((ErrorCode)iResult);
		
		ClearData();
	}
}
