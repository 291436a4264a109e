/*
 * Fetches an opponent's arena party for a normal or friendly match and loads it into
 * AccountInfo.EnemyParty. Send stores the friendly flag in bFriendly so that Recv can choose the
 * party type, because the reply does not carry it. Recv resets the enemy party and reads its
 * heroes, equipment, formation, ban pick, leader, version, slot sequences and ability entries,
 * plus the optional win/lose trophy preview. It stamps DtRecvTime with the server time, and
 * NetWork_ArenaStart later sends that time back as robby_time.
 */
using UnityEngine;
using System.Collections.Generic;

internal class NetWork_ArenaLobby : NetWork_Base
{
	/// <summary>
	/// Instance state that carries the friendly flag from Send to Recv. The same instance must
	/// handle the reply.
	/// </summary>
	bool bFriendly = false;
	public NetWork_ArenaLobby() : base()
	{
		packet_code = PacketCode.COMM_PROTOCOL_ARENA_LOBBY;
	}

	public void Send( long UserSeq, int UserDbIndex, bool isfriendwar = false )
	{
		bFriendly = isfriendwar;
		packet.Add(NetWork_Base.packet_string.select_user_seq, UserSeq);
		packet.Add(NetWork_Base.packet_string.select_db_index, UserDbIndex);
		// The server receives the flag as 1 or 0, not as a bool.
		packet.Add(NetWork_Base.packet_string.isfriendwar, (bFriendly ? 1 : 0));
		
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
		
		EnemyPartyInfo.eEnemyParty party_type = EnemyPartyInfo.eEnemyParty.ArenaNormal;
		
		if( bFriendly ) {
			party_type = EnemyPartyInfo.eEnemyParty.ArenaFriendly;
		}
		
		// The party is initialised with the chosen type before any field below is read into it.
		Singleton<AccountInfo>.instance.EnemyParty.InitParty(party_type);

		jso.GetField(ref Singleton<AccountInfo>.instance.EnemyParty.UserSeq, NetWork_Base.packet_string.select_user_seq);
		jso.GetField(ref Singleton<AccountInfo>.instance.EnemyParty.UserDbIndex, NetWork_Base.packet_string.select_db_index);
		JSONObject info = jso.GetField(NetWork_Base.packet_string.info);

		JSONObject heros = info.GetField(NetWork_Base.packet_string.hero);
		JSONObject items = info.GetField(NetWork_Base.packet_string.item);

		JSONObject party = info.GetField(NetWork_Base.packet_string.party);
		JSONObject party_slot = info.GetField(NetWork_Base.packet_string.party_slot);

		JSONObject party_i_have_info = info.GetField(NetWork_Base.packet_string.Kavala);

		// Every hero gets a reference to this one dictionary, and the dictionary is filled only
		// after the hero loop. Heroes still see all the items because they share the same object.
		Dictionary<long, EquipmentInfo> dicItems = new Dictionary<long,EquipmentInfo>();
		if (heros != null)
		{
			for (int i = 0; i < heros.Count; i++)
			{
				HeroInfo hInfo = RecvNetData.ReadHeroData(heros[i]);
				Singleton<AccountInfo>.instance.EnemyParty.Heroes.Add(hInfo.uid, hInfo);
				
				hInfo.DicItems = dicItems;
			}
		}
		if (items != null)
		{
			for (int i = 0; i < items.Count; i++)
			{
				EquipmentInfo item = RecvNetData.ReadItemData(items[i]);
				// Dictionary.Add throws if two items have the same uid.
				dicItems.Add(item.uid, item);
			}
		}

        int iTmpFormation = 0;
        party.GetField(ref iTmpFormation,NetWork_Base.packet_string.formation);
		// The formation arrives as an int and is cast straight to PartyInfo.Formation.
		Singleton<AccountInfo>.instance.EnemyParty.eFormation = (PartyInfo.Formation)iTmpFormation;
		party.GetField(ref Singleton<AccountInfo>.instance.EnemyParty.iBanHeroIndex, NetWork_Base.packet_string.ban_pick);
		party.GetField(ref Singleton<AccountInfo>.instance.EnemyParty.lLeaderHeroSeq, NetWork_Base.packet_string.leader_hero_seq);
		party.GetField(ref Singleton<AccountInfo>.instance.EnemyParty.iPartyVer, NetWork_Base.packet_string.ver);
		// Slot keys are 1-based: with five slots, HeroSeq[0] through HeroSeq[4] read array_slot_ 1
		// through 5.
		for (int i = 0; i < Singleton<AccountInfo>.instance.EnemyParty.HeroSeq.Length; i++)
		{
			party_slot.GetField(ref Singleton<AccountInfo>.instance.EnemyParty.HeroSeq[i], Utility.Game.AppendForamtString(NetWork_Base.packet_string.array_slot_, (i + 1)));
		}

		// NetWork_ArenaStart sends this timestamp back so the server can match the start request
		// to this lobby reply.
		Singleton<AccountInfo>.instance.EnemyParty.DtRecvTime = AccountInfo.ServerTime;

		// 아크랜 상대방 카발라 정보 받아옴
		if (party_i_have_info != null)
		{
			for (int i = 0; i < party_i_have_info.Count; ++i)
			{
				int iNum = 0;
				int iLevel = 0;
				RecvNetData.ReadKavalaData(party_i_have_info[i], out iNum, out iLevel);

				// Each entry is added with the level the server sent and a fixed third argument of
				// 0.
				Singleton<AccountInfo>.instance.EnemyParty.Kabbalah.AddSkill(iNum, iLevel, 0);
			}
		}

		JSONObject jsonSimulraion = jso.GetField(NetWork_Base.packet_string.simulration);
		// The simulation block is optional. When it is absent, iWinTrophy and iLoseTrophy keep the
		// values they had after InitParty.
		if (jsonSimulraion != null)
		{
			jsonSimulraion.GetField(ref Singleton<AccountInfo>.instance.EnemyParty.iWinTrophy, NetWork_Base.packet_string.win_point);
			jsonSimulraion.GetField(ref Singleton<AccountInfo>.instance.EnemyParty.iLoseTrophy, NetWork_Base.packet_string.lose_point);
		}
		
		if (netCallback != null)
			netCallback((ErrorCode)iResult);

		ClearData();
	}
}
