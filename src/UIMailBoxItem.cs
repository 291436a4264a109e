/*
 * Renders one mailbox entry from an SMailBoxItem and handles its receive button. SetMailData looks
 * up the message resource for the mail's category to choose the sender icon and build the body
 * text. It also shows the attached item icon and starts a once-a-minute expiry countdown.
 * OnClickReceive checks expiry first, then shows category 0 mail as a message, or sends
 * select-option, lottery and personal raid items to their popups. Other mail calls ClickDelegate
 * with the mail index directly, and each popup callback ends in the same delegate.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIMailBoxItem : MonoBehaviour
{	
	/// <summary>
	/// Handlers receive the mail index; the second argument defaults to 0, and only the personal
	/// raid path fills it, with the attached item index.
	/// </summary>
	public delegate void MailDelegate(long lMessageIndex,int heroIndex=0);
	[HideInInspector]
	public MailDelegate ClickDelegate;
	
	protected GameObject mGo;

	public UISprite SpSenderIcon;
	public UIHeroInfo uiHeroInfo;
	public UILabel LbMessage;
	public UISprite SpItemIcon;
	public UILabel LbBtn;
	public UILabel LbTime;

	SMailBoxItem MailData;
	
	IEnumerator CorExpireTime;
	
	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null)
			{
				mGo = gameObject;
			}
			return mGo;
		}
	}
	
	//////////////////////// Sender Icon String Key
	private static readonly string SystemMark = "message_01";
	private static readonly string GuildIcon = "message_02";

	public void SetMailData(SMailBoxItem Data)
	{
		MailData = Data;
		ResMessage resMessage = Singleton<ResourceManager>.instance.GetResMessage(MailData.iCategory);
		// With no resource for the category, only MailData is replaced and the widgets keep
		// showing the previous mail.
		if(resMessage == null ) return;
		
		// An empty name means the hero portrait is shown; this covers SenderHero and any icon type
		// not listed in the switch.
		string _SenderIcon = string.Empty;
		switch(resMessage.eSenderIcon)
		{
		case ResMessage.eIconType.SenderHero:
			uiHeroInfo.SetData(MailData.iSendHeroIndex);
			break;
		case ResMessage.eIconType.SenderGuildMark:
			_SenderIcon = GuildIcon;
			break;
		case ResMessage.eIconType.SystemMark:
			_SenderIcon = SystemMark;
			break;
		}
		
		if(!string.IsNullOrEmpty(_SenderIcon))
		{
			SpSenderIcon.cachedGameObject.SetActive(true);
			uiHeroInfo.cachedGameObject.SetActive(false);
			SpSenderIcon.spriteName = _SenderIcon;
		}
		else
		{
			SpSenderIcon.cachedGameObject.SetActive(false);
			uiHeroInfo.cachedGameObject.SetActive(true);
		}
		
		switch(resMessage.eMessageBodyType)
		{
		case ResMessage.eBodyType.ServerMessage:
			LbMessage.text = MailData.strMessage;
			break;
		case ResMessage.eBodyType.ItemName:
			ResItem item = Singleton<ResourceManager>.instance.GetResItem(MailData.iItemIndex );
			LbMessage.text = Utility.Game.AppendForamtString(resMessage.strMessageBody, item.Name);
			break;
		case ResMessage.eBodyType.SubValue:
			LbMessage.text = Utility.Game.AppendForamtString(resMessage.strMessageBody, Utility.Game.GetMoneyFormatString(MailData.iSub_value));
			break;
		case ResMessage.eBodyType.SenderName:
			LbMessage.text = Utility.Game.AppendForamtString(resMessage.strMessageBody, MailData.strSenderNickname);
			break;
		case ResMessage.eBodyType.None:
			LbMessage.text = resMessage.strMessageBody;
			break;
		}
		
		if( MailData.iItemIndex > 0)
		{
			SpItemIcon.cachedGameObject.SetActive(true);
			ResItem item = Singleton<ResourceManager>.instance.GetResItem(MailData.iItemIndex );
			SpItemIcon.spriteName = item.IconName;
		}
		else
		{
			SpItemIcon.cachedGameObject.SetActive(false);
		}
		// Category 0 gets the read label and any other category the receive label; OnClickReceive
		// uses the same split.
		if( MailData.iCategory == 0 )				// 메일박스에 바로 보관함
			LbBtn.text = Localization.Get(LocKeys.Read);
		else
			LbBtn.text = Localization.Get(LocKeys.Receive);
		
		// The item can be reused for another mail, so any countdown for the previous mail is
		// stopped first.
		if( CorExpireTime != null )
			StopCoroutine(CorExpireTime);
		// DateTime.MinValue marks mail with no expiry, and for that mail the time label is hidden.
		if( MailData.DTExpireTime != DateTime.MinValue )
		{
			LbTime.cachedGameObject.SetActive(true);
			StartCoroutine(CorExpireTime = CorExpireTimeFunc());
		}
		else
			LbTime.cachedGameObject.SetActive(false);
	}
	
	
	IEnumerator CorExpireTimeFunc()
	{
		for(;;)
		{
			TimeSpan RemainTime = MailData.DTExpireTime.Subtract(AccountInfo.ServerTime);
			
			// With under a minute left, the label shows zero days, hours and minutes and the
			// coroutine ends, so it stays at zero.
			if( RemainTime.TotalMinutes < 1)
			{
				Utility.Game.sharedSB.Length = 0;
				Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.RemainKeepTime), 0, 0, 0);
				LbTime.text = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
				yield break;
			}
			else
			{
				Utility.Game.sharedSB.Length = 0;
				// For example, 1 day 2 h 30 min 40 s left formats as 1, 2, 30; seconds are
				// dropped.
				Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.RemainKeepTime), RemainTime.Days, RemainTime.Hours, RemainTime.Minutes);
				LbTime.text = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
			}
			yield return new WaitForSeconds(60);
		}
	}
	
	
	public void OnClickReceive()
	{
		// 만료시간 체크
		TimeSpan RemainTime = MailData.DTExpireTime.Subtract(AccountInfo.ServerTime);
		// Mail with an expiry and under a second left is only reported and removed from the
		// mailbox list; the delegate is not called.
		if( MailData.DTExpireTime != DateTime.MinValue && RemainTime.TotalSeconds < 1)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.Msg_MailKeepTimeExpire));
			Popup_MailBox.instance.RemoveMailItem(MailData.iIndex);
			return;
		}
		
		if( MailData.iCategory == 0 )	// 메일박스에 바로 보관함
		{
			// Category 0 mail is read in a message box, and the delegate runs when the box closes,
			// whatever the result.
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, new ResultDelegate(PopupResult_GuildMessage)
				, Localization.Get(LocKeys.GuildMail), MailData.strMessage);
			return;
		}
		else
		{
			// 인벤토리 가득차서 불가능
			if( Singleton<AccountInfo>.instance.CheckInventoryItem(MailData.iItemIndex ) == false )
				return;

			// With no item resource, or a lottery with no item list, control falls through to the
			// plain delegate call at the end.
			ResItem RItem = Singleton<ResourceManager>.instance.GetResItem(MailData.iItemIndex );
			if (RItem != null)
			{
				if (RItem.Type == ResItem.eType.SelectOption)
				{
					Popup_SelectOption.instance.OpenPopup(MailData);
					return;
				}
				else if (RItem.Type == ResItem.eType.Lottery)
				{
					List<int> ItemList = Singleton<ResourceManager>.instance.GetLotteryItemIndexData(RItem.RefIndex);
					if (ItemList != null)
					{
						Popup_DestinyRandomBox.instance.OpenUI(ItemList.ToArray(), RItem.Name, CallbackClickDelegate);
						return;
					}
				}
				else if (RItem.Type == ResItem.eType.Personalraid)
				{
					// A personal raid item can be used only while the raid status is NoneEvent; in
					// any other status an error message is shown.
					if (AccountInfo.eRaidStateType.NoneEvent != Singleton<AccountInfo>.instance.PersonalRaid.Status)
					{
						Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty,
								NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_PersonalRaid_CanNotItem_enter));
						return;
					}
					// The confirmation result goes to _CallbackPersonalRaid.
					Singleton_AssetUI<PopupMessagebox_Image>.instance.OpenPopup(RItem.IconName, RItem.Name, Localization.Get(LocKeys.PersonalRaidItemDescNoArgs), _CallbackPersonalRaid);
					return;
				}
			}
		}
		if( ClickDelegate != null )
			ClickDelegate(MailData.iIndex);
	}

	public void CallbackClickDelegate(bool b)
	{
        // Called by the lottery preview; only a true result claims the mail.
        if (b == true)
        {
            ClickDelegate(MailData.iIndex);
        }
	}
	
	private void PopupResult_GuildMessage(bool bResult)
	{
		if( ClickDelegate != null )
			ClickDelegate(MailData.iIndex);
	}

	/// <summary>
	/// Claims the mail only after the player confirms, and passes the attached item index as the
	/// second delegate argument.
	/// </summary>
	private void _CallbackPersonalRaid(bool ok)
	{
		if (ok == false)
			return;
		if (ClickDelegate != null)
			ClickDelegate(MailData.iIndex, MailData.iItemIndex);
	}
}
