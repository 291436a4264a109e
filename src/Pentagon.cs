/*
 * Turns a raw hero stat into a 0 to 1 rate for one of five pentagon axes, using the matching
 * minimum and maximum from the resource manager's pentagon data.
 */
using UnityEngine;

public static class Pentagon
{
	public enum Type
	{
		Atk,
		Hp,
		Range,
		Spd,
		Def,
	}

	public static float GetRate(Type InType, float fValue)
	{
		float fMax = 1;
		float fMin = 0;

		switch (InType)
		{
			case Type.Atk:
				fMax = Singleton<ResourceManager>.instance.pentagonData.MaxAtk;
				fMin = Singleton<ResourceManager>.instance.pentagonData.MinAtk;
				break;
			case Type.Hp:
				fMax = Singleton<ResourceManager>.instance.pentagonData.MaxHP;
				fMin = Singleton<ResourceManager>.instance.pentagonData.MinHP;
				break;
			case Type.Range:
				fMax = Singleton<ResourceManager>.instance.pentagonData.MaxAtkRange;
				fMin = Singleton<ResourceManager>.instance.pentagonData.MinAtkRange;
				break;
			case Type.Spd:
				fMax = Singleton<ResourceManager>.instance.pentagonData.MaxAtkSpd;
				fMin = Singleton<ResourceManager>.instance.pentagonData.MinAtkSpd;
				break;
			case Type.Def:
				fMax = Singleton<ResourceManager>.instance.pentagonData.MaxDef;
				fMin = Singleton<ResourceManager>.instance.pentagonData.MinDef;
				break;
		}

		fValue -= fMin;
		// Maps fMin..fMax onto 0.25..1 so the lowest stat still draws a visible point; for min 0,
		// max 100 and value 50 this gives 0.5 * 0.75 + 0.25 = 0.625.
		fValue = ((fValue / (fMax - fMin)) * 0.75f) + 0.25f;

		return Mathf.Clamp(fValue, 0, 1);
	}
}
