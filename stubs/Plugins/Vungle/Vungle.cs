// Stand-in for the Vungle ads plug-in: an ad asked for ends at once; pause and resume are kept.
public static class Vungle
{
	public static bool isPaused { get; private set; }

	public static void playAd(bool showOnce, bool incentivized, string user, int orientation = 0) { }
	public static void onPause() => isPaused = true;
	public static void onResume() => isPaused = false;
}
