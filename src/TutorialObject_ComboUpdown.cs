/*
 * Runs a tutorial step that watches a combo up/down control. It reports completion when the
 * control's count reaches its maximum. The callback is only subscribed during a tutorial or
 * scenario, and events are ignored until the step has been armed.
 */
using UnityEngine;

public class TutorialObject_ComboUpdown : TutorialObject
{
    [SerializeField]
    private Combo_UpDown combo;

    private void Awake()
    {
		if( TutorialManager.isTutorial || TutorialManager.isScenario )
        {
            combo.callback += Callback_ChangeCombo;
        }
        else
        {
            enabled = false;
        }
    }

    void Callback_ChangeCombo()
    {
        if (!SavedOnClick)
            return;

        // With MaxCount 3, the step finishes on the change that brings count to 3.
        if (combo.count == combo.MaxCount)
        {
            Deactive();
            // A maximum of 0 reports result 2 to the tutorial manager instead of 1.
            if (combo.MaxCount == 0)
            {
                Singleton<TutorialManager>.instance.OnClick_Touch(this, 2);
            }
            else
            {
                Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
            }
            enabled = false;
        }
    }
}
