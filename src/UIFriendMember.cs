/*
 * Drives one row of the full friend list. It shows a friend's hero, arena and raid badges, name,
 * last-connect and last-heart times, and guild, and it handles sending hearts, deleting the friend
 * and opening their profile. The owner sets Callback_Remove and Callback_SendHeart and calls
 * SetData with the row's list index; network replies then report back through those callbacks. The
 * heart button stays disabled while the friend's send cooldown runs, as worked out in
 * UpdateHeartCool.
 */
using UnityEngine;
using System;

public class UIFriendMember : MonoBehaviour
{
	[HideInInspector] public GameObject cachedGameObject;
	
	public static readonly string prefab_UIFriendMember = "UIFriendMember";

	[HideInInspector] public IntDelegate	Callback_Remove;
	[HideInInspector] public EmptyDelegate	Callback_SendHeart;
	[HideInInspector] public FriendInfo fInfo;
	private int ListIndex;

	public UIHeroInfo uiHeroInfo;
	public UISprite SpArenaGrade;
	public UISprite SpRaidIcon;
	public UILabel LbRaidRank;
	public UILabel LbName;
	public UILabel LbTimes;
	public UILabel LbGuilds;
	public UIButton BtHeart;
	public UILabel LbCool;
	public GameObject FX_Heart;
	public UILabel LbSelfHeartCount;


	void Awake()
	{
		cachedGameObject = this.gameObject;

		// The label shows the fixed self-heart reward with a plus sign; it is built once, since
		// the value does not depend on the friend.
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append( Utility.Game.stringPlus );
		Utility.Game.sharedSB.Append( ResFriendInfo.GetSelfHeartCount.ToString() );
		LbSelfHeartCount.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
	}

	public void SetData( int index, FriendInfo InInfo )
	{
		// ListIndex is kept so a successful delete can tell the owner which row to remove.
		ListIndex = index;
		fInfo = InInfo;

		uiHeroInfo.SetData(fInfo.heroIndex, fInfo.heroLevel, fInfo.heroDeathKnightLevel, fInfo.heroGrade);
		SpArenaGrade.spriteName = Utility.Game.GetArenaLeagueMarkSprite( (ResArenaLeague.eLeague)fInfo.ArenaRank );
		
		if( fInfo.RaidRank <= 0 )
		{
			SpRaidIcon.cachedGameObject.SetActive( false );
		}
		else
		{
			SpRaidIcon.cachedGameObject.SetActive( true );
			SpRaidIcon.spriteName = Utility.Game.GetRaidRankOfSprite( fInfo.RaidRank );
			LbRaidRank.text = fInfo.RaidRank.ToString();
		}
		
		int appFriendIndex_ = 0;
		// Looks up the friend in the handler's app-friend list by app id; on a match, the name
		// label also includes that list's nickname.
		for( ; appFriendIndex_ < Singleton<KakaoHandler>.instance.appFriends.Count; ++appFriendIndex_ )
		{
			if( Singleton<KakaoHandler>.instance.appFriends[appFriendIndex_].id == fInfo.kakaoAppId )
			{
				LbName.text = Utility.Game.GetLvNameKakaoFormat(fInfo.AccountLevel, fInfo.nickName, Singleton<KakaoHandler>.instance.appFriends[appFriendIndex_].nickname);
				break;
			}
		}

		// If the loop ran to the end without a match, the index equals the list count and the
		// plain level-and-name format is used.
		if( Singleton<KakaoHandler>.instance.appFriends.Count <= appFriendIndex_ )
			LbName.text = Utility.Game.GetLvNameFormat(fInfo.AccountLevel, fInfo.nickName);
		
		Utility.Game.sharedSB.Length = 0;

		// The times label reads as the time since the last connect followed by Connect, a comma,
		// then the time since a heart was received followed by RcvHeart, each span measured
		// against the server time.
		TimeSpan elapsedSpan_ = AccountInfo.ServerTime.Subtract(fInfo.LastConnectTime);
		Utility.Game.sharedSB.Append( Utility.Game.GetTimeFormatEx( elapsedSpan_, false, Localization.Get( LocKeys.Previous ) ) );
		Utility.Game.sharedSB.Append( Utility.Game.stringSpace );
		Utility.Game.sharedSB.Append( Localization.Get( LocKeys.Connect ) );
		Utility.Game.sharedSB.Append( Utility.Game.stringComma );
		Utility.Game.sharedSB.Append( Utility.Game.stringSpace );

		elapsedSpan_ = AccountInfo.ServerTime.Subtract(fInfo.RecvHeartTime);
		Utility.Game.sharedSB.Append( Utility.Game.GetTimeFormatEx( elapsedSpan_, false, Localization.Get( LocKeys.Previous ) ) );
		Utility.Game.sharedSB.Append( Utility.Game.stringSpace );
		Utility.Game.sharedSB.Append( Localization.Get( LocKeys.RcvHeart ) );

		LbTimes.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		LbGuilds.text = fInfo.GuildName;
		UpdateHeartCool();
		FX_Heart.SetActive( false );
	}

