using UnityEngine;

/// <summary>
/// The memorandum book from the lobby desk: hosts the chapter/NPC memorandum view.
/// </summary>
public class Popup_Memorendum : Singleton_AssetUI<Popup_Memorendum>
{
	public UIMemorandum uiMemorandum;

	public void OpenPopup()
	{
		OpenWindow();
		uiMemorandum.OpenUI();
	}

	public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		uiMemorandum.CloseUI();
		base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
		// Reading chapters clears their red dots; the lobby desk shows the new state.
		if (MainLobbyController.mc != null && MainLobbyController.mc.lobby != null)
			MainLobbyController.mc.lobby.UpdateDeskRedDot();
	}

	public void OnClickClose()
	{
		CloseWindow();
	}
}
