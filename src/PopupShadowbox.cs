/*
 * Singleton popup that shows a shadow box, placed at local z -265 once its camera is attached,
 * opening with priority 0.
 */
using UnityEngine;

using Utility;

public class PopupShadowbox : Singleton_AssetUI<PopupShadowbox>
{
	protected override void AttachCamera ()
	{
		base.AttachCamera ();

		// Set after base.AttachCamera so this offset is the last position applied.
		cachedTransform.localPosition = new Vector3(0, 0, -265f );
	}//end

	public override void Init()
	{
		Priority = 0;
		base.Init();
	}//end

	public void OpenPopup(ResultDelegate resultDele = null)
	{
        OpenWindow(resultDele);
	}

	public void ClosePopup()
	{
		CloseWindow(true, true);
	}//end of ClosePopup

}//end of class PopupShadowbox
