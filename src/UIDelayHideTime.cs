/*
 * Hides its object fHideTime seconds after each enable, or at once when fHideTime is zero or
 * negative.
 */
using UnityEngine;
using System.Collections;

public class UIDelayHideTime : MonoBehaviour
{
	protected GameObject mGo;
	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null) mGo = gameObject;
			return mGo;
		}
	}

	public float fHideTime;

	void OnEnable()
	{
		if(fHideTime > 0f)
			StartCoroutine(DelayHide());
		else 
			cachedGameObject.SetActive( false );
	}

	IEnumerator DelayHide()
	{
		yield return new WaitForSeconds(fHideTime);
		// Does nothing if other code has already hidden the object.
		if( cachedGameObject.activeSelf)
			cachedGameObject.SetActive( false );
	}

}
