using UnityEngine;

/// <summary>A number label that counts from its current value to a final one over a time.</summary>
public class NumLabelStepChanger : MonoBehaviour
{
	public UILabel Label;
	public float fCurValue = 0f;
	float fStartValue, fFinalValue, fTime, fElapsed;
	bool bPlus;
	bool bRunning = false;

	void Awake()
	{
		if (Label == null)
			Label = GetComponent<UILabel>();
	}

	/// <summary>bPlus shows a leading + on positive values.</summary>
	public void SetFinalValue(long value, bool plus = false, float time = 1f)
	{
		fStartValue = fCurValue;
		fFinalValue = value;
		fTime = time;
		fElapsed = 0f;
		bPlus = plus;
		bRunning = true;
		if (time <= 0f)
			Finish();
		else
			Show();
	}

	public void SetTintColor(Color color)
	{
		Label.color = color;
	}

	void Finish()
	{
		fCurValue = fFinalValue;
		bRunning = false;
		Show();
	}

	void Show()
	{
		long v = (long)Mathf.Round(fCurValue);
		Label.text = (bPlus && v > 0 ? "+" : string.Empty) + Utility.Game.GetMoneyFormatString(v);
	}

	void Update()
	{
		if (!bRunning)
			return;
		fElapsed += RealTime.deltaTime;
		if (fElapsed >= fTime)
		{
			Finish();
			return;
		}
		fCurValue = Mathf.Lerp(fStartValue, fFinalValue, fElapsed / fTime);
		Show();
	}
}
