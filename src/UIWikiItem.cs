using UnityEngine;

// 관전하기, 좋아요, 싫어요, 댓글, 삭제
public class UIWikiItem : MonoBehaviour
{
	/// <summary>
	/// Cached by cachedGameObject so later reads skip the gameObject property lookup.
	/// </summary>
	protected GameObject mGo;
	static private readonly string SpriteNameNew = "NewMark";
	static private readonly string SpriteNameBest = "BestMark";
	static private readonly string SpriteNameHot = "HotMark";

	public WikiInfo.eWikiMode WikiMode;

	public UISprite		SpMarkBest;		// 베스트 마크
	public UILabel		LbUserInfo;		// 만든사람 아바타 본문

	public UILabel		LbContents;		// 내용

	public UIButton		BtUserVisit;	// 유저
	public UIButton		BtDelete;		// 삭제
	public UIButton		BtComment;		// 댓글

	public UILabel		LbCommentCount;	// 댓글 수
	public UILabel		LbLikeCount;	// 좋아요 수
	public UILabel		LbUnLikeCount;	// 싫어요 수

	WikiItemInfo itemInfo;

	[HideInInspector]
	public OnVoidDelegate loadPageDele;	// 페이지 이동 델리게이트
	[HideInInspector]
	public ResultDelegate deActivePopupDele;	// 팝업 비활성 델리게이트

	[HideInInspector]
	public UnityEngine.GameObject cachedGameObject
	{
		get
		{
			if( mGo == null )
			{
				mGo = gameObject;
			}

			return mGo;
		}
	}

	void Awake()
	{

	}

	// 초기화
	public void SetData( WikiItemInfo item)
	{
		itemInfo = item;

		if( SpMarkBest != null )
		{
			// The mark sprite follows the list type last requested, not the item's own data.
			WikiInfo.eWikiType eWikiType = Singleton<WikiInfo>.instance.eLastType;
			switch( eWikiType )
			{
				// In New mode this clears isMark on the shared item itself, so marks set by
				// UIWikiList.UpdateWindow never show for New lists.
				case WikiInfo.eWikiType.New:   item.isMark = false; break;
				case WikiInfo.eWikiType.Best:  SpMarkBest.spriteName = SpriteNameBest; break;
				case WikiInfo.eWikiType.Hot :  SpMarkBest.spriteName = SpriteNameHot; break;
				// Any other type leaves whatever sprite name was set before.
				default: break;
			}

			if( item.isMark == true )
			{
				if( SpMarkBest.cachedGameObject.activeSelf == false )
				{
					SpMarkBest.cachedGameObject.SetActive( true );
				}
			}
			else
			{
				if( SpMarkBest.cachedGameObject.activeSelf == true )
				{
					SpMarkBest.cachedGameObject.SetActive( false );
				}
			}
		}

		// 유저 정보 Set
		LbUserInfo.text = Utility.Game.GetLvNameFormat( itemInfo.AccountLevel, itemInfo.nickName);
		// 글 내용 Set
		LbContents.text = itemInfo.contents;

		// 댓글 수
		if( LbCommentCount != null )
		{
			LbCommentCount.text = itemInfo.commentCnt.ToString();
		}

		// 좋아요 수
		LbLikeCount.text = itemInfo.likeCnt.ToString();

		// 싫어요 수
		LbUnLikeCount.text = itemInfo.unlikeCnt.ToString();

		// 글 등록한 유저의 Seq가 자신의 유저 Seq일 경우
		if( itemInfo.userSeq == Singleton<NetWorkObject>.instance.m_UserSeq )
		{
			// 어빌리티 보기 버튼 끄기
			if( WikiMode == WikiInfo.eWikiMode.Wiki )
			{
				if( BtUserVisit != null) 
				{
					if( BtUserVisit.gameObject.activeSelf == true )
					{
						BtUserVisit.gameObject.SetActive( false );
					}
				}
			}

			// 삭제 버튼 켜기
			if( BtDelete != null) 
			{
				if( BtDelete.gameObject.activeSelf == false )
				{
					BtDelete.gameObject.SetActive( true );
				}
			}
		}
		else
		{
			// 어빌리티 보기 버튼 켜기
			if( WikiMode == WikiInfo.eWikiMode.Wiki )
			{
				if( BtUserVisit != null) 
				{
					if( BtUserVisit.gameObject.activeSelf == false )
					{
						BtUserVisit.gameObject.SetActive( true );
					}
				}
			}

			// 삭제 버튼 끄기
			if( BtDelete != null) 
			{
				if( BtDelete.gameObject.activeSelf == true )
				{
					BtDelete.gameObject.SetActive( false );
				}
			}
		}
	}

	// 어빌리티 리스트 팝업 열기
	public void OnClickVisit()
	{
		// 내 계정의 유저 정보를 관전할려 하면 넘어가지 않는다.
		if( itemInfo.userSeq == Singleton<NetWorkObject>.instance.m_UserSeq )
		{
			return;
		}

		Popup_VisitUser.instance.OpenPopup( itemInfo.userSeq, itemInfo.dbIndex, itemInfo.nickName, itemInfo.AccountLevel, itemInfo.heroIndex, 0, 0, 0, -1, -1, 0, 0, 0, deActivePopupDele );
	}

