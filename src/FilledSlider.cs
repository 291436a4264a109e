using UnityEngine;

/// <summary>
/// A gauge with the current value and a preview of the value to come; StartAnimGuage fills it
/// up to the preview.
/// </summary>
public class FilledSlider : MonoBehaviour
{
	public UISprite SpCurrent;
	public UISprite SpPreview;
	public float fAnimTime = 0.5f;

	float fCur, fTarget;
	float fElapsed = -1f;

	public void SetValue(int max, int cur, int target)
	{
		fCur = max > 0 ? Mathf.Clamp01((float)cur / max) : 0f;
		fTarget = max > 0 ? Mathf.Clamp01((float)target / max) : 0f;
		fElapsed = -1f;
		SpCurrent.fillAmount = fCur;
		SpPreview.fillAmount = fTarget;
	}

	public void StartAnimGuage()
	{
		fElapsed = 0f;
	}

	void Update()
	{
		if (fElapsed < 0f)
			return;
		fElapsed += RealTime.deltaTime;
		float t = fAnimTime > 0f ? Mathf.Clamp01(fElapsed / fAnimTime) : 1f;
		SpCurrent.fillAmount = Mathf.Lerp(fCur, fTarget, t);
		if (t >= 1f)
		{
			fCur = fTarget;
			fElapsed = -1f;
		}
	}
}
