/*
 * A checkbox: a click flips the state, shows or hides the check mark and calls ChangedCallback,
 * while setting isToggle from code updates the mark without a callback. Clicks are ignored while
 * UIButton.DisableAll is set or the waiting indicator is playing.
 */
using UnityEngine;

public class SimpleCheckToggle : MonoBehaviour {
	public static readonly string prefab_SimpleCheckToggle = "SimpleCheckToggle";

	public delegate void ToggleDelegate(GameObject go, bool b);
	[HideInInspector]
	public ToggleDelegate ChangedCallback = null;

	[SerializeField] private GameObject CheckMark;
	private bool mToggle = false;
	public bool isToggle
	{
		get { return mToggle; }
		// Only updates the state and the check mark; callers that need the change handled must act
		// on it themselves.
		set {
			mToggle = value;
			CheckMark.SetActive(mToggle);
		}
	}

    void Awake()
    {
		CheckMark.SetActive(false);
	}

	/// <summary>
	/// The new state is applied before the callback, so the callback reads the same value it is
	/// passed.
	/// </summary>
	void OnClick () {
		if(UIButton.DisableAll || WaitingIndicator.PlayIndicator)
			return;

		isToggle = !mToggle;
		if(ChangedCallback != null)
			ChangedCallback.Invoke(gameObject, isToggle);
	}

	public static Object GetPrefab_SimpleCheckToggle()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, SimpleCheckToggle.prefab_SimpleCheckToggle);
	}
}
