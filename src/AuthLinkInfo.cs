/*
 * Tracks which login platform the session uses and routes identity, token, logout and unlink
 * requests to the Kakao handler, the social handler or stored preferences to match. loginLinkType
 * is kept in memory, and SetLinkType also saves it to EncryptedPlayerPrefs. Logout and Unlink
 * store the caller's callback in AuthCallback, let the platform sign out, then invoke that
 * callback and reset the link data to GUEST. Unlink also sends an account-leave packet and calls
 * back only after a success reply.
 */
using Utility;
using ClientNet;

public static class AuthLinkInfo
{
	public enum EType
	{
		GUEST = 0,
		FACEBOOK,
		GOOGLEPLAYGAMES,
		GAMECENTER,
		KAKAO,
		NONE,
		EMPTY,
	}
	public static class LinkType { public const EType GUEST = EType.GUEST; }

	/// <summary>
	/// Shared by Logout and Unlink; a second call before the first completes replaces the first
	/// caller's callback.
	/// </summary>
	static _KakaoDelegate		AuthCallback;
	static EType				loginLinkType	= EType.GUEST;

	//---------------------------------------------------------------------
	static void ClearAuthLinkData()
	{
		loginLinkType = EType.GUEST;
		AuthCallback = null;
	}
	//---------------------------------------------------------------------
	public static void SetLinkType(EType type)
	{
		loginLinkType = type;
		// Only this method saves the type; ClearAuthLinkData changes just the in-memory value.
		EncryptedPlayerPrefs.SetInt(Utility.PrefKeys.LinkType, (int)loginLinkType);
	}
	//---------------------------------------------------------------------
	public static void ClearSavedLinkType()
	{
		EncryptedPlayerPrefs.DeleteKey(Utility.PrefKeys.LinkType);
	}
	//---------------------------------------------------------------------
	public static bool isSavedLinkType
	{
		get { return EncryptedPlayerPrefs.HasKey(Utility.PrefKeys.LinkType); }
	}
	//---------------------------------------------------------------------
	public static EType GetSavedLinkType()
	{
		int saved_type = EncryptedPlayerPrefs.GetInt(Utility.PrefKeys.LinkType);
		EType link_type = (EType)saved_type;
		return link_type;
	}
	//---------------------------------------------------------------------
	public static EType GetLinkType()
	{
		return loginLinkType;
	}
	//---------------------------------------------------------------------
	public static void ClearPlatformSequence()
	{
		EncryptedPlayerPrefs.DeleteKey(Utility.PrefKeys.PlatformSeq);
	}
	//---------------------------------------------------------------------
	public static void SetPlatformSequence(string strSeq)
	{
		EncryptedPlayerPrefs.SetString(Utility.PrefKeys.PlatformSeq, strSeq);
	}
	//---------------------------------------------------------------------
	public static string GetSNSUserID()
	{
		// Kakao gives the user info id here, while GetPlatformSequence gives serviceUserId. Google
		// Play Games and Game Center use the social player id in both. When the platform gives
		// nothing, the saved PlatformSeq preference is used, or else an empty string.
		switch (loginLinkType)
		{
			case EType.KAKAO:
				if (null != Singleton<KakaoHandler>.instance.userInfo)
					return Singleton<KakaoHandler>.instance.userInfo.id.ToString();
				break;
			case EType.GOOGLEPLAYGAMES:
			case EType.GAMECENTER:
				{
					string player_id = SocialHandler.instance.PlayerID();
					if (false == string.IsNullOrEmpty(player_id))
						return player_id;
				}
				break;
		}

		if (EncryptedPlayerPrefs.HasKey(Utility.PrefKeys.PlatformSeq))
			return EncryptedPlayerPrefs.GetString(Utility.PrefKeys.PlatformSeq);

		return string.Empty;
	}
	//---------------------------------------------------------------------
	public static string GetPlatformSequence()
	{
		switch (loginLinkType)
		{
			case EType.KAKAO:
				if (null != Singleton<KakaoHandler>.instance.userInfo)
					return Singleton<KakaoHandler>.instance.userInfo.serviceUserId;
				break;
			case EType.GOOGLEPLAYGAMES:
			case EType.GAMECENTER:
				{
					string player_id = SocialHandler.instance.PlayerID();
					if (false == string.IsNullOrEmpty(player_id))
						return player_id;
				}
				break;
		}

		if (EncryptedPlayerPrefs.HasKey(Utility.PrefKeys.PlatformSeq))
			return EncryptedPlayerPrefs.GetString(Utility.PrefKeys.PlatformSeq);

		return string.Empty;
	}
	//---------------------------------------------------------------------
	public static string GetPlayerID()
	{
		return SocialHandler.instance.PlayerID();
	}
	//---------------------------------------------------------------------
	public static string GetAccessToken()
	{
		// Game Center is not listed, so it gets an empty token, as do guest and the other types.
		switch (loginLinkType)
		{
			case EType.KAKAO:
				return Singleton<KakaoHandler>.instance.GetAccessToken();
			case EType.GOOGLEPLAYGAMES:
				return SocialHandler.instance.GetToken();
			default:
				return string.Empty;
		}
	}
	//---------------------------------------------------------------------
	public static string GetHeader()
	{
		if (EType.KAKAO == loginLinkType)
			return Singleton<KakaoHandler>.instance.GetKAHeader();

		return string.Empty;
	}
	//---------------------------------------------------------------------
	public static void Unlink(_KakaoDelegate cb)
	{
		AuthCallback = cb;

		// Non-Kakao types skip the platform step and go on at once in the same call.
		if (EType.KAKAO == loginLinkType)
			Singleton<KakaoHandler>.instance.Logout(new _KakaoDelegate(SuccessUnlink));
		else
			SuccessUnlink(true, string.Empty);
	}
	//---------------------------------------------------------------------
	static void SuccessUnlink(bool bResult, string str)
	{
		// On failure the error is shown and AuthCallback is kept rather than called.
		if (false == bResult)
		{
			ShowErrorMessage(str, null);
			return;
		}

		NetWork_Account_Leave packet = (NetWork_Account_Leave)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_ACCOUNT_LEAVE, new NetworkDelegate(NetCallback_Unlink), 0f);
		// The platform sequence is read now, before ClearUserPrefs runs on the next line, which
		// happens without waiting for the server reply.
		packet.Send(loginLinkType, GetPlatformSequence());

