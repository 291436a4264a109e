using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays, one after another, the effect that shows a lobby content being unlocked (queued by
/// Enqueue); PlayNext starts the next after a delay.
/// </summary>
public class LockedContentsEffectManager : Singleton<LockedContentsEffectManager>
{
	readonly Queue<GameObject> effects = new Queue<GameObject>();
	public bool isPlaying { get; private set; }

	public void Enqueue(GameObject effect)
	{
		effect.SetActive(false);
		effects.Enqueue(effect);
	}

	/// <summary>After fDelay seconds shows the next queued effect for fShowTime seconds.</summary>
	public void PlayNext(float fDelay, float fShowTime)
	{
		if (effects.Count == 0)
			return;
		StartCoroutine(Play(effects.Dequeue(), fDelay, fShowTime));
	}

	IEnumerator Play(GameObject effect, float fDelay, float fShowTime)
	{
		isPlaying = true;
		if (fDelay > 0f)
			yield return new WaitForSeconds(fDelay);
		if (effect != null)
		{
			effect.SetActive(true);
			yield return new WaitForSeconds(fShowTime);
			if (effect != null)
				effect.SetActive(false);
		}
		isPlaying = false;
	}
}
