/*
 * Moves an object's world position from where it starts toward an offset, after StartDelay, in one
 * of three styles. Loop repeats, Once plays a single time and then deactivates the object, and
 * PingPong goes back and forth. Update starts a new cycle whenever bStart is false.
 */
using UnityEngine;

public class SimpleTweenPosition : MonoBehaviour {

	public UITweener.Style	PlayStyle;
	public Vector3          To = Vector3.zero;
	public float	        Duration;

	public float	        StartDelay;

	private Transform		cachedTransform;
	private GameObject		cachedGameObject;

	private bool			bStart		= false;
	private float			fStartTime	= 0.0f;

	private float			fTime 		= 0.0f;
	private bool			bPingpong	= false;

	private Vector3			From 		= Vector3.zero;
	private Vector3			vPos        = new Vector3();

	// Use this for initialization
	void Start ()
	{
        cachedTransform = transform;
 		cachedGameObject = gameObject;

 		From = cachedTransform.position;
        // To is an offset that becomes absolute here. For example, To (0, 2, 0) on an object at
        // (1, 0, 0) becomes (1, 2, 0).
        To += cachedTransform.position;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (bStart == false)
		{
			// Loop clears bStart at the end of each pass, so every loop waits StartDelay again
			// before moving.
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
			// fTime / Duration goes past 1 on the last frame, and Lerp clamps it, so the position
			// ends exactly at To.
			vPos.x = Mathf.Lerp (From.x, To.x, fTime / Duration);
			vPos.y = Mathf.Lerp (From.y, To.y, fTime / Duration);
			vPos.z = Mathf.Lerp (From.z, To.z, fTime / Duration);
            cachedTransform.position = vPos;

			if (fTime > Duration)
			{
				bStart = false;
			}
			break;

		case UITweener.Style.Once:
			vPos.x = Mathf.Lerp (From.x, To.x, fTime / Duration);
			vPos.y = Mathf.Lerp (From.y, To.y, fTime / Duration);
			vPos.z = Mathf.Lerp (From.z, To.z, fTime / Duration);

			cachedTransform.position = vPos;

			if (fTime > Duration)
			{
				// Deactivates the whole GameObject. bStart is cleared too, so turning it on again
				// restarts the tween after the delay.
				Disable ();
			}
			break;

		case UITweener.Style.PingPong:
			float _Time = fTime / Duration;

			// Every second leg reverses the rate, so the object goes From to To and then To to
			// From.
			if (bPingpong)
			{
				_Time = 1.0f - _Time;
			}

			vPos.x = Mathf.Lerp (From.x, To.x, _Time);
			vPos.y = Mathf.Lerp (From.y, To.y, _Time);
			vPos.z = Mathf.Lerp (From.z, To.z, _Time);

			cachedTransform.position = vPos;

			if (fTime > Duration)
			{
				fTime = 0.0f;
				bPingpong = !bPingpong;
			}
			break;
		}

        // Time is added after the position is applied, so the first frame after the delay uses
        // rate 0.
        fTime += Time.deltaTime;
    }


	void Disable()
	{
		bStart = false;

		cachedGameObject.SetActive (false);
	}
}
