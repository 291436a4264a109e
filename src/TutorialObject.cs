/*
 * Marks an object that a tutorial or scenario step can highlight and wait on. While a tutorial or
 * scenario runs, enabling the object registers it with TutorialManager, and destroying it
 * unregisters it. Active raises a 2D object above the blocker with its own UIPanel and freezes its
 * drag scroll views, or sets a 3D blocker, and arms SavedOnClick. A click, or disabling the object
 * while armed, reports OnClick_Touch with 1, and Deactive removes the panel and disarms.
 */
using UnityEngine;

public class TutorialObject : MonoBehaviour
{
	protected GameObject mGo;
	
	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null)
			{
				mGo = gameObject;
			}
			return mGo;
		}
	}
	
	public int index;
	
	public bool is3D = false;

	private void OnEnable()
	{
		PushObject();
	}
	
	public void PushObject()
	{
		if (TutorialManager.isTutorial == false && TutorialManager.isScenario == false)	return;
		Singleton<TutorialManager>.instance.Push_ActiveTutorialObject(this);
	}
	
	protected bool	SavedOnClick = false;
	
	private void OnDisable()
	{
		if(TutorialManager.isTutorial == true || TutorialManager.isScenario == true)
		{
			if (SavedOnClick == true)
			{
				// Disarming before notifying makes each arming report only once.
				SavedOnClick = false;
				Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
			}
		}
	}
	
	private void OnApplicationQuit()
	{
		// Clearing on quit keeps the OnDisable that runs during shutdown from reporting a touch.
		SavedOnClick = false;
	}
	
	private void OnDestroy()
	{
		if (TutorialManager.IsInstantiate())
		{
			Singleton<TutorialManager>.instance.Pop_ActiveTutorialObject(this);
		}
	}
	
	public virtual GameObject Active(string sub_info)
	{
		if(!is3D)
		{
			// CreatePanel runs before SavedOnClick is set, so the SetActive toggle inside it
			// re-runs PushObject without triggering the touch report in OnDisable.
			CreatePanel(cachedGameObject);
		}
		
		SavedOnClick = true;
		
		if(is3D)
			Singleton<TutorialManager>.instance.Blocker.Set3DBlocker(this);
		else
			Singleton<TutorialManager>.instance.Blocker.shadow.alpha = 0.7f;
		
		return cachedGameObject;
	}

	public virtual void Deactive()
	{
		if (!is3D)
		{
			ReleasePanel(cachedGameObject);
		}

		SavedOnClick = false;
	}
	
	private void OnClick()
	{
		// Clicks are ignored while all buttons are disabled or a waiting indicator is playing.
		if (UIButton.DisableAll == true || WaitingIndicator.PlayIndicator == true)
			return;
		
		if(TutorialManager.isTutorial == true || TutorialManager.isScenario == true)
		{
			
			if (SavedOnClick == true)
			{
				Deactive();
				Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
			}
		}
		
	}
	
	protected virtual UIPanel CreatePanel (GameObject go)
	{
		UIPanel panel = go.GetComponent<UIPanel>();
		
		if (panel == null)
			panel = go.AddComponent<UIPanel>();
		
		// The highlight depth comes from the manager, and disabling the scroll views keeps the
		// highlighted content from being dragged while it is shown.
		panel.depth = Singleton<TutorialManager>.instance.GetHighlighDepth();

		go.SetActive(false);
		go.SetActive(true);
		
		UIDragScrollView[] scrollViews = go.GetComponentsInChildren<UIDragScrollView>();
		for(int i=0; i<scrollViews.Length; ++i)
			scrollViews[i].enabled = false;
		
		return panel;
	}
	
	protected void ReleasePanel(GameObject go)
	{
		UIPanel panel = go.GetComponent<UIPanel>();
		
		if (panel != null) 
			Object.DestroyImmediate(panel);
		
		UIDragScrollView[] scrollViews = go.GetComponentsInChildren<UIDragScrollView>();
		for(int i=0; i<scrollViews.Length; ++i)
			scrollViews[i].enabled = true;
	}
}