	void UpdateHeartCool()
	{
		// Shows the remaining send cooldown rounded up to whole minutes and disables the heart
		// button while it runs.
		TimeSpan SendHeartBlock = fInfo.GetSendHeartCool();

		//전체시간이 0 보다 크다면
		if( SendHeartBlock > TimeSpan.Zero )
		{
			LbCool.cachedGameObject.SetActive( true );

			// 남은 분 계산
			int RemainMinut = SendHeartBlock.Minutes + ( SendHeartBlock.Seconds > 0 ? 1 : 0 );

			// 남은 시간
			int RemainHour = SendHeartBlock.Days > 0 ? 24 : SendHeartBlock.Hours;

			// Rounding can reach 60 minutes: 1h 59m 30s gives 59 + 1 = 60, which is carried to 2h
			// 0m.
			if ( RemainMinut >= 60 )
			{
				RemainHour += 1;
				RemainMinut = 0;
			}

			LbCool.text = Utility.Game.GetTimeFormat( RemainHour, RemainMinut );
			BtHeart.isEnabled = false;
		}
		else if ( LbCool.cachedGameObject.activeSelf == true )
		{
			LbCool.cachedGameObject.SetActive( false );

			BtHeart.isEnabled = true;
		}
	}

	public void OnClickSendHeart()
	{
		NetWork_Friend_Send_Heart packet_ = (NetWork_Friend_Send_Heart) Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_SEND_HEART_FRIEND, NetSendHeart );
		packet_.Send( fInfo.uid );
	}

	private void NetSendHeart( ErrorCode Code )
	{
		if ( Code == ErrorCode.SUCCESS )
		{
			SendHeartEffect();
		}
	}

	public void SendHeartEffect()
	{
		UpdateHeartCool();
		
		// Turning the effect off before on restarts it even if it is still active from a previous
		// send.
		FX_Heart.SetActive( false );
		FX_Heart.SetActive( true );

		if( Callback_SendHeart != null )
			Callback_SendHeart();
	}

	public void OnClickDelete()
	{
		Utility.Game.sharedSB.Length = 0;
		// The localized template receives the nickname and the daily delete limit as its
		// arguments.
		Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.FriendDeletePopup ), fInfo.nickName, ResFriendInfo.DailyDelete_Max );
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Both, ResultDelte, null, Utility.Game.sharedSB.ToString() );
		Utility.Game.sharedSB.Length = 0;
	}

	private void ResultDelte( bool bResult )
	{
		// Only a confirmed choice sends the delete packet; cancelling does nothing.
		if ( bResult == true )
		{
			NetWork_Friend_Delete packet_ = (NetWork_Friend_Delete) Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_DELETE_FRIEND, NetDeleteFriend );
			packet_.Send( fInfo.uid );
		}
	}

	private void NetDeleteFriend( ErrorCode Code )
	{
		if ( Code == ErrorCode.SUCCESS )
		{
			// On success the owner removes this row by ListIndex; a failed delete leaves the row
			// in place.
			if( Callback_Remove != null )
				Callback_Remove( ListIndex );
		}
	}

	public void OnClickVisit()
	{
		// Arena and raid ranks are passed through, so Popup_VisitUser hides the arena badge for
		// negative ranks and the raid badge for ranks of 0 or less.
		Popup_VisitUser.instance.OpenPopup( fInfo.uid, fInfo.db_index, fInfo.nickName, fInfo.AccountLevel,
		                                    fInfo.heroIndex, fInfo.heroGrade, fInfo.heroLevel, fInfo.heroDeathKnightLevel, fInfo.ArenaRank, fInfo.RaidRank );
	}

	public static UnityEngine.Object GetPrefab_UIFriendMember()
	{
		UnityEngine.Object prefab_ = ResourceManager.LoadData<UnityEngine.Object>( AssetBundleNames.UIFriend, prefab_UIFriendMember );
		return prefab_;
	}
}
