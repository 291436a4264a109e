/*
 * Shows another player's profile in a popup, with actions to visit them or send a friend request.
 * OpenPopup records the target's uid and db_index, fills the hero, arena and raid widgets, and
 * opens the window; the click handlers later use the stored ids. A friend request is checked
 * against the current friend list and its size limit before any packet is sent. The popup closes
 * only when the server reports success.
 */
using UnityEngine;

public class Popup_VisitUser : SingletonUiInterface
{
	protected static Popup_VisitUser s_Instance;
	private long uid;
	private int db_index;

	public UIHeroInfo uiHeroInfo;
	public UILabel LbAccoutInfo;
	public UISprite SpArenaGrade;
	public UISprite SpRaidIcon;
	public UILabel LbRaidRank;
	public UIButton BtRequestFriends;

	public static bool IsInstantiate() { return s_Instance != null; }

	public static Popup_VisitUser instance
    {
        get
        {
            if ( s_Instance == null )
                s_Instance = (Popup_VisitUser) FindObjectOfType( typeof( Popup_VisitUser ) );
            
            if ( s_Instance == null )
            {
                GameObject tempObject_;
                tempObject_ = (GameObject) Instantiate( ResourceManager.LoadData<GameObject>( AssetBundleNames.UIFriend, typeof( Popup_VisitUser ).Name, ResourceManager.StringKeys.ext ) );
                s_Instance = (Popup_VisitUser) tempObject_.GetComponent( typeof( Popup_VisitUser ) );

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
            s_Instance = this.cachedGameObject.GetComponent<Popup_VisitUser>();

        else if ( s_Instance != this )
            Destroy( this );
    }

	public override void Init()
	{
		base.Init();
	}

	/// <summary>
	/// Arena and raid ranks default to -1, so callers that omit them get both badges hidden; the
	/// guild parameters are accepted but not read here.
	/// </summary>
	public void OpenPopup( long InUid, int InDb_index, string InNickName, int InAccountLevel, int InHeroIndex, int InHeroGrade, int InHeroLevel, int InHeroDeathKnightLevel, int InArenaRank = -1, int InRaidRank = -1, int InGuildMark=0, int InGuildBg=0, int InGuildLine=0, ResultDelegate resultDele = null )
	{
		uid = InUid;
		db_index = InDb_index;

		LbAccoutInfo.text = Utility.Game.GetLvNameFormat(InAccountLevel, InNickName);
		
		uiHeroInfo.SetData(InHeroIndex, InHeroLevel, InHeroDeathKnightLevel, InHeroGrade);

		if ( InArenaRank < 0 )
		{
			SpArenaGrade.cachedGameObject.SetActive( false );
		}
		else
		{
			SpArenaGrade.cachedGameObject.SetActive( true );
			// A non-negative rank is narrowed to a byte before the cast to the league enum, so
			// only its low byte selects the league sprite.
			SpArenaGrade.spriteName = Utility.Game.GetArenaLeagueMarkSprite( (ResArenaLeague.eLeague)(byte)InArenaRank );
		}

		// A raid rank of 0 counts as no rank, unlike the arena rank, where 0 still shows a badge.
		if ( InRaidRank <= 0 )
		{
			SpRaidIcon.cachedGameObject.SetActive( false );
		}
		else
		{
			SpRaidIcon.cachedGameObject.SetActive( true );
			SpRaidIcon.spriteName = Utility.Game.GetRaidRankOfSprite( InRaidRank );
			LbRaidRank.text = InRaidRank.ToString();
		}
		
		
		// The request button is disabled up front when the uid is already a friend;
		// OnClick_RequestFriend checks again at click time.
		BtRequestFriends.isEnabled = !Singleton<AccountInfo>.instance.DicFriends.ContainsKey(uid);

		OpenWindow( resultDele );
	}
	
	public void OnClick_VisitUser()
	{
		// The popup is closed before the lobby controller starts the visit.
		CloseWindow( true, false, false );
		MainLobbyController.mc.DoVisitUser( uid, db_index );
	}

	public void OnClick_RequestFriend()
	{
		if ( Singleton<AccountInfo>.instance.DicFriends.ContainsKey(uid) )
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage( ErrorCode.ERROR_Already_Exist_My_Friend_List ) );
			return;
		}

		// This runs after the duplicate test, so an existing friend gets the already-exists
		// message even when the list is full.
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
		// On any other code the popup stays open.
		if ( Code == ErrorCode.SUCCESS )	CloseWindow( true, false, false );
	}
}
