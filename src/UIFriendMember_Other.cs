/*
 * Drives one row of a pending-request or recommended-player list, chosen by the eType passed to
 * InitUI. Wait rows accept or deny an incoming request, and Recommend rows send a friend request;
 * both can open the player's profile. Each outcome that should drop the row calls
 * Callback_AcceptDeny with the row index set in InitUI. The owner must therefore call InitUI and
 * SetDate before the buttons are used.
 */
using UnityEngine;
using System;
public class UIFriendMember_Other : MonoBehaviour
{
	public enum eType
	{
		Wait = 0,
		Recommend,
	}
	
	[HideInInspector] public GameObject cachedGameObject;
	
	public static readonly string prefab_UIFriendMember_Other = "UIFriendMember_Other";
	
	[HideInInspector] public IntDelegate	Callback_AcceptDeny;
	[HideInInspector] public FriendInfo_Other OtherFriend;
	public UIHeroInfo uiHeroInfo;
	public UILabel LbName;
	public UILabel LbTimes;
	public Transform VisitButton;
	public GameObject WaitButtons;
	public GameObject RecButtons;

	private int ListIndex;

	void Awake()
	{
		cachedGameObject = this.gameObject;
	}

	public void InitUI( eType type, int index )
	{
		// Wait shows the accept and deny buttons and moves the visit button to x 89; Recommend
		// shows the request button and moves it to x 160.
		ListIndex = index;

		if( type == eType.Wait )
		{
			WaitButtons.SetActive( true );
			RecButtons.SetActive( false );
			VisitButton.localPosition = new Vector3( 89f, 0, 0 );
		}
		else
		{
			WaitButtons.SetActive( false );
			RecButtons.SetActive( true );
			VisitButton.localPosition = new Vector3( 160f, 0, 0 );
		}

	}

	public void SetDate( FriendInfo_Other InOtherFriend )
	{
		OtherFriend = InOtherFriend;

		// Only the hero index is used; the other hero values are passed as 0.
		uiHeroInfo.SetData(OtherFriend.heroIndex, 0, 0, 0);
		
		LbName.text = Utility.Game.GetLvNameFormat(OtherFriend.AccountLevel, OtherFriend.nickName);
		
		Utility.Game.sharedSB.Length = 0;

		TimeSpan elapsedSpan_ = AccountInfo.ServerTime.Subtract(OtherFriend.LastConnectTime);
		Utility.Game.sharedSB.Append( Utility.Game.GetTimeFormatEx( elapsedSpan_, false, Localization.Get( LocKeys.Previous ) ) );
		Utility.Game.sharedSB.Append( Utility.Game.stringSpace );
		Utility.Game.sharedSB.Append( Localization.Get( LocKeys.Connect ) );

		LbTimes.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
	}

	void OnDisable()
	{
		// The data reference is dropped when the row is disabled, so it must be set again through
		// SetDate before the click handlers run.
		OtherFriend = null;
	}


	public void OnClick_Accept()
	{
		// A local cap of 30 friends blocks accepting before any packet is sent.
		if ( Singleton<AccountInfo>.instance.DicFriends.Count >= 30 )
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage( ErrorCode.ERROR_My_Friend_Count_Already_Max ) );
			return;
		}

		NetWork_Friend_Decide packet_ = (NetWork_Friend_Decide) Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_FRIEND_DECIDE, NetCallbackFriend );
		// The first argument picks the decision: 1 accepts and 0 denies.
		packet_.Send( 1, OtherFriend.uid );
	}

	public void OnClick_Deny()
	{
		NetWork_Friend_Decide packet_ = (NetWork_Friend_Decide) Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_FRIEND_DECIDE, NetCallbackFriend );
		packet_.Send( 0, OtherFriend.uid );
	}

	private void NetCallbackFriend( ErrorCode Code )
	{
		// Besides success, the two errors saying the other player's lists are full also make the
		// owner remove the row.
		if ( Code == ErrorCode.SUCCESS || Code == ErrorCode.ERROR_Target_Friend_Count_Already_Max || Code == ErrorCode.ERROR_Target_Friend_Standby_Accept_Count_Already_Max )
		{
			if( Callback_AcceptDeny != null )
				Callback_AcceptDeny( ListIndex );
		}
	}

	public void OnClick_RequestFriend()
	{
		if ( Singleton<AccountInfo>.instance.DicFriends.ContainsKey(OtherFriend.uid) )
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage( ErrorCode.ERROR_Already_Exist_My_Friend_List ) );
			return;
		}

		if ( Singleton<AccountInfo>.instance.DicFriends.Count >= ResFriendInfo.MaxFriendMember )
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Confirm, null, null, Localization.Get( LocKeys.FriendRequestPopup ) );
			return;
		}

		NetWork_Friend_Req packet_ = (NetWork_Friend_Req) Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_REQUEST_FRIEND, NetRequestFriend );
		packet_.Send( OtherFriend.uid, OtherFriend.db_index );
	}

	private void NetRequestFriend( ErrorCode Code )
	{
		// The reply code is not read: every reply is forwarded as SUCCESS, so the recommended row
		// is removed whatever the server answered.
		NetCallbackFriend( ErrorCode.SUCCESS );
	}

	public void OnClick_Visit()
	{
		// No grade, level, arena or raid values are passed, so the profile shows zero hero stats
		// and, with the -1 defaults, hides both rank badges.
		Popup_VisitUser.instance.OpenPopup( OtherFriend.uid, OtherFriend.db_index, OtherFriend.nickName, OtherFriend.AccountLevel, OtherFriend.heroIndex,
		                                    0, 0, 0 );
	}

	public static UnityEngine.Object GetPrefab_UIFriendMember_Other()
	{
		UnityEngine.Object prefab_ = ResourceManager.LoadData<UnityEngine.Object>( AssetBundleNames.UIFriend, prefab_UIFriendMember_Other );
		return prefab_;
	}
}
