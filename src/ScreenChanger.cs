using UnityEngine;
using System.Collections;

/// <summary>
/// Full-screen black cover that fades out (to black) and in again; callers swap screens at the
/// dark point. One instance lives across scenes.
/// </summary>
public class ScreenChanger : MonoBehaviour
{
	static ScreenChanger s_Instance = null;
	/// <summary>True while a fade runs.</summary>
	public static bool isChanging = false;

	public UISprite SpCover;
	/// <summary>Cover opacity: 1 = black.</summary>
	public float fAlpha = 0f;
	public bool bIsFadeOut { get { return fAlpha >= 1f; } }

	public static ScreenChanger GetScreenChanger()
	{
		if (s_Instance == null)
		{
			s_Instance = FindObjectOfType(typeof(ScreenChanger)) as ScreenChanger;
			if (s_Instance == null)
			{
				GameObject go = new GameObject(typeof(ScreenChanger).Name);
				s_Instance = go.AddComponent<ScreenChanger>();
			}
			DontDestroyOnLoad(s_Instance.gameObject);
		}
		return s_Instance;
	}

	void OnDestroy()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
			isChanging = false;
		}
	}

	void SetAlpha(float a)
	{
		fAlpha = Mathf.Clamp01(a);
		if (SpCover != null)
		{
			SpCover.alpha = fAlpha;
			SpCover.cachedGameObject.SetActive(fAlpha > 0f);
		}
	}

	IEnumerator Fade(float from, float to, float fTime)
	{
		float t = 0f;
		SetAlpha(from);
		while (t < fTime)
		{
			yield return null;
			t += RealTime.deltaTime;
			SetAlpha(Mathf.Lerp(from, to, fTime > 0f ? t / fTime : 1f));
		}
		SetAlpha(to);
	}

	/// <summary>Fades in from black as a scene starts.</summary>
	public void StartScreenChanger(EmptyDelegate completed = null)
	{
		StopAllCoroutines();
		StartCoroutine(FadeRoutine(1f, 0f, 0.3f, completed));
	}

	public void FadeOut(float fTime, EmptyDelegate completed = null)
	{
		StopAllCoroutines();
		StartCoroutine(FadeRoutine(fAlpha, 1f, fTime, completed));
	}

	public void FadeIn(float fTime, EmptyDelegate completed = null)
	{
		StopAllCoroutines();
		StartCoroutine(FadeRoutine(fAlpha, 0f, fTime, completed));
	}

	IEnumerator FadeRoutine(float from, float to, float fTime, EmptyDelegate completed)
	{
		isChanging = true;
		yield return StartCoroutine(Fade(from, to, fTime));
		isChanging = false;
		if (completed != null)
			completed();
	}

	/// <summary>
	/// Fades to black, calls activeFunc(true), deactiveFunc(false) and endFadeOut at the dark
	/// point, fades back and calls completed.
	/// </summary>
	public void FadeOutIn(BoolDelegate activeFunc, BoolDelegate deactiveFunc = null, float fFadeOut = 0.2f, float fFadeIn = 0.05f, EmptyDelegate completed = null, EmptyDelegate endFadeOut = null)
	{
		StopAllCoroutines();
		StartCoroutine(FadeOutInRoutine(activeFunc, deactiveFunc, fFadeOut, fFadeIn, completed, endFadeOut));
	}

	IEnumerator FadeOutInRoutine(BoolDelegate activeFunc, BoolDelegate deactiveFunc, float fFadeOut, float fFadeIn, EmptyDelegate completed, EmptyDelegate endFadeOut)
	{
		isChanging = true;
		yield return StartCoroutine(Fade(fAlpha, 1f, fFadeOut));
		if (deactiveFunc != null)
			deactiveFunc(false);
		if (activeFunc != null)
			activeFunc(true);
		if (endFadeOut != null)
			endFadeOut();
		yield return StartCoroutine(Fade(1f, 0f, fFadeIn));
		isChanging = false;
		if (completed != null)
			completed();
	}

	/// <summary>Stops any fade and clears the cover at once.</summary>
	public void ForceClose()
	{
		StopAllCoroutines();
		isChanging = false;
		SetAlpha(0f);
	}
}
