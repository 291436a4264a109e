using UnityEngine;

/// <summary>Message box with a picture (a sprite name) above the message.</summary>
public class PopupMessagebox_Image : PopupMessageboxBase<PopupMessagebox_Image>
{
	public static readonly string BigbossImageName = "ui_icon_bigboss";

	public UISprite SpImage;

	public void OpenPopup(string imageName, string title, string desc, ResultDelegate dele)
	{
		SpImage.spriteName = imageName;
		OpenPopup(MessageBoxType.MBT_Both, dele, title, desc);
	}
}
