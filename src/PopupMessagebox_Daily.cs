using UnityEngine;

/// <summary>
/// Message box with a "not again today" toggle; the choice is kept per key until the day ends.
/// </summary>
public class PopupMessagebox_Daily : PopupMessageboxBase<PopupMessagebox_Daily>
{
	public UIToggle ToggleNotToday;
	string prefKey = string.Empty;

	static string Today { get { return System.DateTime.Now.ToString("yyyyMMdd"); } }

	public static bool CanOpenDailyPopup(string key)
	{
		return PlayerPrefs.GetString(key, string.Empty) != Today;
	}

	public void OpenPopup(string key, MessageBoxType type, ResultDelegate dele, string title, string desc, string confirm = null, string cancel = null)
	{
		prefKey = key;
		ToggleNotToday.value = false;
		OpenPopup(type, dele, title, desc, confirm, cancel, true);
	}

	public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		if (!string.IsNullOrEmpty(prefKey) && ToggleNotToday.value)
			PlayerPrefs.SetString(prefKey, Today);
		prefKey = string.Empty;
		base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
	}
}
