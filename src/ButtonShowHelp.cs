/*
 * Help button that is hidden during tutorials. When clicked while input isn't blocked, it plays
 * the touch sound and opens help page HelpIndex.
 */
using UnityEngine;

public class ButtonShowHelp : MonoBehaviour {

	Transform mTrans;
	protected GameObject mGo;
	
	public int HelpIndex = 0;

	#region Implementation

	[HideInInspector]
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	[HideInInspector]
	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	void Awake()
	{
        // Checked only once in Awake, so a tutorial that starts later does not hide the button.
        cachedGameObject.SetActive(!TutorialManager.isTutorial);
	}

	void OnClick()
	{
		if(UIButton.DisableAll || WaitingIndicator.PlayIndicator)
			return;

        Singleton<SoundManager>.instance.Active(null, UIPlaySound.normalTouch, eSoundType.SoundsUI);

		Singleton_AssetUI<Popup_Help>.instance.OpenHelp(HelpIndex, true);		
	}

	#endregion
}