		Utility.PrefKeys.ClearUserPrefs();
	}
	//---------------------------------------------------------------------
	static void NetCallback_Unlink(ErrorCode Code)
	{
		// A failed reply returns without a word: the callback is not invoked and the link data
		// stays.
		if (ErrorCode.SUCCESS != Code)
			return;

		if (null != AuthCallback)
			AuthCallback(true, string.Empty);

		ClearAuthLinkData();
	}
	//---------------------------------------------------------------------
	public static void Logout(_KakaoDelegate cb)
	{
		AuthCallback = cb;

		switch (loginLinkType)
		{
			case EType.KAKAO:
				Singleton<KakaoHandler>.instance.Logout(new _KakaoDelegate(SuccessLogout));
				break;
			case EType.GOOGLEPLAYGAMES:
				// For Google Play Games, the callback and the data reset run before SignOut is
				// requested.
				SuccessLogout(true, string.Empty);
				SocialHandler.instance.SignOut(true);
				break;
			default:
				SuccessLogout(true, string.Empty);
				break;
		}
	}
	//---------------------------------------------------------------------
	static void SuccessLogout(bool bResult, string str)
	{
		if (false == bResult)
		{
			ShowErrorMessage(str, null);
			return;
		}

		if (null != AuthCallback)
			AuthCallback(true, string.Empty);

		ClearAuthLinkData();
		Utility.PrefKeys.ClearUserPrefs();
	}
	//---------------------------------------------------------------------
	public static void ShowErrorMessage(string error, ResultDelegate dele)
	{
		if (EType.KAKAO == loginLinkType)
		{
			KakaoHandler.ShowErrorMessage(error, dele);
			return;
		}

		// The shared builder is emptied before and after use, so other users of it start empty.
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append("Error: " + error);
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, Localization.Get(LocKeys.Error), Utility.Game.sharedSB.ToString(), null, null, false);
		Utility.Game.sharedSB.Length = 0;
	}
	//---------------------------------------------------------------------
	public static bool isLinkErrorHandling(ErrorCode code)
	{
		return code == ErrorCode.ERROR_EXIST_ACCOUNT_LINK_LEAVE || code == ErrorCode.ERROR_Restart_Run_Kakao_Unlink;
	}
}
