using UnityEngine;

/// <summary>Hands the animation events of its model (sent as messages) to one delegate.</summary>
public class SimpleAniEventListener : MonoBehaviour
{
	public delegate void AniEventDelegate(AnimationEvent Event);
	public AniEventDelegate EventDelegate;

	void OnAnimationEvent(AnimationEvent Event)
	{
		if (EventDelegate != null) EventDelegate(Event);
	}
}
