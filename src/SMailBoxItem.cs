using UnityEngine;
using System;

/// <summary>
/// Plain data for one mailbox entry as received for the account.
/// </summary>
public class SMailBoxItem
{
	public long iIndex;					// MailIndex
	public int iCategory;				// 메일종류
	public int iItemIndex;				// 첨부된 아이템 번호
	/// <summary>
	/// Shown as a money-formatted number when the message body type is SubValue.
	/// </summary>
	public int iSub_value;				// 추가 정보
	public DateTime DTExpireTime;		// 보관 시간
	public string strMessage;
	public int iSendHeroIndex;
	public string strSenderNickname;
}
