/*
 * Shows the account's notice text with a "don't show today" check mark that starts unchecked. On
 * close, a checked mark stores a key built from the server month, the server day and the notice
 * index in encrypted prefs. Every close then clears the notice from the account.
 */
using UnityEngine;

public class Popup_Notice : Singleton_AssetUI<Popup_Notice>
{
	public UILabel LbNoticeText;
	public UISprite SpCheckMark;
	
	public override void Init()
	{
		// Does not call base.Init. It attaches the camera itself and fills the label from the
		// account.
		AttachCamera();
		LbNoticeText.text = Singleton<AccountInfo>.instance.account.noticeText;
		SpCheckMark.cachedGameObject.SetActive(false);
	}
	
	public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound=false, bool bLive=false)
	{
		if (SpCheckMark.cachedGameObject.activeSelf)
		{
			Utility.Game.sharedSB.Length = 0;
			// For example, month 3, day 14 and notice 7 give "314", then Utility.Game.stringPlus,
			// then "7".
			Utility.Game.sharedSB.Append(AccountInfo.ServerTime.Month.ToString());
			Utility.Game.sharedSB.Append(AccountInfo.ServerTime.Day.ToString());
			Utility.Game.sharedSB.Append(Utility.Game.stringPlus);
			Utility.Game.sharedSB.Append(Singleton<AccountInfo>.instance.account.noticeIndex.ToString());

			EncryptedPlayerPrefs.SetString(Utility.PrefKeys.NoticeVersionKey, Utility.Game.sharedSB.ToString());
		}
		Singleton<AccountInfo>.instance.account.noticeIndex = 0;
		Singleton<AccountInfo>.instance.account.noticeText = string.Empty;
		Utility.Game.sharedSB.Length = 0;

		// Always closes with confirm true, whatever bConfirm the caller passed.
		base.CloseWindow(true, bMuteCloseSound, bLive);
	}
	
	public void ChkNotSeeToday()
	{
		SpCheckMark.cachedGameObject.SetActive(!SpCheckMark.cachedGameObject.activeSelf);
	}
}
