// Stand-in for the IW2_BloomOptimized image effect: keeps whether bloom is allowed and on, and
// enables the effect on a camera that carries it.
using UnityEngine;

public class IW2_BloomOptimized : MonoBehaviour
{
	public static bool bUse = true;
	public static bool isOn { get; private set; }

	public static void TurnOn(Camera cam = null) { isOn = bUse; Apply(cam); }
	public static void TurnOff(Camera cam = null) { isOn = false; Apply(cam); }

	static void Apply(Camera cam)
	{
		IW2_BloomOptimized bloom = cam != null ? cam.GetComponent<IW2_BloomOptimized>() : null;
		if (bloom != null) bloom.enabled = isOn;
	}
}
