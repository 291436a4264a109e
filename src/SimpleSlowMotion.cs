using UnityEngine;

/// <summary>Slows the game to a given time scale and back to the battle speed.</summary>
public class SimpleSlowMotion : MonoBehaviour
{
	bool bSlow;

	public void SlowStart(float fScale)
	{
		bSlow = true;
		Time.timeScale = fScale;
	}

	public void SlowEnd()
	{
		if (!bSlow) return;
		bSlow = false;
		Time.timeScale = GameController.currentGameSpeed;
	}
}
