/*
 * Drives a bar sprite and a percentage label from a value. SetSliderValue jumps straight to a
 * value, while PlaySliderValue steps toward it every 0.04 seconds. During animation only the
 * fractional part is drawn, so targets above 1 fill the bar several times. FullDelegate is called
 * once for each whole unit crossed.
 */
using UnityEngine;
using System.Collections;

public class SimpleSlider : MonoBehaviour {
	public static readonly string Percent = "0%";
	public UIBasicSprite foreground;
	public UILabel Label;

	/// <summary>
	/// Starts at -1 so the first SetSliderValue is never skipped as unchanged.
	/// </summary>
	private float fValue = -1.0f;

	private GameObjectDelegate FullDelegate;
	private int OldSliderFullCount;

	public void SetSliderValue(float sliderValue)
	{
		if (fValue == sliderValue) return;
		fValue = sliderValue;
		UpdateForground ();

		if(Label != null)
		{
			// The "0%" format multiplies by 100, so 0.37 shows as 37%.
			Label.text = fValue.ToString (Percent);
		}
	}

	public void PlaySliderValue(float willValue, float PlayTime = 1.0f, GameObjectDelegate FullDele = null)
	{
		OldSliderFullCount = 0;

		StartCoroutine (playAnim (willValue, PlayTime));
		FullDelegate = FullDele;
	}

	private IEnumerator playAnim(float willValue, float PlayTime)
	{
		float fillDelta = fValue;
		float fFrameSecond = 0.04f;

		// The step size spreads the change over PlayTime / 0.04 steps; going from 0.2 to 2.2 over
		// 1 second gives 25 steps of 0.08.
		float fAmount = (willValue - fillDelta) / (PlayTime / fFrameSecond);

		while (true) {
			fillDelta += fAmount;
			// Clamps the last step; when the target is below the start, the first step already
			// meets this, so the bar jumps straight to the target.
			if (fillDelta >= willValue) fillDelta = willValue;
			// Only the fraction is shown: 2.2 draws as 0.2, and a whole value such as 1.0 draws an
			// empty bar.
			fValue = fillDelta % 1.0f;

			UpdateForground ();

			if(Label != null)
			{
				Utility.Game.sharedSB.Length = 0;
				Utility.Game.sharedSB.AppendFormat("{0}%",(int)(fValue * 100.0f));
				Label.text = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
			}

            if (FullDelegate != null) {
				// Counts the whole units reached so far; if one step crosses several units, the
				// loop below calls the delegate once per unit.
				int SliderFullCount = (int)(fillDelta/1);
                if (OldSliderFullCount != SliderFullCount)
				{
					for(int i=0;i<(SliderFullCount-OldSliderFullCount);i++)
					{
						FullDelegate(this.gameObject);
					}
					OldSliderFullCount = SliderFullCount;
				}
			}


			if (fillDelta >= willValue)
				break;

			yield return new WaitForSeconds (fFrameSecond);
		}
	}
		
	/// <summary>
	/// A Filled sprite uses fillAmount; any other sprite type is clipped by its draw region and
	/// disabled below 0.001, so a bar of zero width is not drawn.
	/// </summary>
	private void UpdateForground()
	{
		if(foreground.type == UIBasicSprite.Type.Filled)
		{
			foreground.fillAmount = fValue;
		}
		else
		{
			foreground.drawRegion = new Vector4(0, 0, fValue, 1);
			foreground.enabled = fValue >= 0.001f?true:false;
		}
	}
}
