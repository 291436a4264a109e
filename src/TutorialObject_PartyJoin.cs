/*
 * Runs a tutorial step that guides the player to add one hero to the party. Active skips the step
 * when the party is full or the lobby is missing. Otherwise it highlights the first hero item in
 * the party screen's bottom list that is not already in the party, and subscribes to that item's
 * selection event. Selecting the hero releases the highlight and reports completion.
 */
using UnityEngine;

public class TutorialObject_PartyJoin : TutorialObject
{
    private UIHeroInfo uiHeroInfo;

	void Awake()
	{
		if( TutorialManager.isTutorial == false && TutorialManager.isScenario == false )
		{
			enabled = false;
		}
	}

    /// <summary>
    /// Returns true when the hero is in any party slot.
    /// </summary>
    bool isParty(HeroInfo hInfo)
    {
        if (hInfo == null)
        {
            // A null hero counts as in the party, so empty list items are never chosen.
            return true;
        }

		for( int i = 0 ; i < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount() ; i++ )
		{
			if( Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID( i ) == hInfo.uid )
			{
				return true;
			}
		}

        return false;
    }

	public override GameObject Active(string sub_info)
    {
        if (Singleton<AccountInfo>.instance.PartyManager.party.IsFullPartySlot() || MainLobbyController.mc == null)
        {
            // Reports result 1 right away, so the tutorial moves on without a highlight.
            Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
            enabled = false;

            return null;
        }

        // The party UI must be a UIPartyMng_Normal, or this cast throws.
        UIPartyMng_Normal ui_party = (UIPartyMng_Normal)MainLobbyController.mc.GetUI(eUI.UI_PARTY);

        for (int i = 0; i < ui_party.HeroListBottom.uiHeroItems.Length; i++)
        {
            if (isParty(ui_party.HeroListBottom.uiHeroItems[i].hInfo) == false)
            {
                // The first hero not in the party becomes the target.
                uiHeroInfo = ui_party.HeroListBottom.uiHeroItems[i];
                break;
            }
        }

        // If every listed hero is already in the party, the step is skipped the same way.
        if (uiHeroInfo == null)
        {
            Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
            enabled = false;
            return null;
        }

        // 5. Panel을 덮어씌워준다.
        CreatePanel( uiHeroInfo.cachedGameObject );

		SavedOnClick = true;
        // The handler is removed again in Deactive, so it fires only while the step is active.
        uiHeroInfo.OnSelectedHero += SelectHero;

		if( is3D )
        {
			Singleton<TutorialManager>.instance.Blocker.Set3DBlocker(this);
		}
        else
		{
            Singleton<TutorialManager>.instance.Blocker.shadow.alpha = 0.7f;
        }

		return uiHeroInfo.cachedGameObject;
	}

	/// <summary>
	/// m_goPanel을 Depth를 돌려주고 GameObject를 삭제한다.
	/// </summary>
	public override void Deactive()
	{
        if( uiHeroInfo != null )
		{
            // Unsubscribes before the target is cleared, so no event reaches this step after it
            // ends.
            uiHeroInfo.OnSelectedHero -= SelectHero;
            ReleasePanel( uiHeroInfo.cachedGameObject );
		}

        uiHeroInfo = null;
        SavedOnClick = false;
	}

    // 파티에 넣는데 성공했다.
	private void SelectHero( HeroInfo hInfo )
	{
		if( TutorialManager.isTutorial == false && TutorialManager.isScenario == false )
		{
			return;
		}
		
		if( SavedOnClick == false )
		{
			return;
		}
		
		Deactive();

		Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
		enabled = false;
	}
}
