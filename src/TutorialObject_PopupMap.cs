/*
 * Runs a tutorial step that highlights the map item whose resource index matches sub_info. Active
 * covers the item with a highlight panel, creates a follow-up tutorial object on its start button,
 * and hooks a click handler on its default button. Clicking that button releases the highlight and
 * reports completion. If no item matches, the tutorial closes.
 */
using UnityEngine;

public class TutorialObject_PopupMap : TutorialObject
{
    private UIMapItem mapItem;

	void Awake()
	{
		if( TutorialManager.isTutorial == false && TutorialManager.isScenario == false )
		{
			enabled = false;
		}
	}

	/// <summary>
	/// The tutorial id given to the object created on the map item's start button.
	/// </summary>
	public const int TutorialObject_MapItemStart = 50085;

	public override GameObject Active(string sub_info)
	{
        int idx = 0;
        // A sub_info that is not a number leaves idx at 0.
        int.TryParse(sub_info, out idx);

        UIMapItem[] components = cachedGameObject.GetComponentsInChildren<UIMapItem>();

        if (components != null)
        {
            for (int i = 0; i < components.Length; i++)
            {
                // Items without a resource map are skipped.
                if (components[i].resMap != null && components[i].resMap.Index == idx)
                {
                    mapItem = components[i];
                    break;
                }
            }
        }

        // Index가 없으면 그냥 닫아야한다.
        if( mapItem == null )
        {
            Singleton<TutorialManager>.instance.CloseTutorial( false );
            return null;
        }
		
        // 5. Panel을 덮어씌워준다.
        CreatePanel( mapItem.gameObject );

        // Sets up the next tutorial target on the start button while this step is still active.
        TutorialManager.CreateTutorialObject<TutorialObject>(mapItem.BtStart, TutorialObject_MapItemStart);

		SavedOnClick = true;
        // A new EventDelegate is added each time Active runs, and Deactive does not remove it from
        // the button.
        mapItem.BtDefault.onClick.Add(new EventDelegate(OnClick_OpenMapItem));

		if( is3D )
        {
			Singleton<TutorialManager>.instance.Blocker.Set3DBlocker(this);
		}
        else
		{
            Singleton<TutorialManager>.instance.Blocker.shadow.alpha = 0.7f;
        }

		return mapItem.gameObject;
	}

	/// <summary>
	/// m_goPanel을 Depth를 돌려주고 GameObject를 삭제한다.
	/// </summary>
	public override void Deactive()
	{
        if( mapItem != null )
		{
            ReleasePanel( mapItem.gameObject );
		}

        mapItem = null;
        SavedOnClick = false;
	}
	
	void OnClick_OpenMapItem()
	{
		// Clicks outside a tutorial or scenario, or after the step has ended, are ignored.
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
