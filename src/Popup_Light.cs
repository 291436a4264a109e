/*
 * Flashes a panel by fading its alpha up and then down over InLightTime each way, and then closes
 * with a confirmed result.
 */
using UnityEngine;
using System.Collections;

public class Popup_Light : Singleton_AssetUI<Popup_Light>
{
	public UIPanel LightPanel;
	

	public void OpenLight(float InLightTime = 0.25f, ResultDelegate resultDele = null)
	{
		this.LightPanel.alpha = 0.0f;

		OpenWindow(resultDele);
		StartCoroutine(this.UpdateLight(InLightTime));
	}

	IEnumerator UpdateLight(float LightTime)
	{
		bool Up = true;
		float t = 0.0f;

		LightPanel.alpha = 0.0f;

		while(true)
		{
			if(Up == false && t >= LightTime)
			{
				CloseWindow(true);
				yield break;
			}
			
			if(Up == true && t >= LightTime)
			{
				Up = false;
				t = 0.0f;
			}

			if(Up)
				LightPanel.alpha = Mathf.Lerp(0.0f, 1.0f, t / LightTime);
			else
				LightPanel.alpha = Mathf.Lerp(1.0f, 0.0f, t / LightTime);

			// Time advances by a fixed 0.02 per step. With 0.25, the fade-in steps t = 0, 0.02 …
			// 0.24 and switches at 0.26, so the whole flash lasts about 0.5 seconds.
			t += 0.02f;
			yield return new WaitForSeconds(0.02f);
		}
	}


}
