using System.Collections;
using UnityEngine;

/// <summary>
/// One stat of a hero's stat mastery: the stat, its points out of the max and the value they add;
/// Animate counts the points up after an upgrade.
/// </summary>
public class UIHeroStatMasteryItem : MonoBehaviour
{
	public UILabel LbStatName;
	public UILabel LbPoint;
	public UILabel LbValue;
	public UISlider SliderPoint;
	public UILabel LbGap;

	ResStatMastery res;

	public void SetData(ResStatMastery InRes, float point)
	{
		res = InRes;
		gameObject.SetActive(res != null);
		if (res == null) return;
		LbStatName.text = Localization.Get(res.type.ToString());
		LbGap.text = string.Empty;
		ShowPoint(point);
	}

	void ShowPoint(float point)
	{
		LbPoint.text = string.Format("{0}/{1}", (int)point, (int)res.maxPoint);
		float value = point * res.valuePerPoint;
		LbValue.text = res.isPercentType > 0 ? string.Format("+{0:0.##}%", value) : string.Format("+{0:0.##}", value);
		SliderPoint.value = res.maxPoint > 0 ? point / res.maxPoint : 0f;
	}

	public void Animate(int gap, int oldPoint, int newPoint)
	{
		if (res == null) return;
		StopAllCoroutines();
		StartCoroutine(CoAnimate(gap, oldPoint, newPoint));
	}

	IEnumerator CoAnimate(int gap, int oldPoint, int newPoint)
	{
		LbGap.text = "+" + gap;
		const int steps = 10;
		for (int i = 1; i <= steps; ++i)
		{
			ShowPoint(Mathf.Lerp(oldPoint, newPoint, i / (float)steps));
			yield return new WaitForSeconds(0.03f);
		}
		LbGap.text = string.Empty;
	}
}
