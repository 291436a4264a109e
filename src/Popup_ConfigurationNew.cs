using UnityEngine;
using System.Collections;

using UnityStandardAssets.Water;

using Utility;

/// <summary>
/// 유저가 설정하는 그래픽 설정과 관련된 Class 입니다.
/// </summary>
public class Popup_ConfigurationNew : Singleton_AssetUI<Popup_ConfigurationNew>
{
	public enum ConfigTab : int
	{
		CTab_Game = 0,
		CTab_Notifications,
		CTab_Languages,
		CTab_Infomations,

		CTab_Max
	}//end ConfigTab

	public SimpleTabs				Tabs;
	/// <summary>
	/// Indexed by ConfigTab; a null entry is skipped when switching tabs.
	/// </summary>
	public GameObject[]				TabObjects			= new GameObject[(int)ConfigTab.CTab_Max];
	public UIDragScrollView			uiDragScrollView;
	
	[SerializeField]
	private GameObject				BtLeave;
	
	[SerializeField]
	private UILabel LbCoupon;
	[SerializeField]
	private UILabel LbGameVersion;
	[SerializeField]
	private UILabel LbUserCode;
	
	public	GameObject	goKakaoLogout;
	public	GameObject	goGameCenter;
	public	GameObject	goGooglePlay;
	public	GameObject	goFacebook;
	
	public	UISprite	SpShadow;
	private int wantedResolution;

	public override void Init ()
	{
		base.Init ();

		InitInformations();
	}//end Init

	void Start()
	{
		Tabs.SelectedCallback = OnSelectTab;
		Tabs.ForceClickTab(0);
	}//end function

	public void OnSelectTab( int index )
	{
		// Only the chosen tab stays active, and the drag area is pointed at that tab's scroll view
		// so dragging moves the visible list.
		for( int i = 0; i < (int)ConfigTab.CTab_Max; ++i )
		{
			if( null == TabObjects[ i ] )
				continue;

			if( i == index )
			{
				if( null != uiDragScrollView )
				{
					uiDragScrollView.scrollView = TabObjects[ i ].GetComponent<UIScrollView>();
				}//end if

				if( false == TabObjects[i].activeSelf )
					TabObjects[i].SetActive( true );
			}
			else
			{
				if( TabObjects[i].activeSelf )
					TabObjects[i].SetActive( false );
			}//end if
		}//end for
	}//end function
	
	public void OpenWindow ( bool bTimePause, bool bInGame = false, ResultDelegate resultDele = null )
	{
		if( bTimePause && null != GameController.gc )
		{
			GameController.gc.TimePause();
		}//end if

		// The languages tab is always blocked; in game the information tab, which holds the
		// account controls, is blocked too.
		if( bInGame )
		{
			//인게임에서는 계정쪽을 막는다
			Tabs.BlockTab( (int)ConfigTab.CTab_Languages, true );
			Tabs.BlockTab( (int)ConfigTab.CTab_Infomations, true );
		}
		else 
		{
			Tabs.BlockTab( (int)ConfigTab.CTab_Languages, true );
			Tabs.BlockTab( (int)ConfigTab.CTab_Infomations, false );
		}
		
        OpenWindow(resultDele);
	}//end OpenWindow

	public override void OpenWindow ( ResultDelegate resultDele = null )
	{
		base.OpenWindow (resultDele);
	}//end function

	void Callback_MessageBox( bool b )
	{
		if( null != GameController.gc )
		{
			GameController.gc.TimeResume();
		}//end if
	}//end function

	public void OnClickClose()
	{
		CloseWindow( true, false, false );
	}//end OnClickClose

	public override void CloseWindow (bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false )
	{
		// noti 껐다가 바로 화면에 영역 나갔다 들어오면 몬스터 게이지바 보이는 문제
		bool alwaysHpBar = ConfigManager.instance.GetWantedBool(ConfigType.CT_AlwaysHPBar);

		// 모든 ConfigItem 적용
		UIConfig_Item[] _arrConfigItems = GetComponentsInChildren<UIConfig_Item>();
		for(int i=0; i< _arrConfigItems.Length; ++i)
		{
			_arrConfigItems[i].ApplyValue();
		}
		
		ConfigManager.instance.Save();
		
		// If a restart is needed, time resumes only when the notice is confirmed.
		if( ConfigManager.instance.IsNeedRestart() )
		{
			PopupMessagebox.instance.OpenPopup( MessageBoxType.MBT_Confirm, Callback_MessageBox, Localization.Get(LocKeys.LOC_Notice) , Localization.Get( LocKeys.Config_ApplyGraphic_AfterRestart ) );
		}
		else if( null != GameController.gc )
		{
			GameController.gc.TimeResume();

			// 게이지바가 옵션에서 항상표시상태로 변경되었지만 보이지 않는 경우가 있으므로
			// hpbar 재출력 하도록 한다.
			if (ConfigManager.instance.GetWantedBool(ConfigType.CT_AlwaysHPBar) && !alwaysHpBar)
			{
				UnitInfoHUDManager.instance.AllActiveCurrentAreaUnits();
			}
		}//end function
		
		base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
	}//end of CloseWindow
	
