/*
 * Shows one wiki comment row and handles reporting or deleting it. SetData fills the labels and
 * stores the CommentItemInfo, which the later report and delete callbacks read, so SetData must
 * run before either button is used. Report and delete each follow the same chain: a confirmation
 * popup, then a network packet, then a response callback. A successful delete asks the shared
 * WikiInfo comment state to reload the current page through loadPageDele.
 */
using UnityEngine;

public class UICommentItem : MonoBehaviour
{
	protected GameObject mGo;
	[HideInInspector]
	public new GameObject cachedGameObject
	{
		get
		{
			// Caches the gameObject lookup on first access; later reads reuse mGo.
			if (mGo == null) mGo = gameObject;
			return mGo;
		}
	}

	public UILabel LbUserInfo;
	public UILabel LbContents;
	public UILabel LbDate;
	public UIButton BtDelete;
	public UIButton BtReport;

	private CommentItemInfo itemInfo;

	public void SetData(CommentItemInfo item)
	{
		this.itemInfo = item ;
		LbUserInfo.text		= Utility.Game.GetLvNameFormat(itemInfo.AccountLevel, itemInfo.nickName) ;
		LbDate.text			= itemInfo.writeDate ;
		LbContents.text		= itemInfo.contents ;

		// The delete button is shown only when the comment's author sequence equals the logged-in
		// user's m_UserSeq. The activeSelf checks skip SetActive calls that would not change
		// anything.
		if( itemInfo.userSeq == Singleton< NetWorkObject >.instance.m_UserSeq )
		{
			if( BtDelete != null && !BtDelete.gameObject.activeSelf )
				BtDelete.gameObject.SetActive( true ) ;
		}else
		{
			if( BtDelete != null && BtDelete.gameObject.activeSelf )
				BtDelete.gameObject.SetActive( false ) ;
		}
	}
	public void OnClickReport()//신고관련
	{
        Popup_WikiReport.instance.OpenPopup(itemInfo.nickName, CallbackReport);
	}

	void CallbackReport(bool bResult)
	{
		if (bResult)
		{
			NetWork_Hero_Wiki_Complain netWork = (NetWork_Hero_Wiki_Complain)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_WIKI_COMPLAIN, NetCallbackReport);
			// Sends a first argument fixed at 1, this comment's sequence number and the reason
			// index the user toggled in the report popup.
			netWork.Send(1, itemInfo.commentSeq, Popup_WikiReport.instance.toogleIndex);
		}
	}

	void NetCallbackReport(ErrorCode Code)
	{
		if (Code == ErrorCode.SUCCESS)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, Localization.Get(LocKeys.Wiki_Report), Localization.Get(LocKeys.Wiki_ReportComplete));
		}
	}
    public void OnClickDelete()
    {
        // Ownership is checked again here, so the request is never made for another user's
        // comment, whatever the button's visibility.
        if (itemInfo.userSeq != Singleton<NetWorkObject>.instance.m_UserSeq)  return;

        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackDelete ,Localization.Get(LocKeys.Wiki_CommentDelete), Localization.Get(LocKeys.Msg_DeleteComment));
	}
	void CallbackDelete(bool bResult)
	{
		if (bResult)
		{
			// Steps back one page when the deleted comment is the only one on the last page.
			// Example with viewCnt 10, totalCnt 21 and currentPage 3: (21-1) % 10 == 0, 3 > 1 and
			// 3 > 20 / 10 = 2, so the page becomes 2 and the reload asks for a page that still
			// holds comments.
			if ((Singleton<WikiInfo>.instance.comment.totalCnt - 1) % WikiInfo.CommentInfo.viewCnt == 0
			    && Singleton<WikiInfo>.instance.comment.currentPage > 1
			    && Singleton<WikiInfo>.instance.comment.currentPage > (Singleton<WikiInfo>.instance.comment.totalCnt - 1) / WikiInfo.CommentInfo.viewCnt)
			{
				--Singleton<WikiInfo>.instance.comment.currentPage ;
			}

			NetWork_Hero_Wiki_Reply_Delete netWork = (NetWork_Hero_Wiki_Reply_Delete)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_WIKI_REPLY_DELETE, NetCallbackDelete);
			netWork.Send(itemInfo.commentSeq, Singleton<WikiInfo>.instance.comment.currentWikiSeq, Singleton<WikiInfo>.instance.comment.currentPage);
		}
	}

	void NetCallbackDelete(ErrorCode Code)
	{
		// The list reloads only on success and only when a loader delegate has been registered.
		if( Code == ErrorCode.SUCCESS &&
		   	Singleton<WikiInfo>.instance.comment.loadPageDele != null )
		   	Singleton<WikiInfo>.instance.comment.loadPageDele() ;
	}
}
