/// <summary>Leaves (deletes) the account linked through the given platform.</summary>
internal class NetWork_Account_Leave : NetWork_Base
{
	public NetWork_Account_Leave() { packet_code = PacketCode.COMM_PROTOCOL_ACCOUNT_LEAVE; }

	public void Send(AuthLinkInfo.EType linkType, string platformSeq)
	{
		packet.Add(packet_string.link_type, (int)linkType);
		packet.Add(packet_string.platform_seq, platformSeq);
		Singleton<NetWorkObject>.instance.Send(this);
	}
}
