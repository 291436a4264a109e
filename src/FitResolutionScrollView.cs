/*
 * Sizes a scroll view's clipping panel once, to the screen size converted into UI units at a fixed
 * height. It also sets the clip offset so that the clip area's centre sits half the width right
 * and half the height down.
 */
using UnityEngine;

[RequireComponent( typeof( UIScrollView ) )]
[RequireComponent( typeof( UIPanel ) )]
public class FitResolutionScrollView : MonoBehaviour
{
	[HideInInspector] public bool bExecuted = false;

	void Start()
	{
		Execute();
	}

	public void Execute()
	{
		// bExecuted turns repeat calls into no-ops, so calling Execute before Start leaves Start's
		// call with nothing to do.
		if ( bExecuted == true )
			return;
		
		Vector2 windowSize = new Vector2( Utility.Screen.currentwidth, Utility.Screen.currentHeight );
		// Example: a 1920x1080 screen with manualHeight 720 gives a scale of 0.667, a width of
		// 1280, a clip offset of (640, -360) and a clip size of 1280x720.
		float scale = Utility.Screen.manualHeight / windowSize.y;

		// 스케일을 구하고 width를 조정한다.
		windowSize.x *= scale;
		windowSize.y = Utility.Screen.manualHeight;

		UIPanel panel_ = base.GetComponent<UIPanel>();

		Vector2 new_Offset = panel_.clipOffset;
		new_Offset.x = windowSize.x * 0.5f;
		new_Offset.y = -windowSize.y * 0.5f;
		
		panel_.clipOffset = new_Offset;

		Vector4 Clip_region = panel_.baseClipRegion;
		Clip_region.x = 0;
		Clip_region.y = 0;
		Clip_region.z = windowSize.x;
		Clip_region.w = windowSize.y;

		panel_.baseClipRegion = Clip_region;

		bExecuted = true;
	}
}
