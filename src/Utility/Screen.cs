using UnityEngine;

namespace Utility
{
	/// <summary>
	/// The game's screen metrics: the device's full size (max_), the size in use (current), the UI
	/// root's design height and the UI width scale against its 16:9 layout. The resolution level
	/// chosen in the settings is saved now and used from the next start.
	/// </summary>
	public static class Screen
	{
		/// <summary>Design height of the UI root; the UI is laid out for 16:9 at this height.</summary>
		public const int manualHeight = 720;
		const float DesignAspect = 16f / 9f;
		// Same key as GraphicQualityManager.StringKeys.ResolutionQuality.
		const string ResolutionQualityKey = "ResolutionQuality";

		static int s_MaxWidth, s_MaxHeight, s_Quality;

		static void Capture()
		{
			if (s_MaxWidth > 0) return;
			s_MaxWidth = UnityEngine.Screen.width;
			s_MaxHeight = UnityEngine.Screen.height;
		}

		public static int max_width { get { Capture(); return s_MaxWidth; } }
		public static int max_height { get { Capture(); return s_MaxHeight; } }
		public static int currentwidth => UnityEngine.Screen.width;
		public static int currentHeight => UnityEngine.Screen.height;

		/// <summary>Resolution level in use (3 high, 2 medium, 1 low), read once from the saved setting.</summary>
		public static int ResolutionQuality
		{
			get
			{
				if (s_Quality == 0) s_Quality = PlayerPrefs.GetInt(ResolutionQualityKey, 3);
				return s_Quality;
			}
		}

		public static void SaveResolutionQuality(int quality)
		{
			// The level in use is read first, so the new one waits for the next start.
			_ = ResolutionQuality;
			PlayerPrefs.SetInt(ResolutionQualityKey, quality);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// 1 on a 16:9 or wider screen; below 1 on a narrower one, by the width lost, e.g. 0.75 at 4:3.
		/// </summary>
		public static float uiResolutionScale => Mathf.Min(1f, (float)currentwidth / currentHeight / DesignAspect);

		/// <summary>
		/// UI-space point (UI root units, origin at the screen centre) above a unit: x from its feet,
		/// y from its head point, as the main camera sees them.
		/// </summary>
		public static Vector3 WorldToNGUIPoint(Vector3 feetPos, Vector3 headPos)
		{
			Camera cam = Camera.main;
			if (cam == null) return Vector3.zero;
			Vector3 feet = cam.WorldToViewportPoint(feetPos);
			Vector3 head = cam.WorldToViewportPoint(headPos);
			float uiWidth = manualHeight * (float)currentwidth / currentHeight;
			return new Vector3((feet.x - 0.5f) * uiWidth, (head.y - 0.5f) * manualHeight, 0f);
		}
	}
}
