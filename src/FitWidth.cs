/*
 * Multiplies the object's local scale once, at Start, by the UI resolution scale.
 */
using UnityEngine;

public class FitWidth : MonoBehaviour
{
	void Start()
	{
		Vector3 v3Area = transform.localScale;
		v3Area *= Utility.Screen.uiResolutionScale;
		transform.localScale = v3Area;
	}
}
