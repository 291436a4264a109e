/*
 * Asks the server to start a guild war attack on a target at a map index and handles three
 * outcomes of the reply. A nonzero result other than 559 goes to ErrorResult and stops. Result 559
 * shows the GW_AttackedGuard popup with the minutes and seconds until the reply's time. Success
 * updates the remaining attack count and EnemyParty.DtRecvTime, which the battle start reply later
 * measures against, and adds rewardables from the root.
 */
using System;
using UnityEngine;

class NetWork_GuildWarStart : NetWork_Base
{
	public NetWork_GuildWarStart()
	{
		this.packet_code = PacketCode.COMM_PROTOCOL_GUILDWAR_START;
	}

	public void Send(int map_index, long target_seq)
	{
		base.packet.Add(packet_string.map_index, map_index);
		base.packet.Add(packet_string.target_seq, target_seq);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject root = JSONObject.Create(Packet, -2, false, false);
		int result = 0;
		root.GetField(ref result, packet_string.result, null);
		if (result != 0 && result != 559)
		{
			this.ErrorResult((ErrorCode)result, Packet);
			return;
		}
		if (result == 559)
		{
			string s = string.Empty;
			root.GetField(ref s, packet_string.time, null);
			DateTime dateTime;
			if (!DateTime.TryParse(s, out dateTime))
			{
				// An unparsable time becomes DateTime.MaxValue, so the span to ServerTime is very
				// large; only its Minutes and Seconds components are shown.
				dateTime = DateTime.MaxValue;
			}
			TimeSpan timeSpan = dateTime.Subtract(AccountInfo.ServerTime);
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(Localization.Get("GW_AttackedGuard"), timeSpan.Minutes, timeSpan.Seconds);
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Utility.Game.sharedSB.ToString(), null, null, false);
			Utility.Game.sharedSB.Length = 0;
		}
		else
		{
			JSONObject field = root.GetField(packet_string.info);
			if (field != null)
			{
				int playedCount = 0;
				field.GetField(ref playedCount, packet_string.now_played_count, null);
				// E.g. with Max_Atk_Count 5 and now_played_count 2, the remaining count is 3.
				Singleton<AccountInfo>.instance.account.GuildWarRemainCount = UIGuildWar.Max_Atk_Count - playedCount;
				string startTime = string.Empty;
				field.GetField(ref startTime, packet_string.start_time, null);
				// TryParse writes straight into DtRecvTime; on failure it is overwritten with the
				// current server time.
				if (!DateTime.TryParse(startTime, out Singleton<AccountInfo>.instance.EnemyParty.DtRecvTime))
				{
					Singleton<AccountInfo>.instance.EnemyParty.DtRecvTime = AccountInfo.ServerTime;
				}
			}
			Singleton<AccountInfo>.instance.AddRewardables(root);
		}
		if (this.netCallback != null)
		{
			this.netCallback((ErrorCode)result);
		}
		this.ClearData();
	}
}
