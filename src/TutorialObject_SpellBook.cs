/*
 * Runs a tutorial step that highlights the spell book whose item index matches sub_info. Active
 * searches this object's children, covers the match with a highlight panel, arms the step and
 * subscribes to its selection event. Selecting the book unsubscribes, releases the panel and
 * reports completion. If no book matches, the tutorial closes.
 */
using UnityEngine;

public class TutorialObject_SpellBook : TutorialObject
{
    private UISpellBook targetSpellBook;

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
        // A sub_info that is not a number leaves idx at 0.
        int.TryParse(sub_info, out idx);

        UISpellBook[] components = cachedGameObject.GetComponentsInChildren<UISpellBook>();

        if (components != null)
        {
            for (int i = 0; i < components.Length; i++)
            {
                // Books without resource data are skipped, and the first book with a matching item
                // index wins.
                if (components[i].res != null && components[i].res.ItemIndex == idx)
                {
                    targetSpellBook = components[i];
                    break;
                }
            }
        }

        // Index가 없으면 그냥 닫아야한다.
        if (targetSpellBook == null)
        {
            Singleton<TutorialManager>.instance.CloseTutorial( false );
            return null;
        }
		
        // 5. Panel을 덮어씌워준다.
        CreatePanel( targetSpellBook.cachedGameObject );

		SavedOnClick = true;
		if( is3D )
        {
			Singleton<TutorialManager>.instance.Blocker.Set3DBlocker(this);
		}
        else
		{
            Singleton<TutorialManager>.instance.Blocker.shadow.alpha = 0.7f;
        }

        // Subscribed only after the step is armed; Deactive removes the same handler.
        targetSpellBook.eventDele += TutSelectCallback;

        return targetSpellBook.cachedGameObject;
	}

	/// <summary>
	/// m_goPanel을 Depth를 돌려주고 GameObject를 삭제한다.
	/// </summary>
	public override void Deactive()
	{
        // Deactive is safe before Active, since it only unsubscribes and releases while a target
        // is stored.
        if (targetSpellBook != null)
		{
            targetSpellBook.eventDele -= TutSelectCallback;
            ReleasePanel( targetSpellBook.cachedGameObject );
		}

        targetSpellBook = null;
        SavedOnClick = false;
	}

	private void TutSelectCallback( ResSpellsBook spellBook )
	{
		if( TutorialManager.isTutorial == false && TutorialManager.isScenario == false )
		{
			return;
		}
		
		if( SavedOnClick == false )
		{
			// Selections that happen before arming or after Deactive do not complete the step.
			return;
		}

		Deactive();
		Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
		enabled = false;
	}
}
