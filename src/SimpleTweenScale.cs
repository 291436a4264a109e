/*
 * Changes an object's local scale from From to To, using the same Loop, Once and PingPong timing
 * as the other simple tweens. When Once ends, the whole GameObject is deactivated.
 */
using UnityEngine;

public class SimpleTweenScale : MonoBehaviour {

	public UITweener.Style	PlayStyle;
	/// <summary>
	/// From and To are absolute scales, not offsets as in SimpleTweenPosition.
	/// </summary>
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

	private Vector3			vScale = new Vector3();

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
			// For example, From (0, 0, 0), To (1, 1, 1) and Duration 0.5 give a scale of (0.5,
			// 0.5, 0.5) after 0.25 seconds.
			vScale.x = Mathf.Lerp (From.x, To.x, fTime / Duration);
			vScale.y = Mathf.Lerp (From.y, To.y, fTime / Duration);
			vScale.z = Mathf.Lerp (From.z, To.z, fTime / Duration);

			cachedTransform.localScale = vScale;

			if (fTime > Duration)
			{
				// The next cycle restarts at From after StartDelay, so the scale jumps back each
				// loop.
				bStart = false;
			}
			break;


		case UITweener.Style.Once:
			vScale.x = Mathf.Lerp (From.x, To.x, fTime / Duration);
			vScale.y = Mathf.Lerp (From.y, To.y, fTime / Duration);
			vScale.z = Mathf.Lerp (From.z, To.z, fTime / Duration);

			cachedTransform.localScale = vScale;

			if (fTime > Duration)
			{
				Disable ();
			}
			break;


		case UITweener.Style.PingPong:
			float Rate = fTime / Duration;

			if (bPingpong)
			{
				// Reversed legs shrink from To back to From.
				Rate = 1.0f - Rate;
			}

			vScale.x = Mathf.Lerp (From.x, To.x, Rate);
			vScale.y = Mathf.Lerp (From.y, To.y, Rate);
			vScale.z = Mathf.Lerp (From.z, To.z, Rate);

			cachedTransform.localScale = vScale;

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

		// bStart is cleared, so turning the object on again replays the tween from From.
		cachedGameObject.SetActive (false);
	}
}