	/// <summary>
	/// 카카오계정, 앱스토어 게임센터, 구글플레이
	/// </summary>
	void InitInformations()
	{
		SetButtons();
		
		// 쿠폰
		LbCoupon.text = (true == Singleton<VersionChecker>.instance.isDontShowCoupon) ? Localization.Get(LocKeys.OfficialCafe) : Localization.Get(LocKeys.Config_Coupon);

		// 게임버전
		LbGameVersion.text = Utility.Game.AppendForamtString( Localization.Get( LocKeys.Config_GameVersion ), "0.9.5" );
		
		// 사용자 코드
		if (AuthLinkInfo.GetLinkType() == AuthLinkInfo.EType.EMPTY) 
		{
			LbUserCode.text = string.Empty;
		}
		else if ( AuthLinkInfo.GetLinkType() == AuthLinkInfo.EType.KAKAO ) 
		{
			// A user code is shown only for Kakao, Game Center or Google Play links; an empty link
			// type and any other type show nothing.
			LbUserCode.text = Utility.Game.AppendForamtString( Localization.Get( LocKeys.Game_AccountCode ), Singleton<KakaoHandler>.instance.userInfo.id );
		}
		else if ( AuthLinkInfo.GetLinkType() == AuthLinkInfo.EType.GAMECENTER || AuthLinkInfo.GetLinkType() == AuthLinkInfo.EType.GOOGLEPLAYGAMES ) 
		{
			LbUserCode.text = Utility.Game.AppendForamtString( Localization.Get( LocKeys.Game_AccountCode ), SocialHandler.instance.PlayerID() );
		}
		else 
		{
			LbUserCode.text = string.Empty;
		}
	}//end of InitInformations

	/// <summary>
	/// 계정 연동된 이후에 사용가능한 버튼들중 [구글,게임센터의 로그아웃/연동]을 표시할지에대한 로직
	/// 보유한 계정에따라 버튼별 비활성화 처리.
	/// </summary>
	void SetButtons()
	{
		bool isSocialLogIn = false;
		// A social login counts only when the platform service is active and the account is linked
		// through it; the Facebook button is shown only then.
		if (SocialHandler.bActiveGooglePlayGames || SocialHandler.bActiveGameCenter)
		{
			if (AuthLinkInfo.GetLinkType() == AuthLinkInfo.EType.GAMECENTER
			    ||
			    AuthLinkInfo.GetLinkType() == AuthLinkInfo.EType.GOOGLEPLAYGAMES
			    ) 
			{
				isSocialLogIn = true;
			}
		}
		
		UILabel				lbLoginName		= null;
		UILocalize			localize		= null;

		// 현재 게임센터 연동상태
		if (AuthLinkInfo.GetLinkType() == AuthLinkInfo.EType.GAMECENTER)
		{
			localize			= goGameCenter.GetComponentInChildren<UILocalize>();
			if (null != localize)
			{
				// The UILocalize key is changed together with the label text, so a later language
				// refresh keeps the linked or logout wording.
				localize.key	= "Linked";
			}
			
			lbLoginName = goGameCenter.GetComponentInChildren<UILabel>();
			if (null != lbLoginName)
			{
				lbLoginName.text = Localization.Get ("Linked");
			}
		}
		// 현재 구글연동 상태
		else if (AuthLinkInfo.GetLinkType() == AuthLinkInfo.EType.GOOGLEPLAYGAMES)
		{
			localize			= goGooglePlay.GetComponentInChildren<UILocalize>();
			if (null != localize)
			{
				localize.key	= "Logout";
			}
			
			lbLoginName = goGooglePlay.GetComponentInChildren<UILabel>();
			if (null != lbLoginName)
			{
				lbLoginName.text	= Localization.Get ("Logout");
			}
		}
		
		// 현재 페이스북 연동상태
		if (true == isSocialLogIn && Facebook.Unity.FB.IsLoggedIn == true)
		{
			localize			= goFacebook.GetComponentInChildren<UILocalize>();
			if (null != localize)
			{
				localize.key	= "Linked";
			}
			
			lbLoginName			= goFacebook.GetComponentInChildren<UILabel>();
			if (null != lbLoginName)
			{
				lbLoginName.text	= Localization.Get ("Linked");
			}
		}

		if (null != goGameCenter)
		{
			goGameCenter.SetActive(SocialHandler.bActiveGameCenter);
		}

		if (null != goGooglePlay)
		{
			goGooglePlay.SetActive (SocialHandler.bActiveGooglePlayGames);
		}

		if( null != goFacebook )
		{
			goFacebook.SetActive (isSocialLogIn);
		}

		if (null != goKakaoLogout)
		{
			// The Kakao logout and leave buttons are always hidden here.
			goKakaoLogout.SetActive (false);//guest계정에서는 모두 보이지 않음
		}

		// 연동상태에서만 활성화 된다.
		if (null != BtLeave)
		{
			BtLeave.SetActive (false);
		}
		
		if (false == SpShadow.cachedGameObject.activeSelf)
		{
			SpShadow.cachedGameObject.SetActive (true);
		}
	}//end of SetButtons
	
