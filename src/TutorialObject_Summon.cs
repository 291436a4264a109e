/*
 * Runs a tutorial step for the summon screen. Active shows the NPC message keyed by sub_info, if
 * one exists, highlights this object and arms the step. A click on this object, when input is
 * allowed, pops the lobby UI stack, releases the highlight and reports completion.
 */
using UnityEngine;

public class TutorialObject_Summon : TutorialObject
{
    void Awake()
    {
		if( TutorialManager.isTutorial == false && TutorialManager.isScenario == false )
		{
			enabled = false;
		}
    }

	public override GameObject Active(string sub_info)
	{
		int idx = 0;
        // A sub_info that is not a number uses key 0.
        int.TryParse(sub_info, out idx);

        // If no message is stored for the key, the highlight is still shown without a message.
        if (Singleton<TutorialManager>.instance.DicNpcMessages.ContainsKey(idx))
        {
            Popup_NPCmessage.instance.OpenPopup(Singleton<TutorialManager>.instance.DicNpcMessages[idx], false);
        }

		CreatePanel( cachedGameObject );
        
        SavedOnClick = true;
		return cachedGameObject;
	}

    void Callback_NpcMessage( bool bResult )
    {
    }

	public override void Deactive()
	{
        ReleasePanel( cachedGameObject );
        SavedOnClick = false;
	}

	private void OnClick()
	{
		// Clicks are ignored while all buttons are disabled or the waiting indicator is playing.
		if( UIButton.DisableAll || WaitingIndicator.PlayIndicator )
			return;

		if( TutorialManager.isTutorial == false && TutorialManager.isScenario == false ) 
		{
			return;
		}
		
		if( SavedOnClick == false )
		{
			return;
		}

        if (MainLobbyController.mc != null)
        {
            // Closes the top lobby UI before the tutorial moves on.
            MainLobbyController.mc.PopUIStack(0.2f, 0.05f);
        }
		Deactive();
		Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
		enabled = false;

    }
}
