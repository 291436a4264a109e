// Stand-in for Unity Standard Assets' water (UnityStandardAssets.Water): keeps the chosen water quality.
using UnityEngine;

namespace UnityStandardAssets.Water
{
	public enum WaterQuality { High = 2, Medium = 1, Low = 0 }

	public class WaterBase : MonoBehaviour
	{
		public static WaterQuality waterQuality = WaterQuality.High;
	}
}
