/// <summary>Deletes a post from the guild board.</summary>
internal class NetWork_GuildForumDelete : NetWork_Base
{
	public NetWork_GuildForumDelete() { packet_code = PacketCode.COMM_PROTOCOL_GUILD_FORUMDELETE; }

	/// <summary>
	/// The guild sequence is always the player's own guild uid, read at send time; write_index
	/// selects the post.
	/// </summary>
	public void Send(int write_index)
	{
		packet.Add(packet_string.guild_seq, AccountInfo.instance.guild.uid);
		packet.Add(packet_string.write_index, write_index);
		Singleton<NetWorkObject>.instance.Send(this);
	}
}
