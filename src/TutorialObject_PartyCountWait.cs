/*
 * Runs a tutorial step that waits for the party to reach a required size. Active reads the target
 * from sub_info, raises both the hero list and the ally slots to highlight depth, arms the step
 * and starts a coroutine. Each second the coroutine checks the party. When the condition holds,
 * Deactive restores depths, removes any panel it added and stops the coroutine, then completion is
 * reported. Subclasses replace the coroutine to change how success is judged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialObject_PartyCountWait : TutorialObject
{
    public GameObject HeroScroll;
    public GameObject AllySlots;

    /// <summary>
    /// The required number of filled slots; -1 means the party must be full.
    /// </summary>
    protected int iCheckPartyCount;
	private int PartyScollOldDepth;
	private int AllySlotsOldDepth;
	private bool AllySlotsPanelAdded;
	/// <summary>
	/// Kept so a repeated Active or Deactive can stop the running checker.
	/// </summary>
	private IEnumerator CoCheckParty;

	void Awake()
	{
		if( TutorialManager.isTutorial == false && TutorialManager.isScenario == false )
		{
			enabled = false;
		}
	}

	public override GameObject Active(string sub_info)
    {
        // Without the main lobby controller the step does nothing and stays unarmed.
        if (MainLobbyController.mc == null)
            return null;

        // A sub_info that is not a number, such as an empty string, sets the target to -1.
        if (!int.TryParse(sub_info, out iCheckPartyCount))
        {
            iCheckPartyCount = -1;
        }
		if( !is3D )
			CreatePanel( gameObject );

		SavedOnClick = true;
		if( is3D )
        {
			Singleton<TutorialManager>.instance.Blocker.Set3DBlocker(this);
		}
        else
		{
            Singleton<TutorialManager>.instance.Blocker.shadow.alpha = 0.7f;
        }

        // Stops a checker left from an earlier Active before starting a new one.
        if( CoCheckParty != null)
            StopCoroutine( CoCheckParty );

        // CoCheckPartyCount is virtual, so subclasses get their own checker started here.
        CoCheckParty = CoCheckPartyCount();
        StartCoroutine( CoCheckParty );

        return null;
	}

	/// <summary>
	/// Raises both the hero list and the ally slots; both depths are saved, and an ally panel
	/// added here is destroyed in Deactive.
	/// </summary>
	protected override UIPanel CreatePanel( GameObject go )
	{
        UIPanel[] panels = new UIPanel[2];

        panels[0] = HeroScroll.GetComponent<UIPanel>(); 
        if( panels[0] == null )
        {
            panels[0] = HeroScroll.AddComponent<UIPanel>();
        }
        PartyScollOldDepth = panels[0].depth;

        panels[1] = AllySlots.GetComponent<UIPanel>(); 
        if( panels[1] == null )
        {
            panels[1] = AllySlots.AddComponent<UIPanel>();
            // Recorded so Deactive removes only a panel that this step added, and leaves a
            // pre-existing one in place.
            AllySlotsPanelAdded = true;
        }
        // The old depth is saved even for a newly added panel, but a panel added here is destroyed
        // later rather than restored.
        AllySlotsOldDepth = panels[1].depth;

        for (int i = 0; i < panels.Length; ++i)
        {
            if (panels[i] != null)
            {
                // Both panels get the same highlight depth.
                panels[i].depth = Singleton<TutorialManager>.instance.GetHighlighDepth();
                // Deactivating and reactivating each object makes its panel's enable handling run
                // with the new depth.
                panels[i].gameObject.SetActive(false);
                panels[i].gameObject.SetActive(true);
            }
        }
        // Only the hero scroll panel is returned to the caller.
        return panels[0];
	}

	/// <summary>
	/// m_goPanel을 Depth를 돌려주고 GameObject를 삭제한다.
	/// </summary>
	public override void Deactive()
	{
        UIPanel thisPanel = HeroScroll.GetComponent<UIPanel>();
        if( thisPanel != null ) 
        {
            thisPanel.depth = PartyScollOldDepth;
        }
        thisPanel = AllySlots.GetComponent<UIPanel>();
        if (thisPanel != null)
        {
            // Removes the ally slot UIPanel if Active added it; otherwise restores its depth.
            if (AllySlotsPanelAdded)
                DestroyImmediate(thisPanel);
            else
                thisPanel.depth = AllySlotsOldDepth;
        }
        // The flag is cleared so the next Active records freshly whether it added the panel.
        AllySlotsPanelAdded = false;
        SavedOnClick = false;
        if( CoCheckParty != null )
        {
            StopCoroutine( CoCheckParty );
            CoCheckParty = null;
        }
        	}

	protected virtual IEnumerator CoCheckPartyCount()
    {
        while( true )
        {
            yield return Utility.Game.WaitSeconds_1;

            bool IsOK = false;

            if ( -1 == iCheckPartyCount )
			{
				// A target of -1 succeeds only when every slot is filled.
				IsOK = Singleton<AccountInfo>.instance.PartyManager.party.IsFullPartySlot();
			}
			else
			{
                // With a target of 3, a party with 2 filled slots keeps waiting, and 3 or more
                // completes the step.
                IsOK = Singleton<AccountInfo>.instance.PartyManager.party.GetExistSlotCount() >= iCheckPartyCount;
			}

			if( IsOK )
            {
                Deactive();
                Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
                enabled = false;

                yield break;
            }
        }
    }
}
