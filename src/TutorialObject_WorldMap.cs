/*
 * Runs a tutorial step that highlights this object on the world map and scrolls the map to it. No
 * completion handling is defined here.
 */
using UnityEngine;

public class TutorialObject_WorldMap : TutorialObject
{
    [SerializeField]
    private UIWorldMap worldMap;

	void Awake()
	{
		if( TutorialManager.isTutorial == false && TutorialManager.isScenario == false )
		{
			enabled = false;
		}
	}

	public override GameObject Active(string sub_info)
	{
        if( is3D == false )
		    CreatePanel( cachedGameObject );
        
        SavedOnClick = true;
		// The shadow alpha is set even in 3D mode, and no 3D blocker is set up.
		Singleton<TutorialManager>.instance.Blocker.shadow.alpha = 0.7f;

        // Scrolls the world map so this object's position comes into view.
        worldMap.AutoScroll(transform.position);

		return cachedGameObject;
	}
}
