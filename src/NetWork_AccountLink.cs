/// <summary>
/// Links the account to a sign-in platform. The link type sent is kept for the caller's callback;
/// the overwrite warning is left to the caller, which asks the player before resending.
/// </summary>
internal class NetWork_AccountLink : NetWork_Base
{
	public AuthLinkInfo.EType sentLinkType = AuthLinkInfo.EType.EMPTY;

	public NetWork_AccountLink() { packet_code = PacketCode.COMM_PROTOCOL_ACCOUNT_LINK; }

	// iCheck 1 asks the server to warn before overwriting an existing link; 0 overwrites.
	public void Send(AuthLinkInfo.EType linkType, string platformSeq, string playerId, long authSeq, string gcInfo, string token, int iCheck)
	{
		sentLinkType = linkType;
		packet.Add(packet_string.link_type, (int)linkType);
		packet.Add(packet_string.platform_seq, platformSeq);
		packet.Add(packet_string.player_id, playerId);
		packet.Add(packet_string.auth_seq, authSeq);
		packet.Add(packet_string.authinfo_gcinfo, gcInfo);
		packet.Add(packet_string.access_token, token);
		packet.Add(packet_string.is_check, iCheck);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
	{
		if (_code == ErrorCode.ERROR_AUTH_WARNING_OVERWRITE)
			return eErrorAction.None;
		return base.HandlingError(_code, Packet);
	}
}
