/*
 * Turns an object's local rotation between the Euler angles From and To. It uses the same Loop,
 * Once and PingPong timing as SimpleTweenPosition. Begin adds or reuses the component and restarts
 * it from the object's current angles. When Once ends, only this component is turned off, so the
 * object stays visible.
 */
using UnityEngine;

public class SimpleTweenRotation : MonoBehaviour {

	public UITweener.Style	PlayStyle;
	public Vector3			From = Vector3.zero;
	public Vector3			To = Vector3.zero;
	public float	        Duration;

	public float	        StartDelay;

	private Transform		cachedTransform;
	private GameObject		cachedGameObject;

	private bool			bStart		= false;
	private float			fStartTime	= 0.0f;

	private float			fTime 		= 0.0f;
	private bool			bPingpong	= false;

	private Vector3			vRot = new Vector3();

	void Start ()
	{
        cachedTransform = transform;
 		cachedGameObject = gameObject;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (bStart == false)
		{
			bStart = true;
			fStartTime = Time.time + StartDelay;
	 		fTime = 0.0f;

			bPingpong = false;
		}

		if (Time.time < fStartTime)
			return;

		switch (PlayStyle)
		{
		case UITweener.Style.Loop:
			vRot.x = Mathf.Lerp (From.x, To.x, fTime / Duration);
			vRot.y = Mathf.Lerp (From.y, To.y, fTime / Duration);
			vRot.z = Mathf.Lerp (From.z, To.z, fTime / Duration);

			// Each Euler part is interpolated on its own. From (0, 0, 0) to (0, 0, 360) therefore
			// makes a full turn and is at 180 halfway through.
			cachedTransform.localRotation = Quaternion.Euler (vRot);

			if (fTime > Duration)
			{
				// Loop snaps back to From on the next cycle, after waiting StartDelay again.
				bStart = false;
			}
			break;


		case UITweener.Style.Once:
			vRot.x = Mathf.Lerp (From.x, To.x, fTime / Duration);
			vRot.y = Mathf.Lerp (From.y, To.y, fTime / Duration);
			vRot.z = Mathf.Lerp (From.z, To.z, fTime / Duration);

			cachedTransform.localRotation = Quaternion.Euler (vRot);

			if (fTime > Duration)
			{
				Disable ();
			}
			break;


		case UITweener.Style.PingPong:
			float Rate = fTime / Duration;

			if (bPingpong)
			{
				// On reversed legs the rate goes from 1 to 0, turning back from To to From.
				Rate = 1.0f - Rate;
			}

			vRot.x = Mathf.Lerp (From.x, To.x, Rate);
			vRot.y = Mathf.Lerp (From.y, To.y, Rate);
			vRot.z = Mathf.Lerp (From.z, To.z, Rate);

			cachedTransform.localRotation = Quaternion.Euler (vRot);

			if (fTime > Duration)
			{
				fTime = 0.0f;
				bPingpong = !bPingpong;
			}
			break;
		}

        fTime += Time.deltaTime;
    }


	void Disable()
	{
		bStart = false;

		// Disabling only the component stops Update but leaves the object shown at its final
		// angle.
		enabled = false;
	}

	public static void Begin (GameObject Go, Vector3 vTo, float fDuration, UITweener.Style Style = UITweener.Style.Once, float fStartDelay = 0.0f)
	{
		// An existing component is reused, so repeated calls restart one tween instead of stacking
		// several.
		SimpleTweenRotation stt = Go.GetComponent<SimpleTweenRotation>();
		if (stt == null)
			stt = Go.AddComponent<SimpleTweenRotation>();

		stt.enabled = true;

		// Clearing bStart makes the next Update start a fresh cycle with fTime at 0.
		stt.bStart	= false;
		// localEulerAngles reads back in the 0 to 360 range. A tilt of -10 reads as 350, so
		// tweening to 0 sweeps through 350 degrees.
		stt.From 	= Go.transform.localEulerAngles;
		stt.To 		= vTo;
		stt.Duration = fDuration;
	}
}