	// 고객센터 URL 호출
	public void OnClick_CS()
	{
		if( false == string.IsNullOrEmpty( Singleton<VersionChecker>.instance.csUrl ) )
		{
			// The CS URL is only checked for being set; the opened address comes from
			// Game.MakeCSURL.
			Application.OpenURL( Game.MakeCSURL(true) );
		}//end if
	}//end of OnClick_CS
	
	// 구매복원
	public void OnClick_RestoreBuy()
	{
		// Restore 초기화
		Singleton<InAppBillingHandler>.instance.TryRestore( Callback_Restore );
	}//end
	
	void Callback_Restore( bool bResult )
	{
	}//end function

	// 개인정보 보호 정책
	public void OnClick_Policy()
	{
	}//end
	
	// 인트로 다시보기
	public void OnClick_Intro()
	{
		Singleton<MusicManager>.instance.StopAllMusic(1.0f);
		
		// If the screen is already faded out, the movie starts at once; otherwise it starts once
		// the fade out completes.
		if (ScreenChanger.GetScreenChanger().bIsFadeOut)
		{
			StartCoroutine(StartShowMovie());
			ScreenChanger.GetScreenChanger().FadeIn(1.0f);
		}
		else
		{
			ScreenChanger.GetScreenChanger().FadeOutIn(null, null
			                                           , 1.0f, 0.5f
			                                           , null, FadeOut_StartShowMovie);
		}//end if
	}//end of OnClick_Intro

	private void FadeOut_StartShowMovie()
	{
		StartCoroutine(StartShowMovie());
	}//end function

	private IEnumerator StartShowMovie()
	{
		// Waits for the frame end so the faded screen is drawn before the full screen movie takes
		// over.
		yield return new WaitForEndOfFrame();
		
		Handheld.PlayFullScreenMovie(Game.GetIntroMoviePath(), Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
		
		yield return null;
		
		// Music comes back once the movie call returns, at the last track played.
		Singleton<MusicManager>.instance.PlayMusic(Singleton<MusicManager>.instance.lastMusicName, 1.0f);
	}//end MovieEndDelay
	
	void OnVideoEnd( bool bSkip )
	{
		VideoFadeOut();
	}//end function
	
	void VideoFadeOut()
	{
		Singleton<MoviePlayerManager>.instance.Close();
		
		Singleton<MusicManager>.instance.PlayLobbyBGM();
	}//end function

	//크리에이터 창작 Live인터페이스 로비화면으로 전환
	public void OnClick_Creator()
	{
		if( null != MainLobbyController.mc )
		{
			MainLobbyController.mc.OpenMenu( eUI.UI_CREATOR, null, true );
		}//end if
	}//end function
	
	// 연동상태일때
	// 쿠폰사용 & 카페방문
	// 비연동상태 : 쿠폰사용
	public void OnClick_CouponAndCafe()
	{
		// When coupons are hidden, the same button opens the cafe page, matching the label set in
		// InitInformations.
		if( Singleton<VersionChecker>.instance.isDontShowCoupon )
		{
			Click_Cafe();
			return;
		}//end if
		
		ClickCoupon();
		return;
	}//end of OnClick_CouponAndCafe
	
	// 쿠폰 입력 팝업창 호출
	void ClickCoupon()
	{
		// Coupon input is alphanumeric and at most 30 characters.
		Singleton_AssetUI<Popup_SimpleInput>.instance.OpenPopup( UIInput.KeyboardType.NamePhonePad, UIInput.Validation.Alphanumeric, 30,
		                                                        CallbackCoupon, Localization.Get(LocKeys.Config_Coupon), null );
	}//end function
	
	// 쿠폰 입력 처리
	void CallbackCoupon( string str )
	{
		NetWork_CouponUse netCouponUse = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_COUPON_USE, NetCallback_CouponUse , 0.0f ) as NetWork_CouponUse;
		netCouponUse.Send(str);
	}

