/*
 * Shakes the main camera in LateUpdate. Play records the duration and strength and picks random
 * signs for a per-axis offset. Each frame then places the camera at its rest position plus
 * vShakeRange times the curve value times the intensity. Movement made by other code during the
 * shake is folded into the rest position, so the camera ends where that movement would have put
 * it.
 */
using UnityEngine;

public class CameraShaker : Singleton_PrefabUI<CameraShaker>
{    
    Vector3 vCameraPosition;
    float fTimeLength;
    float fIntensity;

    bool bShake;
    float EndTime_Shake;

    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f));
    Vector3 vShakeRange = new Vector3(2,2,2);

    Transform target;
    Vector3 vPrevPosition;
    Vector3 vDeltaPosition;
    float fTimeLineScale = 1f;

	// Use this for initialization
	void Start () {
	
	}

    public override void Init() 
    {

    }
    public override void OnEnable()
    {

    }
    public override void OnDisable()
    {

    }

    public void ReadyToWork()
    {

    }

    public void Play(float InTimeLength = 0.2f, float InIntensity = 1f, float InTimeLineScale = 0.2f )
    {
        if (InTimeLength <= 0f)
            return;

        fTimeLength = InTimeLength;
        EndTime_Shake = Time.time + fTimeLength;
        fTimeLineScale = InTimeLineScale;

        fIntensity = InIntensity;
			
		target = Camera.main.transform;
        // A new Play during a running shake keeps the existing rest position instead of capturing
        // the shaken one.
        if (!bShake)
        {
            vCameraPosition = target.localPosition;
            vPrevPosition = vCameraPosition;
        }
        RandShakeRange();
        bShake = true;
    }

    void RandShakeRange()
    {
        // Each axis flips sign with even odds, since Random.Range(0, 2) returns 0 or 1; the size
        // of each axis stays 2.
        vShakeRange.x = vShakeRange.x * (Random.Range(0, 2) > 0 ? -1 : 1);
        vShakeRange.y = vShakeRange.y * (Random.Range(0, 2) > 0 ? -1 : 1);
        vShakeRange.z = vShakeRange.z * (Random.Range(0, 2) > 0 ? -1 : 1);
    }

    void UpdateShakeEffect()
    {
        if (!bShake)
            return;

        // The change since this script's last write comes from other code, so it is added to the
        // rest position.
        vDeltaPosition = target.localPosition - vPrevPosition;
        vCameraPosition += vDeltaPosition;

        if (EndTime_Shake < Time.time)
        {
            target.localPosition = vCameraPosition;
            bShake = false;
            return;
        }
        float Ratio = 1 - (EndTime_Shake - Time.time) / fTimeLength;

        // The curve is sampled from 0 up to fTimeLength/fTimeLineScale; with the defaults of 0.2
        // and 0.2, that range is 0 to 1.
        float TimeLineData = fTimeLength / fTimeLineScale;
        Vector3 ShakeData = vShakeRange * animationCurve.Evaluate(Ratio * TimeLineData) * fIntensity;

        Vector3 result = vCameraPosition + ShakeData;

        target.localPosition = result;

        vPrevPosition = target.localPosition;
    }

    void LateUpdate()
    {
        UpdateShakeEffect();
    }
}
