/*
 * Keeps the Kakao login session, the user profile, friend and chat lists and a local invite
 * history, and bridges each Kakao action to the Android activity. Each request method stores one
 * callback and calls a named method on the current Unity activity. The matching OnSuccess or
 * OnFailed method then hands the result to that stored callback. Login wipes all cached state
 * first. SetFriends and SetChats fill the lists from JSON, and Sort then moves already-invited and
 * non-messageable entries to the end. Invite limits are checked locally before sending, and
 * refreshTime controls when friends and chats need refetching.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.Collections.Generic;

public class KakaoHandler : Singleton<KakaoHandler>
{
	/// <summary>
	/// Only one delegate is kept. If a new request starts before an earlier one answers, the
	/// earlier result also goes to the newer delegate.
	/// </summary>
	private _KakaoDelegate callback;

    public static int DefaultRefreshSeconds = 600;
    /// <summary>
    /// 보낸 목록
    /// Uuid, chatid로 체크
    /// </summary>
    Dictionary<string, string> dictInvitedFriends = new Dictionary<string, string>();
    /// <summary>
    /// Used as a set: the key and the value are both the chat id. Entries are only removed through
    /// ClearInviteds.
    /// </summary>
    Dictionary<long, long> dictInvitedChat = new Dictionary<long, long>();

	//----------
	public int totalInviteFriendCount;
	public int todayInviteFriendCount;
    /// <summary>
    /// IsEnableSendMessage compares todayInviteFriendLimit and todayInviteGroupLImit with the today
    /// counts. ClearData resets the counts but leaves the limits and cooltimes as they are.
    /// </summary>
    public int todayInviteFriendLimit;
	public int todayInviteGroupLImit;
	public int todayInviteGroupCount;
	public int inviteGroupCooltime;
	public int inviteFriendCooltime;

    /// <summary>
    /// 갱신 가능한 시간
    /// </summary>
    DateTime refreshTime;

    //-------
    #region 로그인 정보

    public bool isExistInviteList
    {
        get 
        {
            // True when either the friend set or the chat set holds at least one entry.
            if (dictInvitedFriends.Count > 0 || dictInvitedChat.Count > 0)
            {
                return true;
            }

            return false;
        }
    }

	/// <summary>
	/// 친구 초대 가능 여부
	/// </summary>
	/// <returns>false일 경우, 이미 보낸 친구</returns>
    public bool IsCanInviteFriend(string uuid)
    {
        if (dictInvitedFriends.ContainsKey(uuid))
            return false;
        
        return true;
    }

    public void AddInvitedFriend(string uuid)
    {
        if (dictInvitedFriends.ContainsKey(uuid))
            return;

        // The check above drops duplicates, because Dictionary.Add throws on a repeated key.
        dictInvitedFriends.Add(uuid, uuid);
    }

    /// <summary>
    /// 그룹 초대 가능 여부
    /// </summary>
    /// <returns>false일 경우, 이미 보낸 그룹</returns>
    public bool IsCanInviteChat(long chatId)
    {
        if (dictInvitedChat.ContainsKey(chatId))
            return false;

        return true;
    }

    public void AddInvitedChat(long chatId)
    {
        if (dictInvitedChat.ContainsKey(chatId))
            return;

        dictInvitedChat.Add(chatId, chatId);
    }

    public void ClearInviteds()
    {
        dictInvitedFriends.Clear();
        dictInvitedChat.Clear();
    }

    void ClearData()
    {
        // Resets every cached Kakao value so that a new login starts from empty lists and zero
        // counts.
        callback = null;

        ClearInviteds();
        
        this.userInfo = null;
        dicAllFriends.Clear();
        appFriends.Clear();
        invitableFriends.Clear();
        dicChats.Clear();
        chats.Clear();
        totalInviteFriendCount = 0;
        todayInviteFriendCount = 0;
        todayInviteGroupCount = 0;
        dictKakaoGameFriends.Clear();
        dicRequestLoadFriend.Clear();

        // With refreshTime set to now, isNeedRefresh turns true as soon as any time has passed.
        refreshTime = DateTime.Now;
    }
    #endregion

    #region KakaoGameFriend
    /// <summary>
    /// 갱신할 친구 정보 수
    /// </summary> 
    Dictionary<long, long> dicRequestLoadFriend = new Dictionary<long, long>();

    /// <summary>
    /// Holds the game-side data for each friend id, filled by AddKakaoGameFriend.
    /// GetKakaoGameFriendList_NoInfo skips any id already stored here.
    /// </summary>
    Dictionary<long, KakaoGameFriend> dictKakaoGameFriends = new Dictionary<long, KakaoGameFriend>();

    public int kakaoGameFriendCount
    {
        get { return dictKakaoGameFriends.Count; }
    }

    public KakaoGameFriend GetKakaoGameFriend(long id)
    {
        if (dictKakaoGameFriends.ContainsKey(id))
        {
            return dictKakaoGameFriends[id];
        }

        return null;
    }

    public void AddKakaoGameFriend(KakaoGameFriend kgf)
    {
        // Replaces an existing entry, so the newest data for an id wins.
        if (dictKakaoGameFriends.ContainsKey(kgf.id))
        {
            dictKakaoGameFriends[kgf.id] = kgf;
        }
        else
        {
            dictKakaoGameFriends.Add(kgf.id, kgf);
        }
    }

    /// <summary>
    /// Collects up to maxCount app-friend ids that have no KakaoGameFriend entry yet and are not
    /// marked by AddRequestLoadFriend; id 0 is skipped. Example: appFriends ids 5, 0, 7, 9, with 5
    /// already loaded and maxCount 2, gives [7, 9]. Returns null rather than an empty array when no
    /// id qualifies. The count is checked only after an add, so a maxCount of 0 or less still
    /// returns one id.
    /// </summary>
    public long[] GetKakaoGameFriendList_NoInfo(int maxCount)
    {
        if (appFriends.Count == 0)
        {
            return null;
        }
        
        List<long> res = null;

        for (int i = 0; i < appFriends.Count; i++)
        {
            if (dictKakaoGameFriends.ContainsKey(appFriends[i].id) || appFriends[i].id == 0)
                continue;

            if (IsRequestedLoadFriend(appFriends[i].id))
                continue;

            if (res == null)
                res = new List<long>();

            res.Add(appFriends[i].id);

            if (res.Count >= maxCount)
            {
                break;
            }
        }
        
        return (res != null) ? res.ToArray() : null;
    }
    #endregion

    public bool IsSessionOpen()
	{
		// Gets the running Unity activity and calls its native Kakao method synchronously. Every
		// bridge method below repeats this same lookup.
		AndroidJavaClass jc  = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		
		bool b = jo.Call<bool>("_Kakao_isSessionOpen");
		return b;
	}
	
	public string GetKAHeader()
	{
		AndroidJavaClass jc  = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		
		return jo.Call<string>("_Kakao_getKAHeader");
	}
	
	public string GetAccessToken()
	{
		AndroidJavaClass jc  = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

		return jo.Call<string>("_Kakao_getAccessToken");
	}

	public void Login(_KakaoDelegate cb)
	{
		// ClearData runs before cb is stored, because ClearData sets callback to null.
		ClearData();
		this.callback = cb;
		
		AndroidJavaClass jc  = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		
		jo.Call("_Kakao_login");
	}
	
	public void OnSuccessLogin(string strJson)
	{
		// With no pending callback the result is dropped, including the profile JSON, so userInfo
		// is not set.
		if(callback == null)
			return;

        // The success payload is the user profile JSON. It is parsed into userInfo before the
        // callback runs, so handlers can read it.
        SetKakaoUser(strJson);
        if (null != userInfo)
        {
            AppTrackingManager.instance.OnEvent_Login(userInfo.id.ToString());
        }

		callback(true, strJson);
	}
	
	public void OnFailedLogin(string str)
	{
		if(callback == null)
			return;
		
		callback(false, str);
	}
	
	public void SessionEnd()
	{}

	public void Logout(_KakaoDelegate cb)
	{
		// Unlike Login, Logout keeps the cached friends, chats and invite history.
		this.callback = cb;

		AndroidJavaClass jc  = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		
		jo.Call("_Kakao_logout");
	}
	
	public void OnSuccessLogout(string str)
	{
		if(callback == null)
			return;
		
		callback(true, str);
	}

	public void OnFailedLogout(string str)
	{
		if(callback == null)
			return;
		
		callback(false, str);
	}
	
	public void Unlink(_KakaoDelegate cb)
	{
		this.callback = cb;
		
		AndroidJavaClass jc  = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		
		jo.Call("_Kakao_unlink");
	}
	
	public void OnSuccessUnlink(string str)
	{
		if(callback == null)
			return;
		
		callback(true, str);
	}

	public void OnFailedUnlink(string str)
	{
		if(callback == null)
			return;
		
		callback(false, str);
	}

    /// <summary>
    /// 갱신이 필요한가?
    /// </summary>
    public bool isNeedRefresh
    {
        get 
        {
            // True once the current time is past refreshTime. After a successful refresh at time T
            // with a 600-second cycle, it stays false until just after T plus 600 seconds.
            TimeSpan tmSpan = DateTime.Now.Subtract(refreshTime);
            return tmSpan.TotalSeconds > 0;
        }
    }


    /// <summary>
    /// 유저 정보
    /// </summary>
    public KakaoUserInfo userInfo;
    public void SetKakaoUser(string strJson)
    {
        userInfo = new KakaoUserInfo(strJson);
    }

    public void RefreshUserInfo(_KakaoDelegate cb)
    {
        // Calls the same native refresh as RefreshFriendsAndChats. It also clears the pending-load
        // marks, so GetKakaoGameFriendList_NoInfo can return those ids again. No WaitingIndicator
        // block is taken here, but both result handlers call ForceRelease.
        this.callback = cb;

		AndroidJavaClass jc  = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

		jo.Call("_Kakao_refreshFriendsAndChats");

        dicRequestLoadFriend.Clear();
    }
    
	public void OnFailedRefreshUserInfo(string str)
	{
		Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();
		
		if (this.callback != null)
			this.callback(false, str);
	}
    
	public void OnSuccessRefreshUserInfo(string strJson)
	{
        // Replaces userInfo with the returned profile. The callback receives an empty string, not
        // the JSON.
        SetKakaoUser(strJson);

		Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();

		if (this.callback != null)
			this.callback(true, string.Empty);
	}

	public void RefreshFriendsAndChats(_KakaoDelegate cb)
	{
		// Blocks input until one of the two result handlers calls ForceRelease.
		Singleton_AssetUI<WaitingIndicator>.instance.ForceBlock();

		this.callback = cb;
		
		AndroidJavaClass jc  = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

		jo.Call("_Kakao_refreshFriendsAndChats");
	}

	public void OnFailedRefreshFriendsAndChats(string str)
	{
		Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();
		
		if (this.callback != null)
			this.callback(false, str);
	}

	public void OnSuccessRefreshFriendsAndChats()
	{
		Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();
		
		if (this.callback != null)
			this.callback(true, string.Empty);

        // The new deadline is set after the callback, so a callback that reads isNeedRefresh still
        // sees the old deadline.
        refreshTime = DateTime.Now.AddSeconds(Singleton<VersionChecker>.instance.kakaoRefreshCycleSeconds);
	}
    
    /// <summary>
    /// 정렬
    /// </summary>
    public void Sort()
    {
        // Reorders invitableFriends in place into three groups and keeps the order within each
        // group. First come friends who allow talk messages and are not invited yet, then
        // already-invited friends, then friends who do not allow messages. Example: [A no
        // messages, B invited, C open] becomes [C, B, A].
        List<KakaoFriendInfo> notMessaging = new List<KakaoFriendInfo>();
        List<KakaoFriendInfo> alreadyInvite = new List<KakaoFriendInfo>();
        // i only advances when the entry stays in place; a removal shifts the next entry into
        // index i.
        for(int i=0; i<this.invitableFriends.Count;)
        {
            if (false == this.invitableFriends[i].allowedTalkMessaging)
            {
                notMessaging.Add(this.invitableFriends[i]);
                this.invitableFriends.Remove(this.invitableFriends[i]);
            }
            else
            {
                if (!IsCanInviteFriend(this.invitableFriends[i].uuid))
                {
                    alreadyInvite.Add(this.invitableFriends[i]);
                    this.invitableFriends.Remove(this.invitableFriends[i]);
                }
                else
                {
                    i++;
                }
            }
        }

        for (int i = 0; i < alreadyInvite.Count; i++)
        {
            this.invitableFriends.Add(alreadyInvite[i]);
        }

        for (int i = 0; i < notMessaging.Count; i++)
        {
            this.invitableFriends.Add(notMessaging[i]);
        }

        List<KakaoChatInfo> alreadyInvite_chat = new List<KakaoChatInfo>();
        // Chats are sorted the same way with two groups: chats not invited yet come first and
        // invited chats last.
        for (int i = 0; i < chats.Count; )
        {
            if (!IsCanInviteChat(chats[i].id))
            {
                alreadyInvite_chat.Add(chats[i]);
                chats.Remove(chats[i]);
            }
            else
            {
                i++;
            }
        }

        for(int i=0; i<alreadyInvite_chat.Count; i++)
        {
            chats.Add(alreadyInvite_chat[i]);
        }
    }

    bool IsRequestedLoadFriend(long id)
    {
        return dicRequestLoadFriend.ContainsKey(id);
    }

    /// <summary>
    /// Marks an id as already requested, so GetKakaoGameFriendList_NoInfo leaves it out until
    /// RefreshUserInfo or ClearData clears the marks.
    /// </summary>
    public void AddRequestLoadFriend(long id)
    {
        if (dicRequestLoadFriend.ContainsKey(id))
            return;

        dicRequestLoadFriend.Add(id, id);
    }

    public Dictionary<string, KakaoFriendInfo> dicAllFriends = new Dictionary<string, KakaoFriendInfo>();
    public List<KakaoFriendInfo> appFriends = new List<KakaoFriendInfo>();
    public List<KakaoFriendInfo> invitableFriends = new List<KakaoFriendInfo>();
    
    public void ClearFriends()
    {
        this.dicAllFriends.Clear();
        this.appFriends.Clear();
        this.invitableFriends.Clear();
    }

    void AddFriend(KakaoFriendInfo kfInfo)
    {
        // Invalid users are ignored. Registered users go to appFriends and others to
        // invitableFriends, and each kept friend is indexed by uuid. An exception from
        // Dictionary.Add on a repeated uuid is discarded.
        if (kfInfo.isValidUser)
        {
            try
            {
                if (kfInfo.appRegistered)
                    this.appFriends.Add(kfInfo);
                else
                    this.invitableFriends.Add(kfInfo);

                this.dicAllFriends.Add(kfInfo.uuid, kfInfo);
            }
            catch (System.Exception)
            { }
        }
    }

    public void AddFriend(string strJson)
    {
        JSONNode hNode = JSONNode.Parse(strJson);
        KakaoFriendInfo kfInfo = new KakaoFriendInfo(hNode);

        AddFriend(kfInfo);
    }

    public void SetFriends(string strJson)
    {
        // Rebuilds all three friend collections from the elements array of the JSON. Each element
        // is filtered the same way as a single AddFriend.
        ClearFriends();

        JSONNode hNode = JSONNode.Parse(strJson);
        hNode = hNode["elements"];
        for (int i = 0; i < hNode.Count; i++)
        {
            KakaoFriendInfo kfInfo = new KakaoFriendInfo(hNode[i]);

            AddFriend(kfInfo);
        }
    }

    Dictionary<long, KakaoChatInfo> dicChats = new Dictionary<long, KakaoChatInfo>();
    public List<KakaoChatInfo> chats = new List<KakaoChatInfo>();

    public void SetChats(string strJson)
    {
        this.dicChats.Clear();
        this.chats.Clear();

		// If parsing fails, a dump with the error text, the account nickname and the raw JSON is
		// sent. Any chats added before the failure stay in both collections.
		try
		{
	        JSONNode hNode = JSONNode.Parse(strJson);

	        hNode = hNode["elements"];

	        for (int i = 0; i < hNode.Count; i++)
	        {
	            KakaoChatInfo kcInfo = new KakaoChatInfo(hNode[i]);
	            this.dicChats.Add(kcInfo.id, kcInfo);
	            this.chats.Add(kcInfo);
	        }
		}
		catch (System.Exception e)
		{
			string msg = Utility.Game.AppendString(e.Message, Singleton<AccountInfo>.instance.account.Nickname);
			msg = Utility.Game.AppendString(msg, strJson);
			NetWork.WebClient.SendDump(msg);
		}
    }

    /// <summary>
    /// 메세지 보내기 가능 여부를 로컬 정보로 체크
    /// 서버에서도 체크는 하지만, 
    /// 혹시 실패했을 때, 지연되는 긴 대기시간보다 먼저 팝업으로 체크한다.
    /// </summary>
    public bool IsEnableSendMessage(bool bFriend)
    {
        // bFriend selects friend invites or group messages. The remaining count reported for the
        // user is checked first. When that count is above zero, or userInfo is null, the daily
        // count is compared with the daily limit instead. Example: a limit of 10 with a count of
        // 10 returns false and shows the limit popup.
        bool bAvailable = true;
        if (bFriend)
        {
            if (null != userInfo && userInfo.remainingInviteCount <= 0)
                bAvailable = false;
            else if (todayInviteFriendLimit <= todayInviteFriendCount) //오늘 제한량을 넘긴 경우
                bAvailable = false;
        }
        else
        {
            if (null != userInfo && userInfo.remainingGroupMsgCount <= 0)
                bAvailable = false;
            else if (todayInviteGroupLImit <= todayInviteGroupCount) //오늘 제한량을 넘긴 경우
                bAvailable = false;                    
        }

        if (!bAvailable)
        {
            if(bFriend)
                     Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.LimitFriendInviteCount), null, null, false);
            else
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.LimitInviteCount), null, null, false);
        }

        return bAvailable;
    }

    public void SendImageMessage(string messageId, KakaoChatInfo kcInfo, _KakaoDelegate cb)
    {
        Singleton_AssetUI<WaitingIndicator>.instance.ForceBlock();

        this.callback = cb;

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        
        // The second element is a target tag. OnSuccessMessage decrements a remaining count when
        // its string equals "chat_id" or "uuid", the same tags passed here.
        string[] param = new string[3] { kcInfo.id.ToString(), "chat_id", messageId };
        jo.Call("_Kakao_sendImageMessage", param);
    }
    
    public void SendImageMessage(string messageId, KakaoFriendInfo kfInfo, _KakaoDelegate cb)
    {
        Singleton_AssetUI<WaitingIndicator>.instance.ForceBlock();

        this.callback = cb;

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        string[] param = new string[3] { kfInfo.uuid, "uuid", messageId};
        jo.Call("_Kakao_sendImageMessage", param);
    }

    public void OnFailedMessage(string str)
    {
        Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();

        if (this.callback != null)
            this.callback(false, str);
    }

    public void OnSuccessMessage(string str)
    {
        Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();

        // "chat_id" lowers the group message count and "uuid" lowers the invite count.
        // IsEnableSendMessage then sees the new total before the next profile refresh. Any other
        // string leaves both counts unchanged.
        if (String.Equals("chat_id", str))
        {
            this.userInfo.remainingGroupMsgCount--;
        }
        else if (String.Equals("uuid", str))
        {
            this.userInfo.remainingInviteCount--;
        }
        
        if (this.callback != null)
            this.callback(true, str);
    }

	static string KakaoErrorMessage = "KakaoError";
	static string KakaoErrorMessageFormat = "KakaoError{0}";
	/// <summary>
	/// First looks for a text specific to the error code: error "-401" gives the key
	/// KakaoError-401. If that key does not exist, the generic KakaoError text is used as a format
	/// string with the error as {0}.
	/// </summary>
	static string GetLocalizedErrorMessage(string error)
	{
		string leanCloudErrorMessageKey = string.Format(KakaoErrorMessageFormat, error);
		if(Localization.Exists(leanCloudErrorMessageKey))
		{
			return Localization.Get(leanCloudErrorMessageKey);
		}

		leanCloudErrorMessageKey = string.Format(Localization.Get(KakaoErrorMessage), error);

		return leanCloudErrorMessageKey;
	}

	public static void ShowErrorMessage(string error, ResultDelegate rd)
	{
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, rd, null, GetLocalizedErrorMessage(error), null, null, false);
	}

	protected override void Awake()
	{
		// The first KakaoHandler is kept across scene loads. A later duplicate destroys only its
		// own component, not its GameObject.
		if(s_Instance == null)
		{
			s_Instance = gameObject.GetComponent(typeof(KakaoHandler)) as KakaoHandler;
			DontDestroyOnLoad(gameObject);
		}
		else if(s_Instance != this)
		{
			Destroy(this);
		}
	}
}

/// <summary>
/// Holds the profile parsed from the login or refresh JSON. UpdateData overwrites the fields in
/// place and changes nothing when Parse returns null.
/// </summary>
public class KakaoUserInfo
{
    public static class StringKeys
    {
        public static readonly string id = "id";
        public static readonly string uuid = "uuid";
        public static readonly string nickname = "nickname";
        public static readonly string thumbnailURL = "thumbnail_image";
        public static readonly string profileURL = "profile_image";
        public static readonly string appRegistered = "appRegistered";
        public static readonly string properties = "properties";
        public static readonly string extras = "extras";
        public static readonly string serviceUserId = "service_user_id";
        public static readonly string remainingInviteCount = "remaining_invite_count";
        public static readonly string remainingGroupMsgCount = "remaining_groupmsg_count";
    }
    
    public long id;
    public string uuid;
    public string nickname;
    public string thumbnailURL;
    public string serviceUserId;
    public int remainingInviteCount;
    public int remainingGroupMsgCount;
    
    public KakaoUserInfo(string strJson)
    {
        UpdateData(strJson);
    }

    public void UpdateData(string strJson)
    {
        JSONNode hNode = JSONNode.Parse(strJson);
        if (null == hNode)
            return;

        // An id that is not a valid long becomes 0.
        if (!long.TryParse(hNode[StringKeys.id].Value, out this.id))
            this.id = 0;

        this.uuid = hNode[StringKeys.uuid].Value;
        this.nickname = hNode[StringKeys.nickname].Value;
        this.thumbnailURL = hNode[StringKeys.thumbnailURL].Value;
        this.serviceUserId = hNode[StringKeys.serviceUserId].Value;
        // Any value containing the text null, such as a literal "null", is treated as having no
        // service user id.
        if (this.serviceUserId.Contains("null"))
            this.serviceUserId = string.Empty;

        this.remainingInviteCount = hNode[StringKeys.remainingInviteCount].AsInt;
        this.remainingGroupMsgCount = hNode[StringKeys.remainingGroupMsgCount].AsInt;
    }
}
