/*
 * Pulses a material's _Amount float along a looping curve. Each instance starts at a random phase.
 */
using UnityEngine;

public class TweenLightingScale : MonoBehaviour
{
	private float fStartTime = 0.0f;
	public AnimationCurve animationCurve = new AnimationCurve (new Keyframe (0f, 1.2f), new Keyframe (0.5f, 2.5f), new Keyframe (1f, 1.2f));
	public float fTimeFactor = 0.4f;
	public float fScaleFactor = 1f;

	void Start ()
	{
		// Looping wrap modes let the curve repeat for any time value instead of holding its end
		// value.
		animationCurve.preWrapMode = WrapMode.Loop;
		animationCurve.postWrapMode = WrapMode.Loop;

		// The random phase keeps several instances from pulsing in step.
		fStartTime = Random.Range(0f, 1f);
	}

	void Update ()
	{
        var refRenderer = GetComponent<Renderer>();
        if (refRenderer == null)
        {
			return;
		}

		if (refRenderer.material == null)
        {
			return;
		}

		if (refRenderer.material.HasProperty (Unit.ShaderPropertyString._Amount))
        {
			// With the defaults, one cycle takes 1 / 0.4 = 2.5 seconds and the value goes 1.2,
			// then 2.5, then back to 1.2, times fScaleFactor.
			refRenderer.material.SetFloat (Unit.ShaderPropertyString._Amount, animationCurve.Evaluate (fStartTime + Time.time * fTimeFactor) * fScaleFactor);
		}
	}
}
