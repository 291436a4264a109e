using UnityEngine;

/// <summary>A particle effect object switched on and off whole: restarts its particles each time it is enabled.</summary>
public class ParticleSystemActive : MonoBehaviour
{
	GameObject mGo;
	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	void OnEnable()
	{
		foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps.Play(true);
	}
}
