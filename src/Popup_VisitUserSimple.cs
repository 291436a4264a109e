/*
 * Shows a small action popup for a name that is either a player or a guild, chosen by the IsUser
 * flag given to OpenPopup. In player mode it offers visit, friend-request, whisper and block-chat
 * actions. In guild mode it shows only the visit button and a prefixed guild name. Visiting a
 * guild stores a GuildInfo request and sends a load packet; NetLoadGuild then hands the result to
 * the lobby's guild UI.
 */
using UnityEngine;

public class Popup_VisitUserSimple : SingletonUiInterface
{
	protected static Popup_VisitUserSimple s_Instance;
	public UISprite BG;
	public UILabel LbName;
	public UIButton BtVisit;
	public GameObject BottomButtons;
	public GameObject BtRequestFriend;
	public UILabel LbDeny;
	
	private long uid;
	private int db_index;
	private bool IsUser;
	private GuildInfo ReqGuildInfo;
	

	public static Popup_VisitUserSimple instance
    {
        get
        {
            if ( s_Instance == null )
                s_Instance = (Popup_VisitUserSimple) FindObjectOfType( typeof( Popup_VisitUserSimple ) );
            
            if ( s_Instance == null )
            {
                GameObject tempObject_;
                tempObject_ = (GameObject) Instantiate( ResourceManager.LoadData<GameObject>( AssetBundleNames.UIFriend, typeof( Popup_VisitUserSimple ).Name, ResourceManager.StringKeys.ext ) );
                s_Instance = (Popup_VisitUserSimple) tempObject_.GetComponent( typeof( Popup_VisitUserSimple ) );

				s_Instance.Init();
            }
			return s_Instance;
        }
    }

    public void OnDestroy()
    {
        s_Instance = null;
    }

	protected virtual void Awake()
    {
        if ( s_Instance == null )
            s_Instance = this.cachedGameObject.GetComponent<Popup_VisitUserSimple>();

        else if ( s_Instance != this )
            Destroy( this );
    }

	public override void Init()
	{
		base.Init();
	}

	public void OpenPopup( bool InUser, long inUID, int inDB_index, string name )
	{
		IsUser = InUser;
		uid = inUID;
		db_index = inDB_index;

		// The background is taller in player mode to fit the extra bottom buttons.
		BG.height = IsUser ? 200 : 135;
		
		BottomButtons.SetActive( IsUser );
		BtRequestFriend.SetActive( IsUser );

		string tempSceneName_ = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		
		// Visiting is enabled only while the active scene is the main lobby scene; both visit
		// paths go through the lobby controller.
		BtVisit.isEnabled = string.Equals( tempSceneName_, LoadingController.MainLobbyScene );
		
		// The block-chat label is refreshed only in player mode. It reads DenyOff when the uid is
		// already banned and DenyOn otherwise, the same mapping OnClick_DenyChat uses.
		if( BottomButtons.activeSelf )
			LbDeny.text = Singleton<ChatManager>.instance.CheckBanUser( uid ) ? Localization.Get( LocKeys.DenyOff ) : Localization.Get( LocKeys.DenyOn );

		if ( IsUser )
		{
			LbName.text = name;
		}
		else
		{
			// A guild name is shown as the localized guild word, a colon, a space and then the
			// name; the shared builder is emptied before and after use.
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append( Localization.Get( LocKeys.Guild ) );
			Utility.Game.sharedSB.Append( Utility.Game.stringColon );
			Utility.Game.sharedSB.Append( Utility.Game.stringSpace );
			Utility.Game.sharedSB.Append( name );
			LbName.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
		}

		OpenWindow( null );
	}
	
	public void OnClick_VisitUser()
	{
		// The popup and chat close before the self checks, so clicking one's own name or guild
		// just closes both without sending a request.
		CloseWindow( false, false, false );
		Singleton<ChatManager>.instance.CloseChat();

		if( IsUser )
		{
			// 자신
			if ( Singleton<NetWorkObject>.instance.m_UserSeq == uid )		return;

			MainLobbyController.mc.DoVisitUser( uid, db_index );
		}
		else
		{
			// 자신의 길드
			if ( Singleton<AccountInfo>.instance.guild.uid == uid )		return;

			// Kept in a field so NetLoadGuild can pass the same object to the guild UI once the
			// reply arrives.
			ReqGuildInfo = new GuildInfo();
			ReqGuildInfo.uid = uid;

			NetWork_LoadGuildMain packet_ = (NetWork_LoadGuildMain) Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_LOADGUILD_MAIN, NetLoadGuild );
			packet_.Send( ReqGuildInfo );
		}
	}

	private void NetLoadGuild( ErrorCode Code )
	{
		if( Code == ErrorCode.SUCCESS )
		{
			UIGuildMng guildMng_ = (UIGuildMng) MainLobbyController.mc.GetUI( eUI.UI_GUILD );
			guildMng_.VisitGuild( ReqGuildInfo );
		}
		// Cleared on every reply, whether or not it succeeded.
		ReqGuildInfo = null;
	}


	public void OnClick_RequestFriend()
	{
		if ( Singleton<AccountInfo>.instance.DicFriends.ContainsKey(uid) )
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage( ErrorCode.ERROR_Already_Exist_My_Friend_List ) );
			return;
		}

		// This runs after the duplicate test, so an existing friend sees the already-exists
		// message first.
		if ( Singleton<AccountInfo>.instance.DicFriends.Count >= ResFriendInfo.MaxFriendMember )
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Confirm, null, null, Localization.Get( LocKeys.FriendRequestPopup ) );
			return;
		}

		NetWork_Friend_Req packet_ = (NetWork_Friend_Req) Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_REQUEST_FRIEND, NetRequestFriend );
		packet_.Send( uid, db_index );
	}

	private void NetRequestFriend( ErrorCode Code )
	{
		if( Code == ErrorCode.SUCCESS )
		{
			CloseWindow( false, false, false );
		}
	}

	public void OnClick_Whisper()
	{
		// The whisper target is the label text, which in player mode is the plain name set by
		// OpenPopup.
		Singleton<ChatManager>.instance.OpenChat( LbName.text );
		CloseWindow( false, false, false );
	}

	public void OnClick_DenyChat()
	{
		// Toggles the uid's entry in the chat manager's ban list, using CheckBanUser to choose
		// between Remove and Add, and swaps the label to match.
		if ( Singleton<ChatManager>.instance.CheckBanUser( uid ) )
		{
			Singleton<ChatManager>.instance.BanUsers.Remove( uid );
			LbDeny.text = Localization.Get( LocKeys.DenyOn );
			
		}
		else
		{
			Singleton<ChatManager>.instance.BanUsers.Add( uid, true );
			LbDeny.text = Localization.Get( LocKeys.DenyOff );
		}
	}

	public void ClosePopup()
	{
		CloseWindow( false, false, false );
	}
}
