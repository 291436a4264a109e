/*
 * A tutorial object for arena formation that completes through an explicit OnClickFormation call.
 * Outside a tutorial or scenario the component disables itself on Awake. Active arms it like the
 * base class but returns null. OnClickFormation acts only during a tutorial or scenario while
 * armed: it deactivates the object, reports OnClick_Touch with 1 and disables the component.
 */
using UnityEngine;

public class TutorialObject_ArenaFormation : TutorialObject
{
	
	void Awake()
	{
		if (TutorialManager.isTutorial == false && TutorialManager.isScenario == false)
		{
			enabled = false;
		}
	}

	public override GameObject Active (string sub_info)
	{
		if(!is3D)
		{
			CreatePanel (cachedGameObject);
		}
		
		SavedOnClick = true;
		
		if(is3D)
			Singleton<TutorialManager>.instance.Blocker.Set3DBlocker(this);
		else
			Singleton<TutorialManager>.instance.Blocker.shadow.alpha = 0.7f;
	
		return	null;
	}
	
	public override void Deactive()
	{
		if (!is3D)
		{
			ReleasePanel(cachedGameObject);
		}
		
		SavedOnClick = false;
	}

	public void OnClickFormation()
	{
		if (TutorialManager.isTutorial == false && TutorialManager.isScenario == false)	return;
		if (!SavedOnClick)	return;
		
		Deactive();
		Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
		enabled = false;
	}

	void OnClick()
	{

	}
}
