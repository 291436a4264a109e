/// <summary>Loads this week's guild war rank and points of the guild and the reward of each place, as the last-week rank does.</summary>
class NetWork_GuildWar_ThisWeekRank : NetWork_Base
{
	public NetWork_GuildWar_ThisWeekRank() { packet_code = PacketCode.COMM_PROTOCOL_GUILDWAR_THISWEEK_RANK; }

	public void Send(long guild_seq)
	{
		packet.Add(packet_string.guild_seq, guild_seq);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject root = JSONObject.Create(Packet, -2, false, false);
		int result = 0;
		root.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result, Packet);
			return;
		}

		// Results go straight into the Popup_GuildWarRank singleton; a reply without info leaves
		// its rank, points and rewards as they were.
		Popup_GuildWarRank popup = Popup_GuildWarRank.instance;
		JSONObject info = root.GetField(packet_string.info);
		if (info != null)
		{
			info.GetField(ref popup.Rank, packet_string.rank);
			info.GetField(ref popup.Point, packet_string.guildwar_point);
			JSONObject rewards = info.GetField(packet_string.reward);
			// The number of reward slots follows the popup's array length, not the reply: with
			// five slots and three rewards, slots 4 and 5 are set to 0, and any rewards beyond the
			// array are ignored.
			for (int i = 0; i < popup.CurrentRewards.Length; ++i)
			{
				popup.CurrentRewards[i] = 0;
				if (rewards != null && i < rewards.Count)
					popup.CurrentRewards[i] = (int)rewards[i].i;
			}
		}

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