	// 삭제
	public void OnClickDelete()
	{
		// The delete button is hidden for others' posts, but this check still blocks a delete call
		// on someone else's post.
		if( itemInfo.userSeq != Singleton<NetWorkObject>.instance.m_UserSeq )
		{
			return;
		}

		// 삭제 확인 창 
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Both,  CallbackDelete, Localization.Get( LocKeys.Wiki_Delete ), Localization.Get( "Msg_DeletePost" ) );
	}

	// 삭제 확인 창 콜백
	private void CallbackDelete( bool bResult )
	{
		if( bResult )
		{
			// Step back a page when this delete empties the last page. With viewCnt 10, totalCnt
			// 21 and page 3: (21 - 1) % 10 == 0, so page becomes 2. Page 1 is never left.
			if( ( Singleton<WikiInfo>.instance.totalCnt - 1 ) % WikiInfo.viewCnt == 0 && Singleton<WikiInfo>.instance.currentPage > 1
				&& Singleton<WikiInfo>.instance.currentPage > ( Singleton<WikiInfo>.instance.totalCnt - 1 ) / WikiInfo.viewCnt )
			{
				Singleton<WikiInfo>.instance.currentPage--;
			}

			// The page is adjusted before sending, since the current page goes out with the
			// request.
			NetWork_Hero_Wiki_Delete packet = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_HERO_WIKI_DELETE, NetCallbackDelete) as NetWork_Hero_Wiki_Delete;

			ResCreature temp = Singleton<ResourceManager>.instance.GetResCreature(Singleton<WikiInfo>.instance.HeroIndex);
			
			packet.Send( itemInfo.wikiSeq, temp.UpgradeID, (int)Singleton<WikiInfo>.instance.eLastType, Singleton<WikiInfo>.instance.currentPage );
		}
	}

	// 삭제 확인 네트워크 콜백 ( 응답 완료 )
	private void NetCallbackDelete( ErrorCode Code )
	{
		if( Code != ErrorCode.SUCCESS )
		{
			return;
		}

		// On success the list is reloaded through the page delegate. On failure nothing changes on
		// screen.
		if( loadPageDele != null )
		{
			loadPageDele();
		}
	}

	// 신고하기 창
	public void OnClickReport()
	{
		Popup_WikiReport.instance.OpenPopup( itemInfo.nickName, CallbackReport);
	}

	// 신고하기 창 콜백
	private void CallbackReport( bool bResult )
	{
		if( bResult )
		{
			NetWork_Hero_Wiki_Complain packet = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_HERO_WIKI_COMPLAIN, NetCallbackReport) as NetWork_Hero_Wiki_Complain;
			// toogleIndex is read from the report popup when it confirms, so the popup must still
			// hold the chosen reason here.
			packet.Send( 0, itemInfo.wikiSeq, Popup_WikiReport.instance.toogleIndex );
		}
	}

	// ( 응답 완료 )
	private void NetCallbackReport( ErrorCode Code )
	{
		if( Code == ErrorCode.SUCCESS )
		{
			// 신고하기 완료 창
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Confirm, null, Localization.Get( LocKeys.Wiki_Report ), Localization.Get( LocKeys.Wiki_ReportComplete ) );
		}
	}

	// 댓글 창 열기
	public void OnClickComment()
	{
		Popup_WikiComment.instance.OpenPopup( itemInfo, Callback_Comment );
	}

	// 댓글
	void Callback_Comment( bool bResult )
	{
		// Redraws only this row from itemInfo, such as the comment count, instead of reloading the
		// page.
		if( bResult )
		{
			// 전부 다시 리스트를 불러오는 것 보다 이 방식이 한번에 데이타를 몰아서 로딩 하기 때문에 안정적으로 보임
			SetData(itemInfo);
		}
	}

	// 좋아요
	public void OnClickLike()
	{
		if( itemInfo.userSeq == Singleton<NetWorkObject>.instance.m_UserSeq )
		{
			// 내 글에 투표할 수 없다는 팝업창을 띄운다.
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Confirm, null, Localization.Get( LocKeys.Wiki_Vote ), NetWork_Base.GetNetErrorMessage( ErrorCode.ERROR_Can_Not_HeroWiki_MySelf ) );
			return;
		}

		NetWork_Hero_Wiki_Vote packet = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_HERO_WIKI_VOTE, NetCallbackVote) as NetWork_Hero_Wiki_Vote;
		// 1 sends a like and 0 sends a dislike through the same vote packet.
		packet.Send( itemInfo, 1 );
	}

	// 싫어요
	public void OnClickUnLike()
	{
		// 내 글에 투표할 수 없다는 팝업창을 띄운다.
		if( itemInfo.userSeq == Singleton<NetWorkObject>.instance.m_UserSeq )
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Confirm, null, Localization.Get( LocKeys.Wiki_Vote), NetWork_Base.GetNetErrorMessage( ErrorCode.ERROR_Can_Not_HeroWiki_MySelf) );
			return;
		}

		NetWork_Hero_Wiki_Vote packet = Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_HERO_WIKI_VOTE, NetCallbackVote) as NetWork_Hero_Wiki_Vote;
		packet.Send( itemInfo, 0 );
	}

	// 투표 패킷
	private void NetCallbackVote( ErrorCode Code )
	{
		// Redraws the counts from itemInfo. Nothing here changes them, so they only move if
		// itemInfo was updated before this callback.
		if( Code == ErrorCode.SUCCESS )
		{
			LbLikeCount.text = itemInfo.likeCnt.ToString();
			LbUnLikeCount.text = itemInfo.unlikeCnt.ToString();
		}
	}
}
