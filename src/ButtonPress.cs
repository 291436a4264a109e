/*
 * Repeats a SendMessage call while the button is held. Pressing schedules the first repeat after
 * the current interval, and Update fires at each due time. Each Execute shortens the interval by
 * 30% until it falls below 35% of fFrequencyTime. Releasing restores the base interval.
 */
using UnityEngine;

public class ButtonPress : MonoBehaviour {

	float mFrequencyTime = 0f;
	float FunctionExecuteTime = 0f;
	float t = 0f;

	public GameObject TargetObject;
	public string FunctionName;
	public float fFrequencyTime = 1f;

	void Awake()
	{
		mFrequencyTime = fFrequencyTime;
	}

	void OnPress(bool pressed)
	{
		if(UIButton.DisableAll || WaitingIndicator.PlayIndicator)
			return;
		if(pressed)
		{
			t = Time.time + mFrequencyTime;
		}else{
			mFrequencyTime = fFrequencyTime;
			t = 0f;		
		}
	}

	void OnClick(){
		if(UIButton.DisableAll || WaitingIndicator.PlayIndicator)
			return;
		// Skips the click when a held repeat ran within the last interval.
		if(FunctionExecuteTime + mFrequencyTime <= Time.time)
		{
			Execute();
		}
		FunctionExecuteTime = 0f;
	}

	void Update()
	{
		if(t <=0f)
			return;
		if(UIButton.DisableAll || WaitingIndicator.PlayIndicator || Input.touchCount <=0)
		{
			if(t>=0)
			{
				mFrequencyTime = fFrequencyTime;
				t = 0f;
				return;
			}
		}
		if(t <= Time.time)
		{
			Execute();
			t = Time.time + mFrequencyTime;
		}				
	}

	void Execute()
	{
		FunctionExecuteTime = Time.time;
		TargetObject.SendMessage(FunctionName);
		Singleton<SoundManager>.instance.Active(null, UIPlaySound.normalTouch, eSoundType.SoundsUI);

		// With fFrequencyTime 1, the interval goes 1, 0.7, 0.49, 0.343 and then stays at 0.343.
		if(mFrequencyTime >= fFrequencyTime * 0.35f)
			mFrequencyTime *=0.7f;
	}

}
