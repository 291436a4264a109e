/*
 * Sends the current party's hero seqs with a map index and target seq to start a guild war battle,
 * and turns the reply's time into a battle duration. Send clears fBattleTime, adds one
 * array_hero_seq_N field per party slot and hands the object to NetWorkObject. Recv measures
 * info.time against EnemyParty.DtRecvTime, which the guild war start reply sets, then runs
 * netCallback and ClearData. Two guild war error codes open a confirm popup that returns to the
 * lobby.
 */
using System;
using UnityEngine;

class NetWork_GuildWarBattleStart : NetWork_Base
{
	public float fBattleTime;

	public NetWork_GuildWarBattleStart()
	{
		this.packet_code = PacketCode.COMM_PROTOCOL_GUILDWAR_BATTLE_START;
	}

	public override NetWork_Base.eErrorAction HandlingError(ErrorCode _code, string Packet = null)
	{
		// These two codes are answered by the popup alone; every other code goes to the base
		// handler.
		if (_code == ErrorCode.ERROR_GUILDWAR_NOT_ING || _code == ErrorCode.ERROR_GUILDWAR_BATTLETIME_OVER)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, new ResultDelegate(this.PopupResult_ReturnLobby), null, NetWork_Base.GetNetErrorMessage(_code), null, null, false);
			return NetWork_Base.eErrorAction.None;
		}
		return base.HandlingError(_code, Packet);
	}

	private void PopupResult_ReturnLobby(bool bResult)
	{
		GameController.gc.ReturnLobby();
	}

	public void Send(int map_index, long target_seq)
	{
		this.fBattleTime = 0f;
		base.packet.Add(packet_string.map_index, map_index);
		base.packet.Add(packet_string.target_seq, target_seq);
		int slotCount = Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount();
		long[] heroSeqs = new long[slotCount];
		for (int i = 0; i < heroSeqs.Length; i++)
		{
			heroSeqs[i] = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, true);
		}
		Utility.Game.sharedSB.Length = 0;
		for (int j = 0; j < heroSeqs.Length; j++)
		{
			// Keys are numbered from 1, so party slot 0 is sent under array_hero_seq_ formatted
			// with 1.
			Utility.Game.sharedSB.AppendFormat(packet_string.array_hero_seq_, j + 1);
			base.packet.Add(Utility.Game.sharedSB.ToString(), heroSeqs[j]);
			Utility.Game.sharedSB.Length = 0;
		}


        Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject root = JSONObject.Create(Packet, -2, false, false);

		int result = 0;
		root.GetField(ref result, packet_string.result, null);
		if (result != 0)
		{
			this.ErrorResult((ErrorCode)result, Packet);
			return;
		}
		JSONObject field = root.GetField(packet_string.info);
		if (field != null)
		{
			string s = string.Empty;
			DateTime dateTime = DateTime.MinValue;
			field.GetField(ref s, packet_string.time, null);
			if (!DateTime.TryParse(s, out dateTime))
			{
				// An unparsable time is treated as exactly 300 seconds after DtRecvTime, which
				// lands in the 300-second cap below.
				dateTime = Singleton<AccountInfo>.instance.EnemyParty.DtRecvTime.AddSeconds(300.0);
			}
			TimeSpan timeSpan = dateTime.Subtract(Singleton<AccountInfo>.instance.EnemyParty.DtRecvTime);
			// Durations of 300 seconds or more are capped at 300; shorter ones lose 5 seconds,
			// e.g. a time 200 s after DtRecvTime gives 195.
			if (timeSpan.TotalSeconds >= 300.0)
			{
				this.fBattleTime = 300f;
			}
			else
			{
				this.fBattleTime = (float)timeSpan.TotalSeconds - 5f;
			}
		}
		if (this.netCallback != null)
		{
			this.netCallback((ErrorCode)result);
		}
		this.ClearData();
	}
}
