/*
 * When input isn't blocked, a click stores PrevUI as the return screen and opens hero statistics.
 */
using UnityEngine;

public class ButtonStatistics : MonoBehaviour {

	public eUI PrevUI = eUI.UI_MainLobby;

	void OnClick()
	{
		if(UIButton.DisableAll || WaitingIndicator.PlayIndicator)
			return;

		UIHeroStatistics.previousUI = PrevUI;
		MainLobbyController.mc.OpenMenu(eUI.UI_HERO_STATISTICS, null, true);
	}
}
