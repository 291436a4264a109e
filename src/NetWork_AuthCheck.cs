/*
 * Authenticates the account and turns the reply into session state and a server list. Send resets
 * the selected server and sends link type, platform and token data, device identifiers, the auth
 * sequence and auth-info fields. Recv stores auth_seq in NetWorkObject even on an error reply. On
 * success it saves the platform sequence only if none is stored yet, saves the login token and
 * optional policy server address, and rebuilds servers. HandlingError clears the stored platform
 * sequence for one guest error and suppresses the default action for link errors.
 * GetSelectServerInfo returns the entry chosen through iSelectServer, or null.
 */
using UnityEngine;
using System.Collections.Generic;

public class NetWork_AuthCheck : NetWork_Base
{
	/// <summary>
	/// Rebuilt on each successful reply. Entries are SServer references.
	/// </summary>
	public List<SServer> servers = new List<SServer>();
	/// <summary>
	/// -1 means no server is selected; any value outside the list makes GetSelectServerInfo return
	/// null.
	/// </summary>
	public int iSelectServer = -1;

	public NetWork_AuthCheck() : base()
	{
		// The code comes from the static packetCode, so other code can read it without an
		// instance.
		packet_code = packetCode;
	}

	public static readonly PacketCode packetCode = PacketCode.WEB_PROTOCOL_ACCOUNT_AUTH;

	public void Send(AuthLinkInfo.EType Link_Type, string Platform_Seq, string AccessToken, string Header, string Ad_Id = "", string Beta_Key = "", string Device_id = "", int authinfo_is_gsp=0, string authinfo_gcinfo="", string authinfo_accesscode="")
	{
		// Reset on every Send so a selection made against the previous server list is not reused.
		iSelectServer = -1;
		// The caller's authinfo_is_gsp and authinfo_accesscode arguments are replaced: the flag is
		// set to 1 and the access code is taken from SocialHandler's token.
		authinfo_is_gsp = 1;
		authinfo_accesscode = SocialHandler.instance.GetToken();

		if (authinfo_is_gsp == 0 && string.IsNullOrEmpty(Platform_Seq))
		{
			Link_Type = AuthLinkInfo.EType.GUEST;
		}

		int iLinkType = (int)Link_Type;
		packet.Add(NetWork_Base.packet_string.link_type, iLinkType);
		packet.Add(NetWork_Base.packet_string.platform_seq, Platform_Seq);
		packet.Add(NetWork_Base.packet_string.access_token, AccessToken);
		packet.Add(NetWork_Base.packet_string.info, Header);
		packet.Add(NetWork_Base.packet_string.ad_id, Ad_Id);
		
		packet.Add(NetWork_Base.packet_string.os_type, DeviceInfo.osType);
		packet.Add(NetWork_Base.packet_string.device_id, DeviceInfo.DeviceName);
		packet.Add(NetWork_Base.packet_string.device_unique_id, DeviceInfo.DeviceID);
        // 영구삭제 차단 관련 - 인증 정보 추가
		if (Link_Type == AuthLinkInfo.EType.KAKAO)
		{
			// A Kakao link sends the Kakao user id as auth_seq; every other link type sends 0.
			packet.Add(NetWork_Base.packet_string.auth_seq, Singleton<KakaoHandler>.instance.userInfo.id);
		}
		else
		{
			packet.Add(NetWork_Base.packet_string.auth_seq, 0);
		}
		packet.Add(NetWork_Base.packet_string.authinfo_is_gsp, authinfo_is_gsp);
		packet.Add(NetWork_Base.packet_string.authinfo_accesscode, authinfo_accesscode);
		packet.Add(NetWork_Base.packet_string.authinfo_gcinfo, authinfo_gcinfo);
		
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override eErrorAction HandlingError(ErrorCode _code, string Packet = null)
	{
		// The guest-condition error clears the stored platform sequence before base handling runs.
		if (_code == ErrorCode.ERROR_Guest_account_does_not_meet_the_conditions)
			AuthLinkInfo.ClearPlatformSequence();

		eErrorAction action = base.HandlingError(_code, Packet);
		// For link errors the base handling still runs, but its action is replaced with None.
		if (AuthLinkInfo.isLinkErrorHandling(_code))
			action = eErrorAction.None;

		return action;
	}

	public override void Recv(string Packet)
	{
		JSONObject jso = JSONObject.Create(Packet, -2, false, false);
		int iResult	= 0;
		long auth_seq	= 0;
		string platform_seq	= string.Empty;
		string token = string.Empty;
		jso.GetField(ref iResult,		    NetWork_Base.packet_string.result);
		jso.GetField(ref auth_seq,		    NetWork_Base.packet_string.auth_seq);
		// This is stored before the result check, so an error reply also updates m_AuthSeq.
		Singleton<NetWorkObject>.instance.m_AuthSeq = auth_seq;

		if (iResult != 0)
		{
			ErrorResult((ErrorCode)iResult);
			return;
		}

		jso.GetField(ref platform_seq,		NetWork_Base.packet_string.platform_seq);
		jso.GetField(ref token,				NetWork_Base.packet_string.login_token);

		// 최초 로그인시 서버로부터 받아 저장한다.
		string strPlatformSeq = AuthLinkInfo.GetPlatformSequence();
		// A stored sequence is kept even if the server returns a different one.
		if ( string.IsNullOrEmpty(strPlatformSeq) )
			AuthLinkInfo.SetPlatformSequence(platform_seq);

		Singleton<NetWorkObject>.instance.m_Token = token;

		JSONObject policy = jso.GetField(NetWork_Base.packet_string.policy);
		if (policy != null)
		{
			// The policy address is written to static fields on NetWorkObject and is left
			// unchanged when the policy block is absent.
			policy.GetField(ref NetWorkObject.policy_server_url, NetWork_Base.packet_string.policy_ip);
			policy.GetField(ref NetWorkObject.policy_server_port, NetWork_Base.packet_string.policy_port);
		}

		servers.Clear();

		JSONObject svr_info = jso.GetField(packet_string.svr_info);
		for (int i = 0; i < svr_info.Count; i++)
		{
			SServer server = new SServer();
			svr_info[i].GetField(ref server.WorldIndex,		packet_string.world_index);
			svr_info[i].GetField(ref server.WorldName,		packet_string.world_name);
			svr_info[i].GetField(ref server.WebURL,			packet_string.web_url);
			svr_info[i].GetField(ref server.TcpURL,			packet_string.tcp_url);
			svr_info[i].GetField(ref server.TcpPort,		packet_string.tcp_port);
			int is_exist=0;
			svr_info[i].GetField(ref is_exist,				packet_string.is_exist);
			// Any positive is_exist counts as true.
			server.IsExist = is_exist>0;
			svr_info[i].GetField(ref server.DBIndex,		packet_string.db_index);
			svr_info[i].GetField(ref server.UserSeq,		packet_string.user_seq);
			

			servers.Add(server);
		}

		if (netCallback != null)
			netCallback((ErrorCode)iResult);

		ClearData();
	}

	public SServer GetSelectServerInfo()
	{
		// With three servers, indexes 0 to 2 return an entry; -1 or 3 return null.
		if(iSelectServer < 0 || iSelectServer >= servers.Count )
			return null;
		
		return servers[iSelectServer];
	}
	
	/// <summary>
	/// Plain data for one world server, filled field by field from the svr_info array.
	/// </summary>
	public class SServer
	{
		public int		WorldIndex;
		public int		DBIndex;
		public string   WorldName;
		public string   WebURL;
        public string   TcpURL;
		public int      TcpPort;
		public long     UserSeq;
		public bool     IsExist;
	}
}
