/*
 * Runs a tutorial step that highlights this object during ban-hero selection. Active raises the
 * object's panel to the highlight depth and puts the drag panel one level above it, saving the
 * drag panel's old depth. Deactive restores that depth and releases the panel. The step completes
 * only when the set-ban-hero click arrives during a tutorial or scenario, while the step is armed
 * and a ban hero index has been chosen.
 */
using UnityEngine;

public class TutorialObject_BanHero : TutorialObject
{
    [SerializeField]
    private UIPanel PnDrag;
    private int ScrollOldDepth;

	public override GameObject Active(string sub_info)
    {
        // Saved before any depth changes so Deactive can put the drag panel back.
        ScrollOldDepth = PnDrag.depth;
        UIPanel thisPanel = CreatePanel(cachedGameObject);
        // With a highlight depth of 50, the drag panel moves to 51, so the drag list stays above
        // the highlighted panel.
        PnDrag.depth = thisPanel.depth + 1;

		// Arms the step; OnClick_SetBanHero ignores clicks until this flag is set.
		SavedOnClick = true;
		if( is3D )
        {
			Singleton<TutorialManager>.instance.Blocker.Set3DBlocker(this);
		}
        else
		{
            Singleton<TutorialManager>.instance.Blocker.shadow.alpha = 0.7f;
        }

		return null;
	}
	/// <summary>
	/// UIPanel을 추가해주고 Depth를 변경해줌. 
	/// </summary>
	/// <param name="go"></param>
	/// <returns></returns>
	protected override UIPanel CreatePanel( GameObject go )
	{
        UIPanel thisPanel = go.GetComponent<UIPanel>();
        if( thisPanel == null )
        {
            thisPanel = go.AddComponent<UIPanel>();
        }
		// Reuses an existing UIPanel if the object already has one, and adds one only when it is
		// missing.
		thisPanel.depth = Singleton<TutorialManager>.instance.GetHighlighDepth();
        // Deactivating and reactivating the object makes the panel's enable handling run again
        // with the new depth.
        thisPanel.gameObject.SetActive( false );
        thisPanel.gameObject.SetActive( true );
        return thisPanel;
	}

	/// <summary>
	/// m_goPanel을 Depth를 돌려주고 GameObject를 삭제한다.
	/// </summary>
	public override void Deactive()
    {
        PnDrag.depth = ScrollOldDepth;
        ReleasePanel( cachedGameObject );
        SavedOnClick = false;
	}

    public void OnClick_SetBanHero()
    {
        if (TutorialManager.isTutorial || TutorialManager.isScenario)
        {
            if (SavedOnClick)
            {
                // An index of 0 counts as no selection, so the step keeps waiting rather than
                // completing.
                if (UIParty_SelectBanHero.iSelectedBanHeroIndex == 0)
                {
                    return;
                }

                Deactive();
                Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
                // Disabling the component stops this step from reacting again after it has
                // reported completion.
                enabled = false;
            }
        }
    }

	private void OnClick()
    {
    }
}
