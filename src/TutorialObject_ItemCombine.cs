/*
 * Runs a tutorial step that waits for a number of items to be selected in the combine popup.
 * Active reads the target count from sub_info, raises the item scroll's panel, installs a hook
 * that the popup checks before adding a material, and starts a once-a-second coroutine. When the
 * selected count reaches the target, Deactive restores the depth, removes the hook and stops the
 * coroutine, and then completion is reported.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialObject_ItemCombine : TutorialObject
{
    public GameObject ItemScroll;

    /// <summary>
    /// The target number of selected items, taken from sub_info.
    /// </summary>
    protected int iCheckPartyCount;
	private int PartyScollOldDepth;
	private IEnumerator CoCheckItemCount;

	void Awake()
	{
		if( TutorialManager.isTutorial == false && TutorialManager.isScenario == false )
		{
			enabled = false;
		}
	}

	public override GameObject Active(string sub_info)
    {
        if (MainLobbyController.mc == null)
            return null;

        // int.Parse throws when sub_info is not a number.
        iCheckPartyCount = int.Parse(sub_info);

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

        // Stops any coroutine left from an earlier Active, so only one checker runs at a time.
        if( CoCheckItemCount != null)
            StopCoroutine( CoCheckItemCount );

        CoCheckItemCount = CoCheckItemCountTick();
        StartCoroutine( CoCheckItemCount );

        // Popup_CombineEQ.instance must exist here; the hook is cleared again in Deactive.
        Popup_CombineEQ.instance.PreAddMaterialEventDele = OnNotifyEventPreAddMaterial;

        return null;
	}


	protected override UIPanel CreatePanel( GameObject go )
	{
        // The go argument is ignored; the panel always goes on ItemScroll.
        UIPanel thisPanel = ItemScroll.GetComponent<UIPanel>();
        if( thisPanel == null ) 
        {
            thisPanel = ItemScroll.AddComponent<UIPanel>();
        }
		// The old depth is saved so Deactive can restore it.
		PartyScollOldDepth = thisPanel.depth;
		thisPanel.depth = Singleton<TutorialManager>.instance.GetHighlighDepth();
        thisPanel.gameObject.SetActive( false );
        thisPanel.gameObject.SetActive( true );
        return thisPanel;
	}

	/// <summary>
	/// m_goPanel을 Depth를 돌려주고 GameObject를 삭제한다.
	/// </summary>
	public override void Deactive()
	{
        UIPanel panel = ItemScroll.GetComponent<UIPanel>();
        if ( panel != null )
        {
            panel.depth = PartyScollOldDepth;
        }
        SavedOnClick = false;
        // Removing the hook lets the popup add materials without the tutorial's count check.
        Popup_CombineEQ.instance.PreAddMaterialEventDele = null;
        if( CoCheckItemCount != null)
        {
            StopCoroutine( CoCheckItemCount );
            CoCheckItemCount = null;
        }
        	}

	protected virtual IEnumerator CoCheckItemCountTick()
    {
        while( true )
        {
            yield return Utility.Game.WaitSeconds_1;
	
            // With a target of 2, the step completes on the first tick after the second item is
            // selected.
            if( Popup_CombineEQ.instance.SelectedItemCount >= iCheckPartyCount )
            {
                Deactive();
                Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
                enabled = false;

                yield break;
            }
        }
    }

    bool OnNotifyEventPreAddMaterial()
    {
        // Returns true while fewer items than the target are selected, and false once the target
        // is reached.
        if (Popup_CombineEQ.instance.SelectedItemCount < iCheckPartyCount)
        {
            return true;
        }
        return false;
    }
}
