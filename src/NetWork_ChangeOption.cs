/// <summary>Saves the push options the server acts on: the big boss alarm and guild board notices.</summary>
internal class NetWork_ChangeOption : NetWork_Base
{
	public NetWork_ChangeOption() { packet_code = PacketCode.COMM_PROTOCOL_CHANGE_OPTION; }

	public void Send(int bigboss_push, int guild_message_push)
	{
		packet.Add(packet_string.bigboss_push, bigboss_push);
		packet.Add(packet_string.guild_message_push, guild_message_push);
		Singleton<NetWorkObject>.instance.Send(this);
	}
}