    // 쿠폰 입력 결과 콜백
    static void NetCallback_CouponUse( ErrorCode Code )
	{
        // Only success gives a message; all other codes close with no feedback.
        switch (Code)
        {
            case ErrorCode.SUCCESS:
                PopupMessagebox.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.Msg_CouponUse));
                break;
            default:
                break;
        }
	}//end function
	
	// 카페 방문하기
	void Click_Cafe()
	{
		Application.OpenURL( Localization.Get(LocKeys.Confg_CafeURL) );
	}//end function
	
	// 게임 종료
	public void OnClick_GameExit()
	{
		// Despite the name, this asks to unlink the account; on success the game reloads the first
		// scene.
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Both, CallbackUnlink_Popup, string.Empty
		                                                      , Localization.Get( LocKeys.Msg_Unlink ), Localization.Get("GameExit") );
	}//end of OnClick_GameExit
	
	void CallbackUnlink_Popup(bool bResult)
	{
		if (bResult)
		{
			AuthLinkInfo.Unlink( CallbackUnlink );
		}//end if
	}//end of CallbackUnlink_Popup
	
	void CallbackUnlink(bool bResult, string str)
	{
		if (bResult)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Confirm, ResetGame, string.Empty, Localization.Get( LocKeys.Msg_UnlinkOK ) );
		}
	}//end of CallbackUnlink
	
	//logout
	public void OnClick_Logout()
	{
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Both, CallbackLogout_Popup, string.Empty, Localization.Get( LocKeys.Msg_Logout ), Localization.Get("Logout") );
	}//end of OnClick_Logout
	
	void CallbackLogout_Popup(bool bResult)
	{
		if (bResult)
		{
			AuthLinkInfo.Logout(CallbackLogout);
		}//end if
	}//end of CallbackUnlink_Popup
	
	void CallbackLogout(bool bResult, string str)
	{
		if (bResult)
		{
			ResetGame( true );
		}
	}//end of CallbackLogout
	
	// 게임센터 연동 버튼
	public void OnClick_GameCenter()
	{
		// 연동된게 게임센터라면 연동버튼 동작 안함
		if ( AuthLinkInfo.GetLinkType() == AuthLinkInfo.EType.GAMECENTER ) 
		{
			return;
		}
		
		// 로그인 Process
		if ( !SocialHandler.instance.isAuthenticated )
		{
			// 재로그인 처리
			SocialHandler.instance.Authenticated( Callback_GameCenter );
		}
	}
	
	// iCheck 1 : check request
	// iCheck 0 : no check(over write)
	void RequestAccountLink( AuthLinkInfo.EType linkType, int iCheck )
	{
		NetWork_AccountLink netAccountLink = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_ACCOUNT_LINK, NetworkCallback_Link, 0.0f) as NetWork_AccountLink;
		
		switch( linkType )
		{
		// Game platforms send player id, game center info and token; Facebook sends its user id
		// and access token with an empty info field.
		case AuthLinkInfo.EType.GOOGLEPLAYGAMES:
		case AuthLinkInfo.EType.GAMECENTER:
			netAccountLink.Send( linkType, AuthLinkInfo.GetPlatformSequence(), SocialHandler.instance.PlayerID(), Singleton<NetWorkObject>.instance.m_AuthSeq, SocialHandler.instance.GetGameCenterInfo(), SocialHandler.instance.GetToken(), iCheck );
			break;
		case AuthLinkInfo.EType.FACEBOOK:
			netAccountLink.Send( linkType, AuthLinkInfo.GetPlatformSequence(), Facebook.Unity.AccessToken.CurrentAccessToken.UserId, Singleton<NetWorkObject>.instance.m_AuthSeq, string.Empty, Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, iCheck );
			break;
		default:
			break;
		}//end switch case
	}
	
	void Callback_GooglePlay( bool b )
	{
		if (b)
		{
			RequestAccountLink(AuthLinkInfo.EType.GOOGLEPLAYGAMES, 1);
		}//end if
	}//end of Callback_GooglePlay
	
	void Callback_GameCenter( bool b)
	{
		if( b )
		{
			RequestAccountLink(AuthLinkInfo.EType.GAMECENTER, 1);
		}//end if
	}//end of Callback_GameCenter
	
	void Callback_Facebook( bool b )
	{
		if(b)
		{
			RequestAccountLink(AuthLinkInfo.EType.FACEBOOK, 1);
		}//end if
	}//end of Callback_Facebook
	
	// GameCenter 연동 상태
	void NetworkCallback_Link(ErrorCode Code)
	{
		// The same pooled packet is fetched again to read which link type was sent.
		NetWork_AccountLink	temp		= Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_ACCOUNT_LINK, null, 0.0f) as NetWork_AccountLink;
		switch (Code)
		{
		case ErrorCode.SUCCESS:
			// The local link type is set only from an empty state and only for Game Center or
			// Google Play; Facebook links never change it here.
			if( AuthLinkInfo.EType.EMPTY == AuthLinkInfo.GetLinkType() )
			{
				if( AuthLinkInfo.EType.GAMECENTER == temp.sentLinkType || AuthLinkInfo.EType.GOOGLEPLAYGAMES == temp.sentLinkType )
				{
					AuthLinkInfo.SetLinkType(temp.sentLinkType);
				}
			}//end if
			
			SetButtons();
			break;
		// The server warns the account is linked elsewhere; yes resends with overwrite, no signs
		// out of the platform that was tried.
		case ErrorCode.ERROR_AUTH_WARNING_OVERWRITE:
			PopupMessagebox.instance.OpenPopup( MessageBoxType.MBT_Both, CallbackOverWrite_Popup, null, NetWork_Base.GetNetErrorMessage( Code ), Localization.Get(LocKeys.LOC_Yes ), Localization.Get(LocKeys.LOC_No) );
			break;
		case ErrorCode.ERROR_Restart_Account_Changed:
			break;
		// Any other failure signs out of the platform that was tried, so local login does not stay
		// out of step with the server.
		default:
			SmartLogout( temp );
			break;
		}//end switch
	}//end of NetworkCallback_Link
	
	void SmartLogout(NetWork_AccountLink netAccountLink)
	{
		if( AuthLinkInfo.EType.GAMECENTER == netAccountLink.sentLinkType 
		    ||
		    AuthLinkInfo.EType.GOOGLEPLAYGAMES == netAccountLink.sentLinkType )
		{
			SocialHandler.instance.SignOut(false);
		}
		else if( AuthLinkInfo.EType.FACEBOOK == netAccountLink.sentLinkType )
		{
			SocialHandler.instance.FB_Logout();
		}//end if
	}//end function
	
	void CallbackOverWrite_Popup( bool bResult )
	{
		NetWork_AccountLink temp = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_ACCOUNT_LINK, null, 0.0f ) as NetWork_AccountLink;
		
		if (bResult)
		{
			RequestAccountLink( temp.sentLinkType, 0);
		}
		else
		{
			SmartLogout( temp );
		}//end if
	}//end function
	
	// 구글 플레이 연동 버튼
	public void OnClick_GooglePlay()
	{
		// Once authenticated, the same button acts as logout.
		if (!SocialHandler.instance.isAuthenticated)
		{
			SocialHandler.instance.Authenticated( Callback_GooglePlay );
		}
		else
		{
			//로그아웃 버튼
			OnClick_Logout();
		}//end if
	}//end of OnClick_GooglePlay
	
	// FaceBook
	public void OnClick_Facebook()
	{
		// Does nothing when already logged in to Facebook.
		if( Facebook.Unity.FB.IsLoggedIn == true )
		{
			return;
		}//end if
		
		SocialHandler.instance.FB_Login( Callback_Facebook );
	}//end of OnClick_Facebook
	
	// 게임 초기화
	void ResetGame(bool bResult)
	{
		//구버전에서는 연동해제시에 FreeSlot이 다시표시되지 않고 NO_CHARACTER화면이 보이는 문제가 있어서 Title화면으로 이동하도록 변경
		UnityEngine.SceneManagement.SceneManager.LoadScene( 0 );
	}//end of ResetGame
	
};//end of Popup_ConfigurationNew
