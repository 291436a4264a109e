/*
 * Runs a tutorial step that waits for the player to use a skill in battle. While the step is
 * active the tutorial game controller's InvincibleHpRate is 1, and Deactive sets it to 0.2. Active
 * arms the step, applies the blocker and arrow, and returns null. Completion happens only when
 * UsingSkillComplete is called while a tutorial or scenario runs and the step is armed.
 */
using UnityEngine;

public class TutorialObject_UseSKill : TutorialObject
{
    public TutorialObject_UseSKill()
    {
    }
    static string failed_usingskill = "Tutorial_Skill";

	public override GameObject Active(string sub_info)
    {
        if (GameController.gc != null)
        {
			// The current controller must be a GameController_Tutorial, or this cast throws.
			var tutorial_gc = (GameController_Tutorial)GameController.gc;
            tutorial_gc.InvincibleHpRate = 1;
        }

        if ( is3D == false )
            CreatePanel(cachedGameObject);

        SavedOnClick = true;
		if (is3D)
		{
			Singleton<TutorialManager>.instance.Blocker.Set3DBlocker(this);
		}
		else
		{
			Singleton<TutorialManager>.instance.Blocker.shadow.alpha = 0.7f;
		}

		// Sets the blocker arrow with false, using the UI camera and this object.
		Singleton<TutorialManager>.instance.Blocker.SetArrow(false, Utility.Game.FindUiCamera(), cachedGameObject);
		return null;
	}

	/// <summary>
	/// m_goPanel을 Depth를 돌려주고 GameObject를 삭제한다.
	/// </summary>
	public override void Deactive()
	{
        if ( GameController.gc != null)
        {
            var tutorial_gc = (GameController_Tutorial)GameController.gc;
            tutorial_gc.InvincibleHpRate = 0.2f;
        }

        // The panel is only released when it was created, which happens in the non-3D case.
        if (is3D == false)
            ReleasePanel(cachedGameObject);

        SavedOnClick = false;
	}

	private void OnDrag(Vector2 delta)
	{
	}
	
	private void OnClick()
	{

    }

    /// <summary>
    /// Must be called by the skill-use code; nothing in this class detects the skill use on its
    /// own.
    /// </summary>
    public void UsingSkillComplete()
    {
        if (TutorialManager.isTutorial == false && TutorialManager.isScenario == false)
        {
            return;
        }

        if (SavedOnClick == false)
        {
            return;
        }

        Deactive();
        Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
        enabled = false;
    }
}
